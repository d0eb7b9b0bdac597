/*
 * Pairs: matching, mismatching, and the board size that is kept for the next game. Cards are
 * tapped by their screen point (world x/2 + 512, y/2 + 384), read from a first run's board.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PairsTests
{
	const string Start = "wait 6;tap butt_paro4ki;wait 3;tap DOM;wait 6;";

	static int Cards(string screen) { return screen.Split("\n").Count(l => l.Contains("back pos=")); }

	/// <summary>Tap commands for the first card on the board, then for another with the same picture or not.</summary>
	static string TwoCards(bool same)
	{
		var cards = Regex.Matches(new PlayerRun().Run(Start + "show").LastScreen, @"_(pic\d+)\(Clone\) pos=\((-?\d+), (-?\d+)")
			.Select(m => (pic: m.Groups[1].Value, at: "tap " + (512 + int.Parse(m.Groups[2].Value) / 2) + " " + (384 + int.Parse(m.Groups[3].Value) / 2))).ToList();
		return cards[0].at + ";wait 1;" + cards.Skip(1).First(c => (c.pic == cards[0].pic) == same).at + ";";
	}

	[Fact]
	public void AMatchingPairFadesWithStarsAndTheFinishedSound()
	{
		var run = new PlayerRun().Run(Start + "show;" + TwoCards(true) + "wait 2;show");
		Assert.Equal(6, Cards(run.Screens[0]));
		Assert.Contains("audio: play Sounds/GameFinished", run.Output);
		Assert.Equal(2, run.LastScreen.Split("Medium(Clone) pos=").Length - 1);
	}

	[Fact]
	public void AMismatchTurnsBothCardsBack()
	{
		var run = new PlayerRun().Run(Start + TwoCards(false) + "wait 3");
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
