/*
 * Guesses: with the fixed seed the first question in a pack is KOT_q1, with KOT on the right-hand
 * card and PES on the left.
 */
using Xunit;

public class GuessesTests
{
	const string Start = "wait 6;tap butt_questions;wait 3;tap DOM;wait 6;";

	[Fact]
	public void TheRightCharacterIsPraisedAndTheNextQuestionFollows()
	{
		var run = new PlayerRun().Run(Start + "show;tap KOT;wait 9;show");
		Assert.Contains("Podl_2 pos=", run.Screens[0]);
		Assert.Contains("KOT pos=(676, 0,", run.Screens[0]);
		run.InOrder("audio: play Sounds/ObjectsInfo/KOT_q1", "audio: play Sounds/ObjectsInfo/R_0", "audio: play Sounds/ObjectsInfo/KOT",
			"audio: play Sounds/win_balloon", "audio: play Sounds/ObjectsInfo/PES_q1");
		Assert.Contains("PES pos=", run.LastScreen);
	}

	[Fact]
	public void AWrongCharacterWobblesWithItsSoundAndTheQuestionMarkRepeatsTheQuestion()
	{
		var run = new PlayerRun().Run(Start + "tap PES;wait 3;tap QuestionMark;wait 2");
		run.InOrder("audio: play Sounds/ObjectsInfo/KOT_q1", "audio: play Sounds/ObjectsInfo/W_0", "audio: play Sounds/ObjectsInfo/KOT_q1");
		Assert.DoesNotContain("R_0", run.Output);
	}
}
