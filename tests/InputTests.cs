/*
 * Input: InputMT's virtual mouse and its messages, menus for remotes and pads, button widgets.
 */
using System.IO;
using Xunit;

public class InputTests
{
	// Two items in a menu along the bottom of the main menu, each opening its own address.
	static string Item(string name, int x, string uri)
	{
		return "add " + name + " MeshFilter;set " + name + " MeshFilter sharedMesh {\"size\":[200,200]};add " + name + " MeshRenderer;add " + name + " BoxCollider;" +
			"set " + name + " BoxCollider size 200,200,1;set " + name + " Transform parent Menu;set " + name + " Transform localPosition " + x + ",-650,0;" +
			"add " + name + " InputMTButton;add " + name + " UriOpenButton;set " + name + " UriOpenButton defaultUri " + uri + ";set " + name + " UriOpenButton widgetSettings.parentalGate false;";
	}
	const string Menu = "wait 6;add Menu InputMTMenu;";

	[Fact]
	public void APressOpensOnlyWhenTheFingerIsLiftedOverTheSameObject()
	{
		var run = new PlayerRun().Run(Menu + Item("ItemA", -300, "http://a.example") + "wait 0.1;drag ItemA 900 700;wait 0.5;tap ItemA;wait 0.5");
		Assert.Equal(1, run.Output.Split("open-url: http://a.example").Length - 1);
	}

	[Fact]
	public void ArrowKeysMoveTheSelectionAndSubmitPressesTheSelectedItem()
	{
		var run = new PlayerRun().Run(Menu + Item("ItemA", -300, "http://a.example") + Item("ItemB", 300, "http://b.example") +
			"set Menu InputMTMenu FistItem ItemA;wait 0.5;key Return;wait 1;key RightArrow;wait 0.5;key Return;wait 1;key LeftArrow;wait 0.5;key Return;wait 1");
		run.InOrder("open-url: http://a.example", "open-url: http://b.example", "open-url: http://a.example");
	}

	[Fact]
	public void AWidgetRefusesATouchWhileLockedOrCantExecute()
	{
		var run = new PlayerRun().Run(Menu + Item("ItemA", -300, "http://a.example") + "wait 0.1;set ItemA UriOpenButton widgetSettings.canExecute false;tap ItemA;wait 0.5;" +
			"set ItemA UriOpenButton widgetSettings.canExecute true;tap ItemA;wait 0.5");
		Assert.Equal(1, run.Output.Split("open-url: http://a.example").Length - 1);
		Assert.Contains("audio: play UI/Sounds/SingleClick", run.Output);
	}
}
