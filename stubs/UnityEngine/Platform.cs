/*
 * Stand-in for the rest of the Unity engine the game calls: physics hit tests on colliders,
 * audio, animation and particles (simulated by time, nothing heard or drawn), Input (set by the
 * player), Screen, Application, SystemInfo, PlayerPrefs (a JSON file), Debug, Resources (files
 * under Assets/Resources/), GL/GUI no-ops and the attributes. OS, store and URL calls print one
 * line each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	// ---- physics ----
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody>() : null; } }
	}
	public struct RaycastHit2D
	{
		public Vector2 point, normal;
		public float distance;
		public Collider2D collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material, sharedMaterial;
		internal virtual Bounds LocalBox { get { return new Bounds(); } }
		public Bounds bounds { get { return Renderer.WorldBounds(LocalBox, transform.localToWorldMatrix); } }
		/// <summary>A ray against the collider's box in its own space, distance in world units.</summary>
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			var inv = transform.worldToLocalMatrix;
			var o = inv.MultiplyPoint3x4(ray.origin);
			var d = inv.MultiplyVector(ray.direction);
			var box = LocalBox;
			if (box.size.z == 0) box.extents = new Vector3(box.extents.x, box.extents.y, 1e-4f);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = box.min[i], hi = box.max[i];
				if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) return false; continue; }
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
				tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0) return false;
			var local = o + d * Mathf.Max(tmin, 0);
			var world = transform.TransformPoint(local);
			float dist = Vector3.Distance(ray.origin, world);
			if (dist > maxDistance) return false;
			// The normal is the reversed ray direction, unlike Unity, which gives the surface
			// normal at the hit point.
			hit = new RaycastHit { point = world, distance = dist, collider = this, normal = -ray.direction };
			return true;
		}
		public Vector3 ClosestPoint(Vector3 p) { return bounds.ClosestPoint(p); }
	}
	public class PhysicMaterial : Object { }
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2; } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// The sphere is hit as its bounding cube in this stub, unlike Unity, which tests the
		/// sphere itself.
		/// </summary>
		internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2); } }
	}
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		/// <summary>
		/// A mesh collider is hit as the box of the mesh bounds, unlike Unity, which tests the mesh
		/// triangles.
		/// </summary>
		internal override Bounds LocalBox { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); } }
	}
	public class Rigidbody : Component { public bool isKinematic, useGravity = true; public Vector3 velocity; }
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal virtual Bounds LocalBox { get { return new Bounds(); } }
		public Bounds bounds { get { return Renderer.WorldBounds(LocalBox, transform.localToWorldMatrix); } }
		public bool OverlapPoint(Vector2 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Bounds LocalBox { get { return new Bounds(offset, new Vector3(size.x, size.y, 0)); } }
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Bounds LocalBox { get { return new Bounds(offset, new Vector3(radius * 2, radius * 2, 0)); } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			var all = RaycastAll(ray, maxDistance, layerMask);
			hit = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, maxDistance); }
		/// <summary>Every enabled collider of an active object that the ray meets, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (var go in Host.AllObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (var c in go.GetComponents<Collider>())
				{
					RaycastHit h;
					if (c.enabled && c.Raycast(ray, out h, maxDistance)) hits.Add(h);
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
	public static class Physics2D
	{
		public static RaycastHit2D GetRayIntersection(Ray ray) { return GetRayIntersection(ray, Mathf.Infinity, -5); }
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance) { return GetRayIntersection(ray, distance, -5); }
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
		{
			foreach (var go in Host.AllObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (var c in go.GetComponents<Collider2D>())
				{
					if (!c.enabled || Mathf.Abs(ray.direction.z) < 1e-6f) continue;
					float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
					var p = ray.GetPoint(t);
					// The first collider found in object order is returned, not the nearest along
					// the ray as in Unity.
					if (t >= 0 && t <= distance && c.OverlapPoint(p)) return new RaycastHit2D { collider = c, point = p, distance = t };
				}
			}
			return new RaycastHit2D();
		}
	}

	// ---- audio ----
	public class AudioClip : Object
	{
		public float length { get; internal set; }
		public int samples { get; internal set; }
		public int frequency { get; internal set; } = 44100;
		public int channels { get; internal set; } = 1;
		internal string path;
		/// <summary>Reads a WAV file's header for its real length.</summary>
		internal static AudioClip FromWav(byte[] data, string name, string path)
		{
			var clip = new AudioClip { name = name, path = path };
			try
			{
				int ch = BitConverter.ToInt16(data, 22), rate = BitConverter.ToInt32(data, 24), bits = BitConverter.ToInt16(data, 34);
				int pos = 12, size = 0;
				while (pos + 8 <= data.Length)
				{
					string id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
					int len = BitConverter.ToInt32(data, pos + 4);
					if (id == "data") { size = Math.Min(len, data.Length - pos - 8); break; }
					pos += 8 + len + (len & 1);
				}
				clip.channels = ch; clip.frequency = rate;
				clip.samples = size / Math.Max(1, ch * bits / 8);
				clip.length = (float)clip.samples / rate;
			}
			catch (Exception) { clip.length = 0; }
			return clip;
		}
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, time;
		public bool loop, mute, playOnAwake = true, ignoreListenerPause, ignoreListenerVolume, bypassEffects;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		public float minDistance = 1, maxDistance = 500;
		public float spatialBlend, panStereo;
		float startedAt = -1;
		bool paused;
		void Awake() { if (playOnAwake && clip != null) Play(); }
		public bool isPlaying
		{
			get
			{
				if (startedAt < 0 || paused || clip == null) return false;
				return loop || Time.time - startedAt < clip.length / Mathf.Max(pitch, 0.01f);
			}
		}
		public void Play() { Play(0); }
		/// <summary>
		/// The delay argument is ignored, unlike Unity, which starts the clip after that many
		/// samples.
		/// </summary>
		public void Play(ulong delay)
		{
			if (clip == null) return;
			startedAt = Time.time; paused = false;
			Host.Print("audio: play " + (clip.path ?? clip.name) + (loop ? " (loop)" : "") + (volume != 1 ? " volume " + volume.ToString("0.##") : ""));
		}
		public void PlayDelayed(float delay) { Play(); startedAt += delay; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		/// <summary>
		/// The volume scale is ignored, and the one-shot clip does not make isPlaying true as it
		/// would in Unity.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Host.Print("audio: play " + (c.path ?? c.name)); }
		public void Stop() { if (startedAt >= 0 && clip != null) Host.Print("audio: stop " + (clip.path ?? clip.name)); startedAt = -1; }
		public void Pause() { if (isPlaying) Host.Print("audio: pause " + (clip.path ?? clip.name)); paused = true; }
		public void UnPause() { paused = false; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 p) { if (c != null) Host.Print("audio: play " + (c.path ?? c.name)); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 p, float v) { PlayClipAtPoint(c, p); }
	}
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	// ---- animation ----
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public class AnimationClip : Object
	{
		public float length = 1;
		public float frameRate = 30;
		public WrapMode wrapMode;
		public AnimationEvent[] events = new AnimationEvent[0];
		public bool legacy = true;
		public void AddEvent(AnimationEvent e) { events = events.Concat(new[] { e }).ToArray(); }
	}
	public class AnimationState
	{
		internal Animation owner;
		internal float startedAt = -1, baseTime;
		public AnimationClip clip;
		public string name;
		public float speed = 1, weight = 1;
		public bool enabled;
		public WrapMode wrapMode;
		public int layer;
		public float length { get { return clip != null ? clip.length : 0; } }
		// The time a play started from, moving at speed (backwards when negative) while playing.
		public float time
		{
			get { return startedAt < 0 ? baseTime : baseTime + (Time.time - startedAt) * speed; }
			set { baseTime = value; if (startedAt >= 0) startedAt = Time.time; }
		}
		public float normalizedTime { get { return length > 0 ? time / length : 1; } set { time = value * length; } }
		internal bool Looping
		{
			get { var w = wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Once; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; }
		}
		internal bool Playing { get { return startedAt >= 0 && (Looping || (speed >= 0 ? time < length : time > 0)); } }
		internal void Stop() { startedAt = -1; baseTime = 0; }
	}
	/// <summary>Legacy Animation: clips play for their length by simulated time; nothing moves.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		void Awake() { if (playAutomatically && (clip ?? clips.FirstOrDefault()) != null) Play(); }
		void Update()
		{
			foreach (var s in states.Values)
				if (s.startedAt >= 0 && !s.Playing) s.Stop();
		}
		IEnumerable<AnimationState> All()
		{
			foreach (var c in clips.Concat(new[] { clip }).Where(c => c != null)) if (!states.ContainsKey(c.name)) states[c.name] = new AnimationState { owner = this, clip = c, name = c.name };
			return states.Values.ToList();
		}
		public AnimationState this[string name] { get { return All().FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return All().GetEnumerator(); }
		public int GetClipCount() { return All().Count(); }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }
		public void AddClip(AnimationClip c, string name) { c.name = name; clips = clips.Concat(new[] { c }).ToArray(); }
		public bool isPlaying { get { return All().Any(s => s.Playing); } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.Playing; }
		public bool Play() { return Play((clip ?? clips.FirstOrDefault())?.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			var s = this[name];
			if (s == null) return false;
			foreach (var o in All()) if (o != s) o.Stop();
			if (!s.Playing) { if (s.startedAt >= 0) s.Stop(); s.startedAt = Time.time; }
			Host.Print("animation: " + gameObject.name + " plays " + name);
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		/// <summary>
		/// The fade length is ignored: the clip switches at once, unlike Unity, which blends over
		/// that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public AnimationState PlayQueued(string name) { Play(name); return this[name]; }
		public void Stop() { foreach (var s in All()) s.Stop(); }
		public void Stop(string name) { var s = this[name]; if (s != null) s.Stop(); }
		public void Rewind() { foreach (var s in All()) s.time = 0; }
		public void Sample() { }
	}
	public sealed class AnimationEvent
	{
		public string functionName = "", stringParameter = "";
		public float floatParameter, time;
		public int intParameter;
		public Object objectReferenceParameter;
		public AnimationState animationState;
	}
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length { get { return keys.Length; } }
		public Keyframe this[int i] { get { return keys[i]; } }
		public int AddKey(float time, float value) { keys = keys.Concat(new[] { new Keyframe(time, value) }).OrderBy(k => k.time).ToArray(); return Array.FindIndex(keys, k => k.time == time); }
		/// <summary>Piecewise-linear between the keys, clamped at both ends.</summary>
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time)
				{
					float span = keys[i].time - keys[i - 1].time;
					// Keys are joined by straight lines and their tangents are ignored, unlike
					// Unity, which interpolates with them.
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, span <= 0 ? 1 : (t - keys[i - 1].time) / span);
				}
			return keys[keys.Length - 1].value;
		}
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
		/// <summary>
		/// This gives a straight line, unlike Unity, which eases in and out at both ends.
		/// </summary>
		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return Linear(t0, v0, t1, v1); }
	}
	/// <summary>The controller's states in order: the current one is the first whose bool conditions all hold.</summary>
	public class RuntimeAnimatorController : Object
	{
		public List<State> states = new List<State>();
		[Serializable] public class State { public string name; public Dictionary<string, bool> when = new Dictionary<string, bool>(); }
	}
	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime, length;
		public bool loop;
		public bool IsName(string n) { return name == n || "Base Layer." + name == n; }
	}
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		/// <summary>
		/// The trigger is printed but not stored, so no state reads it, unlike Unity.
		/// </summary>
		public void SetTrigger(string name) { Host.Print("animator: " + gameObject.name + " trigger " + name); }
		public void ResetTrigger(string name) { }
		public void SetBool(string name, bool v)
		{
			if (!parameters.TryGetValue(name, out var was) || (bool)was != v) Host.Print("animator: " + gameObject.name + " " + name + "=" + v);
			parameters[name] = v;
		}
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
		public void SetInteger(string name, int v) { parameters[name] = v; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) ? (int)v : 0; }
		public void SetFloat(string name, float v) { parameters[name] = v; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0; }
		public void Play(string state) { this.state = state; Host.Print("animator: " + gameObject.name + " plays " + state); }
		public void Play(string state, int layer) { Play(state); }
		public void Rebind() { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			var current = runtimeAnimatorController?.states.FirstOrDefault(s => s.when.All(c => GetBool(c.Key) == c.Value));
			// normalizedTime is always 1 and length is 0, unlike Unity, which reports how far the
			// state has played.
			return new AnimatorStateInfo { name = current?.name ?? state, normalizedTime = 1 };
		}
		string state = "";
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1, startLifetime = 5, startSpeed = 5, duration = 5, playbackSpeed = 1;
		public Color startColor = Color.white;
		public bool loop = true, playOnAwake = true;
		public int maxParticles = 1000;
		public bool enableEmission = true;
		bool playing;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		/// <summary>
		/// Always 0 here, since no particles are simulated, unlike Unity.
		/// </summary>
		public int particleCount { get { return 0; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; }
		/// <summary>
		/// Pausing clears the playing flag, so isStopped turns true, unlike Unity, where a paused
		/// system is not stopped.
		/// </summary>
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		/// <summary>
		/// No particles are emitted, unlike Unity.
		/// </summary>
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public bool IsAlive() { return playing; }
		public bool IsAlive(bool withChildren) { return playing; }
	}
	public class ParticleSystemRenderer : Renderer { }
	/// <summary>The legacy particle emitter.</summary>
	public class ParticleEmitter : Behaviour { public bool emit = true; public float minSize, maxSize; }
	public sealed class Event
	{
		public static Event current { get; set; }
		public bool used { get; private set; }
		public void Use() { used = true; }
	}
	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
		public static int GetMask(params string[] layers) { int m = 0; foreach (var l in layers) { int i = NameToLayer(l); if (i >= 0) m |= 1 << i; } return m; }
	}

	// ---- the old GUI layer ----
	public class GUIElement : Behaviour { }
	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = Color.gray;
		public Rect pixelInset;
		public Rect GetScreenRect() { return pixelInset; }
		public bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
	}
	public class GUIText : GUIElement { public string text = ""; }
	public class GUIContent
	{
		public string text = "", tooltip = "";
		public Texture image;
		public static GUIContent none { get { return new GUIContent(); } }
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image) { this.image = image; }
	}
	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { if (other != null) { fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap; } }
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
		/// <summary>
		/// The size is guessed as 0.6 of the font size (at least 12) per character, unlike Unity,
		/// which measures the glyphs of the font.
		/// </summary>
		public Vector2 CalcSize(GUIContent c) { return new Vector2((c.text ?? "").Length * Math.Max(fontSize, 12) * 0.6f, Math.Max(fontSize, 12)); }
	}
	public static class GL
	{
		public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix() { }
		public static void LoadPixelMatrix(float l, float r, float b, float t) { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void TexCoord2(float x, float y) { }
		public static void MultiTexCoord2(int unit, float x, float y) { }
		public static void Color(Color c) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
		public static void Flush() { }
	}
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void DrawTexture(Rect r, Texture t) { }
	}

	// ---- attributes ----
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type t) { m_Type0 = t; } public RequireComponent(Type t, Type t2) { m_Type0 = t; } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
