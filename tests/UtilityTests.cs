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
	static void Menu()
	{
		Engine.Fresh();
		Player.Start();
		Host.Run(6);
	}

	static GameObject Quad(string name, Vector3 at, float size = 100f)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<MeshFilter>().sharedMesh = EngineUtils.CreateRectMesh(size, size);
		go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/AlphaSelfIllumWithFade"));
		return go;
	}

	const string Layout = "Scene:TestScene\n" +
		"Name%Panel;Pos%0,0,50;Scale%1,1,1;Tex%Assets/Resources/UI/Textures/stamp.png;Width%400;Height%300\n" +
		"Name%Ok;Pos%100,-50,40;Scale%1,1,1;Tex%Assets/Resources/UI/Textures/stamp.png;Width%120;Height%80;Parent%Panel;Btn%Button,Common,PushButton\n";

	[Fact]
	public void ALayoutMakesTexturedObjectsUnderTheirParentsAndRegistersTheirButtons()
	{
		Menu();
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
		Menu();
		var clicked = new List<string>();
		Messenger.AddListener<ButtonObjParams>("ButtonClicked", b => clicked.Add(b.gObj.name));
		var back = Quad("Back", new Vector3(0, -400, 60), 300);
		var front = Quad("Front", new Vector3(0, -400, 40), 100);
		front.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
		ButtonObj.CreateButtonObj(back, ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.PushButton);
		var frontButton = ButtonObj.CreateButtonObj(front, ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.PushButton);
		Player.Tap(new Vector2(512, 184));
		Player.Tap(new Vector2(512 + 60, 184));
		frontButton.bLocked = true;
		Player.Tap(new Vector2(512, 184));
		Assert.Equal(new[] { "Front", "Back" }, clicked);
	}

	[Fact]
	public void ARadioButtonLocksItselfAndFreesTheOthersOfItsGroupOnly()
	{
		Engine.Fresh();
		var a = ButtonObj.CreateButtonObj(new GameObject("A"), ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.RadioButton, new Rect(), "size");
		var b = ButtonObj.CreateButtonObj(new GameObject("B"), ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.RadioButton, new Rect(), "size");
		var other = ButtonObj.CreateButtonObj(new GameObject("C"), ButtonAreaType.Button, ButtonGroupType.Common, ButtonType.RadioButton, new Rect(), "colour");
		other.bLocked = true;
		ButtonObj.SwitchRadioButton(a);
		ButtonObj.SwitchRadioButton(b);
		Assert.False(a.bLocked);
		Assert.True(b.bLocked);
		Assert.True(other.bLocked);
	}

	[Fact]
	public void GroupsLockAndUnlockTogetherOrOneAtATime()
	{
		Engine.Fresh();
		var common = ButtonObj.CreateButtonObj(new GameObject("A"), ButtonAreaType.Button, ButtonGroupType.Common);
		var ui = ButtonObj.CreateButtonObj(new GameObject("B"), ButtonAreaType.Button, ButtonGroupType.Interface);
		ButtonsGroup.LockAll(ButtonGroupType.Common);
		Assert.True(common.BtnGroup.bLocked);
		Assert.False(ui.BtnGroup.bLocked);
		ButtonsGroup.LockAllGroups();
		Assert.True(ButtonsGroup.bAllLocked && ui.BtnGroup.bLocked);
		ButtonsGroup.UnlockAllGroups();
		Assert.False(ButtonsGroup.bAllLocked || common.BtnGroup.bLocked || ui.BtnGroup.bLocked);
		ButtonsGroup.ClearAllGroupsExceptInterface();
		Assert.Empty(ButtonsGroup.GroupsList[ButtonGroupType.Common].ButtonsInGroup);
		Assert.Single(ButtonsGroup.GroupsList[ButtonGroupType.Interface].ButtonsInGroup);
	}

	[Fact]
	public void TweensReachTheirEndInTheirTime()
	{
		Menu();
		var moved = Quad("Moved", Vector3.zero);
		var scaled = Quad("Scaled", Vector3.zero);
		var turned = Quad("Turned", Vector3.zero);
		var faded = Quad("Faded", Vector3.zero);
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
	}

	[Fact]
	public void AFadeThatDeletesDestroysItsObjectAndABounceComesBackToItsScale()
	{
		Menu();
		var faded = Quad("Faded", Vector3.zero);
		var bounced = Quad("Bounced", Vector3.zero);
		AlphaObj.CreateAlphaObj(faded, 0f, true, 0.3f);
		BouncingObj.CreateStandardBounceObj(bounced);
		Host.Run(0.1f);
		Assert.NotEqual(Vector3.one, bounced.transform.localScale);
		Host.Run(2f);
		Assert.True(faded == null);
		Assert.Equal(Vector3.one, bounced.transform.localScale);
	}

	[Fact]
	public void TheScreenTypeAndTheWorldRectComeFromTheScreenAndTheCamera()
	{
		Menu();
		DeviceObj.Initialize();
		Assert.Equal(DeviceObj.ScreenType.iPad, DeviceObj.DeviceScreen);
		Assert.Equal(new Rect(-1024, -768, 2048, 1536), DeviceObj.WorldScreenRect);
		Screen.width = 1136; Screen.height = 640;
		DeviceObj.Initialize();
		Assert.Equal(DeviceObj.ScreenType.iPod5, DeviceObj.DeviceScreen);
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
		Assert.Equal(leaf, EngineUtils.GetChild(root.transform, "Leaf"));
		Assert.Null(EngineUtils.GetChild(root.transform, "None"));
		Assert.StartsWith("Scene:", EngineUtils.LoadText("ButtonsSettings/Menu_Start", EngineUtils.LoadingMethod.FromResources));
		var path = Path.Combine(Application.persistentDataPath, "saved");
		EngineUtils.SaveText(path, "hello");
		Assert.Equal("hello", EngineUtils.LoadText(path));
		var mesh = EngineUtils.CreateRectMesh(200f, 100f);
		Assert.Equal(new Vector3(200, 100, 0), mesh.bounds.size);
	}

	[Fact]
	public void ADraggableButtonFollowsTheFingerAndIsReportedWhenLetGo()
	{
		Menu();
		var released = new List<string>();
		Messenger.AddListener<ButtonObjParams>("DraggedObjReleased", b => released.Add(b.gObj.name));
		var piece = Quad("Piece", new Vector3(0, -400, 40));
		piece.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
		ButtonObj.CreateButtonObj(piece, ButtonAreaType.Button, ButtonGroupType.Draggable, ButtonType.TactButton);
		Player.Drag("Piece", new Vector2(712, 284));
		Assert.Equal(400f, piece.transform.position.x, 1);
		Assert.Equal(-200f, piece.transform.position.y, 1);
		Assert.Equal(new[] { "Piece" }, released);
	}

	[Fact]
	public void AButtonCreatorRegistersItsObjectByItsColliderWhenItHasNoTexture()
	{
		Menu();
		var go = new GameObject("Zone");
		go.transform.position = new Vector3(100, 100, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(200, 100, 1);
		var creator = (ButtonCreator)Host.AddInEditor(go, typeof(ButtonCreator));
		creator.ButtonGroup = ButtonGroupType.Common;
		Host.Frame();
		Assert.Equal(new Rect(0, 50, 200, 100), ButtonObj.ButtonsList[go].ButtonRect);
		Assert.Equal(ButtonGroupType.Common, ButtonObj.ButtonsList[go].ButtonGroupType);
	}

	[Fact]
	public void CelebrationParticlesAreMadeAboveTheScreenFromEveryPicture()
	{
		Menu();
		DeviceObj.Initialize();
		var main = new GameObject("Main");
		var balls = ServiceFunctions.CreateParticles(ParticliesKind.Balls, main);
		int pictures = Resources.LoadAll("Scenes/All_Images/Balls").Length;
		Assert.Equal(5 * pictures, balls.Count);
		Assert.All(balls, b => Assert.True(b.transform.position.y > DeviceObj.WorldScreenRect.yMax));
	}
}
