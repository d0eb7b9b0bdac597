/*
 * The build's scenes as the Unity player would load them: 0 the logo scene, 1 Menu_Start (the
 * engine scene every game runs in), 2 the push banner scene. Each puts in place the root objects
 * and components that scene holds.
 */
using EngineObjects;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	/// <summary>
	/// Clearing the list first keeps a repeated call from adding the scenes twice; the order of the
	/// adds gives each scene its build index (Logo 0, Menu_Start 1, PushBanner 2), and Player.Start
	/// loads index 0.
	/// </summary>
	public static void Register()
	{
		SceneManager.Build.Clear();
		SceneManager.Build.Add(("Logo", Logo));
		SceneManager.Build.Add(("Menu_Start", MenuStart));
		SceneManager.Build.Add(("PushBanner", PushBanner));
	}

	/// <summary>
	/// The tag lets Camera.main find this camera. For an orthographic camera the size is half the
	/// visible height in world units, so 384 shows 768 units top to bottom.
	/// </summary>
	static GameObject MainCamera(float size, float z)
	{
		var go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		var cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = size;
		cam.farClipPlane = 2000f;
		go.transform.position = new Vector3(0f, 0f, z);
		go.AddComponent<AudioListener>();
		return go;
	}

	static void Logo()
	{
		MainCamera(384f, -10f);
		new GameObject("ChoesSceneLoad").AddComponent<ChoesSceneLoad>();
		var logo = new GameObject("Logo");
		logo.SetActive(false);
		logo.AddComponent<MeshFilter>().sharedMesh = EngineUtils.CreateRectMesh(512f, 256f);
		logo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = Resources.Load<Texture2D>("Logo/logo") };
		var anim = logo.AddComponent<Animation>();
		anim.clip = new AnimationClip { name = "logo", length = 3f };
		logo.AddComponent<LoadSceneMage>();
		logo.SetActive(true);
	}

	static void MenuStart()
	{
		var cam = MainCamera(768f, -100f);
		var ui = new GameObject("UIContainer");
		ui.transform.SetParent(cam.transform, false);
		// Silhouettes puts the rate window 10 nearer than its container: it stays beyond the camera's near plane.
		ui.transform.localPosition = new Vector3(0f, 0f, 12f);
		cam.AddComponent<SoundObject>();
		ButtonsImportExport.SetSceneSettings(EngineUtils.LoadText("ButtonsSettings/Menu_Start", EngineUtils.LoadingMethod.FromResources));
		// Instantiate appends "(Clone)" to the copy's name; renaming it gives the menu a plain
		// name.
		var quitMenu = Object.Instantiate(Resources.Load<GameObject>("Prefabs/quit_menu"), new GameObject("QuitMenuHolder").transform);
		quitMenu.name = "quit_menu";
		quitMenu.SetActive(false);
		new GameObject("EngineScript").AddComponent<EngineScript>();
		new GameObject("ButtonReactionsSetter").AddComponent<ButtonReactionsSetter>();
		new GameObject("RZ_RateWindowRemoteController").AddComponent<RZ_RateWindowRemoteController>();
		new GameObject("CyreDorUIEventProxy").AddComponent<CyreDorUIEventProxy>();
		Object.Instantiate(Resources.Load<GameObject>("UI/CP/CPStamp")).name = "CPStamp";
	}

	static void PushBanner()
	{
		var cam = MainCamera(550f, -10f);
		cam.AddComponent<MagePushAdaptiveSize>();
		// With the camera at z -10, the banner sits at z 10, in front of the camera.
		var banner = Quad("Banner", cam.transform.position + new Vector3(0f, 0f, 20f), 1400f, 1000f, null);
		banner.AddComponent<MagePushGetTexure>();
		var open = banner.AddComponent<MagePushOpenButton>();

		var ui = new GameObject("UICamera");
		var uiCam = ui.AddComponent<Camera>();
		uiCam.orthographic = true;
		// Depth 1 draws this camera after the main one. Clearing only depth keeps the banner
		// visible beneath the close button.
		uiCam.depth = 1f;
		uiCam.clearFlags = CameraClearFlags.Depth;
		// At x 10000 this camera's view is far from the banner, so neither camera draws the
		// other's objects.
		ui.transform.position = new Vector3(10000f, 0f, -10f);
		ui.AddComponent<CameraSizeToUIView>();
		var close = Quad("btn_close", ui.transform.position + new Vector3(430f, 300f, 20f), 150f, 150f, Resources.Load<Texture2D>("UI/Textures/btn_close"));
		close.AddComponent<MagePushCloseButton>().openButton = open;
	}

	static GameObject Quad(string name, Vector3 position, float width, float height, Texture texture)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<MeshFilter>().sharedMesh = EngineUtils.CreateRectMesh(width, height);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = texture };
		// The collider is the same size as the mesh with zero depth, so taps hit the quad's
		// visible rectangle.
		go.AddComponent<BoxCollider>().size = new Vector3(width, height, 0f);
		go.SetActive(true);
		return go;
	}
}
