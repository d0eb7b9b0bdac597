/*
 * Logic: the wheels stop on a pattern with a question mark and three cards drop in; the right card
 * dragged onto the question mark is fixed, a wrong one slides back. Which card is right is read
 * from a first run that tries them in turn (a wrong one slides back, so the next can be tried).
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class LogicTests
{
	const string Start = "wait 6;tap but_logic;wait 3;tap DOM;wait 12;";

	/// <summary>The screen point of the question mark and the number of the right card.</summary>
	static (string at, int right) Board()
	{
		var run = new PlayerRun().Run(Start + "show");
		var x = int.Parse(Regex.Match(run.LastScreen, @"\n  quest pos=\((-?\d+), 213").Groups[1].Value);
		var at = (512 + x / 2) + " 490";
		run = new PlayerRun().Run(Start + string.Join("", Enumerable.Range(1, 3).Select(i => "drag replace_" + i + " " + at + ";wait 2;")));
		var beforeFix = run.Output.Substring(0, run.Output.IndexOf("Service/PlaceFixed"));
		return (at, Regex.Matches(beforeFix, "Service/Slide").Count + 1);
	}

	[Fact]
	public void TheRightCardOnTheQuestionMarkIsFixedPraisedAndANewRoundStarts()
	{
		var (at, right) = Board();
		var run = new PlayerRun().Run(Start + "drag replace_" + right + " " + at + ";wait 8");
		run.InOrder("Logic/Falling", "Service/PlaceFixed", "Sounds/GameFinished", "Sounds/ObjectsInfo/R_0", "Logic/Rotation", "Logic/Stop4", "Logic/Falling");
		Assert.DoesNotContain("Service/Slide", run.Output);
	}

	[Fact]
	public void AWrongCardSlidesBackToItsPlace()
	{
		var (at, right) = Board();
		var wrong = right % 3 + 1;
		var run = new PlayerRun().Run(Start + "drag replace_" + wrong + " " + at + ";wait 2;show");
		Assert.Contains("Service/Slide", run.Output);
		Assert.DoesNotContain("PlaceFixed", run.Output);
		Assert.Contains("replace_" + wrong + " pos=(" + (wrong * 400 - 800) + ", -500, ", run.LastScreen);
	}
}
