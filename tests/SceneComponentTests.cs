/*
 * Scene components, each put on an object as a scene holds it (fields set before it wakes) and run
 * by the stand-in engine's frames.
 */
using System;
using System.Collections.Generic;
using EngineObjects;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneComponentTests
{

	// ---- effects ----

	[Fact]
	public void APingPongSwingsToTheLeftThenTheRightAndEndsWhereItStarted()
	{
		Engine.Menu();
		var go = Engine.Quad("Swing");
		// One cycle of about 2 s from the quad's start at 0. x is near the left end at 0.45 s and
		// near the right end at 1.45 s. Once 2.15 s have passed, the quad is back at zero, gone
		// from CyclingObjects, and the PingPong:Swing_Position helper object is removed.
		PingPongObject.CreatePingPongObject(go, new Vector3(-100, 0, 0), new Vector3(100, 0, 0), 1, 2f, PingPongObject.PingPongObj.ParamSelector.Position);
		Host.Run(0.45f);
		Assert.InRange(go.transform.position.x, -100f, -70f);
		Host.Run(1f);
		Assert.InRange(go.transform.position.x, 70f, 100f);
		Host.Run(0.7f);
		Assert.Equal(Vector3.zero, go.transform.position);
		Assert.Empty(PingPongObject.CyclingObjects);
		Assert.Null(GameObject.Find("PingPong:Swing_Position"));
	}

	[Fact]
	public void TheButtonEffectSwapsMaterialAndMeshEverySoManySeconds()
	{
		Engine.Fresh();
		var go = Engine.Quad("Btn");
		var first = go.GetComponent<MeshFilter>().mesh;
		var other = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = Texture2D.whiteTexture };
		// Put sets the fields before the component wakes, so it swaps every second. At 1.05 s the
		// white material and the 50x50 mesh are on; at 2.05 s the quad's own material and first
		// mesh are back.
		Engine.Put<Rendania_BtnEffect>(go, c => { c.changeMat = other; c.changeMesh = EngineUtils.CreateRectMesh(50f, 50f); c.seconds = 1f; });
		Host.Run(1.05f);
		Assert.Equal(Texture2D.whiteTexture, go.GetComponent<Renderer>().material.mainTexture);
		Assert.NotEqual(first, go.GetComponent<MeshFilter>().mesh);
		Host.Run(1f);
		// The quad's own material has no texture, so a null mainTexture shows the material was
		// swapped back.
		Assert.Null(go.GetComponent<Renderer>().material.mainTexture);
		Assert.Equal(first, go.GetComponent<MeshFilter>().mesh);
	}

	[Fact]
	public void TheCrossScalesItsObjectAndUnlocksTheButtonsWhenItGoes()
	{
		Engine.Fresh();
		// All groups are locked first, so the unlock after the cross goes is observable. Its scale
		// comes from its three fields as soon as it is put on.
		ButtonsGroup.LockAllGroups();
		var go = new GameObject("Cross");
		Engine.Put<Rendania_CrossScale>(go, c => { c.localScaleX = 2; c.localScaleY = 3; c.localScaleZ = 1; });
		Assert.Equal(new Vector3(2, 3, 1), go.transform.localScale);
		Assert.True(ButtonsGroup.bAllLocked);
		UnityEngine.Object.Destroy(go);
		// Destroy only takes effect on the next frame, so the groups are checked after one frame.
		Host.Frame();
		Assert.False(ButtonsGroup.bAllLocked);
	}

	[Fact]
	public void ParticlesFadeOnEachCircleAndHideThenShowAgainAfterTheDelay()
	{
		Engine.Fresh();
		var fx = new GameObject("Fx");
		var ps = fx.AddComponent<ParticleSystem>();
		var sub = new GameObject("Sub").AddComponent<ParticleSystem>();
		sub.transform.parent = fx.transform;
		// circlesBeforeHide 3 makes each CircleComplete lower the start alpha of the controlled
		// object and its child systems by a third: 1 becomes 2/3 after the first. After six
		// broadcasts in all, the object is inactive with alpha back at 1. timeBeforeShow 1 s later
		// it is active again.
		Engine.Put<Rendania_Part_Alpha>(new GameObject("Fader"), c => { c.controlGo = new[] { fx }; c.circlesBeforeHide = 3; c.timeBeforeShow = 1f; });
		Messenger.Broadcast("CircleComplete");
		Assert.Equal(2f / 3f, ps.startColor.a, 3);
		Assert.Equal(2f / 3f, sub.startColor.a, 3);
		for (int i = 0; i < 5; i++) Messenger.Broadcast("CircleComplete");
		Assert.False(fx.activeSelf);
		Assert.Equal(1f, ps.startColor.a);
		Assert.Equal(1f, sub.startColor.a);
		Host.Run(1.1f);
		Assert.True(fx.activeSelf);
	}

	[Fact]
	public void ParticleSizeFollowsWhetherTheParentIsScaledUp()
	{
		Engine.Fresh();
		var parent = new GameObject("Parent");
		var go = new GameObject("Sparks");
		go.transform.parent = parent.transform;
		var ps = go.AddComponent<ParticleSystem>();
		ps.startSize = 2;
		// startSize changes to scalevalue 7 only while the parent is scaled above 1 (1.2 here) and
		// goes back to its own 2 at scale 1. Each change is checked after a frame, since the size
		// is updated on frames and not when the scale is set.
		Engine.Put<Rendania_Particle_Scale>(go, c => c.scalevalue = 7);
		Assert.Equal(2f, ps.startSize);
		parent.transform.localScale = new Vector3(1.2f, 1.2f, 1);
		Host.Frame();
		Assert.Equal(7f, ps.startSize);
		parent.transform.localScale = Vector3.one;
		Host.Frame();
		Assert.Equal(2f, ps.startSize);
	}

	[Fact]
	public void TheTransparentEffectFadesTheNamedObjectOverTheEventsFrames()
	{
		Engine.Menu();
		var go = Engine.Quad("Glow");
		var other = Engine.Quad("Other");
		// Both quads carry the effect, but the event names only "Glow", so Other keeps alpha 1.
		// floatParameter 0 is the target: alpha is mid-way at 0.25 s and 0 by 0.65 s.
		Engine.Put<MgTransparentEffect>(go, c => { });
		Engine.Put<MgTransparentEffect>(other, c => { });
		Messenger.Broadcast("AE_TransparentEffect", new AnimationEvent { stringParameter = "Glow", floatParameter = 0f, intParameter = 30 });
		Host.Run(0.25f);
		Assert.InRange(go.GetComponent<Renderer>().material.color.a, 0.3f, 0.7f);
		Host.Run(0.4f);
		Assert.Equal(0f, go.GetComponent<Renderer>().material.color.a);
		Assert.Equal(1f, other.GetComponent<Renderer>().material.color.a);
	}

	[Fact]
	public void ThePointLightSetsTheShadersLightPositionAndColour()
	{
		Engine.Fresh();
		var go = new GameObject("Lamp");
		go.transform.position = new Vector3(1, 2, 3);
		var light = go.AddComponent<Light>();
		light.range = 10; light.color = new Color(1, 0.5f, 0, 1); light.intensity = 2;
		// After a frame, the light's position goes into _LightPosSize with 0.01 in w for this
		// range of 10. Its colour goes into _LightColor with the intensity of 2 in w.
		Engine.Put<BelderoUberLight>(go, c => { });
		Host.Frame();
		Assert.Equal(new Vector4(1, 2, 3, 0.01f), Shader.GetGlobalVector("_LightPosSize"));
		Assert.Equal(new Vector4(1, 0.5f, 0, 2), Shader.GetGlobalVector("_LightColor"));
	}

	[Fact]
	public void StarsArePlacedOverTheObjectInFrontOfTheCamera()
	{
		Engine.Menu();
		var go = Engine.Quad("Card");
		go.transform.position = new Vector3(300, -200, 50);
		var stars = EffectsObj.StarsObj(EffectsObj.StarSize.Medium, go);
		// The stars take the card's x and y but not its z of 50. They sit 100 units in front of
		// the camera instead.
		Assert.Equal(new Vector3(300, -200, Camera.main.transform.position.z + 100f), stars.transform.position);
	}

	// ---- layout ----

	[Fact]
	public void TheUIContainerScalesToTheCameraAndFollowsItsSize()
	{
		Engine.Menu();
		var ui = new GameObject("Container");
		Engine.Put<AdaptUIContainer>(ui, c => { });
		Host.Frame();
		// The container's scale is the camera's orthographic size over 384. At size 960 that is
		// 960 / 384 = 2.5, picked up on the next frame.
		Assert.Equal(Camera.main.orthographicSize / 384f, ui.transform.localScale.x, 3);
		Camera.main.orthographicSize = 960f;
		Host.Frame();
		Assert.Equal(2.5f, ui.transform.localScale.x, 3);
	}

	[Fact]
	public void AUICameraOnANarrowScreenGrowsToKeepTheViewsWidth()
	{
		Engine.Fresh();
		// A portrait 768x1024 screen has aspect 0.75. The camera size becomes 512 / 0.75 ≈ 682.67
		// as soon as the component is put on.
		Screen.width = 768; Screen.height = 1024;
		var cam = new GameObject("UICamera").AddComponent<Camera>();
		cam.orthographic = true;
		Engine.Put<CameraSizeToUIView>(cam.gameObject, c => { });
		Assert.Equal(512f / 0.75f, cam.orthographicSize, 2);
	}

	[Fact]
	public void TheResizerWidensOnlyForTheListedAspect()
	{
		Engine.Menu();
		var aspect = AppState.instance.aspect;
		// Only the resizer whose list holds the current aspect widens, to camera aspect / 1.5 in
		// x. An empty list leaves x scale at 1.
		var listed = Engine.Put<MgResizerX>(new GameObject("Listed"), c => c.aspectScaleCorrect = new[] { aspect });
		var other = Engine.Put<MgResizerX>(new GameObject("Other"), c => c.aspectScaleCorrect = new CyreDorAspectRatio[0]);
		Assert.Equal(Camera.main.aspect / 1.5f, listed.transform.localScale.x, 3);
		Assert.Equal(1f, other.transform.localScale.x);
	}

	[Fact]
	public void AnObjectFor4To3GoesOnAWideScreenOnlyAndTheOtherWay()
	{
		Engine.Menu();
		var go = new GameObject("Wide");
		Engine.Put<GameObjectAspect43Destroyer>(go, c => { });
		// On the screen the menu starts with, the object is destroyed after a frame. On 1920x1080
		// a new one survives.
		Host.Frame();
		Assert.True(go == null);
		Screen.width = 1920; Screen.height = 1080;
		go = new GameObject("Wide");
		Engine.Put<GameObjectAspect43Destroyer>(go, c => { });
		Host.Frame();
		Assert.False(go == null);
	}

	// ---- platform and clean-up ----

	[Fact]
	public void TouchDevicesLoseTheRemoteControlPartsAndTVsKeepThem()
	{
		// Runs once as a touch device and once as a TV. isTV is reset at the end of each pass, so
		// later code sees a touch device.
		foreach (var tv in new[] { false, true })
		{
			Engine.Menu();
			DeviceOS.isTV = tv;
			var menu = new GameObject("TVMenu");
			var item = Engine.Quad("Item");
			item.transform.parent = menu.transform;
			item.AddComponent<InputMTButton>();
			new GameObject("OnIt").transform.parent = item.transform;
			// With cleanInAwake, the clean-up runs when the component is put on. On touch, the
			// item loses its InputMTButton and its child OnIt; on a TV both stay.
			Engine.Put<CleanTVComponents>(menu, c => c.cleanInAwake = true);
			Host.Frame();
			Assert.Equal(tv, item.GetComponent<InputMTButton>() != null);
			Assert.Equal(tv, item.transform.childCount == 1);
			DeviceOS.isTV = false;
		}
	}

	[Fact]
	public void AnObjectForAnotherAppTypeIsRemoved()
	{
		Engine.Menu();
		// Put returns the component, so .gameObject gives the object to check. The app runs as
		// Lite here, so after a frame only the Full object has been destroyed.
		var full = Engine.Put<JustToAppType>(new GameObject("ForFull"), c => c.appType = CyreDorType.Full).gameObject;
		var lite = Engine.Put<JustToAppType>(new GameObject("ForLite"), c => c.appType = CyreDorType.Lite).gameObject;
		Host.Frame();
		Assert.True(full == null);
		Assert.False(lite == null);
	}

	[Fact]
	public void TheCloseViewPartBroadcastsOnPressAndWhenItGoes()
	{
		Engine.Menu();
		int closes = 0;
		Messenger.AddListener("t_close", () => closes++);
		// The counter is set to 3 so that the -1 written when the view goes can be told apart.
		PlayerPrefs.SetInt("runRateThisApp", 3);
		var go = Engine.Put<Caltavel_DestroyView>(Engine.Quad("Close"), c => c.EventName = "t_close").gameObject;
		// A press broadcasts the event once and the destruction broadcasts it again, so closes
		// goes 1 then 2.
		go.SendMessage("OnMouseDownMT");
		Assert.Equal(1, closes);
		UnityEngine.Object.Destroy(go);
		Host.Frame();
		Assert.Equal(2, closes);
		Assert.Equal(-1, PlayerPrefs.GetInt("runRateThisApp"));
	}

	[Fact]
	public void TheReseterPutsItsControllerBackOnlyForItsOwnName()
	{
		Engine.Fresh();
		var controller = new GameObject("Ctl");
		var reseter = new GameObject("Reseter").AddComponent<ControllerReseter>();
		reseter.transform.parent = controller.transform;
		// The parameter string is the controller's name, a colon, then p= and s= triples separated
		// by ';'. A name other than the parent's is ignored, so the position stays at zero.
		reseter.ResetController("Other:p=9,9,9");
		Assert.Equal(Vector3.zero, controller.transform.localPosition);
		reseter.ResetController("Ctl:p=1,2,3;s=2,2,2");
		Assert.Equal(new Vector3(1, 2, 3), controller.transform.localPosition);
		Assert.Equal(new Vector3(2, 2, 2), controller.transform.localScale);
		// MakeParameters writes the same format, ending each entry with ';'. Here position and
		// scale are requested and the middle flag is false.
		Assert.Equal("Ctl:p=1,2,3;s=2,2,2;", ControllerReseter.MakeParameters(controller.transform, true, false, true));
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// German culture uses ',' as its decimal mark. Parsing and writing must still read "1.5"
		// as 1.5 and write it back with '.'. The culture is restored in finally so other tests are
		// not affected.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			reseter.ResetController("Ctl:p=1.5,2,3");
			Assert.Equal(new Vector3(1.5f, 2, 3), controller.transform.localPosition);
			Assert.Equal("Ctl:p=1.5,2,3;", ControllerReseter.MakeParameters(controller.transform, true, false, false));
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void TheBackgroundMusicPausesOutsideItsSceneAndPlaysOnBackInIt()
	{
		Engine.Menu();
		var go = new GameObject("Music");
		// DontDestroyOnLoad keeps the music object across loads. The component pauses it in scene
		// 2 and plays it again on return to scene 1.
		UnityEngine.Object.DontDestroyOnLoad(go);
		var audio = go.AddComponent<AudioSource>();
		audio.clip = Resources.Load<AudioClip>("Sounds/Music/Music");
		audio.Play();
		Engine.Put<RestartFonAudio>(go, c => c.foneAudioLevel = 1);
		SceneManager.LoadScene(2);
		Host.Run(0.5f);
		Assert.False(audio.isPlaying);
		SceneManager.LoadScene(1);
		Host.Run(0.5f);
		Assert.True(audio.isPlaying);
	}

	[Fact]
	public void TheClickSoundAndAOneShotSoundPlayAndTheOneShotGoesAfterItsClip()
	{
		Engine.Menu();
		// Resetting first makes Click build a fresh "_auto_AudioClick" object. Its clip name is
		// the settings' uriClick with "UI/Sounds/" removed.
		MgAudioHelper.ResetAudioClick();
		MgAudioHelper.Click();
		var click = GameObject.Find("_auto_AudioClick").GetComponent<AudioSource>();
		Assert.True(click.isPlaying);
		Assert.Equal(AppSettings.instance.ui.uriClick, "UI/Sounds/" + click.clip.name);
		var clip = Resources.Load<AudioClip>("Sounds/Service/AudioSingleClick");
		var once = MgAudioHelper.Play(clip);
		Assert.True(once.isPlaying);
		Assert.Equal(Camera.main.transform, once.transform.parent);
		// The one-shot object is destroyed once its clip length plus AppConfig.timeWaitFinishing
		// has passed. The extra 0.1 s covers the frame step.
		Host.Run(clip.length + AppConfig.timeWaitFinishing + 0.1f);
		Assert.True(once == null);
	}

	// ---- start-up helpers ----

	[Fact]
	public void ObjectsWaitForTheSplashScreenAndComeBackAsTheyWere()
	{
		Engine.Fresh();
		// While the splash shows, the listed objects are switched off and time is stopped. When it
		// ends, only those that were active come back (b stays off), timeScale returns to 1 and
		// the component disables itself.
		Application.isShowingSplashScreen = true;
		var a = new GameObject("A");
		var b = new GameObject("B");
		b.SetActive(false);
		var wait = Engine.Put<WaitForSplashScreen>(new GameObject("Wait"), c => c.objects = new[] { a, b });
		Host.Frame();
		Assert.False(a.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Application.isShowingSplashScreen = false;
		Host.Frame();
		Assert.True(a.activeSelf);
		Assert.False(b.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(wait.enabled);
	}

	[Fact]
	public void TheOtherLogoLoaderOpensTheMenuOnceItsAnimationIsOver()
	{
		Engine.Fresh();
		Player.Start();
		// Build slot 0 is replaced by a hand-made Logo scene. The logo stays inactive until its
		// Animation clip is set, so MageLogoController wakes with the 2 s clip already present.
		SceneManager.Build[0] = ("Logo", () =>
		{
			var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			cam.orthographic = true;
			var logo = new GameObject("Logo");
			logo.SetActive(false);
			logo.AddComponent<Animation>().clip = new AnimationClip { name = "logo", length = 2f };
			logo.AddComponent<MageLogoController>();
			logo.SetActive(true);
		});
		SceneManager.LoadScene(0);
		Host.Run(1.5f);
		Assert.Equal("Logo", SceneManager.GetActiveScene().name);
		// With a 2 s clip the scene is still Logo at 1.5 s and has moved on to Menu_Start by 4.5
		// s.
		Host.Run(3f);
		Assert.Equal("Menu_Start", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheProjectInitializerLetsTheMenuRegisterItsListenersAgain()
	{
		// The flag is set first, so its reset to false can be seen.
		ButtonReactions_Menu_Start.interfaceListenerInitialized = true;
		ProjectInitializer.Initialize();
		Assert.False(ButtonReactions_Menu_Start.interfaceListenerInitialized);
	}

	[Fact]
	public void AMenuMadeAfterTheOneThatHeldTheInterfaceListenersTakesThemOver()
	{
		Engine.Menu();
		// FindObjectsOfTypeAll also finds inactive menus. With every one destroyed, the
		// InterfaceButtonClicked listener is gone, and a new menu registers it again within 0.5 s.
		foreach (var menu in Resources.FindObjectsOfTypeAll<ButtonReactions_Menu_Start>()) UnityEngine.Object.Destroy(menu);
		Host.Frame();
		Assert.False(Messenger.eventTable.ContainsKey("InterfaceButtonClicked"));
		new GameObject("Menu").AddComponent<ButtonReactions_Menu_Start>();
		Host.Run(0.5f);
		Assert.True(Messenger.eventTable.ContainsKey("InterfaceButtonClicked"));
	}

	// ---- the card game ----

	[Fact]
	public void TheCardGameDealsTheSetAndMovesTheAskedCardToAReplacement()
	{
		Engine.Fresh();
		var main = new GameObject("MainSceneObject");
		// Makes a quad under a parent with a material of its own, so each card's texture can be
		// read back by name.
		GameObject Child(string name, Transform parent, Texture tex = null)
		{
			var go = Engine.Quad(name);
			go.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = tex };
			go.transform.parent = parent;
			return go;
		}
		var wrk = new GameObject("Wrk_Cards").transform; wrk.parent = main.transform;
		var figures = new GameObject("Basic_Figures").transform; figures.parent = main.transform;
		var cards = new GameObject("Cards").transform; cards.parent = main.transform;
		var replace = new GameObject("Replace_Cards").transform; replace.parent = cards;
		var tex = new Dictionary<int, Texture2D>();
		for (int i = 1; i <= 3; i++) { tex[i] = new Texture2D(2, 2) { name = "fig" + i }; Child("Fig_" + i, figures, tex[i]); Child("replace_" + i, replace); }
		for (int i = 1; i <= 6; i++) Child("wrk_" + i, wrk);
		var empty = new Texture2D(2, 2) { name = "empty" };
		Child("EmptyCard", cards, empty);
		var game = Engine.Put<TotalScript>(new GameObject("Game"), c => { });
		// The asserted textures show how this deal reads the string: "a" and "b" give fig1 and
		// fig2, "c+" the empty card, "-b" fig2 mirrored with x scale -1, and "c" fig3.
		game.InitializeGame("a b c+, a -b c", 0);
		string Tex(string name) { return GameObject.Find(name).GetComponent<Renderer>().sharedMaterial.mainTexture.name; }
		Assert.Equal(new[] { "fig1", "fig2", "empty", "fig1", "fig2", "fig3" }, new[] { Tex("wrk_1"), Tex("wrk_2"), Tex("wrk_3"), Tex("wrk_4"), Tex("wrk_5"), Tex("wrk_6") });
		Assert.Equal(-1f, GameObject.Find("wrk_5").transform.localScale.x);
		// The three replacement cards get each figure once in no fixed order, so they are sorted
		// before comparing.
		var dealt = new[] { Tex("replace_1"), Tex("replace_2"), Tex("replace_3") };
		Array.Sort(dealt);
		Assert.Equal(new[] { "fig1", "fig2", "fig3" }, dealt);
	}

	// ---- calls that no screen reaches ----

	static CounterofferData Offer(string app, int priority, int after, int show = 1)
	{
		// Builds a banner entry for an app key with its language children. A show value of 0 turns
		// the entry off, and the empty openTime is kept as given.
		var go = new GameObject("banner_" + app);
		Engine.Put<OpenAppLinkButton>(go, c => c.appKey = app);
		Engine.Put<Select_Lang_GObj>(go, c => { c.ruGO = new GameObject("ru"); c.enGO = new GameObject("en"); c.chGO = new GameObject("ch"); });
		return new CounterofferData { bannerGO = go, isShowBanner = show, priority = priority, showBannerAfter = after, openTime = "" };
	}

	[Fact]
	public void CounterOfferBannersTakeTurnsBySkipCountAndKeepOrderAndCountAcrossStarts()
	{
		Engine.Menu();
		CounterofferData a = Offer("SmartKid", 2, 2), b = Offer("FunnyFoods", 1, 1), off = Offer("NewGame", 0, 1, 0);
		var offers = Engine.Put<BannerCounteroffer>(new GameObject("Offers"), c => c._banners = new List<CounterofferData> { a, b, off });
		string Next() { var go = offers.ShowCounterofferBanner(); return go == null ? "none" : go.name; }
		// Five calls give FunnyFoods, none, SmartKid, FunnyFoods, none. The entry with
		// isShowBanner 0 is never shown and is dropped from the list.
		Assert.Equal(new[] { "banner_FunnyFoods", "none", "banner_SmartKid", "banner_FunnyFoods", "none" }, new[] { Next(), Next(), Next(), Next(), Next() });
		Assert.DoesNotContain(off, offers._banners);
		UnityEngine.Object.Destroy(offers.gameObject);
		Host.Frame();
		// A new component given the entries in the other order still shows SmartKid next, so order
		// and counts carry over after the first one is destroyed.
		offers = Engine.Put<BannerCounteroffer>(new GameObject("Offers"), c => c._banners = new List<CounterofferData> { b, a });
		Assert.Equal("banner_SmartKid", Next());
		// Once FunnyFoods is installed, nothing is shown, and SmartKid's entry stays at the front
		// of the list.
		DeviceOS.installedApps.Add("com.example.funnyfoods");
		AppDomainController.instance.AppIsInstalled("FunnyFoods", true);
		Assert.Equal("none", Next());
		Assert.Same(a.bannerGO, offers._banners[0].bannerGO);
	}

	[Fact]
	public void AnInfoShadesTheMenuAndLocksItsGroupsUntilItClosesAndFreesThoseThatWereFree()
	{
		Engine.Menu();
		// Interface is locked before the info opens, so closing it must free only the groups the
		// info locked.
		ButtonsGroup.GroupsList[ButtonGroupType.Interface].bLocked = true;
		InfoObj.CreateInfoObject("Prefabs/cubes_prefab", 1f, new Color(0, 0, 0, 0.5f));
		Host.Frame();
		var shade = Camera.main.transform.Find("sprite");
		Assert.Equal("white_fon", shade.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
		Assert.Equal(new Color(0, 0, 0, 0.5f), shade.GetComponent<Renderer>().sharedMaterial.color);
		// The shade is a camera child named "sprite" using the white_fon texture and the given
		// colour. The prefab clone sits in front of it with a smaller z.
		Assert.True(GameObject.Find("cubes_prefab(Clone)").transform.position.z < shade.position.z);
		Assert.True(ButtonsGroup.GroupsList[ButtonGroupType.PlayButton].bLocked);
		InfoObj.CloseLastInfoObject();
		Host.Frame();
		Assert.Null(GameObject.Find("cubes_prefab(Clone)"));
		Assert.True(shade == null);
		Assert.False(ButtonsGroup.GroupsList[ButtonGroupType.PlayButton].bLocked);
		Assert.True(ButtonsGroup.GroupsList[ButtonGroupType.Interface].bLocked);
	}

	[Fact]
	public void AnEmptyCounterOfferEntryAtTheFrontGoesAndAPassedThresholdStillShows()
	{
		Engine.Menu();
		PlayerPrefs.SetInt("isFileVersionChange", 0);
		CounterofferData b = Offer("FunnyFoods", 2, 1);
		// The null entry at the front is removed from the list, and the next entry's banner is
		// shown.
		var offers = Engine.Put<BannerCounteroffer>(new GameObject("Offers"), c => c._banners = new List<CounterofferData> { null, b });
		Assert.Same(b.bannerGO, offers.ShowCounterofferBanner());
		Assert.Equal(new[] { b }, offers._banners);
		CounterofferData a = Offer("SmartKid", 1, 3);
		// With SmartKid at the front and its threshold of 3, nothing shows. Once SmartKid is
		// installed, FunnyFoods shows again even though it was shown before.
		offers = Engine.Put<BannerCounteroffer>(new GameObject("Offers2"), c => c._banners = new List<CounterofferData> { a, b });
		Assert.Null(offers.ShowCounterofferBanner());
		DeviceOS.installedApps.Add("com.example.smartkid");
		AppDomainController.instance.AppIsInstalled("SmartKid", true);
		Assert.Same(b.bannerGO, offers.ShowCounterofferBanner());
	}

	[Fact]
	public void AButtonHiddenDuringItsTouchEffectEndsThatTouch()
	{
		Engine.Menu();
		var go = Engine.Quad("Btn");
		go.AddComponent<BoxCollider>();
		Engine.Put<ButtonWidgetStd>(go, c => { });
		go.SendMessage("OnMouseDownMT");
		go.SendMessage("OnMouseUpAsButtonMT");
		// Down then up starts the button's touch effect, counted in countTouchInProcess.
		// Deactivating the button mid-effect brings the count back to 0 by the next frame.
		Assert.Equal(1, ButtonWidgetStd.countTouchInProcess);
		go.SetActive(false);
		Host.Frame();
		Assert.Equal(0, ButtonWidgetStd.countTouchInProcess);
	}

	[Fact]
	public void AnAlphaPingPongEasesAndARotationOneUnderATurnedParentEndsWhereItStarted()
	{
		Engine.Menu();
		var faded = Engine.Quad("Faded");
		// A transparency swing from 0.2 to 0.8 alpha already shows a value in between at 0.1 s.
		PingPongObject.CreatePingPongObject(faded, Vector3.one * 0.2f, Vector3.one * 0.8f, 1, 2f, PingPongObject.PingPongObj.ParamSelector.Transparency);
		var parent = new GameObject("Turned");
		parent.transform.eulerAngles = new Vector3(0, 0, 90);
		var turned = Engine.Quad("Child");
		turned.transform.SetParent(parent.transform, false);
		// The rotation swing runs in local angles under a parent turned 90°. After the cycle it is
		// back at local 0, so world z reads 90.
		PingPongObject.CreatePingPongObject(turned, new Vector3(0, 0, 80), new Vector3(0, 0, 100), 1, 2f, PingPongObject.PingPongObj.ParamSelector.Rotation);
		Host.Run(0.1f);
		Assert.InRange(faded.GetComponent<Renderer>().sharedMaterial.color.a, 0.3f, 0.99f);
		Host.Run(2.5f);
		Assert.Equal(90f, turned.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void TheOldDummyViewQueryAnswersForTheDummyView()
	{
		Engine.Menu();
		AppState.instance.uiViewMode = CyreDorUIViewMode.DummyView;
#pragma warning disable CS0618
		Assert.True(AppState.instance.IsShowDummyView);
#pragma warning restore CS0618
	}
}
