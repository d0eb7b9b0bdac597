/*
 * The utility code the jobs rest on: the engine objects (buttons, layout, tweens, screen), the
 * Beldero.Utils helpers, the IM_* helpers, TextWithFields and the puzzle Packer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Beldero.Utils;
using EngineObjects;
using UnityEngine;
using Xunit;

public class EngineObjectsTests
{
	const string Layout = "Scene:TestScene\n" +
		"Name%Panel;Pos%0,0,50;Scale%1,1,1;Tex%Assets/Resources/UI/Textures/stamp.png;Width%400;Height%300\n" +
		"Name%Ok;Pos%100,-50,40;Scale%1,1,1;Tex%Assets/Resources/UI/Textures/stamp.png;Width%120;Height%80;Parent%Panel;Btn%Button,Common,PushButton\n";

	[Fact]
	public void ALayoutMakesTexturedObjectsUnderTheirParentsAndRegistersTheirButtons()
	{
		Engine.Menu();
		// Panel has no Parent, so it goes under MainSceneObject. Ok's collider is its Width x
		// Height of 120x80, the texture is named by its file name, and Btn places it in the Common
		// group.
		ButtonsImportExport.SetSceneSettings(Layout);
		var ok = GameObject.Find("Ok");
		Assert.Equal("Panel", ok.transform.parent.name);
		Assert.Equal("MainSceneObject", GameObject.Find("Panel").transform.parent.name);
		Assert.Equal(new Vector3(120, 80, 0), ok.GetComponent<BoxCollider>().size);
		Assert.Equal("stamp", ok.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
		Assert.Contains(ButtonObj.ButtonsList[ok], ButtonsGroup.GroupsList[ButtonGroupType.Common].ButtonsInGroup);
	}

	[Fact]
	public void ATapFindsTheNearestButtonUnderTheFingerAndALockedOneIsSkipped()
	{
		Engine.Menu();
		var clicked = new List<string>();
		Messenger.AddListener<ButtonObjParams>("ButtonClicked", b => clicked.Add(b.gObj.name));
		var back = Engine.Quad("Back", new Vector3(0, -400, 60), 300);
		var front = Engine.Quad("Front", new Vector3(0, -400, 40), 100);
		front.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
		ButtonObj.CreateButtonObj(back, ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.PushButton);
		var frontButton = ButtonObj.CreateButtonObj(front, ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.PushButton);
		Player.Tap(new Vector2(512, 184));
		// Screen x 572 maps to world x 120. That is outside Front's 100-wide collider (±50) but
		// inside the 300-wide Back, so Back is clicked.
		Player.Tap(new Vector2(512 + 60, 184));
		frontButton.bLocked = true;
		Player.Tap(new Vector2(512, 184));
		// The third tap, with Front locked, adds no entry to the list.
		Assert.Equal(new[] { "Front", "Back" }, clicked);
	}

	[Fact]
	public void ARadioButtonLocksItselfAndFreesTheOthersOfItsGroupOnly()
	{
		Engine.Fresh();
		// a and b share the radio group "size". Switching a and then b leaves b locked and a
		// freed, while the "colour" button stays as it was.
		var a = ButtonObj.CreateButtonObj(new GameObject("A"), ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.RadioButton, new Rect(), "size");
		var b = ButtonObj.CreateButtonObj(new GameObject("B"), ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.RadioButton, new Rect(), "size");
		var other = ButtonObj.CreateButtonObj(new GameObject("C"), ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.RadioButton, new Rect(), "colour");
		other.bLocked = true;
		ButtonObj.SwitchRadioButton(a);
		ButtonObj.SwitchRadioButton(b);
		Assert.False(a.bLocked);
		Assert.True(b.bLocked);
		Assert.True(other.bLocked);
		var ui = ButtonObj.CreateButtonObj(new GameObject("U"), ButtonAreaType.Button, ButtonGroupType.Interface, ButtonType.RadioButton, new Rect(), "ui");
		ButtonObj.ClearLists();
		// After ClearLists the Interface radio button is no longer in the lists, yet switching it
		// still locks it.
		ButtonObj.SwitchRadioButton(ui);
		Assert.True(ui.bLocked);
	}

	[Fact]
	public void ALayoutReadsItsNumbersWhateverTheCultureNamesItsRadioGroupAndReplacesItsRootAtOnce()
	{
		Engine.Menu();
		const string layout = "Scene:TestScene\n" +
			"Name%Panel;Pos%0,0,50;Scale%1,1,1;Tex%Assets/Resources/UI/Textures/stamp.png;Width%400;Height%300\n" +
			"Name%Size;Pos%10.5,0,40;Scale%0.5,0.5,1;Tex%Assets/Resources/UI/Textures/stamp.png;Width%100;Height%100;Parent%Panel;Btn%Button,Common,RadioButton,size\n";
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// Under German culture, 10.5 and 0.5 must still parse with '.'. Loading the layout twice
		// must leave a single MainSceneObject root.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			ButtonsImportExport.SetSceneSettings(layout);
			ButtonsImportExport.SetSceneSettings(layout);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		var size = GameObject.Find("Size");
		Assert.Equal(new Vector3(10.5f, 0, 40), size.transform.position);
		Assert.Equal(new Vector3(0.5f, 0.5f, 1), size.transform.localScale);
		Assert.Equal("size", ButtonObj.ButtonsList[size].RadioButtonGroupName);
		Assert.Single(SceneObjects.ByName("MainSceneObject"));
	}

	[Fact]
	public void ASceneSettingForAnUnknownScreenTakesTheTypeItsAspectIsClosestTo()
	{
		Engine.Menu();
		// 1080x2400 matches no known screen type. The settings stored only for iPad, the closest
		// aspect, are still applied and move the camera to x 123.
		Screen.width = 1080; Screen.height = 2400;
		DeviceObj.Initialize();
		Assert.Equal(DeviceObj.ScreenType.Unknown, DeviceObj.DeviceScreen);
		var scene = new EngineScript.DeviceSceneSettings();
		scene.ScenesCamObjSettings[DeviceObj.ScreenType.iPad] = new EngineScript.SceneSpecificCamObjSettings { CamSettings = new EngineScript.CameraSettings { x = 123 }, ObjSettingsList = new List<EngineScript.ObjectSettings>() };
		EngineScript.ScenesSettings = new Dictionary<string, EngineScript.DeviceSceneSettings> { { "TestScene", scene } };
		ButtonsImportExport.CorrectObjectsSettings("TestScene");
		Assert.Equal(123f, Camera.main.transform.position.x);
	}

	[Fact]
	public void GroupsLockAndUnlockTogetherOrOneAtATime()
	{
		Engine.Fresh();
		var common = ButtonObj.CreateButtonObj(new GameObject("A"), ButtonAreaType.Button, ButtonGroupType.Common);
		var ui = ButtonObj.CreateButtonObj(new GameObject("B"), ButtonAreaType.Button, ButtonGroupType.Interface);
		// LockAll locks one group only. LockAllGroups also sets bAllLocked, and UnlockAllGroups
		// clears the flag and every group.
		ButtonsGroup.LockAll(ButtonGroupType.Common);
		Assert.True(common.BtnGroup.bLocked);
		Assert.False(ui.BtnGroup.bLocked);
		ButtonsGroup.LockAllGroups();
		Assert.True(ButtonsGroup.bAllLocked && ui.BtnGroup.bLocked);
		ButtonsGroup.UnlockAllGroups();
		Assert.False(ButtonsGroup.bAllLocked || common.BtnGroup.bLocked || ui.BtnGroup.bLocked);
		// Clearing everything but Interface empties Common and keeps button B in Interface.
		ButtonsGroup.ClearAllGroupsExceptInterface();
		Assert.Empty(ButtonsGroup.GroupsList[ButtonGroupType.Common].ButtonsInGroup);
		Assert.Single(ButtonsGroup.GroupsList[ButtonGroupType.Interface].ButtonsInGroup);
	}

	[Fact]
	public void TweensReachTheirEndInTheirTime()
	{
		Engine.Menu();
		var moved = Engine.Quad("Moved", Vector3.zero);
		var scaled = Engine.Quad("Scaled", Vector3.zero);
		var turned = Engine.Quad("Turned", Vector3.zero);
		var faded = Engine.Quad("Faded", Vector3.zero);
		// All four tweens last 0.5 s. They are mid-way at 0.25 s and exactly at their ends by 0.65
		// s. A fade with delete false leaves its object in place.
		MovingObj.CreateMovingObject(moved, new Vector3(200, 100, 0), false, false, 0.5f);
		ScalingObj.CreateScalingObj(scaled, new Vector3(2, 2, 1), false, 0.5f);
		new RotatingObj(turned, new Vector3(0, 0, 90), false, 0.5f);
		AlphaObj.CreateAlphaObj(faded, 0f, false, 0.5f);
		Host.Run(0.25f);
		Assert.InRange(moved.transform.position.x, 1f, 199f);
		Host.Run(0.4f);
		Assert.Equal(new Vector3(200, 100, 0), moved.transform.position);
		Assert.Equal(new Vector3(2, 2, 1), scaled.transform.localScale);
		Assert.Equal(90f, turned.transform.eulerAngles.z, 2);
		Assert.Equal(0f, faded.GetComponent<Renderer>().sharedMaterial.color.a);
		Assert.False(faded == null);
		// A second scale tween on the same object reaches its own end of 3 within 0.3 s.
		ScalingObj.CreateScalingObj(scaled, new Vector3(3, 3, 1), false, 0.2f);
		Host.Run(0.3f);
		Assert.Equal(new Vector3(3, 3, 1), scaled.transform.localScale);
	}

	[Fact]
	public void AFadeThatDeletesDestroysItsObjectAndABounceComesBackToItsScale()
	{
		Engine.Menu();
		var faded = Engine.Quad("Faded", Vector3.zero);
		var gone = Engine.Quad("Gone", Vector3.zero);
		var bounced = Engine.Quad("Bounced", Vector3.zero);
		bounced.transform.localScale = new Vector3(1, 2, 1);
		AlphaObj.CreateAlphaObj(faded, 0f, true, 0.3f);
		AlphaObj.CreateAlphaObj(gone, 0f, true, 0.3f);
		BouncingObj.CreateStandardBounceObj(bounced);
		Host.Run(0.1f);
		// "Gone" is destroyed by the test in the middle of its fade, while the other tweens keep
		// running.
		UnityEngine.Object.Destroy(gone);
		Assert.NotEqual(new Vector3(1, 2, 1), bounced.transform.localScale);
		Assert.InRange(bounced.transform.localScale.y, 1.5f, 2.5f);
		// The bounce moves the y scale around its start of 2, within 1.5–2.5. By 2.1 s the scale
		// is back at exactly (1,2,1) and the deleting fade has destroyed its object.
		Host.Run(2f);
		Assert.True(faded == null);
		Assert.Equal(new Vector3(1, 2, 1), bounced.transform.localScale);
	}

	[Fact]
	public void TheScreenTypeAndTheWorldRectComeFromTheScreenAndTheCamera()
	{
		Engine.Menu();
		DeviceObj.Initialize();
		Assert.Equal(DeviceObj.ScreenType.iPad, DeviceObj.DeviceScreen);
		// A 1024x768 screen is typed iPad, and its world rect is 2048x1536 centred on zero, twice
		// the screen size. A 1136x640 screen is typed iPod5.
		Assert.Equal(new Rect(-1024, -768, 2048, 1536), DeviceObj.WorldScreenRect);
		Screen.width = 1136; Screen.height = 640;
		DeviceObj.Initialize();
		Assert.Equal(DeviceObj.ScreenType.iPod5, DeviceObj.DeviceScreen);
		// The camera pans to orthographic size 384 over 0.5 s and is exactly there by 0.6 s.
		CameraPanObj.SetCameraPanning(384f, Camera.main, 0.5f);
		Host.Run(0.6f);
		Assert.Equal(384f, Camera.main.orthographicSize);
	}

	[Fact]
	public void ChildrenAreFoundByNameAtAnyDepthAndTextLoadsFromResourcesAndFiles()
	{
		Engine.Fresh();
		var root = new GameObject("Root");
		var mid = new GameObject("Mid"); mid.transform.parent = root.transform;
		var leaf = new GameObject("Leaf"); leaf.transform.parent = mid.transform;
		// GetChild searches every depth, so the grandchild is found, and it returns null when no
		// child has the name.
		Assert.Equal(leaf, EngineUtils.GetChild(root.transform, "Leaf"));
		Assert.Null(EngineUtils.GetChild(root.transform, "None"));
		Assert.StartsWith("Scene:", EngineUtils.LoadText("ButtonsSettings/Menu_Start", EngineUtils.LoadingMethod.FromResources));
		var path = Path.Combine(Application.persistentDataPath, "saved");
		EngineUtils.SaveText(path, "hello");
		Assert.Equal("hello", EngineUtils.LoadText(path));
		var mesh = EngineUtils.CreateRectMesh(200f, 100f);
		Assert.Equal(new Vector3(200, 100, 0), mesh.bounds.size);
		var cwd = Directory.GetCurrentDirectory();
		// SaveText with a bare file name writes relative to the current directory. The directory
		// is restored in finally.
		Directory.SetCurrentDirectory(Application.persistentDataPath);
		try { EngineUtils.SaveText("plain.txt", "here"); }
		finally { Directory.SetCurrentDirectory(cwd); }
		Assert.Equal("here", File.ReadAllText(Path.Combine(Application.persistentDataPath, "plain.txt")));
	}

	[Fact]
	public void BoundsCoverEveryMeshInTheFrameOfTheirParent()
	{
		Engine.Fresh();
		var root = new GameObject("Root");
		Engine.Quad("Left", new Vector3(100, 0, 0)).transform.parent = root.transform;
		var right = Engine.Quad("Right", new Vector3(300, 0, 0));
		right.transform.parent = root.transform;
		right.transform.localScale = new Vector3(2, 2, 1);
		// Left is a 100-wide quad at x 100, spanning 50..150 and -50..50 in y. Right is scaled by
		// 2 at x 300, spanning 200..400 and -100..100. Together they give 50..400 by -100..100.
		var bounds = EngineUtils.CalculateBounds(root.transform);
		Assert.Equal((50f, -100f, 400f, 100f), (bounds.min.x, bounds.min.y, bounds.max.x, bounds.max.y));
	}

	[Fact]
	public void SoundFadesStopAtTheirTargetAndAStoppedSoundGoesWithoutAFade()
	{
		Engine.Menu();
		var faded = SoundObject.PlaySound_ReturnInfo("Service/AudioSingleClick", 1f, 1f, false, true);
		// The fade to 0.5 over 0.3 s ends exactly at 0.5 and removes its entry from SoundFaders. A
		// later change to the volume by hand is then kept.
		SoundObject.FadeSound(faded, 0.5f, 0.3f);
		Host.Run(0.5f);
		Assert.Equal(0.5f, faded.source.volume);
		Assert.Empty(SoundObject.SoundFaders);
		faded.source.volume = 0.8f;
		Host.Frame();
		Assert.Equal(0.8f, faded.source.volume);
		// A stopped sound's object is destroyed by the next frame, with no fade before it.
		SoundObject.StopSound(faded);
		Host.Frame();
		Assert.True(faded.gObj == null);
	}

	[Fact]
	public void ASliderFromAMinimumPlacesItsPointerByTheValueWithinItsRange()
	{
		Engine.Menu();
		var slider = ButtonObj.CreateButtonObj(Engine.Quad("Bar", Vector3.zero, 200f), ButtonAreaType.Button, ButtonGroupType.SliderBase);
		var pointer = ButtonObj.CreateButtonObj(Engine.Quad("Knob", Vector3.zero, 20f), ButtonAreaType.Button, ButtonGroupType.SliderPointer);
		// With a range of 10 to 20, the value 15 is the middle, so the pointer sits at the bar's
		// centre, x 0.
		var obj = new SliderObj(pointer, slider, SliderObj.SliderOrientation.Horizontal, 15f, 10f, 20f);
		Assert.Equal(0f, pointer.gObj.transform.position.x, 2);
		Assert.Equal(15f, obj.Value, 2);
	}

	[Fact]
	public void ADraggableButtonFollowsTheFingerAndIsReportedWhenLetGo()
	{
		Engine.Menu();
		var released = new List<string>();
		Messenger.AddListener<ButtonObjParams>("DraggedObjReleased", b => released.Add(b.gObj.name));
		var piece = Engine.Quad("Piece", new Vector3(0, -400, 40));
		piece.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
		ButtonObj.CreateButtonObj(piece, ButtonAreaType.Button, ButtonGroupType.Draggable, ButtonType.TactButton);
		// Dragging to screen (712, 284) lands at world ((712-512)*2, (284-384)*2) = (400, -200),
		// and the release is broadcast once.
		Player.Drag("Piece", new Vector2(712, 284));
		Assert.Equal(400f, piece.transform.position.x, 1);
		Assert.Equal(-200f, piece.transform.position.y, 1);
		Assert.Equal(new[] { "Piece" }, released);
	}

	[Fact]
	public void AButtonCreatorRegistersItsObjectByItsColliderWhenItHasNoTexture()
	{
		Engine.Menu();
		var go = new GameObject("Zone");
		go.transform.position = new Vector3(100, 100, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(200, 100, 1);
		Engine.Put<ButtonCreator>(go, c => c.ButtonGroup = ButtonGroupType.Common);
		// A 200x100 collider centred at (100, 100) gives a rect from x 0 and y 50, 200 wide and
		// 100 high. Without a texture, the collider sets the rect.
		Assert.Equal(new Rect(0, 50, 200, 100), ButtonObj.ButtonsList[go].ButtonRect);
		Assert.Equal(ButtonGroupType.Common, ButtonObj.ButtonsList[go].ButtonGroupType);
		var errors = new List<string>();
		Action<string, string, LogType> log = (message, stack, type) => { if (type == LogType.Exception) errors.Add(message); };
		Application.logMessageReceived += log;
		// A bare object with neither a texture nor a collider must not log an exception.
		try { Engine.Put<ButtonCreator>(new GameObject("Bare"), c => { }); }
		finally { Application.logMessageReceived -= log; }
		Assert.Empty(errors);
	}

	[Fact]
	public void CelebrationParticlesAreMadeAboveTheScreenFromEveryPicture()
	{
		Engine.Menu();
		DeviceObj.Initialize();
		var main = new GameObject("Main");
		var balls = ServiceFunctions.CreateParticles(ParticliesKind.Balls, main);
		int pictures = Resources.LoadAll("Scenes/All_Images/Balls").Length;
		// Each picture in the Balls folder gives five particles. All of them start above the top
		// of the world rect, off the screen.
		Assert.Equal(5 * pictures, balls.Count);
		Assert.All(balls, b => Assert.True(b.transform.position.y > DeviceObj.WorldScreenRect.yMax));
	}
}

public class BelderoUtilsTests
{
	/// <summary>
	/// Strict comparisons, so rectangles that only share an edge do not count as overlapping.
	/// </summary>
	static bool Overlap(Rect a, Rect b) { return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax; }

	[Fact]
	public void RectanglesArePackedWithoutOverlapInAFixedOrAGrowingArea()
	{
		var sizes = new[] { new Vector2(32, 32), new Vector2(64, 64), new Vector2(32, 32), new Vector2(64, 32) };
		// The four sizes cover 1024 + 4096 + 1024 + 2048 = 8192 = 128 x 64, so the fixed area has
		// to be filled with no gap. The growing variant reports the area it ended with through w
		// and h.
		var fixedRects = TreeBinPacker.Pack(sizes, 128, 64);
		var grown = TreeBinPacker.Pack(sizes, out int w, out int h);
		foreach (var rects in new[] { fixedRects, grown })
		{
			for (int i = 0; i < rects.Length; i++)
			{
				Assert.Equal(sizes[i], rects[i].size);
				for (int j = i + 1; j < rects.Length; j++) Assert.False(Overlap(rects[i], rects[j]));
			}
		}
		Assert.All(fixedRects, r => Assert.True(r.xMax <= 128 && r.yMax <= 64));
		Assert.All(grown, r => Assert.True(r.xMax <= w && r.yMax <= h));
		Assert.Empty(TreeBinPacker.Pack(new Vector2[0], 128, 64));
	}

	[Fact]
	public void RectanglesThatDoNotFitTheAreaAreRefused()
	{
		// Two 64-wide rectangles need 128 of width, but only 100 is given, so Pack throws and
		// names the area in its message.
		var e = Assert.Throws<TreeBinPacker.PackerException>(() => TreeBinPacker.Pack(new[] { new Vector2(64, 64), new Vector2(64, 64) }, 100, 64));
		Assert.Contains("do not fit into a 100x64", e.Message);
	}

	[Fact]
	public void ResamplingWeightsCoverTheSourceAndSumToOneBothWays()
	{
		foreach (var (from, to) in new[] { (2, 5), (8, 3) })
		{
			// Covers upsampling 2→5 and downsampling 8→3. For each target pixel, kx gives a source
			// range within bounds, and the weights in wx from index ki over that range add up to
			// 1.
			MagicKernel.CalcKernels(from, from, to, to);
			for (int i = 0; i < to; i++)
			{
				var k = MagicKernel.kx[i];
				Assert.InRange(k.min, 0, from - 1);
				Assert.InRange(k.max, k.min, from - 1);
				float sum = 0;
				for (int s = 0; s <= k.max - k.min; s++) sum += MagicKernel.wx[k.ki + s];
				Assert.Equal(1f, sum, 4);
			}
		}
	}

	[Fact]
	public void TheBrushSkipmapMarksWhatAStrokeStepMustStillPaint()
	{
		var brush = PixmapPainter.CircleBrush(7);
		var cache = new SkipmapCache(brush, 1, 1);
		// Index 3*7+3 is the centre of the 7x7 brush. With no step, the centre entry is 0 and the
		// corner is not. For a one-pixel step in x, cache[1, 0], the centre entry is nonzero.
		Assert.Equal(0u, cache[0, 0][3 * 7 + 3]);
		Assert.NotEqual(0u, cache[0, 0][0]);
		Assert.NotEqual(0u, cache[1, 0][3 * 7 + 3]);
		var painter = new PixmapPainter();
		painter.SetBrush(brush, cache);
		painter.Move(5, 5);
		// A one-pixel move picks the skipmap for step (1, 0). A jump of 14 pixels picks cache[0,
		// 0] instead.
		painter.Move(6, 5);
		Assert.Same(cache[1, 0], painter.Skipmap);
		painter.Move(20, 5);
		Assert.Same(cache[0, 0], painter.Skipmap);
		painter.EndStroke();
		Assert.False(painter.IsStroke);
	}

	[Fact]
	public void StringHelpersSliceSplitJoinAndParseWithFallbacks()
	{
		// A negative end counts back from the end, so (1, -1) on "hello" gives "ell". A start past
		// the length gives "".
		Assert.Equal("ell", "hello".Slice(1, -1));
		Assert.Equal("", "hi".Slice(5));
		// SplitBy cuts at the first separator only, so the rest keeps its '='. It returns false
		// when there is no separator.
		Assert.True("key=value=x".SplitBy("=", out var k, out var v));
		Assert.Equal(("key", "value=x"), (k, v));
		Assert.False("plain".SplitBy("=", out k, out v));
		Assert.Equal(new[] { "a", "b", "c" }, "a\r\nb\nc".SplitLines());
		Assert.Equal("1, 2", ", ".Join(new[] { 1, 2 }));
		// Empty strings are kept when joining, so two empties before "b" give ",,b".
		Assert.Equal(",,b", ",".Join("", "", "b"));
		Assert.Equal(",1", ",".Join(new object[] { "", 1 }));
		Assert.Equal(2.5f, StringUtils.ParseFloat("2.5"));
		Assert.Equal(7, StringUtils.ParseInt("x", 7));
		// The emoji is one code point made of two UTF-16 units, and both are removed.
		Assert.Equal("a", StringUtils.StringMinusCodepoint("a\U0001F600"));
	}

	[Fact]
	public void TheTokenizerSplitsCodeAndReadsBlocksUpToTheirEnd()
	{
		var blocks = new[] { new StringUtils.BlockToken("\"", null, "\\\""), new StringUtils.BlockToken("/*", "*/") };
		var tokens = StringUtils.IterTokens("x = 1.5e3 + \"a\\\"b\" /* c\nd */", 0, blocks, StringUtils.TokenType.Whitespace).ToList();
		Assert.Equal(new[] { "x", "=", "1.5e3", "+", "\"a\\\"b\"", "/* c\nd */" }, tokens.Select(t => t.Data));
		Assert.Equal(new[] { StringUtils.TokenType.Identifier, StringUtils.TokenType.Symbol, StringUtils.TokenType.Number, StringUtils.TokenType.Symbol, StringUtils.TokenType.String, StringUtils.TokenType.Comment },
			tokens.Select(t => t.type));
		// Body is the token without its quotes, with the escape left as written.
		Assert.Equal("a\\\"b", tokens[4].Body);
	}

	enum Kind { First = 1, Second = 4 }

	[Fact]
	public void ReflectionFindsTypesDelegatesAndEnumFields()
	{
		Assert.Equal(typeof(StringUtils), ReflectionUtils.FindType("Beldero.Utils.StringUtils"));
		Assert.Null(ReflectionUtils.FindType("No.Such.Type"));
		Assert.Contains(typeof(ButtonReactions_Pairs), ReflectionUtils.Subclasses<ButtonReactions>());
		Assert.Equal(new[] { ("First", 1), ("Second", 4) }, ReflectionUtils.IterEnumFields(typeof(Kind)).Select(p => (p.Key, p.Value)));
		// The method is found on the string instance by a case-insensitive name and bound as
		// Func<TypeCode>.
		var typeCode = ReflectionUtils.GetDelegate<Func<TypeCode>>("abc", "gettypecode");
		Assert.Equal(TypeCode.String, typeCode());
		Assert.Equal("Dictionary<String, Int32>", ReflectionUtils.CSharpName(typeof(Dictionary<string, int>)));
		// CSharpName drops namespaces and the outer type, so List<int>.Enumerator becomes
		// Enumerator<Int32>.
		Assert.Equal("Enumerator<Int32>", ReflectionUtils.CSharpName(typeof(List<int>.Enumerator)));
	}

	[Fact]
	public void OnlyObjectsMadeAtRunTimeAreMarkedAndCollected()
	{
		Engine.Fresh();
		// MarkGC renames objects made at run time to GC_NAME unless told not to. A loaded asset
		// keeps its name and survives GCCollect.
		var made = new GameObject("Made").MarkGC();
		var kept = new GameObject("Kept").MarkGC(false);
		var asset = Resources.Load<Texture2D>("UI/Textures/stamp").MarkGC();
		Assert.Equal(RuntimeAssets.GC_NAME, made.name);
		Assert.Equal("Kept", kept.name);
		Assert.Equal("stamp", asset.name);
		RuntimeAssets.GCCollect();
		Host.Frame();
		Assert.True(made == null);
		Assert.False(asset == null);
	}

	[Fact]
	public void SceneObjectsAreFoundActiveOrNotByNameTagAndComponent()
	{
		Engine.Fresh();
		var root = new GameObject("Root");
		var hidden = new GameObject("Hidden") { tag = "Player" };
		hidden.transform.parent = root.transform;
		hidden.AddComponent<BoxCollider>();
		hidden.SetActive(false);
		// ByName and ByTag also find inactive objects. FirstComponent(false) skips them, so it
		// gives null here.
		Assert.Contains(hidden, SceneObjects.ByName("Hidden"));
		Assert.Contains(hidden, SceneObjects.ByTag("Player"));
		Assert.Equal(hidden.GetComponent<BoxCollider>(), SceneObjects.FirstComponent<BoxCollider>());
		Assert.Null(SceneObjects.FirstComponent<BoxCollider>(false));
		Assert.Contains(root.transform, SceneObjects.Roots());
		Assert.DoesNotContain(hidden.transform, SceneObjects.Roots());
	}

	[Fact]
	public void PixelsPerCmComeFromTheScreensDpi()
	{
		Screen.dpi = 254;
		// 254 dpi divided by 2.54 cm per inch gives 100 pixels per cm.
		Assert.Equal(100f, PlatformUtils.PixelsPerCm, 3);
		Assert.True(PlatformUtils.ScreenResolutionX > 0 && PlatformUtils.ScreenResolutionY > 0);
	}

	[Fact]
	public void ShaderInfosLoadFromResourcesAndSetTheirPropertiesOnMaterials()
	{
		Engine.Fresh();
		// A fresh temp folder holds one ShaderInfos asset. Resources.Root points at it for the
		// test and is restored in finally.
		var root = Path.Combine(Path.GetTempPath(), "shaderinfo-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "ShaderInfos"));
		File.WriteAllText(Path.Combine(root, "ShaderInfos", "Fade.asset"), "{\"m_Script\": \"ShaderInfo\", \"shader_name\": \"Unlit/AlphaSelfIllumWithFade\", \"prop_infos\": [" +
			"{\"name\": \"_Fade\", \"description\": \"Fade\", \"value\": \"0.5\", \"meta\": \"0,1\", \"valueType\": \"Float\", \"context\": \"Range\"}," +
			"{\"name\": \"_Color\", \"description\": \"Tint\", \"value\": \"1,0,0,1\", \"valueType\": \"Color\", \"context\": \"Color\"}]}");
		var was = Resources.Root;
		Resources.Root = root;
		try
		{
			var info = ShaderInfo.Find("Unlit/AlphaSelfIllumWithFade");
			Assert.Equal(new[] { "_Fade", "_Color" }, info.Select(p => p.name));
			Assert.Null(ShaderInfo.Find("Unlit/None"));
			var mat = new Material(info.shader);
			var fade = (ShaderInfo.FloatProperty)info["_Fade"];
			// Reset applies the asset's value of 0.5. Set and Get work on both a material and a
			// MaterialPropertyBlock.
			fade.Reset(mat);
			Assert.Equal(0.5f, mat.GetFloat("_Fade"));
			fade.Set(mat, 0.25f);
			Assert.Equal(0.25f, fade.Get(mat));
			var block = new MaterialPropertyBlock();
			((ShaderInfo.ColorProperty)info["_Color"]).Set(block, Color.green);
			Assert.Equal(Color.green, ((ShaderInfo.ColorProperty)info["_Color"]).Get(block));
		}
		finally { Resources.Root = was; }
	}
}

public class HelperTests
{
	[Fact]
	public void PathsSplitIntoFolderNameAndExtension()
	{
		// The folder keeps its trailing slash and the extension keeps its dot. An empty path gives
		// three empty strings.
		IM_FileUtils.SplitPath("Assets/UI/btn.png", out var dir, out var file, out var ext);
		Assert.Equal(("Assets/UI/", "btn", ".png"), (dir, file, ext));
		IM_FileUtils.SplitPath("", out dir, out file, out ext);
		Assert.Equal(("", "", ""), (dir, file, ext));
		Assert.Equal("Assets/UI/", IM_FileUtils.StripFilename("Assets/UI/btn.png", true));
	}

	[Fact]
	public void SpriteMeshesCoverTheirRectAndSubregionsScaleWithTheTexture()
	{
		var mesh = IM_MeshUtils.SpriteMesh(new Rect(-50, -20, 100, 40));
		var bounds = IM_MeshUtils.CalculateBounds(mesh);
		Assert.Equal(new Vector3(100, 40, 0), bounds.size);
		Assert.Equal(new Rect(-50, -20, 100, 40), IM_MeshUtils.SpriteRect(bounds));
		// On a 256x256 texture, the region x 128..256, y 0..128 is the right half of the lower
		// half. On the 100x40 rect that is x 0..50 and y -20..0.
		Assert.Equal(new Rect(0, -20, 50, 20), IM_MeshUtils.SpriteSubregion(bounds, new Rect(128, 0, 128, 128), new Vector2(256, 256)));
		var copy = IM_MeshUtils.CopyMesh(mesh);
		Assert.Equal(mesh.vertices, copy.vertices);
		Assert.Equal(mesh.triangles, copy.triangles);
	}

	[Fact]
	public void HierarchyHelpersWalkTagAndNameThePath()
	{
		Engine.Fresh();
		var root = new GameObject("Root").transform;
		var a = new GameObject("A").transform; a.parent = root;
		var b = new GameObject("B").transform; b.parent = a;
		b.gameObject.AddComponent<BoxCollider>();
		var seen = new List<string>();
		// WalkHierarchy visits the parent before its children.
		root.WalkHierarchy(t => seen.Add(t.name));
		Assert.Equal(new[] { "Root", "A", "B" }, seen);
		root.RecursiveSetTag("Player");
		Assert.Equal("Player", b.tag);
		Assert.Equal("A/B", b.HierarchyPath(root));
		// HierarchyPath gives the path below an ancestor and null when the given transform is not
		// one.
		Assert.Null(root.HierarchyPath(b));
		// The collider on the grandchild is disabled too, so the call reaches down the hierarchy.
		root.gameObject.EnableAllComponents(false, true);
		Assert.False(b.GetComponent<BoxCollider>().enabled);
		Assert.Same(b.GetComponent<BoxCollider>(), b.gameObject.EnsureComponent<BoxCollider>());
		b.ResetToParent(root);
		Assert.Equal(root, b.parent);
		Assert.Contains(b.gameObject, IM_SceneObjects.ByName("B"));
		Assert.Contains(root, IM_SceneObjects.Roots());
		Assert.DoesNotContain(b, IM_SceneObjects.Roots());
		Assert.Equal(3, IEnumerableExtensions.First(new[] { 3, 4 }));
	}

	[Fact]
	public void APngFileLoadsIntoATextureAndABadOneGivesTheBlackTexture()
	{
		Engine.Fresh();
		var dir = Path.Combine(Path.GetTempPath(), "dlc-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		var png = new Texture2D(4, 2);
		File.WriteAllBytes(Path.Combine(dir, "a.png"), png.EncodeToPNG());
		File.WriteAllText(Path.Combine(dir, "bad.png"), "not a picture");
		var tex = DLCUtils.LocalLoadPNGTexture(Path.Combine(dir, "a.png"));
		Assert.Equal((4, 2), (tex.width, tex.height));
		// Bytes that are not a PNG and a missing file both give the shared blackTexture rather
		// than throwing.
		Assert.Same(Texture2D.blackTexture, DLCUtils.LocalLoadPNGTexture(Path.Combine(dir, "bad.png")));
		Assert.Same(Texture2D.blackTexture, DLCUtils.LocalLoadPNGTexture(Path.Combine(dir, "none.png")));
		// Text saved and loaded keeps non-ASCII characters. A missing file loads as "".
		Assert.True(DLCUtils.LocalSaveStringData(Path.Combine(dir, "s.txt"), "данные"));
		Assert.Equal("данные", DLCUtils.LocalLoadStringData(Path.Combine(dir, "s.txt")));
		Assert.Equal("", DLCUtils.LocalLoadStringData(Path.Combine(dir, "none.txt")));
	}

	[Fact]
	public void TextFieldsKeepTheirTagsAndDataAndALineSplitsIntoCharactersAndFields()
	{
		// MakeMeta wraps a tag and its data into one field that IsMeta, IsTag and GetMetaData can
		// read back. TagAndData returns the tag and leaves only the data in s.
		var field = TextWithFields.MakeMeta(TextWithFields.TAG_FOLD + "BodyB:0");
		Assert.True(TextWithFields.IsMeta(field));
		Assert.True(TextWithFields.IsTag(field, TextWithFields.TAG_FOLD));
		Assert.False(TextWithFields.IsTag(field, TextWithFields.TAG_COLOR));
		Assert.Equal("BodyB:0", TextWithFields.GetMetaData(field));
		var s = field;
		Assert.Equal(TextWithFields.TAG_FOLD, TextWithFields.TagAndData(ref s));
		Assert.Equal("BodyB:0", s);
		// A line splits into single characters, with each field kept whole.
		Assert.Equal(new[] { "a", field, "b" }, TextWithFields.ParseElements("a" + field + "b"));
	}
}

public class PackerTests
{
	[Fact]
	public void ThePackerLaysTheCutSheetsBesideThePictureAndWritesTheirCoordinates()
	{
		Engine.Fresh();
		var root = Path.Combine(Path.GetTempPath(), "packer-" + Guid.NewGuid().ToString("N"));
		void Write(string path, string text) { Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path))); File.WriteAllText(Path.Combine(root, path), text); }
		void Png(string path, int w, int h) { Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path))); File.WriteAllBytes(Path.Combine(root, path), new Texture2D(w, h).EncodeToPNG()); }
		// The knife info names picture "pic". Its knife file lists the sheets s1 and s2, and the
		// crop data gives each a rect and a position on either side of the picture.
		Write("Res/KnivesData/KnivesInfo.txt", "pic;1_a;0;0,0,0;1,1,1\n");
		Write("Res/KnivesData/Knife_1.txt", "s1\ns2\n");
		Write("Res/CropData/pic.txt", "s1;0,0,100,100;-100,0,0\ns2;0,0,100,100;100,0,0\n");
		Png("Res/PuzzleData/KnivesTextures/s1.png", 100, 100);
		Png("Res/PuzzleData/KnivesTextures/s2.png", 100, 100);
		Png("Res/pic.png", 400, 400);
		// Resources.Root and Application.dataPath are pointed into the temp folder and restored
		// together in finally.
		var was = (Resources.Root, Application.dataPath);
		Resources.Root = Path.Combine(root, "Res");
		Application.dataPath = Path.Combine(root, "Out");
		try
		{
			var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			cam.orthographic = true; cam.orthographicSize = 384; cam.farClipPlane = 2000;
			cam.transform.position = new Vector3(0, 0, -100);
			var main = new GameObject("MainSceneObject");
			var objects = new GameObject("_OBJECTS_"); objects.transform.parent = main.transform;
			var pic = ButtonObj.CreateObjectFromTexture("pic", "pic");
			pic.transform.parent = objects.transform;
			var home = new GameObject("HomeBtn");
			home.transform.position = new Vector3(-450, 330, 0);
			home.AddComponent<BoxCollider>().size = new Vector3(80, 80, 1);
			Engine.Put<Packer>(new GameObject("Packer"), c => { });
			// Putting the Packer on runs it at once. It writes pic.txt under the iPod4 folder,
			// with a header line for the picture and one line per sheet in no fixed order, so the
			// sheet names are sorted. It also writes PlacedObjects.txt listing the picture.
			var lines = File.ReadAllLines(Path.Combine(root, "Out", "PuzzleKnivesCoords", "iPod4", "pic.txt"));
			Assert.StartsWith("pic;", lines[0]);
			Assert.Equal(new[] { "s1", "s2" }, lines.Skip(1).Select(l => l.Split(';')[0]).OrderBy(n => n));
			Assert.Equal("pic\n", File.ReadAllText(Path.Combine(root, "Out", "PuzzleKnivesCoords", "iPod4", "PlacedObjects.txt")));
		}
		finally { (Resources.Root, Application.dataPath) = was; }
	}
}
