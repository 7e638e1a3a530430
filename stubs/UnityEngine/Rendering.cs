// Stand-in for the Unity engine's rendering types (UnityEngine): renderers, materials, shaders, textures,
// meshes, text meshes, fonts, lights and the immediate-mode GUI. Nothing is drawn: each keeps its state
// (material, texture, colour, properties set, text...) so the game's code runs and the state can be read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		public int maximumLOD { get; set; } = int.MaxValue;
		public static Shader Find(string name)
		{
			// Any name gives a shader here, made on first use and reused after. Unity's
			// Shader.Find returns null for a shader it does not know.
			if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = -1;
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		Material() { shader = Shader.Find("Default"); }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			CopyPropertiesFromMaterial(source);
		}

		public void CopyPropertiesFromMaterial(Material m)
		{
			textures = new Dictionary<string, Texture>(m.textures);
			colors = new Dictionary<string, Color>(m.colors);
			floats = new Dictionary<string, float>(m.floats);
			vectors = new Dictionary<string, Vector4>(m.vectors);
		}
		internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };

		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
		// the shader is a placeholder: every property is taken to exist
		public bool HasProperty(string propertyName) => true;
		public void SetTexture(string n, Texture t) => textures[n] = t;
		public Texture GetTexture(string n) => textures.TryGetValue(n, out Texture t) ? t : null;
		public void SetColor(string n, Color c) => colors[n] = c;
		public Color GetColor(string n) => colors.TryGetValue(n, out Color c) ? c : Color.white;
		public void SetFloat(string n, float f) => floats[n] = f;
		public void SetTextureOffset(string n, Vector2 o) { Vector4 v = GetST(n); vectors[n + "_ST"] = new Vector4(v.x, v.y, o.x, o.y); }
		public Vector2 GetTextureOffset(string n) { Vector4 v = GetST(n); return new Vector2(v.z, v.w); }
		public void SetTextureScale(string n, Vector2 s) { Vector4 v = GetST(n); vectors[n + "_ST"] = new Vector4(s.x, s.y, v.z, v.w); }
		public Vector2 GetTextureScale(string n) { Vector4 v = GetST(n); return new Vector2(v.x, v.y); }
		Vector4 GetST(string n) => vectors.TryGetValue(n + "_ST", out Vector4 v) ? v : new Vector4(1, 1, 0, 0);
	}

	public enum TextureWrapMode { Clamp = 1 }
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		[NonSerialized] internal int w = 64, h = 64;
		public virtual int width { get => w; set => w = value; }
		public virtual int height { get => h; set => h = value; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		byte[] encoded;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		internal Texture2D() { }
		internal override Object CloneAsset()
		{
			var t = (Texture2D)base.CloneAsset();
			t.pixels = (Color[])pixels?.Clone();
			return t;
		}

		// keeps the image bytes; a PNG's size is read from its header
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			encoded = (byte[])data.Clone();
			// Only a PNG header changes the size here, and any other non-empty bytes still give
			// true with the old size kept. Unity decodes PNG and JPG data into pixels, resizes the
			// texture to the image, and returns false for data it cannot read.
			if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
				pixels = null;
			}
			return true;
		}
	}

	public class Font : Object
	{
		public Material material { get; set; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		int[][] subs = { new int[0] };
		public int subMeshCount { get => subs.Length; set { int n = subs.Length; Array.Resize(ref subs, Math.Max(1, value)); for (int i = n; i < subs.Length; i++) subs[i] = new int[0]; } }
		public void SetTriangles(int[] tris, int submesh) { if (submesh >= 0 && submesh < subs.Length) subs[submesh] = tris ?? new int[0]; }
		public Bounds bounds { get; set; }
		public Mesh() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Reading mesh here gives the shared mesh itself, creating one if none is set. Unity's
		/// MeshFilter.mesh first replaces a shared mesh with a copy owned by this filter, as
		/// material does for renderers.
		/// </summary>
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[NonSerialized] bool ownMaterials;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		/// <summary>
		/// True here whenever the renderer is enabled and its object active. Unity's isVisible is
		/// true only while some camera renders the object.
		/// </summary>
		public bool isVisible => m_Enabled && gameObject.activeInHierarchy;

		public Material sharedMaterial
		{
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); ownMaterials = false; } }
		// as in Unity, reading .material gives this renderer its own copy of the shared material
		public Material material
		{
			get { OwnMaterials(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		void OwnMaterials()
		{
			if (ownMaterials) return;
			ownMaterials = true;
			if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Default")) };
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
		}
		public Bounds bounds
		{
			get
			{
				Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
				Bounds local = m != null && m.vertices.Length > 0 ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
				var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 e = local.extents;
					b.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				}
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] positions = new Vector3[0];
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f;
		public int positionCount { get => positions.Length; set => Array.Resize(ref positions, Math.Max(0, value)); }
		public void SetVertexCount(int count) => positionCount = count;
		public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < positions.Length) positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public enum TextAnchor { UpperLeft, MiddleCenter = 4 }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public TextAnchor anchor = TextAnchor.UpperLeft;
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		public int fontSize;
		public Font font;
	}

	// immediate-mode GUI: never drawn; a button is pressed when the mouse button (finger 0) is released over its
	// rectangle (GUI coordinates: pixels from the top left)
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void Box(Rect position, Texture image, GUIStyle style) { }
		public static bool Button(Rect position, string text) => Pressed(position);
		static bool Pressed(Rect r) => Input.GetMouseButtonUp(0) && r.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		public static void Label(Rect position, string text) { }
	}
}
