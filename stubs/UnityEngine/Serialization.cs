/*
 * Stand-in for Unity's serializer: which fields are serialized (public ones not [NonSerialized],
 * and [SerializeField] ones), filling null [Serializable] fields, Instantiate's deep copy with
 * references inside the copied hierarchy remapped, JsonUtility, and the plain JSON form of
 * prefabs (.prefab) and ScriptableObject assets (.asset) that Resources reads (see README).
 * JSON work is handed on to Newtonsoft.Json.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Serialization
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Fields Unity would serialize on this type and its bases (below the engine's own base classes).</summary>
		public static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (var f in t.GetFields(All))
					if (IsSerialized(f)) list.Add(f);
			return list;
		}
		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || f.Name.Contains("<") || f.IsDefined(typeof(FullInspector.NotSerializedAttribute), true)) return false;
			// Any public field passes here whatever its type, while Unity's serializer also skips
			// fields whose type it cannot serialize, such as a Dictionary or an interface type, so
			// more fields count as serialized in this stub.
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(FullInspector.ShowInInspectorAttribute), true);
		}
		// FullInspector also serializes properties marked [ShowInInspector] (or [SerializeField]) that can be set.
		static bool IsSerialized(PropertyInfo p)
		{
			return p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(FullInspector.NotSerializedAttribute), true)
				&& (p.IsDefined(typeof(FullInspector.ShowInInspectorAttribute), true) || p.IsDefined(typeof(SerializeField), true));
		}
		// The engine's own components are written in prefabs by their public properties (sharedMaterial, enabled, ...).
		static bool EngineProperty(PropertyInfo p)
		{
			return p.DeclaringType.Assembly == typeof(Object).Assembly && p.GetSetMethod() != null && p.GetGetMethod() != null
				&& p.GetIndexParameters().Length == 0 && typeof(Object).IsAssignableFrom(p.DeclaringType) && (p.DeclaringType != typeof(Object) || p.Name == "name")
				&& p.DeclaringType != typeof(Component) && p.Name != "material" && p.Name != "materials" && p.Name != "mesh";
		}
		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				&& !t.IsGenericType;
		}

		/// <summary>As Unity's serializer does: a null field of a [Serializable] class type gets a new instance.</summary>
		public static void FillSerializableFields(object obj) { Fill(obj, 0); }
		static void Fill(object obj, int depth)
		{
			if (depth > 6 || obj == null) return;
			foreach (var f in SerializedFields(obj.GetType()))
			{
				if (f.GetValue(obj) != null) continue;
				if (IsSerializableClass(f.FieldType))
				{
					var v = Activator.CreateInstance(f.FieldType, true);
					f.SetValue(obj, v);
					Fill(v, depth + 1);
				}
				else if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1) f.SetValue(obj, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(f.FieldType));
				else if (f.FieldType == typeof(string)) f.SetValue(obj, "");
			}
		}

		internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || depth > 8 || v is Delegate || v is Type) return v;
			if (v is Array arr)
			{
				var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (v is IList list && t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var e in list) copy.Add(CopyValue(e, map, depth + 1));
				return copy;
			}
			// Dictionaries are deep-copied into the clone here, while Unity's Instantiate does not
			// serialize Dictionary fields and leaves them on the clone as its constructor and
			// field initializers set them.
			if (v is IDictionary dict && t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map, depth + 1);
				return copy;
			}
			if (IsSerializableClass(t))
			{
				var copy = Activator.CreateInstance(t, true);
				foreach (var f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// ---- JSON ----
		class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				if (typeof(Object).IsAssignableFrom(objectType) || objectType.IsDefined(typeof(SerializableAttribute), false) || objectType.IsValueType)
				{
					var members = new List<MemberInfo>();
					for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
					{
						foreach (var f in t.GetFields(All))
							if (IsSerialized(f) && !members.Any(m => m.Name == f.Name)) members.Add(f);
						foreach (var p in t.GetProperties(All))
							if ((IsSerialized(p) || EngineProperty(p)) && !members.Any(m => m.Name == p.Name)) members.Add(p);
					}
					if (members.Count > 0 || !objectType.IsValueType) return members;
				}
				return base.GetSerializableMembers(objectType);
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = true; p.Writable = true;
				return p;
			}
			protected override JsonContract CreateContract(Type objectType)
			{
				// Unity objects are always objects in JSON, also those that can be enumerated (Animation, Transform).
				var c = typeof(Object).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
				if (typeof(Object).IsAssignableFrom(objectType)) c.Converter = new ObjectRefConverter();
				return c;
			}
		}

		/// <summary>A Unity object in JSON: a string is a Resources path; {"instanceID": N} a live object of this session,
		/// as JsonUtility writes a reference; another object is read field by field.</summary>
		class ObjectRefConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				new JObject { ["instanceID"] = ((Object)value).GetInstanceID() }.WriteTo(writer);
			}
			public override object ReadJson(JsonReader reader, Type objectType, object existing, JsonSerializer serializer)
			{
				var token = JToken.Load(reader);
				if (token.Type == JTokenType.Null) return null;
				if (token.Type == JTokenType.Object && token["instanceID"] != null)
				{
					int id = (int)token["instanceID"];
					foreach (var go in Host.AllObjects())
						foreach (var o in go.components.Cast<Object>().Prepend(go))
							if (o.GetInstanceID() == id) return o;
					return null;
				}
				if (token.Type == JTokenType.String)
				{
					string path = (string)token;
					if (path.StartsWith("./") && PrefabContext.Current != null) return PrefabContext.Current.Resolve(path.Substring(2), objectType);
					return Resources.Load(path, objectType);
				}
				if (objectType.IsAbstract || typeof(Component).IsAssignableFrom(objectType)) return null;
				var obj = existing ?? (objectType == typeof(Texture) ? new Texture2D(2, 2) : Activator.CreateInstance(objectType, true));
				using (var r = token.CreateReader()) serializer.Populate(r, obj);
				return obj;
			}
		}

		/// <summary>
		/// Enums go through StringEnumConverter, so ToJson writes their names, where Unity's
		/// JsonUtility writes their integer values; Dictionary fields and [ShowInInspector] or
		/// [SerializeField] properties are also written and read here, which Unity's JsonUtility
		/// leaves out.
		/// </summary>
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			Converters = { new StringEnumConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			Error = (s, e) => { Debug.LogWarning("json: " + e.ErrorContext.Error.Message); e.ErrorContext.Handled = true; },
		};

		public static void Populate(string json, object target)
		{
			JsonConvert.PopulateObject(json, target, Settings);
		}

		// ---- prefabs ----
		internal class PrefabContext
		{
			[ThreadStatic] internal static PrefabContext Current;
			internal GameObject root;
			internal Object Resolve(string path, Type type)
			{
				var t = path == "" ? root.transform : root.transform.Find(path);
				if (t == null) return null;
				if (type == typeof(GameObject)) return t.gameObject;
				return t.gameObject.GetComponent(type);
			}
		}

		/// <summary>Builds a prefab template (not in the scene, no Awake) from its JSON form.</summary>
		internal static GameObject ReadPrefab(string json, string name)
		{
			var token = JObject.Parse(json);
			bool was = Host.BuildingAsset;
			Host.BuildingAsset = true;
			var ctx = new PrefabContext();
			var outer = PrefabContext.Current;
			PrefabContext.Current = ctx;
			try
			{
				var pending = new List<(Component, JToken)>();
				ctx.root = BuildObject(token, null, name, pending);
				foreach (var (c, fields) in pending)
					using (var r = fields.CreateReader()) JsonSerializer.Create(Settings).Populate(r, c);
				return ctx.root;
			}
			finally { Host.BuildingAsset = was; PrefabContext.Current = outer; }
		}
		static GameObject BuildObject(JToken token, Transform parent, string defaultName, List<(Component, JToken)> pending)
		{
			var go = new GameObject((string)token["name"] ?? defaultName);
			if (parent != null) go.transform.SetParent(parent, false);
			go.tag = (string)token["tag"] ?? "Untagged";
			go.layer = (int?)token["layer"] ?? 0;
			if (token["position"] != null) go.transform.localPosition = Vec(token["position"]);
			if (token["rotation"] != null) go.transform.localRotation = Quaternion.Euler(Vec(token["rotation"]));
			if (token["scale"] != null) go.transform.localScale = Vec(token["scale"]);
			foreach (var ct in token["components"] ?? new JArray())
			{
				var type = FindType((string)ct["type"]);
				if (type == null) { Debug.LogWarning("prefab " + defaultName + ": no component type " + ct["type"]); continue; }
				var c = go.AddComponent(type);
				if (ct["enabled"] != null && c is Behaviour b) b.enabled = (bool)ct["enabled"];
				if (ct["fields"] != null) pending.Add((c, ct["fields"]));
			}
			foreach (var child in token["children"] ?? new JArray()) BuildObject(child, go.transform, "GameObject", pending);
			if (token["active"] != null) go.SetActive((bool)token["active"]);
			return go;
		}
		static Vector3 Vec(JToken t) { return new Vector3((float)t[0], (float)t[1], t.Count() > 2 ? (float)t[2] : 0); }

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		/// <summary>Finds a type by its name (full or short) in every loaded assembly.</summary>
		public static Type FindType(string name)
		{
			if (name == null) return null;
			if (types.TryGetValue(name, out var t)) return t;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name, false);
				if (t != null) break;
			}
			if (t == null)
				foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] all;
					try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
					t = all.FirstOrDefault(x => x.Name == name);
					if (t != null) break;
				}
			return types[name] = t;
		}
	}

	/// <summary>Instantiate's deep copy of a hierarchy and its components.</summary>
	static class Cloner
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> place)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			bool was = Host.BuildingAsset;
			Host.BuildingAsset = true;
			GameObject root;
			try
			{
				root = Copy(srcGo, null, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			}
			finally { Host.BuildingAsset = was; }
			root.name = srcGo.name + "(Clone)";
			root.transform.localPosition = srcGo.transform.localPosition;
			root.transform.localRotation = srcGo.transform.localRotation;
			root.transform.localScale = srcGo.transform.localScale;
			foreach (var go in map.Values.OfType<GameObject>()) go.isAsset = false;
			if (parent != null)
			{
				if (worldStays)
				{
					Vector3 p = srcGo.transform.position, s = srcGo.transform.lossyScale; Quaternion r = srcGo.transform.rotation;
					root.transform.SetParent(parent, false);
					root.transform.position = p; root.transform.rotation = r;
				}
				else root.transform.SetParent(parent, false);
			}
			else Host.AddRoot(root);
			place?.Invoke(root.transform);
			if (root.activeInHierarchy) Host.Activated(root);
			return original is GameObject ? (Object)root : map[original];
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			map[src] = go;
			map[src.transform] = go.transform;
			go.tag = src.tag; go.layer = src.layer; go.hideFlags = src.hideFlags;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.Attach(go);
				go.components.Add(n);
				map[c] = n;
				if (c is Behaviour b) ((Behaviour)n).SetEnabledSilently(b.enabled);
			}
			foreach (var t in src.transform.children) Copy(t.gameObject, go.transform, map);
			if (!src.activeSelf) go.SetActive(false);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			bool engineType = src.GetType().Assembly == typeof(Object).Assembly;
			var fields = engineType ? AllFields(src.GetType()) : Serialization.SerializedFields(src.GetType());
			foreach (var f in fields)
			{
				var v = f.GetValue(src);
				if (engineType && f.FieldType == typeof(Material) && v is Material m && !m.shared) { f.SetValue(dst, m.CloneObject()); continue; }
				f.SetValue(dst, Serialization.CopyValue(v, map, 0));
			}
			if (!engineType) Serialization.FillSerializableFields(dst);
		}
		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (var t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(All)) if (!f.IsInitOnly && !f.IsLiteral) yield return f;
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Serialization.Settings);
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			// Any type is created here, including ones derived from UnityEngine.Object, while
			// Unity's JsonUtility.FromJson throws an ArgumentException for MonoBehaviour and
			// ScriptableObject types and only supports plain classes and structs.
			var obj = Activator.CreateInstance(type, true);
			FromJsonOverwrite(json, obj);
			return obj;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			try { JToken.Parse(json); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
			Serialization.Populate(json, objectToOverwrite);
		}
	}
}
