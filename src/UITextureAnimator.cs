/*
 * Cycles a UITexture through sprite frames, either by elapsed time in Update or by hand through
 * framesplayed with Restart, SetNextFrame and SetPreviousFrame.
 */
using UnityEngine;

public class UITextureAnimator : MonoBehaviour
{

    public float fps = 10f; //Animation Speed
    public Texture2D[] sprites; //Animation Frames
    public int offset = 0;
    private float internalTimer = 0f;

    UITexture uiRenderer;
    public int framesplayed;
	
	void Awake () {
		uiRenderer = GetComponent<UITexture>();
	}

    public void Update()
    {
        if (sprites.Length < 2) return;

        //Animation Updating
        internalTimer += Time.deltaTime;
        // Example: fps 10, 0.35 s elapsed, offset 1 and four sprites give frame (3 + 1) % 4 = 0.
        // With fewer than two sprites, Update leaves the texture as it is.
        int index = (int)(internalTimer * fps);
        index = (index+offset) % sprites.Length;
        uiRenderer.mainTexture = sprites[index];
		uiRenderer.SetDirty();
		uiRenderer.MarkAsChanged();
    }

    public void Restart()
    {
        framesplayed = 0;
        internalTimer = 0f;
        SetCurrentFrame();
    }

    public void SetCurrentFrame()
    {
        uiRenderer.mainTexture = sprites[framesplayed%sprites.Length];
		uiRenderer.SetDirty();
    }

    public void SetNextFrame()
    {
        framesplayed++;
        SetCurrentFrame();
    }

    public void SetPreviousFrame()
    {
        framesplayed--;
        if (framesplayed < 0)
        {
            framesplayed = 0;
        }
        SetCurrentFrame();
    }
}
