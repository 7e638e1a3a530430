// Stand-in for the native callback path of the outside SDKs (Facebook, GoogleIAB, Everyplay): those SDKs answer
// later from native code, never inside the call, so their stand-ins post their answers here and they run at the next
// frame's Update (each on its own, as Unity delivers native messages: one failing answer is logged and the rest still run).
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginCallbacks : MonoBehaviour
{
	static PluginCallbacks runner;
	static List<Action> queue = new List<Action>();

	public static void Post(Action answer)
	{
		queue.Add(answer);
		if (runner == null)
		{
			GameObject go = new GameObject("PluginCallbacks");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginCallbacks>();
		}
	}

	void Update()
	{
		if (queue.Count == 0)
			return;
		List<Action> now = queue;
		queue = new List<Action>();
		foreach (Action answer in now)
		{
			try { answer(); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
		}
	}

	void OnDestroy()
	{
		if (runner == this)
			runner = null;
	}
}
