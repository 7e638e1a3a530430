// Stand-in for NGUI's widgets (outside UI library): UIWidget, UIBasicSprite, UISprite, UITexture, UILabel,
// NGUIText, UIDrawCall, UIPanel, UIRoot, UIAnchor, UI2DSpriteAnimation. Nothing is drawn: each keeps the
// state the game sets (text, colour, alpha, texture, fill, depth, size) so it can be read back.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// No geometry is built here, so there are no draw calls.
	public UIDrawCall drawCall { get { return null; } }

	// Both ask NGUI to rebuild geometry; nothing is drawn here.
	public void MarkAsChanged() { }
	public void SetDirty() { }
}

public class UIDrawCall
{
	public Material dynamicMaterial;
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Filled = 3 }

	public Type type = Type.Simple;
	float mFill = 1f;

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite { }

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
	public Material material;
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center }
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent }

	public string text = "";
	public int fontSize = 16;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Overflow overflowMethod = Overflow.ShrinkContent;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public int depth;
	// Offset of the clipped area; moved opposite to the panel when a scroll view moves it.
	public Vector2 clipOffset;

	// Both rebuild draw calls in NGUI; nothing is drawn here.
	public void RebuildAllDrawCalls() { }
	public void Refresh() { }
}

public class UIRoot : MonoBehaviour
{
	// Height of the virtual screen the UI is laid out for.
	public int activeHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
	// Offset relative to the anchored area (kept; no layout is computed here).
	public Vector2 relativeOffset;
}

public class UI2DSpriteAnimation : MonoBehaviour
{
	public int framerate = 20;
	public bool ignoreTimeScale = true;
	public bool loop = true;
	// NGUI shows Unity sprites; nothing is drawn here, so any placeholder art stands for the frames.
	public Texture[] frames;
	// The game's own field: frames shown since the animation last started.
	public int framesplayed;

	int mIndex;
	float mTime;
	bool mPlaying;

	void OnEnable()
	{
		ResetToBeginning();
		Play();
	}

	public void Play() { mPlaying = true; }

	public void ResetToBeginning()
	{
		mIndex = 0;
		mTime = 0f;
		framesplayed = 0;
	}

	void Update()
	{
		if (!mPlaying || frames == null || frames.Length == 0 || framerate <= 0) return;
		mTime += UITweener.StepTime(ignoreTimeScale);
		float step = 1f / framerate;
		while (mTime >= step)
		{
			mTime -= step;
			if (++mIndex >= frames.Length)
			{
				if (!loop) { mIndex = frames.Length - 1; mPlaying = false; return; }
				mIndex = 0;
			}
			framesplayed++;
		}
	}
}
