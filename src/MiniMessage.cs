using UnityEngine;
using System.Collections.Generic;

public class MiniMessage : MonoBehaviour {

	private static MiniMessage _instance;
	
	public UILabel label;
	public AnimationCurve curve;
	private float duration = 0.4f; // Time in seconds for animation to complete
	
	bool showing;
	bool hiding;
	bool animating; // Animation shown
	UIAnchor anchor;
	
	// Messages are "addictive", as in each new message will cancel the current message and replace it with a new one
	List<KeyValuePair<string,float>> messageQueue;
	
	bool instructedToHide;
	float position; 
	bool useTimedMessage; // Timed message if the key-value float was set to anything besides 0
	float hideMessageTimer; // The timer of the active message, measured in seconds. When reaching zero, it triggers a hide of the message if there's no more messages in queue
	
	#region Instance shortcut
	public static MiniMessage Instance {
		get {
			return _instance;
		}
	}
	#endregion
	
	void Awake () {
		_instance = this;
		messageQueue = new List<KeyValuePair<string,float>>();
		anchor = GetComponent<UIAnchor>();
	}
	
	void Update () {
		// Animation is held while LevelGoalHint is animating, so the two do not overlap.
		if(animating && !LevelGoalHint.animating) {
			if(showing && position / duration < 1) {
				position+= Time.deltaTime;
				Repaint();
			}
			else if(showing && position / duration >= 1) {
				position = duration;
				showing = false;
			}
			else if(hiding && position / duration > 0) {
				position-= Time.deltaTime;
				Repaint();
			}
			else if(hiding && position / duration <= 0) {
				hiding = false;
				animating = false;
				
				// The front message is removed only after its hide animation finishes, so
				// messageQueue[0] is always the message on screen.
				messageQueue.RemoveAt(0);
			}
		}
		
		if(messageQueue == null) return;
		
		if(messageQueue.Count > 0) {
			
			if(!animating) {
				if(messageQueue.Count > 0) {
					
					animating = true;
					
					showing = true;
					// A time of 0 means the message stays until another one is queued or a hide is
					// requested.
					useTimedMessage = (messageQueue[0].Value == 0 ? false : true);
					hideMessageTimer = messageQueue[0].Value;
					label.text = messageQueue[0].Key;
				}
			}
			else if(!showing && !hiding) {
			
				if(useTimedMessage) hideMessageTimer-= Time.deltaTime;
				
				//Hide message if: Timed out, OR a hide message has been triggered, and there's more messages left in queue
				if(hideMessageTimer <= 0f) {
					// An untimed message only hides when another message is waiting behind it.
					if((!useTimedMessage && messageQueue.Count > 1) || (useTimedMessage && hideMessageTimer <= 0f)) {
						hiding = true; // This triggers a "hide" animation. AnimateComplete() will deliver the next message when the hiding animation is complete.
					}
				}
			}
		}
	}
	
	public static void ClearAll() {
		if(Instance.messageQueue.Count > 0) {
			// The message on screen is kept and forced to time out, so it hides through the normal
			// animation instead of vanishing.
			KeyValuePair<string, float> toKeep = Instance.messageQueue[0];
			Instance.messageQueue.Clear();
			Instance.messageQueue.Add(toKeep);
			Instance.useTimedMessage = true;
			Instance.hideMessageTimer = 0;
			HideMessage();
		}
	}
	
	void Repaint() {
		// The curve output (0 to 1 over the duration) moves the anchor down by up to 0.07 of the
		// screen.
		anchor.relativeOffset = new Vector2(0, curve.Evaluate(position / duration) * -7.0f*0.01f);
	}
	
	public static void ShowMessage(string message, float time = 0) {
		message = LocalizationManager.GetFromKey(message);
		
		Instance.gameObject.SetActive(true);
		
		// An identical message and time pair already queued is dropped.
		if(Instance.messageQueue.Contains(new KeyValuePair<string, float>(message, time))) return; // Don't allow the exactly same message to be shown again (so we don't rush the queue if the player tries to spam us)
		
		Instance.messageQueue.Add(new KeyValuePair<string, float>(message, time) );
	}
	
	public static void HideMessage() {
		Instance.hideMessageTimer = 0;
		Instance.useTimedMessage = true;
	}
	
	public void HideComplete() {
		hiding = false;
		animating = false;
		gameObject.SetActive(false);
		AnimateComplete();
	}
	
	public void ShowComplete() {
		showing = false;
		animating = false;
		AnimateComplete();
	}
	
	public void AnimateComplete() {
		if(messageQueue.Count > 0)
			MiniMessage.ShowMessage(messageQueue[0].Key);
		else if(instructedToHide)
			HideMessage();
		animating = false;
	}
	
}
