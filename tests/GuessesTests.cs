/*
 * Guesses: the question and the characters on the board are read from a first run with the same
 * script, then the right or a wrong character is tapped by its name.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class GuessesTests
{
	const string Start = "wait 6;tap butt_questions;wait 3;tap DOM;wait 6;";

	/// <summary>The character the first question asks for, and one other on the board.</summary>
	static (string right, string wrong) Characters()
	{
		var run = new PlayerRun().Run(Start + "show");
		var right = Regex.Match(run.Output, @"Sounds/ObjectsInfo/(\w+)_q1").Groups[1].Value;
		var onBoard = Regex.Matches(run.LastScreen, @"\n  ([A-Z]+) pos=\(-?\d+, 0, -15\)").Select(m => m.Groups[1].Value);
		return (right, onBoard.First(c => c != right));
	}

	[Fact]
	public void TheRightCharacterIsPraisedAndTheNextQuestionFollows()
	{
		var (right, _) = Characters();
		var run = new PlayerRun().Run(Start + "show;tap " + right + ";wait 9;show");
		Assert.Contains("Podl_2 pos=", run.Screens[0]);
		Assert.Contains(right + " pos=", run.Screens[0]);
		run.InOrder("audio: play Sounds/ObjectsInfo/" + right + "_q1", "audio: play Sounds/ObjectsInfo/R_0", "audio: play Sounds/ObjectsInfo/" + right + "\n",
			"audio: play Sounds/win_balloon", "_q1\n");
		Assert.Contains("Podl_2 pos=", run.LastScreen);
	}

	[Fact]
	public void AWrongCharacterWobblesWithItsSoundAndTheQuestionMarkRepeatsTheQuestion()
	{
		var (right, wrong) = Characters();
		var run = new PlayerRun().Run(Start + "tap " + wrong + ";wait 3;tap QuestionMark;wait 2");
		run.InOrder("audio: play Sounds/ObjectsInfo/" + right + "_q1", "audio: play Sounds/ObjectsInfo/W_0", "audio: play Sounds/ObjectsInfo/" + right + "_q1");
		Assert.DoesNotContain("R_0", run.Output);
	}
}
