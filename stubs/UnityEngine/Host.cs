/*
 * Stand-in for the Unity player loop: the scene's objects, the MonoBehaviour life cycle
 * (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, found by name as Unity does),
 * coroutines, Invoke, end-of-frame Destroy, scene loading and simulated time (a fixed 1/60 s step).
 * Not part of Unity's API: the player and the tests drive it through Host.Frame/Run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		public const float Step = 1f / 60f;
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool BuildingAsset;
		internal static int pendingScene = -1;
		public static Action<string> Output = Console.WriteLine;

		class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

		/// <summary>Writes one line of what a plain stand-in did (audio, analytics, URLs, ...).</summary>
		public static void Print(string line) { Output?.Invoke(line); }

		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
		public static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToArray(); }
		public static IEnumerable<GameObject> AllObjects()
		{
			var list = new List<GameObject>();
			foreach (var r in roots.ToArray()) Walk(r.transform, list);
			return list;
		}
		static void Walk(Transform t, List<GameObject> list)
		{
			if (t.gameObject.destroyed) return;
			list.Add(t.gameObject);
			foreach (var c in t.children.ToArray()) Walk(c, list);
		}

		/// <summary>Clears every object, coroutine and timer, and sets time back to zero (for a new run or test).</summary>
		public static void Reset()
		{
			foreach (var r in roots.ToArray()) DestroyNow(r);
			roots.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
			pendingScene = -1;
			Time.Reset();
			SceneManager.Reset();
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = (type, name);
			if (methods.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a method found by name (private ones too); an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(object target, string name, object arg)
		{
			var m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			object result;
			try
			{
				result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return true;
			}
			if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
			return true;
		}

		internal static void Awaken(Component c)
		{
			if (!(c is Behaviour b) || b.awoken) return;
			b.awoken = true;
			Call(c, "Awake", null);
			if (b.enabled && c.gameObject.activeInHierarchy && !c.destroyed) Enable(b);
		}
		internal static void Enable(Behaviour b)
		{
			if (b.enabledCalled) return;
			b.enabledCalled = true;
			if (b is MonoBehaviour) Call(b, "OnEnable", null);
		}
		internal static void Disable(Behaviour b)
		{
			if (!b.enabledCalled) return;
			b.enabledCalled = false;
			if (b is MonoBehaviour) Call(b, "OnDisable", null);
		}
		internal static void Activated(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!(c is Behaviour b) || c.destroyed) continue;
				if (!b.awoken) Awaken(c);
				else if (b.enabled) Enable(b);
			}
			foreach (var t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) Activated(t.gameObject);
		}
		internal static void Deactivated(GameObject go)
		{
			foreach (var t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) Deactivated(t.gameObject);
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb, x => true);
					Disable(mb);
				}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine);
			coroutines.Add(c);
			c.Resume();
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.ToArray())
				if (c.owner == owner && which(c)) { c.done = true; coroutines.Remove(c); }
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Any(i => i.target == (object)target && (method == null || i.method == method));
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroy.Add((obj, Time.time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivated(go);
				foreach (var t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				foreach (var c in go.components.ToArray()) DestroyComponent(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
				go.destroyed = true;
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is Behaviour b && c.gameObject.activeInHierarchy) { if (b is MonoBehaviour mb) StopCoroutines(mb, x => true); Disable(b); }
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
				if (mb.awoken) Call(mb, "OnDestroy", null);
			}
			c.destroyed = true;
		}

		static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			foreach (var go in AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled && mb.awoken) yield return mb;
			}
		}

		static readonly List<Component> edited = new List<Component>();
		/// <summary>
		/// Adds a component as a designer does in the editor: its fields can be set before it wakes,
		/// at the start of the next frame (not part of Unity's API).
		/// </summary>
		public static Component AddInEditor(GameObject go, Type type)
		{
			var c = go.AddComponent(type, false);
			edited.Add(c);
			return c;
		}

		/// <summary>Runs one frame: scene load, Start, Update, coroutines, Invoke, LateUpdate, end of frame.</summary>
		public static void Frame()
		{
			Time.Advance();
			foreach (var c in edited.ToArray())
				if (Object.Alive(c) && c.gameObject.activeInHierarchy) Awaken(c);
			edited.Clear();
			if (pendingScene >= 0) SceneManager.DoLoad();
			StartNew();
			Input.BeginFrame();
			foreach (var b in LiveBehaviours().Where(x => x.started).ToList())
				if (!b.destroyed && b.isActiveAndEnabled) Call(b, "FixedUpdate", null);
			foreach (var b in LiveBehaviours().Where(x => x.started).ToList())
				if (!b.destroyed && b.isActiveAndEnabled) Call(b, "Update", null);
			RunCoroutines(false);
			foreach (var i in invokes.Where(x => x.at <= Time.time).ToList())
			{
				if (i.repeat >= 0) i.at += Mathf.Max(i.repeat, Step); else invokes.Remove(i);
				if (Object.Alive(i.target)) Call(i.target, i.method, null);
				else invokes.Remove(i);
			}
			// What Update, coroutines and Invoke made starts before LateUpdate, within the frame, as in Unity.
			StartNew();
			foreach (var b in LiveBehaviours().Where(x => x.started).ToList())
				if (!b.destroyed && b.isActiveAndEnabled) Call(b, "LateUpdate", null);
			RunCoroutines(true);
			foreach (var d in pendingDestroy.Where(x => x.at <= Time.time).ToList())
			{
				pendingDestroy.Remove(d);
				DestroyNow(d.obj);
			}
			Input.EndFrame();
		}

		static void StartNew()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var toStart = LiveBehaviours().Where(b => !b.started).ToList();
				if (toStart.Count == 0) break;
				foreach (var b in toStart)
				{
					if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
					b.started = true;
					Call(b, "Start", null);
				}
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToList())
			{
				if (c.done) { coroutines.Remove(c); continue; }
				if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
				if (c.Ready(endOfFrame)) c.Resume();
				if (c.done) coroutines.Remove(c);
			}
		}

		/// <summary>Runs frames for the given simulated seconds.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Step));
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Sends OnApplicationPause / OnApplicationQuit to every live behaviour.</summary>
		public static void Broadcast(string message, object arg)
		{
			foreach (var b in LiveBehaviours().ToList()) Call(b, message, arg);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator Root;
		internal string methodName;
		internal bool done;
		object waitFor;
		float waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; Root = routine; stack.Push(routine); }

		internal bool Ready(bool endOfFrame)
		{
			switch (waitFor)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case null: return !endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= waitUntil - 1e-5f;
				case Coroutine c: return !endOfFrame && c.done;
				case AsyncOperation op: return !endOfFrame && op.isDone;
				case IEnumerator e: return false;
				default: return !endOfFrame;
			}
		}

		internal void Resume()
		{
			waitFor = null;
			while (stack.Count > 0)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				if (y is CustomYieldInstruction cy) { if (!cy.keepWaiting) continue; stack.Push(new WaitLoop(cy)); waitFor = null; return; }
				if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
				if (y is AsyncOperation op && op.isDone) continue;
				if (y is Coroutine co && co.done) continue;
				waitFor = y;
				return;
			}
			done = true;
		}

		// Polls a CustomYieldInstruction once a frame.
		sealed class WaitLoop : IEnumerator
		{
			readonly CustomYieldInstruction y;
			public WaitLoop(CustomYieldInstruction y) { this.y = y; }
			public object Current { get { return null; } }
			public bool MoveNext() { return y.keepWaiting; }
			public void Reset() { }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get; internal set; } = true;
		public virtual float progress { get { return isDone ? 1 : 0; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed { add { value(this); } remove { } }
	}

	public static class Time
	{
		static int frames;
		static float now, unscaled;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get { return Host.Step; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return now; } }
		public static float maximumDeltaTime { get; set; } = 0.333f;
		public static float timeScale { get; set; } = 1f;
		public static float time { get { return now; } }
		public static float unscaledTime { get { return unscaled; } }
		public static float realtimeSinceStartup { get { return unscaled; } }
		public static float timeSinceLevelLoad { get { return now - levelLoaded; } }
		public static int frameCount { get { return frames; } }
		internal static float levelLoaded;
		internal static void Advance()
		{
			frames++;
			deltaTime = Host.Step * timeScale;
			now += deltaTime;
			unscaled += Host.Step;
		}
		internal static void Reset() { frames = 0; now = unscaled = levelLoaded = 0; deltaTime = 0; timeScale = 1; }
	}
}
