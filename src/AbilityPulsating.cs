/*
 * Makes a UITexture pulse in size on each unpaused frame and lets callers swap its icon by color
 * index. Awake records the base scale that the pulse is added to, and OnDisable restores the scale
 * captured at OnEnable and restarts the phase.
 */
using UnityEngine;

public class AbilityPulsating : MonoBehaviour {
	
	// Remember the scale and texture on enable
	void OnEnable() {
		scale = this.transform.localScale;
		uiTexture = GetComponent<UITexture>();
	}
	
	// Restore the scale on disable
	void OnDisable() {
		this.transform.localScale = scale;
		time = 0;
	}
	
	public float frequency = 5.0f;
	public float magnitude = 1.0f;
	private UISprite spriteRenderer;
	private UITexture uiTexture;
	
	public Texture2D[] coloredIcons;
	
	private float projectorSize;
	private Vector3 scale;
	
	Vector3 defaultScale = Vector3.zero;
	
	float time = 0f;
	
	void Awake() {
		defaultScale = transform.localScale;
	}
	
	void Update () {

	   if(GameStateManager.IsPaused)
		{
			return;
		}
		
        time += Time.deltaTime;
        // Adds the same sine offset to every axis: with magnitude 1 and frequency 5, scale swings
        // between base minus 1 and base plus 1 about every 1.26 seconds.
        transform.localScale = 
			defaultScale + Vector3.one * Mathf.Sin (time * frequency) * magnitude;
			uiTexture.MarkAsChanged();
    }
	
	public void SetAbilityIcon(int talbeniaColor) 
	{
		// Fetched here as well, so this works even when called before OnEnable has run.
		uiTexture = GetComponent<UITexture>();
		// talbeniaColor must be a valid index into coloredIcons.
		uiTexture.mainTexture = coloredIcons[talbeniaColor];
		uiTexture.SetDirty();
	}
}
