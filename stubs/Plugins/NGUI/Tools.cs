// Stand-in for NGUI's NGUITools helpers (outside UI library): SetActive, AddChild, Destroy, DestroyImmediate.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	// A copy of prefab placed under parent at its origin, unrotated and unscaled, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Takes a GameObject out of its parent at once (so a grid laid out next no longer counts it),
	// then destroys it at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	// As Destroy: the object leaves its parent now and is gone by the end of the frame.
	public static void DestroyImmediate(Object obj) { Destroy(obj); }
}
