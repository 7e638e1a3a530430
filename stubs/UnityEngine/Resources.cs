// Stand-in for the Unity engine's Resources (UnityEngine): Load(path) gives a prefab (or other asset) the host
// registered for that path; else a file under <app folder>/Resources/<path>.<ext> as a TextAsset; else a blank placeholder of
// the asked type named after the path (a Texture2D when no type is asked). Loaded assets are kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[NonSerialized] internal byte[] data = new byte[0];
		public string text => Encoding.UTF8.GetString(data);
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			Object prefab = EngineHost.Prefab(path);
			if (prefab != null)
			{
				if (type.IsInstanceOfType(prefab)) return prefab;
				if (prefab is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			}
			if (cache.TryGetValue((path, type), out Object o) && Object.Alive(o)) return o;
			if (type == typeof(Object))
				foreach (var kv in cache)
					if (kv.Key.Item1 == path && Object.Alive(kv.Value)) return kv.Value; // an untyped load gives what a typed one found
			return cache[(path, type)] = Find(path, type) ?? Placeholder(path, type);
		}

		static Object Find(string path, Type type)
		{
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
			if (file == null) return null;
			return new TextAsset { name = name, data = File.ReadAllBytes(file) };
		}

		static Object Placeholder(string path, Type type)
		{
			if (type == typeof(Object) || type.IsAbstract || type == typeof(Texture)) type = typeof(Texture2D);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Engine.buildingAsset++;
				try
				{
					var g = new GameObject(path);
					return type == typeof(GameObject) ? g : (Object)g.AddComponent(type);
				}
				finally { Engine.buildingAsset--; }
			}
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = path;
			return o;
		}
	}
}
