/*
 * Stand-in for UnityEngine.SceneManagement (the build's scenes are registered by the player in
 * SceneManager.Build; a load happens at the start of the next frame, as in Unity), Unity
 * Analytics (prints "analytics: NAME {...}"), WWW (real HTTP through .NET, done at once so runs
 * are repeatable; the host map in UnityEngine.Networking.HostMap sends the code's hosts to the
 * local stand-in server), and the bits of UnityEngine.Events and UnityEngine.UI the code names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int index;
		public string name { get { return index >= 0 && index < SceneManager.Build.Count ? SceneManager.Build[index].name : ""; } }
		public int buildIndex { get { return index; } }
		public bool isLoaded { get { return index == SceneManager.active; } }
		public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
		public bool IsValid() { return index >= 0; }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		/// <summary>
		/// Gives the roots of whatever is loaded for any Scene value, even an invalid or unloaded
		/// one, where Unity throws for a scene that isn't loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects() { return Host.Roots().Where(r => !r.dontDestroyOnLoad).ToArray(); }
		public static bool operator ==(Scene a, Scene b) { return a.index == b.index; }
		public static bool operator !=(Scene a, Scene b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is Scene s && s.index == index; }
		public override int GetHashCode() { return index; }
	}

	public static class SceneManager
	{
		/// <summary>The build's scenes in order: a name and what puts the scene's root objects in place.</summary>
		public static readonly List<(string name, Action build)> Build = new List<(string, Action)>();
		internal static int active = -1;
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event Events.UnityAction<Scene> sceneUnloaded;
		public static event Events.UnityAction<Scene, Scene> activeSceneChanged;
		public static int sceneCount { get { return active >= 0 ? 1 : 0; } }
		public static int sceneCountInBuildSettings { get { return Build.Count; } }

		public static Scene GetActiveScene() { return new Scene { index = active }; }
		/// <summary>
		/// The index is ignored and the active scene comes back.
		/// </summary>
		public static Scene GetSceneAt(int i) { return GetActiveScene(); }
		/// <summary>
		/// Any index in the build gives a valid Scene here, loaded or not, while Unity returns an
		/// invalid Scene for one that isn't loaded; GetSceneByName likewise searches the whole
		/// build.
		/// </summary>
		public static Scene GetSceneByBuildIndex(int i) { return new Scene { index = i >= 0 && i < Build.Count ? i : -1 }; }
		public static Scene GetSceneByName(string name) { return new Scene { index = Build.FindIndex(s => s.name == name) }; }

		public static void LoadScene(int index) { LoadScene(index, LoadSceneMode.Single); }
		/// <summary>
		/// The mode is dropped: DoLoad always clears the old roots and reports Single, so Additive
		/// doesn't keep the current scene as it does in Unity.
		/// </summary>
		public static void LoadScene(int index, LoadSceneMode mode)
		{
			if (index < 0 || index >= Build.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it is not in the build."); return; }
			Host.pendingScene = index;
		}
		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
		public static void LoadScene(string name, LoadSceneMode mode)
		{
			int i = Build.FindIndex(s => s.name == name);
			if (i < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not in the build."); return; }
			LoadScene(i, mode);
		}
		public static AsyncOperation LoadSceneAsync(int index) { LoadScene(index); return new AsyncOperation(); }
		public static AsyncOperation LoadSceneAsync(string name) { LoadScene(name); return new AsyncOperation(); }

		internal static void DoLoad()
		{
			int index = Host.pendingScene;
			Host.pendingScene = -1;
			var old = GetActiveScene();
			foreach (var root in Host.Roots().ToList())
				if (!root.dontDestroyOnLoad) Host.DestroyNow(root);
			if (old.IsValid()) sceneUnloaded?.Invoke(old);
			active = index;
			Time.levelLoaded = Time.time;
			Host.Print("scene: " + Build[index].name);
			Build[index].build();
			activeSceneChanged?.Invoke(old, GetActiveScene());
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
			Host.Broadcast("OnLevelWasLoaded", index);
		}
		internal static void Reset() { active = -1; sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
	public enum Gender { Male, Female, Unknown }

	public static class Analytics
	{
		public static bool enabled { get; set; } = true;
		/// <summary>
		/// Neither enabled nor initialisation is checked, so every call prints and returns Ok,
		/// where Unity can return AnalyticsDisabled or NotInitialized.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			Host.Print("analytics: " + customEventName);
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Host.Print("analytics: " + customEventName + " " + JsonConvert.SerializeObject(eventData ?? new Dictionary<string, object>()));
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult CustomEvent(string customEventName, Vector3 position)
		{
			Host.Print("analytics: " + customEventName + " " + position);
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult SetUserId(string userId) { return AnalyticsResult.Ok; }
		public static AnalyticsResult SetUserGender(Gender gender) { return AnalyticsResult.Ok; }
		public static AnalyticsResult SetUserBirthYear(int birthYear) { return AnalyticsResult.Ok; }
		public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
		{
			Host.Print("analytics: transaction " + productId + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Networking
{
	/// <summary>
	/// The stand-in's name server: with Server set (e.g. "http://127.0.0.1:8000"), http://HOST/PATH
	/// is fetched as SERVER/HOST/PATH, so the hosts the code names reach the local stand-in server.
	/// </summary>
	public static class HostMap
	{
		public static string Server;
		public static string Map(string url)
		{
			if (string.IsNullOrEmpty(Server) || url == null) return url;
			var u = new Uri(url);
			if (!u.Scheme.StartsWith("http") || u.IsLoopback) return url;
			return Server.TrimEnd('/') + "/" + u.Host + u.PathAndQuery;
		}
	}
}

namespace UnityEngine
{
	/// <summary>WWW: a real HTTP GET (or POST), completed when constructed.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		byte[] data = new byte[0];
		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public override bool keepWaiting { get { return false; } }

		public WWW(string url) : this(url, (byte[])null) { }
		/// <summary>
		/// The fields become the body but no Content-Type header is sent, whereas Unity sends
		/// application/x-www-form-urlencoded for a form that holds only fields.
		/// </summary>
		public WWW(string url, WWWForm form) : this(url, form?.data ?? new byte[0]) { }
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			try
			{
				var target = Networking.HostMap.Map(url);
				if (target.StartsWith("file://")) { data = System.IO.File.ReadAllBytes(new Uri(target).LocalPath); return; }
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				using (var response = client.Send(request))
				{
					foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					data = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.InnerException?.Message ?? e.Message;
				data = new byte[0];
			}
			Host.Print("www: " + url + (error != null ? " failed: " + error : " ok (" + data.Length + " bytes)"));
		}
		public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public int bytesDownloaded { get { return data.Length; } }
		public int size { get { return data.Length; } }
		public ThreadPriority threadPriority { get; set; }
		// Null when the download failed; a texture of the image otherwise.
		public Texture2D texture { get { if (error != null) return null; var t = new Texture2D(2, 2) { name = url }; t.LoadImage(data); return t; } }
		public Texture2D textureNonReadable { get { return texture; } }
		public AudioClip audioClip { get { return AudioClip.FromWav(data, url, url); } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(data); }
		public void Dispose() { }
		/// <summary>
		/// A space becomes %20 here and + stays +, where Unity's EscapeURL writes a space as + and
		/// UnEscapeURL reads + back as a space.
		/// </summary>
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();
		public void AddField(string name, string value) { fields.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public byte[] data { get { return System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}
	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 a) { foreach (var l in listeners.ToArray()) l(a); }
	}
}

namespace UnityEngine.UI
{
	/// <summary>A uGUI text label; nothing is drawn.</summary>
	public class Text : Behaviour { public string text = ""; public Color color = Color.white; }
}
