/*
 * Shows how long one upgrade type's research still has to run, as a text badge. OnEnable reaches
 * the CoreUpgrades through the first click target of a UIButton under the parent. Update reads
 * that type's shared secondsLeft each frame and hides the badge at zero.
 */
using UnityEngine;

public class CoreCountdownButton : MonoBehaviour {

	private CoreUpgrades upgradeTarget;
	
	private UILabel countdownLabel;
	private UITexture backgroundBadge;

	void OnEnable(){
		countdownLabel = this.gameObject.GetComponentInChildren<UILabel>();
		backgroundBadge = this.gameObject.GetComponent<UITexture>();
		// GetComponentInChildren on the parent also searches the parent itself. If the button, its
		// first onClick delegate or that delegate's target is missing, upgradeTarget stays null
		// and Update does nothing.
		UIButton sibling = this.transform.parent.GetComponentInChildren<UIButton>();
		if(sibling != null && sibling.onClick.Count > 0 && sibling.onClick[0].target != null){
			upgradeTarget = sibling.onClick[0].target.GetComponent<CoreUpgrades>();
		}
		countdownLabel.text = string.Empty;
	}
	
	void Update () {
		if(upgradeTarget == null){
			return;
		}
		int remainingSeconds = Mathf.CeilToInt(CoreUpgrades.secondsLeft[upgradeTarget.upgradeType]);
		
		if(remainingSeconds > 0){
			backgroundBadge.enabled = true;
			countdownLabel.text = remainingSeconds.ToString()+"s";
			// Later formats overwrite earlier ones. For example, 3725 s gives 62 minutes and 1
			// hour, so the text ends as "1h 2m". 90 s ends as "1m 30s".
			int minutes = Mathf.FloorToInt(remainingSeconds/60);
			int hours = Mathf.FloorToInt(remainingSeconds/60/60);
			if(minutes >= 1){
				countdownLabel.text = minutes.ToString()+"m "+Mathf.CeilToInt(remainingSeconds-(minutes*60)).ToString()+"s";
			}
			if(hours >= 1){
				countdownLabel.text = hours.ToString()+"h "+(minutes-(hours*60)).ToString()+"m";
			}
		}else{
			backgroundBadge.enabled = false;
			countdownLabel.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Formats the same way as Update but checks the larger unit first. Zero or negative input
	/// returns an empty string.
	/// </summary>
	public static string GetStringForTimer(int seconds){
		if(seconds > 0){
			int minutes = Mathf.FloorToInt(seconds/60);
			int hours = Mathf.FloorToInt(seconds/60/60);
			if(hours >= 1){
				return hours.ToString()+"h "+(minutes-(hours*60)).ToString()+"m";
			}else if(minutes >= 1){
				return minutes.ToString()+"m "+Mathf.CeilToInt(seconds-(minutes*60)).ToString()+"s";
			}else{
				return seconds.ToString()+"s";
			}
		}
		return string.Empty;
	}
}
