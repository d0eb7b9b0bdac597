/*
 * Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
 * Behaviour, MonoBehaviour, ScriptableObject). Plain C#, with the Unity semantics the game relies
 * on: destroyed objects equal null, Awake/OnEnable on AddComponent, deep-copy Instantiate,
 * end-of-frame Destroy, DontDestroyOnLoad. The frame loop is in Host.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		// As in Unity, objects made at run time have negative ids and loaded assets positive ones.
		static int lastId;
		int id = --lastId;
		internal void MarkAsset() { id = -id; }
		internal bool destroyed;
		string _name;
		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return id; }
		internal virtual Object CloneObject() { var c = (Object)MemberwiseClone(); c.id = --lastId; c.destroyed = false; return c; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Host.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored here, so assets are destroyed like any other
		/// object; Unity refuses to destroy assets unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!Alive(obj)) return;
			Host.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, position, rotation, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, false, t => { t.position = position; t.rotation = rotation; });
		}
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null); }
		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, instantiateInWorldSpace, null);
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Host.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		bool _active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = Host.BuildingAsset;
			transform = new Transform();
			transform.Attach(this);
			this.components.Add(transform);
			if (!isAsset) Host.AddRoot(this);
			foreach (var t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return !destroyed && _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		/// <summary>
		/// The scene is always the active scene in this stub; Unity returns the scene the object
		/// actually belongs to, which can differ when several scenes are loaded or the object was
		/// marked DontDestroyOnLoad.
		/// </summary>
		public Scene scene { get { return SceneManager.GetActiveScene(); } }

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			if (isAsset) return;
			bool now = activeInHierarchy;
			if (was && !now) Host.Deactivated(this);
			else if (!was && now) Host.Activated(this);
		}

		/// <summary>
		/// A plain string comparison is used here, so a tag that is not defined just gives false in
		/// this stub, unlike Unity, which reports an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponent(type, true); }
		internal Component AddComponent(Type type, bool awake)
		{
			if (type == typeof(Transform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			Serialization.FillSerializableFields(c);
			components.Add(c);
			if (!isAsset && activeInHierarchy && awake) Host.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => Alive(c) && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => Alive(c) && (c.GetType().Name == type || c.GetType().FullName == type)); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => Alive(c) && type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform) Collect(child.gameObject, type, includeInactive, list);
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		/// <summary>
		/// The includeInactive argument is ignored in this stub, so components on inactive parents
		/// are always returned; in Unity, false skips components on inactive GameObjects.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (var c in components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !Alive(c)) continue;
				found |= Host.Call(mb, methodName, value);
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// The options argument is ignored in this stub, and each object on the path is sent the
		/// message with DontRequireReceiver, so no error is ever logged when nothing receives it;
		/// Unity logs an error under RequireReceiver when no receiver is found.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (var t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		/// <summary>
		/// Each object is sent the message with DontRequireReceiver, and options only passes down
		/// to the children, so RequireReceiver never logs an error in this stub; Unity logs one
		/// when nothing in the hierarchy receives the message.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.Cast<Transform>().ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, options);
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				var parts = name.Trim('/').Split(new[] { '/' }, 2);
				foreach (var root in Host.Roots())
				{
					if (root.name != parts[0] || !root.activeInHierarchy) continue;
					var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				if (rooted) return null;
				foreach (var go in Host.AllObjects())
				{
					if (!go.activeInHierarchy || go.name != parts[0]) continue;
					var t = go.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Host.AllObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Host.AllObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
		/// <summary>
		/// Every primitive type gets the same quad mesh and a BoxCollider in this stub, whereas
		/// Unity gives each type its own shape's mesh and a collider that matches it.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = Mesh.Quad();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		GameObject _gameObject;
		internal void Attach(GameObject go) { _gameObject = go; }
		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject?.transform; } }
		public override string name { get { return _gameObject?.name; } set { if (_gameObject != null) _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public bool CompareTag(string t) { return _gameObject.CompareTag(t); }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, null, options); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool awoken, started, enabledCalled;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (gameObject != null && !gameObject.isAsset && awoken && gameObject.activeInHierarchy)
				{
					if (value) Host.Enable(this); else Host.Disable(this);
				}
			}
		}
		internal void SetEnabledSilently(bool value) { _enabled = value; }
		public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Host.FindMethod(GetType(), methodName);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			var c = StartCoroutine(routine);
			if (c != null) c.methodName = methodName;
			return c;
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.Root == routine); }
		public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }
		public bool IsInvoking() { return Host.IsInvoking(this, null); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.FillSerializableFields(so);
			Host.Call(so, "Awake", null);
			Host.Call(so, "OnEnable", null);
			return so;
		}
	}
}
