/*
 * Draws a character portrait on a UITexture by cycling the frames of a render state stored on the
 * character's entry in TalbeniaManager.TalbeniaCollection. AssignToTalbenia stores the key, hooks
 * SetCurrentRenderState onto that entry's ChangeState event and forces idle. SetCurrentRenderState
 * then resets frame timing, shows the effect objects the new state needs and shifts the portrait
 * by texture height. LateUpdate reads the entry's current state every frame and picks the frame to
 * show. Effect objects are cached by name in stateEffects; RenderTexturePack and OnDestroy destroy
 * them and detach the handler.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TalbeniaStatesContainer
{
	public string name;
	
	public TalbeniaRendererState idle,charged,deployed,zapped,locked;
	
	/// <summary>
	/// Installs idle art when its first frame is empty; with full set it also fills charged,
	/// deployed and, unless the name contains "binary", zapped. File names are the container name
	/// plus a suffix, so "hero" asks for "hero_idle.png".
	/// </summary>
	public void checkArt(bool full = false)
	{
		if(idle.spritesFrames[0] == null)
			CDNManager.installTextureOnCharacter(idle,name+"_idle.png");
		
		if(!full)
			return;
		
		if(charged.spritesFrames[0] == null)
			CDNManager.installTextureOnCharacter(charged,name+"_charged.png");
		if(deployed.spritesFrames[0] == null)
			CDNManager.installTextureOnCharacter(deployed,name+"_deployed.png");
			
			if (name.Contains("binary") == false)
			{
				// A one-frame zapped state gets the "_zapped_b" texture through the call without
				// an index; a two-frame state gets it in slot 1, only while that slot is empty.
				if(zapped.spritesFrames.Length == 1 && zapped.spritesFrames[0] == null)
				{
					CDNManager.installTextureOnCharacter(zapped,name+"_zapped_b.png");
				}
				if(zapped.spritesFrames.Length == 2 && zapped.spritesFrames[1] == null)
				{
					CDNManager.installTextureOnCharacter(zapped,name+"_zapped_b.png",1);
				}
			}
	}
}

[System.Serializable]
public class TalbeniaRendererState
{
	public StateEffect effect;
	public Texture2D[] spritesFrames;
}

/// <summary>
/// Tells SetCurrentRenderState what to start: InstantiateObject loads "Effects/" plus effectName
/// from Resources, PlayAnimation plays the clip effectName, None adds nothing.
/// </summary>
[System.Serializable]
public class StateEffect{
	
	public enum StateEffectType{
		None,
		InstantiateObject,
		PlayAnimation
	}
	
	public StateEffectType effectType;
	public string effectName;	
}


public class PortraitRenderer : MonoBehaviour {
	
	
	private UITexture spriteRenderer;
	/// <summary>
	/// Copied into internalFps and internalOffset on Start, on each state change and on unassign,
	/// so edits apply from the next of these.
	/// </summary>
	public float frameRatePerSec = 10;	
	public int frameOffset = 0;

	[HideInInspector]
	public int internalOffset;
	[HideInInspector]
	public float internalFps = 10;
		
	private float internalTimer;
		
	Vector3 defaultLocPos = Vector3.zero;
	
	private string assignedTalbenia;
	private bool showLockedState = true;
	
	private TalbeniaRendererState currentRenderState;
	
	/// <summary>
	/// Keyed by effect name or by "powersuit_"/"powerweapon_" plus state name, so each object is
	/// instantiated once and afterwards only shown or hidden.
	/// </summary>
	private Dictionary<string,GameObject> stateEffects = new Dictionary<string, GameObject>();
	private string characterClass = string.Empty;
	
	/// <summary>
	/// Resets the shared entry to idle, so every renderer reading this entry starts there;
	/// includingLocked decides whether LateUpdate may swap in locked art.
	/// </summary>
	public void AssignToTalbenia(Talbenia talbenia, bool includingLocked = true)
	{
		assignedTalbenia = talbenia.CharacterKey;
		TalbeniaManager.TalbeniaCollection[assignedTalbenia].ChangeState += SetCurrentRenderState;
		characterClass = TalbeniaManager.TalbeniaCollection[assignedTalbenia].talbeniaClass;	
		TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].artContainer.checkArt();
		
		
		//force new state in case we need a preloader
		TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].renderstateName = "idle";
		TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].artContainer.idle;
		
		showLockedState = includingLocked;
		
	}
	
	/// <summary>
	/// Stores the state, destroys every cached effect and, when assigned, detaches from ChangeState
	/// and clears the key, which stops LateUpdate drawing.
	/// </summary>
	public void RenderTexturePack(TalbeniaRendererState renderState)
	{
		currentRenderState = renderState;
		
		foreach(GameObject effectEntry in stateEffects.Values)
		{
			Destroy(effectEntry);
		}
		stateEffects.Clear();
		
		if(string.IsNullOrEmpty(assignedTalbenia))
			return;
		
		
		TalbeniaManager.TalbeniaCollection[assignedTalbenia].ChangeState -= SetCurrentRenderState;
		
		assignedTalbenia = null;	
	}
	
	public void OnEnable(){
		if(string.IsNullOrEmpty(assignedTalbenia) || assignedTalbenia == null)
			return;
		SetCurrentRenderState();
	}
	
	/// <summary>
	/// Runs on each ChangeState event: hides all cached effects and stops the Animation component,
	/// restarts timing at frameOffset, then shows only what the new state and class call for.
	/// </summary>
	public void SetCurrentRenderState()
	{
		if(string.IsNullOrEmpty(assignedTalbenia))
			return;
		
		if(TalbeniaManager.TalbeniaCollection == null)
			return;
		
		if(TalbeniaManager.TalbeniaCollection[assignedTalbenia] == null)
			return;
		
		TalbeniaRendererState newRenderState = TalbeniaManager.TalbeniaCollection[assignedTalbenia].currentRenderState;
		
		foreach(KeyValuePair<string,GameObject> effectEntry in stateEffects)
		{
			effectEntry.Value.SetActive(false);
		}
		
		
		animation.Stop();
	
		
		
		
		this.internalFps = this.frameRatePerSec;
		this.internalOffset = this.frameOffset;
		this.internalTimer = 0.0f;
		
		switch (newRenderState.effect.effectType)
		{
			case StateEffect.StateEffectType.InstantiateObject:
				// First use instantiates at this object's position, parents it and resets scale;
				// later uses reactivate the cached copy.
				if(stateEffects.ContainsKey(newRenderState.effect.effectName) == false)
				{
					stateEffects[newRenderState.effect.effectName] = Instantiate(Resources.Load("Effects/"+newRenderState.effect.effectName) as GameObject, transform.position, Quaternion.identity) as GameObject;
					stateEffects[newRenderState.effect.effectName].transform.parent = gameObject.transform;
					stateEffects[newRenderState.effect.effectName].transform.localScale = Vector3.one;
				}else{
					stateEffects[newRenderState.effect.effectName].SetActive(true);
				}
				break;
			case StateEffect.StateEffectType.PlayAnimation:
				animation.Play(newRenderState.effect.effectName);
				break;
			case StateEffect.StateEffectType.None:
				break;
		}
		
		
		
		
		
		// Class "bin" gets no overlays. Otherwise an active charge adds a prefab per state name,
		// e.g. state "idle" and class "c" load "Powersuits/Powersuit_idle_c", drawn at depth 50.
		if(characterClass != "bin")
		{
			
			if(ChargeCharacter.chargeActivation != null && ChargeCharacter.chargeActivation.ContainsKey(characterClass) && ChargeCharacter.chargeActivation[characterClass])
			{
				string chargesuit = TalbeniaManager.TalbeniaCollection[assignedTalbenia].renderstateName;
				if(stateEffects.ContainsKey("powersuit_"+chargesuit) == false)
				{
					stateEffects["powersuit_"+chargesuit] = Instantiate(Resources.Load("Powersuits/Powersuit_"+chargesuit+"_"+characterClass) as GameObject, transform.position, Quaternion.identity) as GameObject;
					stateEffects["powersuit_"+chargesuit].transform.parent = gameObject.transform;
					stateEffects["powersuit_"+chargesuit].transform.localScale = Vector3.one;
					stateEffects["powersuit_"+chargesuit].GetComponent<UITexture>().depth =  50;
				}else{
					stateEffects["powersuit_"+chargesuit].SetActive(true);
				}
			}
			
			if(PowerWeapCharacter.chargeActivation != null && PowerWeapCharacter.chargeActivation.ContainsKey(characterClass) && PowerWeapCharacter.chargeActivation[characterClass])
			{
				// For "prim" an active power weapon widens the first UITextureAnimator child 1.3
				// times instead of adding an overlay.
				if(characterClass == "prim" && transform.GetComponentInChildren<UITextureAnimator>() != null)
					transform.GetComponentInChildren<UITextureAnimator>().transform.localScale = new Vector3(1.3f,1,1);
				
				if(characterClass != "prim")
				{
					string powerweapstate = TalbeniaManager.TalbeniaCollection[assignedTalbenia].renderstateName;
					if(stateEffects.ContainsKey("powerweapon_"+powerweapstate) == false)
					{
						stateEffects["powerweapon_"+powerweapstate] = Instantiate(Resources.Load("Powersuits/weapons/PW_"+powerweapstate+"_"+characterClass) as GameObject, transform.position, Quaternion.identity) as GameObject;
						stateEffects["powerweapon_"+powerweapstate].transform.parent = gameObject.transform;
						stateEffects["powerweapon_"+powerweapstate].transform.localScale = Vector3.one;
						stateEffects["powerweapon_"+powerweapstate].GetComponent<UITexture>().depth =  50;
					}else{
						stateEffects["powerweapon_"+powerweapstate].SetActive(true);
					}
				}
			}
		}
		
		
		// 512-high art sits at the Awake position and 1024-high art 100 units above it; other
		// heights, empty lists or empty first frames keep the current position.
		currentRenderState = newRenderState;
		if(currentRenderState.spritesFrames.Length > 0 && currentRenderState.spritesFrames[0] != null){
			if(currentRenderState.spritesFrames[0] == null){
				return;
			}
				
			int height = currentRenderState.spritesFrames[0].height;
			
			if (height == 512)
			{
				transform.localPosition = defaultLocPos;
			}
			
			if (height == 1024)
			{
				transform.localPosition = defaultLocPos + (Vector3.up * 100);
			}
			
		}
		
		
	}
	
	void OnDestroy(){
		
		foreach(GameObject effectEntry in stateEffects.Values)
		{
			Destroy(effectEntry);
		}
		stateEffects.Clear();
		
		if(string.IsNullOrEmpty(assignedTalbenia))
			return;
		
		
		TalbeniaManager.TalbeniaCollection[assignedTalbenia].ChangeState -= SetCurrentRenderState;
		
	}
	
	//DEBUG METHODS
	
	public void showState(string state){
		
	}
	
	void Awake() {
		defaultLocPos = transform.localPosition;	
	}

	
	// Use this for initialization
	void Start () {
		spriteRenderer = this.GetComponent<UITexture>();
		
		internalFps = frameRatePerSec;
		internalOffset = frameOffset;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		if ( assignedTalbenia == null ) {
			return;
		}
		
		if( spriteRenderer == null ) {
			Debug.Log( "UI2D Sprite component wasnt found" );
			return;
		}
			
		if(string.IsNullOrEmpty(assignedTalbenia) == false)
		{
			
			// Writes the locked state into the shared entry, so every renderer reading it shows
			// locked art.
			if(showLockedState && TalbeniaManager.TalbeniaCollection[assignedTalbenia].locked && TalbeniaManager.TalbeniaCollection[assignedTalbenia].currentRenderState != TalbeniaManager.TalbeniaCollection[assignedTalbenia].artContainer.locked)
			{
				TalbeniaManager.TalbeniaCollection[assignedTalbenia].currentRenderState = TalbeniaManager.TalbeniaCollection[assignedTalbenia].artContainer.locked;
			}
			
			currentRenderState = TalbeniaManager.TalbeniaCollection[assignedTalbenia].currentRenderState;
		}
		
		
		// Falls back to idle through RenderTexturePack, which also clears the key, so drawing
		// stops from the next frame.
		if(currentRenderState == null)
		{
			RenderTexturePack(TalbeniaManager.TalbeniaCollection[assignedTalbenia].artContainer.idle);
			Debug.LogError("Broken");
			return;
		}
		
		int spriteCount = currentRenderState.spritesFrames.Length;
		if ( spriteCount == 0 ) {
			return;
		}		
		
		// With 4 frames, internalFps 10, offset 1 and 0.35 s elapsed: (int)(0.35*10) = 3, (3+1) %
		// 4 = 0. A single frame is always index 0.
		int index = 0;
		if ( spriteCount > 1 ) {
		
			internalTimer += Time.deltaTime;
			index = (int)(internalTimer*internalFps);
	
			index = (index+internalOffset) % spriteCount;
		}
		
		// An empty slot, such as art still being installed, keeps the previous image for this
		// frame.
		if (currentRenderState.spritesFrames[index] == null)
			return;
		
		spriteRenderer.mainTexture = currentRenderState.spritesFrames[index];
		
		if(spriteRenderer.mainTexture == null)
			return;
		
		// Sized to the texture; class "bin" is drawn at three quarters, so 512x1024 becomes
		// 384x768.
		spriteRenderer.width = spriteRenderer.mainTexture.width;
		spriteRenderer.height = spriteRenderer.mainTexture.height;
		
		
		if(TalbeniaManager.TalbeniaCollection[assignedTalbenia].talbeniaClass == "bin")
		{
			
			spriteRenderer.width = Mathf.FloorToInt(spriteRenderer.mainTexture.width * 0.75f);
			spriteRenderer.height = Mathf.FloorToInt(spriteRenderer.mainTexture.height * 0.75f);
		}
		
		spriteRenderer.SetDirty();
		spriteRenderer.MarkAsChanged();
	}
	
	/// <summary>
	/// Clearing the key makes LateUpdate and SetCurrentRenderState return early; effects are
	/// hidden, not destroyed, and the ChangeState handler stays attached.
	/// </summary>
	public void UnAssignTalbenia()
	{
		assignedTalbenia = null;
		
		foreach(KeyValuePair<string,GameObject> effectEntry in stateEffects)
		{
			effectEntry.Value.SetActive(false);
		}
		
		
		animation.Stop();
		
		
		internalFps = frameRatePerSec;
		internalOffset = frameOffset;
		
		internalTimer = 0.0f;
		
	}
	
}
