// Stand-in for NGUI's click path (outside UI library): UICamera (click delivery), UIButton, UIButtonScale,
// EventDelegate. A click runs the button's onClick EventDelegates, then the game's simpleClick Action;
// every other component's OnClick on the object gets the same message.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The camera of the first active UICamera (the UI camera).
	public static Camera mainCamera
	{
		get
		{
			UICamera c = Object.FindObjectOfType<UICamera>();
			return c != null ? c.GetComponent<Camera>() : null;
		}
	}

	// Host-facing: delivers a click to go as a tap on it through the UI camera would: sends "OnClick" to
	// every component on it (UIButton's own included). Returns false when the object could not be
	// clicked (missing, inactive, or its collider switched off).
	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	// The game's own addition: run after the onClick delegates.
	public System.Action simpleClick;
	public Color pressed = Color.white;

	Color mDefaultColor = Color.white;
	bool mColorRead;

	// Colour of the button in its normal state; setting it tints the button's widget.
	public Color defaultColor
	{
		get { ReadColor(); return mDefaultColor; }
		set
		{
			mColorRead = true;
			mDefaultColor = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}

	void ReadColor()
	{
		if (mColorRead) return;
		mColorRead = true;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
	}

	void OnClick()
	{
		if (!isEnabled) return;
		EventDelegate.Execute(onClick);
		if (simpleClick != null) simpleClick();
	}
}

public class UIButtonScale : MonoBehaviour
{
	// Scale while pressed (kept; presses are instant here).
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
}

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback mCallback;

	public EventDelegate() { } // called through reflection: Instantiate's copy (Activator)

	public EventDelegate(Callback call)
	{
		mCallback = call;
		if (call != null)
		{
			target = call.Target as MonoBehaviour;
			methodName = call.Method.Name;
		}
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	// Runs the callback, or the named parameterless method on the target. False when there is nothing to run.
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null)
			{
				if (m.ReturnType == typeof(void)) ((Callback)System.Delegate.CreateDelegate(typeof(Callback), target, m))();
				else m.Invoke(target, null);
				return true;
			}
		}
		Debug.LogError("EventDelegate: " + target.GetType() + " has no method " + methodName + "()");
		return false;
	}

	// Runs every delegate of the list; the list may change while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d != null) d.Execute();
		}
	}

	// Adds the callback unless the list already holds it.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
		{
			if (d != null && d.mCallback != null && d.mCallback.Equals(callback)) return d;
		}
		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}
}
