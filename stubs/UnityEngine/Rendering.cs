/*
 * Stand-in for Unity's rendering side: Camera (orthographic maths), Renderer/MeshRenderer with
 * their materials, Mesh/MeshFilter with real vertices and bounds, Material, Shader, Texture2D with
 * real pixels (PNG through StbImageSharp), TextMesh, Light. Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		public CameraType cameraType = CameraType.Game;

		public static Camera main
		{
			get
			{
				foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }
		/// <summary>
		/// Setting the aspect is ignored, unlike Unity, which keeps the set value until
		/// ResetAspect.
		/// </summary>
		public float aspect { get { return pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } set { } }
		public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
		public Rect pixelRect { get { return new Rect(0, 0, pixelWidth, pixelHeight); } }

		// Camera space: the camera's transform without scale; screen y grows upwards as in Unity.
		Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 FromView(Vector3 view) { return transform.position + transform.rotation * view; }
		float HalfHeightAt(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var v = ToView(p);
			float hh = HalfHeightAt(v.z), hw = hh * aspect;
			return new Vector3((v.x / hw + 1) * 0.5f * pixelWidth, (v.y / hh + 1) * 0.5f * pixelHeight, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float hh = HalfHeightAt(s.z), hw = hh * aspect;
			return FromView(new Vector3((s.x / pixelWidth * 2 - 1) * hw, (s.y / pixelHeight * 2 - 1) * hh, s.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z)); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward);
			var far = ScreenToWorldPoint(new Vector3(s.x, s.y, 1));
			return new Ray(transform.position, far - transform.position);
		}
		public Ray ViewportPointToRay(Vector3 v) { return ScreenPointToRay(ViewportToScreenPoint(v)); }
		public void Render() { }
		public void ResetAspect() { }
	}
	public enum CameraType { Game = 1, SceneView = 2, Preview = 4, VR = 8, Reflection = 16 }
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Renderer : Component
	{
		bool _enabled = true;
		internal Material[] mats = new Material[0];
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int sortingLayerID;
		public bool receiveShadows;
		public Rendering.ShadowCastingMode shadowCastingMode;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; if (value != null) value.shared = true; }
		}
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
		// As in Unity, reading material gives this renderer its own copy first.
		public Material material
		{
			get
			{
				if (mats.Length == 0) mats = new Material[] { new Material((Shader)null) };
				if (mats[0] != null && mats[0].shared) { mats[0] = (Material)mats[0].CloneObject(); mats[0].shared = false; }
				return mats[0];
			}
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < mats.Length; i++) if (mats[i] != null && mats[i].shared) { mats[i] = (Material)mats[i].CloneObject(); mats[i].shared = false; } return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}
		internal virtual Mesh RenderMesh { get { var mf = GetComponent<MeshFilter>(); return mf != null ? mf.sharedMesh : null; } }
		public Bounds bounds
		{
			get
			{
				var mesh = RenderMesh;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				return WorldBounds(mesh.bounds, transform.localToWorldMatrix);
			}
		}
		internal static Bounds WorldBounds(Bounds local, Matrix4x4 m)
		{
			var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
			var mn = local.min; var mx = local.max;
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z)));
			return b;
		}
		/// <summary>
		/// The block is ignored, and GetPropertyBlock leaves the given block unchanged, unlike
		/// Unity, which applies and copies the values.
		/// </summary>
		public void SetPropertyBlock(MaterialPropertyBlock block) { }
		public void GetPropertyBlock(MaterialPropertyBlock block) { }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		internal override Mesh RenderMesh { get { return sharedMesh; } }
	}
	public class LineRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh
		{
			get { if (sharedMesh != null && sharedMesh.shared) { sharedMesh = (Mesh)sharedMesh.CloneObject(); sharedMesh.shared = false; } return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class MaterialPropertyBlock
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetColor(string name, Color c) { values[name] = c; }
		public void SetFloat(string name, float f) { values[name] = f; }
		public void SetTexture(string name, Texture t) { values[name] = t; }
		public void SetVector(string name, Vector4 v) { values[name] = v; }
		public float GetFloat(string name) { return values.TryGetValue(name, out var v) && v is float f ? f : 0; }
		public Vector4 GetVector(string name) { return values.TryGetValue(name, out var v) && v is Vector4 f ? f : Vector4.zero; }
		public Texture GetTexture(string name) { return values.TryGetValue(name, out var v) ? v as Texture : null; }
		public Color GetColor(string name) { return values.TryGetValue(name, out var v) && v is Color c ? c : Color.clear; }
		public Color GetColor(int id) { return GetColor(Shader.IDToName(id)); }
		public bool isEmpty { get { return values.Count == 0; } }
		public void SetFloat(int id, float f) { SetFloat(Shader.IDToName(id), f); }
		public void SetColor(int id, Color c) { SetColor(Shader.IDToName(id), c); }
		public void SetVector(int id, Vector4 v) { SetVector(Shader.IDToName(id), v); }
		public void SetTexture(int id, Texture t) { SetTexture(Shader.IDToName(id), t); }
		public float GetFloat(int id) { return GetFloat(Shader.IDToName(id)); }
		public Vector4 GetVector(int id) { return GetVector(Shader.IDToName(id)); }
		public Texture GetTexture(int id) { return GetTexture(Shader.IDToName(id)); }
		public void Clear() { values.Clear(); }
	}

	public class Shader : Object
	{
		static readonly List<string> ids = new List<string>();
		public Shader() { }
		/// <summary>
		/// Any name gives a new shader, unlike Unity, which returns null when no shader has that
		/// name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { int i = ids.IndexOf(name); if (i < 0) { ids.Add(name); i = ids.Count - 1; } return i; }
		internal static string IDToName(int id) { return id >= 0 && id < ids.Count ? ids[id] : id.ToString(); }
		static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();
		public static void SetGlobalVector(string name, Vector4 v) { globalVectors[name] = v; }
		public static void SetGlobalVector(int id, Vector4 v) { SetGlobalVector(IDToName(id), v); }
		public static Vector4 GetGlobalVector(string name) { return globalVectors.TryGetValue(name, out var v) ? v : Vector4.zero; }
		/// <summary>
		/// These global values are dropped, unlike Unity, which keeps them for every shader.
		/// </summary>
		public static void SetGlobalFloat(string name, float v) { }
		public static void SetGlobalColor(string name, Color v) { }
		public static void SetGlobalTexture(string name, Texture v) { }
		/// <summary>
		/// Always true here, and renderQueue is always 2000, unlike Unity, where both depend on the
		/// shader.
		/// </summary>
		public bool isSupported { get { return true; } }
		public int renderQueue { get { return 2000; } }
	}

	public class Material : Object
	{
		internal bool shared;
		public Shader shader;
		public int renderQueue = -1;
		public string[] shaderKeywords = new string[0];
		// Property values by name; the main texture and colour are "_MainTex" and "_Color".
		internal Dictionary<string, object> props = new Dictionary<string, object>();

		public Material() { name = "Material"; }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); renderQueue = source.renderQueue; }
		internal override Object CloneObject()
		{
			var m = (Material)base.CloneObject();
			m.props = new Dictionary<string, object>(props);
			return m;
		}

		T Get<T>(string n, T def) { return props.TryGetValue(n, out var v) && v is T t ? t : def; }
		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { props["_MainTex"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_S", Vector2.one); } set { props["_MainTex_ST_S"] = value; } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_O", Vector2.zero); } set { props["_MainTex_ST_O"] = value; } }
		public Color color { get { return Get("_Color", Color.white); } set { props["_Color"] = value; } }
		// The JSON form of a material in prefabs: {"texture": "path", "color": {...}, "shaderName": "Unlit/Texture"}.
		[SerializeField] Texture texture { set { mainTexture = value; } get { return mainTexture; } }
		[SerializeField] string shaderName { set { shader = Shader.Find(value); } get { return shader != null ? shader.name : null; } }

		// The shaders the game names, by the properties they declare; others (and the default) have a colour too.
		static readonly Dictionary<string, string[]> shaderProps = new Dictionary<string, string[]>
		{
			{ "Unlit/Texture", new[] { "_MainTex" } },
			{ "Unlit/Transparent", new[] { "_MainTex" } },
			{ "Unlit/AndroidTransparentMorgan", new[] { "_MainTex", "_Color", "_AlphaMap" } },
			{ "Unlit/AndroidTransparentCaltavel", new[] { "_MainTex", "_Color", "_AlphaMap" } },
		};
		public bool HasProperty(string n)
		{
			string[] declared;
			if (shader != null && shader.name != null && shaderProps.TryGetValue(shader.name, out declared)) return Array.IndexOf(declared, n) >= 0;
			return n == "_MainTex" || n == "_Color" || props.ContainsKey(n);
		}
		public bool HasProperty(int id) { return HasProperty(Shader.IDToName(id)); }
		public void SetColor(string n, Color c) { props[n] = c; }
		public void SetColor(int id, Color c) { props[Shader.IDToName(id)] = c; }
		public Color GetColor(string n) { return Get(n, n == "_Color" || n == "_TintColor" ? Color.white : Color.clear); }
		public Color GetColor(int id) { return GetColor(Shader.IDToName(id)); }
		public void SetFloat(string n, float f) { props[n] = f; }
		public void SetFloat(int id, float f) { props[Shader.IDToName(id)] = f; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public float GetFloat(int id) { return GetFloat(Shader.IDToName(id)); }
		public void SetInt(string n, int v) { props[n] = (float)v; }
		public int GetInt(string n) { return (int)Get(n, 0f); }
		public void SetInt(int id, int v) { SetInt(Shader.IDToName(id), v); }
		public int GetInt(int id) { return GetInt(Shader.IDToName(id)); }
		public void SetVector(string n, Vector4 v) { props[n] = v; }
		public void SetVector(int id, Vector4 v) { props[Shader.IDToName(id)] = v; }
		public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
		public Vector4 GetVector(int id) { return GetVector(Shader.IDToName(id)); }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public void SetTexture(int id, Texture t) { props[Shader.IDToName(id)] = t; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public Texture GetTexture(int id) { return GetTexture(Shader.IDToName(id)); }
		public void SetTextureScale(string n, Vector2 s) { if (n == "_MainTex") mainTextureScale = s; }
		public void SetTextureOffset(string n, Vector2 o) { if (n == "_MainTex") mainTextureOffset = o; }
		/// <summary>
		/// Keywords are not recorded and shaderKeywords stays unchanged, unlike Unity.
		/// </summary>
		public void EnableKeyword(string k) { }
		public void DisableKeyword(string k) { }
		public bool SetPass(int pass) { return true; }
		public void CopyPropertiesFromMaterial(Material m) { props = new Dictionary<string, object>(m.props); }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC_RGB4_3DS = 60, ETC2_RGBA8 = 47 }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; }
		public float mipMapBias { get; set; }
		public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		public TextureFormat format { get; private set; }
		public int mipmapCount { get { return 1; } }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color32[Math.Max(0, width * height)];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 255, 255, 255);
		}
		static Texture2D white, black;
		public static Texture2D whiteTexture { get { return white ?? (white = new Texture2D(4, 4) { name = "white" }); } }
		public static Texture2D blackTexture
		{
			get
			{
				if (black == null) { black = new Texture2D(4, 4) { name = "black" }; black.SetPixels32(Enumerable.Repeat(new Color32(0, 0, 0, 255), 16).ToArray()); }
				return black;
			}
		}

		internal override Object CloneObject() { var t = (Texture2D)base.CloneObject(); t.pixels = (Color32[])pixels.Clone(); return t; }

		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}
		/// <summary>
		/// The nearest pixel is returned without blending, unlike Unity, which interpolates the
		/// four pixels around the point.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) { return GetPixel(Mathf.FloorToInt(u * width), Mathf.FloorToInt(v * height)); }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() { return pixels.Select(p => (Color)p).ToArray(); }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			var r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
			return r;
		}
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { pixels = colors.Select(c => (Color32)c).ToArray(); }
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
		}
		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
		public void SetPixels32(int x, int y, int w, int h, Color32[] colors)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; return true; }
		public bool Resize(int w, int h, TextureFormat f, bool mip) { format = f; return Resize(w, h); }
		public void Compress(bool highQuality) { }
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, false); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			// Nothing is drawn: the screen reads as black.
			for (int j = 0; j < (int)source.height; j++) for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
		}

		/// <summary>Decodes a PNG or JPEG (rows bottom-up, as Unity keeps them).</summary>
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			StbImageSharp.ImageResult img;
			try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { Resize(8, 8); for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 0, 255, 255); return false; }
			width = img.Width; height = img.Height;
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int s = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
				}
			return true;
		}
		/// <summary>
		/// Always fails and leaves the pixels unchanged, unlike Unity, which loads the raw data.
		/// </summary>
		public bool LoadRawTextureData(byte[] data) { return false; }
		public byte[] EncodeToPNG()
		{
			var data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					var p = pixels[y * width + x]; int d = ((height - 1 - y) * width + x) * 4;
					data[d] = p.r; data[d + 1] = p.g; data[d + 2] = p.b; data[d + 3] = p.a;
				}
			using (var ms = new System.IO.MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
		/// <summary>
		/// PNG bytes are returned, unlike Unity, which encodes a JPEG.
		/// </summary>
		public byte[] EncodeToJPG() { return EncodeToPNG(); }
	}

	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7 }
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depth) { return new RenderTexture(width, height, depth); }
		public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) { return new RenderTexture(width, height, depth); }
		/// <summary>
		/// Create and IsCreated always give true and nothing is allocated or released, unlike
		/// Unity.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture t) { }
		public bool Create() { return true; }
		public void Release() { }
		public bool IsCreated() { return true; }
		public bool isPowerOfTwo { get; set; }
	}

	public struct BoneWeight { public int boneIndex0, boneIndex1, boneIndex2, boneIndex3; public float weight0, weight1, weight2, weight3; }
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public class Mesh : Object
	{
		internal bool shared;
		Vector3[] _vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0], uv2 = new Vector2[0], uv3 = new Vector2[0], uv4 = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public int[] triangles = new int[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public Bounds bounds;
		public Mesh() { name = ""; }
		internal override Object CloneObject()
		{
			var m = (Mesh)base.CloneObject();
			m._vertices = (Vector3[])_vertices.Clone(); m.uv = (Vector2[])uv.Clone(); m.triangles = (int[])triangles.Clone();
			return m;
		}
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public int vertexCount { get { return _vertices.Length; } }
		public int subMeshCount { get; set; } = 1;
		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(_vertices[0], Vector3.zero);
			foreach (var v in _vertices) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>
		/// Every normal is set to Vector3.back, unlike Unity, which computes them from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { normals = Enumerable.Repeat(Vector3.back, _vertices.Length).ToArray(); }
		public void RecalculateTangents() { }
		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout) { _vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; normals = new Vector3[0]; colors = new Color[0]; colors32 = new Color32[0]; bounds = new Bounds(); }
		/// <summary>
		/// The topology and submesh are ignored, so all indices end up as the one triangle list,
		/// and GetTopology always reports Triangles.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh) { triangles = (int[])indices.Clone(); }
		public int[] GetIndices(int submesh) { return (int[])triangles.Clone(); }
		public MeshTopology GetTopology(int submesh) { return MeshTopology.Triangles; }
		public void SetTriangles(int[] t, int submesh) { triangles = (int[])t.Clone(); }
		public int[] GetTriangles(int submesh) { return (int[])triangles.Clone(); }
		public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
		public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) uv = v.ToArray(); }
		public void MarkDynamic() { }
		public void Optimize() { }
		public void UploadMeshData(bool markNoLongerReadable) { }
		/// <summary>A 1x1 quad centred on the origin in the XY plane.</summary>
		internal static Mesh Quad()
		{
			var m = new Mesh { name = "Quad" };
			m.vertices = new[] { new Vector3(-0.5f, -0.5f), new Vector3(0.5f, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, 0.5f) };
			m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
			m.triangles = new[] { 0, 2, 1, 2, 3, 1 };
			return m;
		}
		// The JSON form of a mesh in prefabs: {"size": [w, h]} makes a rectangle of that size centred on the origin.
		[SerializeField] float[] size { set { var q = Quad(); vertices = q.vertices.Select(v => new Vector3(v.x * value[0], v.y * value[1], 0)).ToArray(); uv = q.uv; triangles = q.triangles; } get { return new[] { bounds.size.x, bounds.size.y }; } }
	}

	public enum LightType { Spot, Directional, Point, Area }
	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1, range = 10, spotAngle = 30;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public class Font : Object { public Material material; }
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1, lineSpacing = 1, offsetZ;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public FontStyle fontStyle;
		public Font font;
		public bool richText = true;
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Bounds bounds;
		/// <summary>
		/// The pivot is ignored and the bounds are always centred on the origin, unlike Unity,
		/// where the pivot shifts them.
		/// </summary>
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { return new Sprite { texture = t, rect = r, bounds = new Bounds(Vector3.zero, new Vector3(r.width / 100f, r.height / 100f)) }; }
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) { return new Sprite { texture = t, rect = r, bounds = new Bounds(Vector3.zero, new Vector3(r.width / ppu, r.height / ppu)) }; }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
	public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}
