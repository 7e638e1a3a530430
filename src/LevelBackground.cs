/*
 * Drives a background material that blends _Background1 and _Background2 through its _Interpolator
 * value. On each level load it resets the blend to 0 and picks the texture pair from the active
 * world's name, and EnableMatrixMode fades the blend toward 1 or back toward 0 over a given time.
 */
using UnityEngine;
using System.Collections;

public class LevelBackground : MonoBehaviour {
    private static LevelBackground _instance;

    public static LevelBackground Instance
    {
        get { return _instance; }
    }

    public Texture[] backgrounds;
    public Texture[] matrixBackgrounds;

    private float interpValue = 0f;

	void Awake() {
		_instance = this;
	}

	void OnLevelWasLoaded(int level) {
		renderer.material.SetFloat("_Interpolator", 0f);

		// The first matching name wins, so a world name containing both "tutorial" and "valley"
		// gets the built-in tutorial pair; a name matching none keeps the previous textures.
		if(LevelManager.activeLevel.worldName.Contains("tutorial")) {
			renderer.material.SetTexture("_Background1", backgrounds[0]);
			renderer.material.SetTexture("_Background2", matrixBackgrounds[0]);
		} else if (LevelManager.activeLevel.worldName.Contains("techtown")) {
			CDNManager.installTextureOnMaterial (renderer.material, "InfoHighwayBG.jpg", "_Background1", "backgrounds");
			CDNManager.installTextureOnMaterial (renderer.material, "Bonus_InfoHighway.jpg", "_Background2", "backgrounds");
		} else if (LevelManager.activeLevel.worldName.Contains("valley")) {
			CDNManager.installTextureOnMaterial (renderer.material, "valley.jpg", "_Background1", "backgrounds");
			CDNManager.installTextureOnMaterial (renderer.material, "valley_bonus.jpg", "_Background2", "backgrounds");
		} else if (LevelManager.activeLevel.worldName.Contains("piratebay")) {
			CDNManager.installTextureOnMaterial (renderer.material, "piratebay.jpg", "_Background1", "backgrounds");
			CDNManager.installTextureOnMaterial (renderer.material, "piratebay_bonus.jpg", "_Background2", "backgrounds");
		} else if (LevelManager.activeLevel.worldName.Contains("cloud")) {
			CDNManager.installTextureOnMaterial (renderer.material, "cloud.jpg", "_Background1", "backgrounds");
			CDNManager.installTextureOnMaterial (renderer.material, "cloud_bonus.jpg", "_Background2", "backgrounds");
		} else if (LevelManager.activeLevel.worldName.Contains("serverfarm")) {
			CDNManager.installTextureOnMaterial (renderer.material, "serverfarm.jpg", "_Background1", "backgrounds");
			CDNManager.installTextureOnMaterial (renderer.material, "serverfarm_bonus.jpg", "_Background2", "backgrounds");
		}
	}

    public void EnableMatrixMode(bool state, float fadeTime = 0.5f)
    {
        // Unity's overloaded equality makes this true for a destroyed component, so a call after
        // destruction does nothing.
        if (this == null)
            return;

		// Fading out from a blend that is already zero is skipped.
		if (!state && this.interpValue == 0f)
			return;

        // A running fade is stopped first, so two fades never write the value in turn.
        StopAllCoroutines();

        StartCoroutine(FadeEffect(state, fadeTime));
    }

    private IEnumerator FadeEffect(bool state, float time) 
    {
        float timer = 0f;
        while (timer <= time) {
            timer += Time.deltaTime;
            // With time 0.5, a frame ending at timer 0.2 gives 0.4 when fading in and 0.6 when
            // fading out.
            interpValue = (state) ? timer / time : 1f - timer / time;
            renderer.material.SetFloat("_Interpolator", interpValue);
            yield return null;
        }
    }
}
