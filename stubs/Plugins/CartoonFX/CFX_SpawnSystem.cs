// Stand-in for Cartoon FX's CFX_SpawnSystem (a pool of effect instances): GetNextObject hands out an instance of the
// given effect prefab. It reuses an inactive instance, else makes a new one (kept across scene loads) until the
// prefab has PoolSize, then recycles them in turn, restarting the oldest.
using System.Collections.Generic;
using UnityEngine;

public static class CFX_SpawnSystem
{
	const int PoolSize = 10;
	static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
	static readonly Dictionary<GameObject, int> next = new Dictionary<GameObject, int>();

	public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
	{
		if (sourceObj == null)
		{
			Debug.LogError("CFX_SpawnSystem: no effect prefab given");
			return null;
		}
		List<GameObject> pool;
		if (!pools.TryGetValue(sourceObj, out pool))
			pools[sourceObj] = pool = new List<GameObject>();
		pool.RemoveAll(go => go == null);

		GameObject obj = pool.Find(go => !go.activeSelf);
		if (obj == null && pool.Count < PoolSize)
		{
			obj = (GameObject)Object.Instantiate(sourceObj);
			Object.DontDestroyOnLoad(obj);
			obj.SetActive(false);
			pool.Add(obj);
		}
		if (obj == null)
		{
			int i;
			next.TryGetValue(sourceObj, out i);
			obj = pool[i % pool.Count];
			next[sourceObj] = (i + 1) % pool.Count;
			obj.SetActive(false);
		}
		if (activateObject)
			obj.SetActive(true);
		return obj;
	}
}
