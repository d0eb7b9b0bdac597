/*
 * Pairs: matching, mismatching, and the board size that is kept for the next game. Cards are
 * tapped by their screen point: on the 6-card board slot 1 (-650,300) and slot 5 (0,-300) hold the
 * same picture with the fixed seed, slot 2 (0,300) another one.
 */
using System.Linq;
using Xunit;

public class PairsTests
{
	const string Start = "wait 6;tap butt_paro4ki;wait 3;tap DOM;wait 6;";

	static int Cards(string screen) { return screen.Split("\n").Count(l => l.Contains("back pos=")); }

	[Fact]
	public void AMatchingPairFadesWithStarsAndTheFinishedSound()
	{
		var run = new PlayerRun().Run(Start + "show;tap 187 534;wait 1;tap 512 234;wait 2;show");
		Assert.Equal(6, Cards(run.Screens[0]));
		Assert.Contains("audio: play Sounds/GameFinished", run.Output);
		Assert.Equal(2, run.LastScreen.Split("Medium(Clone) pos=").Length - 1);
	}

	[Fact]
	public void AMismatchTurnsBothCardsBack()
	{
		var run = new PlayerRun().Run(Start + "tap 187 534;wait 1;tap 512 534;wait 3");
		Assert.DoesNotContain("GameFinished", run.Output);
		var turns = run.After("content\":\"DOM").Split("animation: cubes plays CUBES_2").Length - 1;
		Assert.Equal(6 + 2 + 2, turns);
	}

	[Fact]
	public void ANewBoardSizeIsDealtAndKeptForTheNextGame()
	{
		var run = new PlayerRun().Run(Start + "tap 8_cards;wait 4;show;key Escape;wait 4;tap FRUKTU;wait 6;show", "--offline");
		Assert.Contains("active_position pos=(-39, 650, 140)", run.Screens[0]);
		Assert.Equal(8, Cards(run.Screens[0]));
		Assert.Equal(8, Cards(run.Screens[1]));
	}
}
