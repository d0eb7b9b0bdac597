/*
 * The start: does the Unity player's part. It sets the screen and the device, names the build's
 * scenes (Scenes.cs), loads scene 0 and runs frames, taking one command a line from standard input:
 *   tap NAME | tap X Y      press and release on an object or a screen point
 *   drag NAME X Y           press on an object, move to a screen point, release
 *   key NAME                a key (Escape, UpArrow, Return, ...)
 *   wait SECONDS            run frames for that long
 *   show                    print the screen: each active object with a renderer
 *   add OBJECT COMPONENT    put a component on an object (a new root object if none is named so);
 *                           it wakes at the next frame, so set can fill its fields first
 *   set OBJECT COMPONENT FIELD VALUE
 *   push JSON               a push notification arriving and opened
 *   quit
 * Options: --screen WxH, --data DIR (saved data), --seed N, --server (start the content-server
 * stand-in; the device counts as online with it), --online, --offline, --lang LANGUAGE, --installed ID,ID,
 * --tv, --free-disk BYTES, --resources DIR
 * (another Assets/Resources folder, e.g. with other settings).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
	static Process server;

	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			Setup(args);
			Start();
			string line;
			while ((line = Console.ReadLine()) != null)
				if (!Command(line)) break;
			Host.Broadcast("OnApplicationQuit", null);
			Host.Reset();
			PlayerPrefs.Save();
		}
		finally { StopServer(); }
		return 0;
	}

	/// <summary>Applies the options: screen, saved-data folder, random seed, device answers, content server.</summary>
	public static void Setup(string[] args)
	{
		string repo = RepoRoot();
		Resources.Root = Path.Combine(repo, "Assets", "Resources");
		Application.persistentDataPath = Path.Combine(repo, ".player-data");
		UnityEngine.Random.InitState(1);
		bool? network = null;
		for (int i = 0; i < args.Length; i++)
		{
			string next = i + 1 < args.Length ? args[i + 1] : "";
			switch (args[i])
			{
				case "--screen":
					var wh = next.Split('x'); Screen.width = int.Parse(wh[0]); Screen.height = int.Parse(wh[1]); i++; break;
				case "--data": Application.persistentDataPath = Path.GetFullPath(next); i++; break;
				case "--seed": UnityEngine.Random.InitState(int.Parse(next)); i++; break;
				case "--lang": Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), next, true); i++; break;
				case "--offline": network = false; break;
				case "--online": network = true; break;
				case "--installed": foreach (var a in next.Split(',')) DeviceOS.installedApps.Add(a); i++; break;
				case "--tv": DeviceOS.isTV = true; break;
				case "--free-disk": DeviceOS.freeDiskSpace = long.Parse(next); i++; break;
				case "--server": StartServer(Path.Combine(repo, "stubs", "server")); network = network ?? true; break;
				case "--resources": Resources.Root = Path.GetFullPath(next); i++; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); break;
			}
		}
		// This machine has no network: the device is online only with the content-server stand-in or when told so.
		Application.internetReachability = network == true ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		Directory.CreateDirectory(Application.persistentDataPath);
	}

	public static void Start()
	{
		Scenes.Register();
		SceneManager.LoadScene(0);
		Host.Frame();
	}

	static string RepoRoot()
	{
		for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return d.FullName;
		return Directory.GetCurrentDirectory();
	}

	/// <summary>Starts python3's http.server on a free loopback port over stubs/server and maps the code's hosts to it.</summary>
	public static void StartServer(string folder)
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory \"" + folder + "\"")
		{ RedirectStandardError = true, RedirectStandardOutput = true, UseShellExecute = false });
		server.ErrorDataReceived += (s, e) => { };
		server.BeginErrorReadLine();
		for (int i = 0; i < 100; i++)
		{
			try { using (new TcpClient("127.0.0.1", port)) break; }
			catch (SocketException) { System.Threading.Thread.Sleep(50); }
		}
		UnityEngine.Networking.HostMap.Server = "http://127.0.0.1:" + port;
		Host.Print("server: content stand-in on 127.0.0.1:" + port);
	}

	static void StopServer()
	{
		if (server != null && !server.HasExited) server.Kill();
		server = null;
	}

	/// <summary>Runs one command line; false on quit.</summary>
	public static bool Command(string line)
	{
		var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		try
		{
			switch (words[0])
			{
				case "quit": return false;
				case "wait": Host.Run(float.Parse(words[1])); break;
				case "show": Show(); break;
				case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
				case "tap":
					if (words.Length >= 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y)) Tap(new Vector2(x, y));
					else Tap(words[1]);
					break;
				case "drag": Drag(words[1], new Vector2(float.Parse(words[2]), float.Parse(words[3]))); break;
				case "add": Add(words[1], words[2]); break;
				case "set": Set(words[1], words[2], words[3], string.Join(" ", words.Skip(4))); break;
				case "push": Push(line.Trim().Substring(4).Trim()); break;
				default: Host.Print("unknown command: " + words[0]); break;
			}
		}
		catch (Exception e) when (!(e is OutOfMemoryException))
		{
			Host.Print("error: " + e);
		}
		return true;
	}

	static GameObject Find(string name)
	{
		var go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object named " + name);
		return go;
	}

	/// <summary>Where an object is on the screen: the centre of its renderer, else of its collider, else its position.</summary>
	public static Vector2 ScreenPoint(GameObject go)
	{
		var r = go.GetComponent<Renderer>();
		var c = go.GetComponent<Collider>();
		Vector3 world = r != null && r.bounds.size != Vector3.zero ? r.bounds.center : c != null ? c.bounds.center : go.transform.position;
		// The camera that shows it: the deepest one that has the point on the screen.
		foreach (var cam in Camera.allCameras.OrderByDescending(k => k.depth))
		{
			var p = cam.WorldToScreenPoint(world);
			if (p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height && p.z > 0) return p;
		}
		return Camera.main.WorldToScreenPoint(world);
	}

	public static void Tap(string name) { Tap(ScreenPoint(Find(name))); }
	public static void Tap(Vector2 p)
	{
		Input.Press(p);
		Host.Frame(); Host.Frame();
		Input.Release();
		Host.Frame();
	}

	public static void Drag(string name, Vector2 to)
	{
		var from = ScreenPoint(Find(name));
		Input.Press(from);
		Host.Frame(); Host.Frame();
		for (int i = 1; i <= 20; i++)
		{
			Input.Move(Vector2.Lerp(from, to, i / 20f));
			Host.Frame();
		}
		Input.Release();
		Host.Frame();
	}

	public static void Key(KeyCode key)
	{
		Input.PressKey(key);
		Host.Frame(); Host.Frame();
	}

	public static void Show()
	{
		Host.Print("screen " + Screen.width + "x" + Screen.height + ", scene " + SceneManager.GetActiveScene().name);
		foreach (var go in Host.AllObjects())
		{
			if (!go.activeInHierarchy) continue;
			var r = go.GetComponent<Renderer>();
			var text = go.GetComponent<TextMesh>();
			var gui = go.GetComponent<GUITexture>();
			if (gui != null && gui.enabled) Host.Print("  " + go.name + " screen-overlay colour=" + gui.color);
			if ((r == null || !r.enabled) && text == null) continue;
			var line = "  " + go.name + " pos=" + go.transform.position.ToString("0");
			if (r != null && r.enabled)
			{
				var m = r.sharedMaterial;
				line += " size=" + r.bounds.size.x.ToString("0") + "x" + r.bounds.size.y.ToString("0");
				if (m != null) line += " tex=" + (m.mainTexture != null ? m.mainTexture.name : "none") + " alpha=" + m.color.a.ToString("0.##");
			}
			if (text != null) line += " text=\"" + text.text + "\"";
			Host.Print(line);
		}
	}

	public static Component Add(string objectName, string componentName)
	{
		var go = GameObject.Find(objectName) ?? new GameObject(objectName);
		var type = Serialization.FindType(componentName);
		if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("no component type " + componentName);
		var c = Host.AddInEditor(go, type);
		Host.Print("added " + componentName + " to " + objectName);
		return c;
	}

	public static void Set(string objectName, string componentName, string member, string value)
	{
		var go = Find(objectName);
		var type = Serialization.FindType(componentName);
		var c = type == null ? null : go.GetComponent(type);
		if (c == null) throw new ArgumentException(objectName + " has no " + componentName);
		object target = c;
		var path = member.Split('.');
		for (int i = 0; i < path.Length - 1; i++) target = Member(target, path[i]).get();
		var m = Member(target, path[path.Length - 1]);
		m.set(Parse(value, m.type));
		Host.Print("set " + objectName + "." + componentName + "." + member + " = " + value);
	}

	static (Type type, Func<object> get, Action<object> set) Member(object target, string name)
	{
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, all | BindingFlags.DeclaredOnly);
			if (f != null) return (f.FieldType, () => f.GetValue(target), v => f.SetValue(target, v));
			var p = t.GetProperty(name, all | BindingFlags.DeclaredOnly);
			if (p != null) return (p.PropertyType, () => p.GetValue(target), v => p.SetValue(target, v));
		}
		throw new ArgumentException(target.GetType().Name + " has no member " + name);
	}

	/// <summary>A value from the command line: numbers as "x,y,z" for vectors and colours, an object's name for objects
	/// ("A,B" for an array of them; also as the values of a JSON object for a dictionary of objects), else JSON.</summary>
	static object Parse(string value, Type type)
	{
		float[] Nums() { return value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray(); }
		if (type == typeof(Vector3)) { var n = Nums(); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0); }
		if (type == typeof(Vector2)) { var n = Nums(); return new Vector2(n[0], n[1]); }
		if (type == typeof(Color)) { var n = Nums(); return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1); }
		if (type == typeof(GameObject)) return Find(value);
		if (type == typeof(GameObject[])) return value.Split(',').Select(Find).ToArray();
		if (typeof(Component).IsAssignableFrom(type)) return Find(value).GetComponent(type);
		if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !value.StartsWith("{")) return Resources.Load(value, type);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && typeof(UnityEngine.Object).IsAssignableFrom(type.GetGenericArguments()[1]))
		{
			var dict = (System.Collections.IDictionary)Activator.CreateInstance(type);
			foreach (var kv in JObject.Parse(value))
				dict[Parse(kv.Key, type.GetGenericArguments()[0])] = Parse((string)kv.Value, type.GetGenericArguments()[1]);
			return dict;
		}
		if (type == typeof(string)) return value;
		if (type.IsEnum) return Enum.Parse(type, value, true);
		return JToken.Parse(value).ToObject(type, JsonSerializer.Create(Serialization.Settings));
	}

	/// <summary>A notification arrives and is opened: {"notificationID":..,"title":..,"body":..,"bigPicture":..,"additionalData":{..}}.</summary>
	public static void Push(string json)
	{
		var payload = JsonConvert.DeserializeObject<OSNotificationPayload>(json);
		if (!OneSignal.Deliver(payload)) Host.Print("push: not delivered, the push service is not initialised");
		Host.Frame();
	}
}
