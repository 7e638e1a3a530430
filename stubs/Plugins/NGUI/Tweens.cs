// Stand-in for NGUI's tweens (outside UI library): UITweener, TweenAlpha, TweenScale, TweenRotation, SpringPanel.
// Tweens run over frames in Update (Time.deltaTime), honouring delay, duration, style and method, and call
// their onFinished delegates once when a one-shot tween reaches its end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;
	float mDelayLeft = -1f;

	// Frame step; with ignoreTimeScale the game's slow-down is undone (a stopped clock stops it too).
	public static float StepTime(bool ignoreTimeScale)
	{
		float dt = Time.deltaTime;
		if (ignoreTimeScale && Time.timeScale > 0f) dt /= Time.timeScale;
		return dt;
	}

	protected void Update()
	{
		float dt = StepTime(ignoreTimeScale);
		if (mDelayLeft < 0f) mDelayLeft = delay;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > 0f) return;
			dt = -mDelayLeft;
			mDelayLeft = 0f;
		}
		mFactor += (duration > 0f ? dt / duration : 1f) * mDirection;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
			mFactor = Mathf.Clamp01(mFactor);
		}

		if (style == Style.Once && (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor);
	}

	// Applies the tween's value at the given point (0 = from, 1 = to).
	public void Sample(float factor)
	{
		float f = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) f = f * f;
		else if (method == Method.EaseOut) f = 1f - (1f - f) * (1f - f);
		else if (method == Method.EaseInOut) f = f * f * (3f - 2f * f);
		OnUpdate(f);
	}

	protected abstract void OnUpdate(float factor);

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mDelayLeft = -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	// Gets (or adds) the tween of that type on go and starts it forward from the beginning.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.style = Style.Once;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.mDelayLeft = -1f;
		comp.enabled = true;
		return comp;
	}

	// Begin with no time to run: jump to the end at once.
	protected void FinishNow()
	{
		mFactor = 1f;
		Sample(1f);
		enabled = false;
		EventDelegate.Execute(onFinished);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// Alpha of the UIPanel or UIWidget on this object, else of the first one below it.
	public float value
	{
		get
		{
			UIPanel p; UIWidget w;
			Find(out p, out w);
			return p != null ? p.alpha : (w != null ? w.alpha : 1f);
		}
		set
		{
			UIPanel p; UIWidget w;
			Find(out p, out w);
			if (p != null) p.alpha = value;
			else if (w != null) w.alpha = value;
		}
	}

	void Find(out UIPanel p, out UIWidget w)
	{
		p = GetComponent<UIPanel>();
		w = p != null ? null : GetComponent<UIWidget>();
		if (p == null && w == null)
		{
			w = GetComponentInChildren<UIWidget>();
			if (w == null) p = GetComponentInChildren<UIPanel>();
		}
	}

	protected override void OnUpdate(float f) { value = Mathf.Lerp(from, to, f); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) comp.FinishNow();
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f) { transform.localScale = Vector3.Lerp(from, to, f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		if (duration <= 0f) comp.FinishNow();
		return comp;
	}
}

public class TweenRotation : UITweener
{
	public Quaternion from = Quaternion.identity;
	public Quaternion to = Quaternion.identity;

	protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Slerp(from, to, f); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = go.transform.localRotation;
		comp.to = rot;
		if (duration <= 0f) comp.FinishNow();
		return comp;
	}
}

// Moves a scroll view's object to a target local position over frames (spring-like), shifting its
// panel's clip offset the opposite way as NGUI's scroll views do.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * UITweener.StepTime(true)));
		Vector3 left = target - after;
		if (left.x * left.x + left.y * left.y + left.z * left.z < 0.0001f)
		{
			after = target;
			enabled = false;
		}
		UIScrollView.MovePanel(transform, after - before);
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		UIScrollView sv = go.GetComponent<UIScrollView>();
		if (sv != null) sv.KeepStart();
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
