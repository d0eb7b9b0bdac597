/*
 * Puzzles: the picture is cut into the pieces its cut data names, scattered; a piece dropped far
 * from its place slides back, one dropped on it snaps, and the last one finishes the picture.
 * Screen points: the chair's place is the middle of the screen, its quarters 75 px apart.
 */
using Xunit;

public class PuzzleTests
{
	const string Start = "wait 6;tap butt_pazles;wait 3;tap DOM;wait 4;tap chair;wait 5;";

	[Fact]
	public void ThePictureIsCutAndAPieceDroppedFarAwaySlidesBack()
	{
		var run = new PlayerRun().Run(Start + "show;drag chair_p2 162 334;wait 2;show");
		Assert.Contains("tex=bg_pink", run.Screens[0]);
		Assert.Contains("chair_p2 pos=(750, 400, -5)", run.Screens[0]);
		Assert.Contains("chair_p2(Clone) pos=(150, 150, -5)", run.Screens[0]);
		Assert.Contains("audio: play Sounds/Service/Slide", run.Output);
		Assert.Contains("chair_p2 pos=(750, 400, -5)", run.Screens[1]);
	}

	[Fact]
	public void EveryPieceOnItsPlaceFinishesThePictureWithACelebrationAndBackLeaves()
	{
		var run = new PlayerRun().Run(Start + "drag chair_p1 437 459;wait 1;drag chair_p2 587 459;wait 1;drag chair_p3 437 309;wait 1;drag chair_p4 587 309;wait 10;show;key Escape;wait 4;show", "--offline");
		Assert.Equal(4, run.Output.Split("audio: play Sounds/Service/PlaceFixed").Length - 1);
		Assert.Contains("audio: play Sounds/win_balloon", run.Output);
		Assert.Contains("chair pos=(-450, 0, 100) size=600x600 tex=chair alpha=1", run.Screens[0]);
		Assert.DoesNotContain("chair_p1", run.Screens[0]);
		Assert.Contains("\"fullName\":\"Puzzle_DOM\"", run.Output);
		Assert.Contains("SEA_lock pos=", run.Screens[1]);
	}
}
