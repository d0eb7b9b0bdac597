/*
 * Input: InputMT's virtual mouse and its messages, menus for remotes and pads, button widgets, the carousel.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests for the input layer. Some tests run the player in its own process through PlayerRun and
/// check its printed output. Others drive it directly in this process through Engine, Player, Input
/// and Host, so that they can attach Messenger listeners and read live transforms.
/// </summary>
public class InputTests
{
	// Two items in a menu along the bottom of the main menu, each opening its own address.
	static string Item(string name, int x, string uri)
	{
		return "add " + name + " MeshFilter;set " + name + " MeshFilter sharedMesh {\"size\":[200,200]};add " + name + " MeshRenderer;add " + name + " BoxCollider;" +
			"set " + name + " BoxCollider size 200,200,1;set " + name + " Transform parent Menu;set " + name + " Transform localPosition " + x + ",-650,0;" +
			"add " + name + " InputMTButton;add " + name + " UriOpenButton;set " + name + " UriOpenButton defaultUri " + uri + ";set " + name + " UriOpenButton widgetSettings.parentalGate false;";
	}
	/// <summary>
	/// Waits 6 seconds, then adds InputMTMenu to a new Menu object. Item parents itself to Menu, so
	/// this string must come before any Item string in a script.
	/// </summary>
	const string Menu = "wait 6;add Menu InputMTMenu;";

	[Fact]
	public void APressOpensOnlyWhenTheFingerIsLiftedOverTheSameObject()
	{
		// The drag presses on ItemA but lifts at screen point 900,700, away from the item, so it
		// must not open anything. The tap then presses and lifts on ItemA and opens once.
		var run = new PlayerRun().Run(Menu + Item("ItemA", -300, "http://a.example") + "wait 0.1;drag ItemA 900 700;wait 0.5;tap ItemA;wait 0.5");
		// Splitting on the marker gives one more piece than there are matches. So Length - 1
		// counts the opens, and 1 means the drag added none.
		Assert.Equal(1, run.Output.Split("open-url: http://a.example").Length - 1);
	}

	[Fact]
	public void ArrowKeysMoveTheSelectionAndSubmitPressesTheSelectedItem()
	{
		// With FistItem set to ItemA, Return opens A. RightArrow moves to ItemB at x 300, so
		// Return opens B. LeftArrow moves back, so Return opens A again. Each wait lets the open
		// print before the next key.
		var run = new PlayerRun().Run(Menu + Item("ItemA", -300, "http://a.example") + Item("ItemB", 300, "http://b.example") +
			"set Menu InputMTMenu FistItem ItemA;wait 0.5;key Return;wait 1;key RightArrow;wait 0.5;key Return;wait 1;key LeftArrow;wait 0.5;key Return;wait 1");
		// InOrder looks for each line after the end of the previous match, so A, B, A must appear
		// in that sequence.
		run.InOrder("open-url: http://a.example", "open-url: http://b.example", "open-url: http://a.example");
	}

	[Fact]
	public void AWidgetRefusesATouchWhileLockedOrCantExecute()
	{
		// The first tap comes while canExecute is false and must not open. The second tap comes
		// after it is set true.
		var run = new PlayerRun().Run(Menu + Item("ItemA", -300, "http://a.example") + "wait 0.1;set ItemA UriOpenButton widgetSettings.canExecute false;tap ItemA;wait 0.5;" +
			"set ItemA UriOpenButton widgetSettings.canExecute true;tap ItemA;wait 0.5");
		Assert.Equal(1, run.Output.Split("open-url: http://a.example").Length - 1);
		// The click sound is only checked to appear somewhere in the output, not tied to either
		// tap.
		Assert.Contains("audio: play UI/Sounds/SingleClick", run.Output);
	}

	// A carousel strip of 600-unit items, with a tap area to its right.
	const string Strip = "wait 6;add Strip MeshFilter;set Strip MeshFilter sharedMesh {\"size\":[600,300]};add Strip MeshRenderer;" +
		"add Right MeshFilter;set Right MeshFilter sharedMesh {\"size\":[200,200]};add Right MeshRenderer;add Right BoxCollider;set Right BoxCollider size 200,200,1;" +
		"set Right Transform localPosition 800,-500,-10;add Strip HScrollProxyWidget;" +
		"set Strip HScrollProxyWidget settings {\"moving\":{\"type\":\"CircOut\"},\"tapObjects\":{\"tapCenter\":[]},\"boundFrameData\":{\"toTapFrame\":{},\"toPanFrame\":{}}};" +
		"set Strip HScrollProxyWidget settings.tapObjects.tapRight Right;wait 0.5;";

	[Fact]
	public void TheCarouselMovesAnItemForATapBesideItAndSnapsToAnItemAfterADrag()
	{
		// The three show commands give three screens: at rest, after the tap on Right, and after a
		// drag on the strip toward screen point 100,50.
		var run = new PlayerRun().Run(Strip + "show;tap Right;wait 1;show;drag Strip 100 50;wait 1;show");
		Assert.Contains("Strip pos=(0, 0, 0)", run.Screens[0]);
		// One tap beside the strip moves it by one 600-unit item, from 0 to 600.
		Assert.Contains("Strip pos=(600, 0, 0)", run.Screens[1]);
		// After the drag the strip rests at -600, a whole multiple of the 600-unit item width
		// rather than wherever the finger stopped.
		Assert.Contains("Strip pos=(-600, 0, 0)", run.Screens[2]);
	}

	[Fact]
	public void ACarouselMoveByABackLawStartsFromItsPlace()
	{
		// Swaps the moving law in the settings JSON from CircOut to BackIn.
		var strip = Strip.Replace("CircOut", "BackIn");
		// The show 0.05 s after the tap catches the strip mid-move. The second show, one second
		// later, sees where it settled.
		var run = new PlayerRun().Run(strip + "tap Right;wait 0.05;show;wait 1;show");
		// Takes the text between "Strip pos=(" and the first comma as x. Parsing with the
		// invariant culture reads the decimal point the same on any machine.
		var x = float.Parse(run.Screens[0].Split("Strip pos=(")[1].Split(',')[0], System.Globalization.CultureInfo.InvariantCulture);
		// Allows a dip a little below the start at 0, and anything up to the target at 600.
		Assert.InRange(x, -100f, 600f);
		Assert.Contains("Strip pos=(600, 0, 0)", run.Screens[1]);
	}

	[Fact]
	public void ACarouselTapOnTheActiveItemSelectsItAndALongPressBesideItMovesOnUntilReleased()
	{
		Engine.Fresh();
		Player.Start();
		// Strip holds "wait 0.5;" only as its last command. So this insert adds a 300x300 Center
		// collider at 0,-500 and sets it as tapCenter just before that wait.
		var script = Strip.Replace("wait 0.5;", "add Center BoxCollider;set Center BoxCollider size 300,300,1;set Center Transform localPosition 0,-500,-10;" +
			"set Strip HScrollProxyWidget settings.tapObjects.tapCenter Center;wait 0.5;");
		foreach (var line in script.Split(';')) Player.Command(line);
		var selected = new List<int>();
		// Keeps only the first argument, the item number.
		Messenger.AddListener<int, int>("mg_uiSPTapActiveItem", (item, i) => selected.Add(item));
		Player.Tap("Center");
		Host.Run(1);
		// The press over Right is held for 2 seconds before release. That is long enough for the
		// strip to move by more than one item.
		Input.Press(Player.ScreenPoint(GameObject.Find("Right")));
		Host.Run(2);
		Input.Release();
		Host.Run(2);
		// Only the tap on Center selects, and it selects item 0. The long press beside the strip
		// adds no selection.
		Assert.Equal(new[] { 0 }, selected);
		// 1200 is two 600-unit items, so the held press moved the strip at least twice.
		Assert.True(GameObject.Find("Strip").transform.localPosition.x >= 1200, "a long press moves more than one item");
	}

	[Fact]
	public void TheTouchEffectFollowsTheFingerAndGoesHalfASecondAfterIt()
	{
		Engine.Menu();
		foreach (var line in ("add Spark MeshFilter;add Spark MeshRenderer;set Spark MeshFilter sharedMesh {\"size\":[50,50]};" +
			"add FxCam Camera;set FxCam Camera orthographic true;add FxCam TouchEffect;set FxCam TouchEffect effectTouch Spark;wait 0.1").Split(';'))
			Player.Command(line);
		var fx = GameObject.Find("FxCam").transform;
		Input.Press(new Vector2(512, 384));
		Host.Frame();
		// Moving 100 screen pixels right from 512,384 should put the effect at world x 200,
		// matching the world-equals-twice-screen scale used by these tests.
		Input.Move(new Vector2(612, 384));
		Host.Frame();
		Assert.Equal(1, fx.childCount);
		Assert.Equal(new Vector3(200, 0, 5), fx.GetChild(0).position);
		Input.Release();
		Host.Frame();
		// After release, one frame plus 0.6 s passes the half second the effect lingers, so the
		// child must be gone.
		Host.Run(0.6f);
		Assert.Equal(0, fx.childCount);
	}
}
