/*
 * Silhouettes on the pack scenes: the objects come onto the desk and are dragged to their places.
 * The picked-up object is shown beside the finger, so a finger drops it that far from its place.
 */
using Xunit;

public class SilhouetteTests
{
	const string ToGame = "wait 8;tap but_siluets;wait 3;tap DOM;wait 5;";

	[Fact]
	public void PlacingEveryObjectBringsTheNextFromThePoolThenCelebratesAndGoesBack()
	{
		// The wide screen's side desk holds three objects; TABLE waits in the pool. The last one placed goes
		// straight to the celebration.
		var run = new PlayerRun().Run(ToGame + "drag LAMP 401 367;wait 2;show;drag SOFA 664 367;wait 2;drag CLOCK 928 367;wait 2;drag TABLE 796 157;wait 14;show", "--screen 1280x720");
		Assert.Contains("TABLE pos=(1061, 215,", run.Screens[0]);
		Assert.Contains("LAMP_part pos=(-600, 150, 95) size=156x156 tex=LAMP_part alpha=1", run.Screens[0]);
		Assert.Equal(3, run.Output.Split("audio: play Sounds/Service/PlaceFixed").Length - 1);
		run.InOrder("audio: play Sounds/win_balloon", "analytics: MiniGame {\"fullName\":\"Siluet_DOM\"");
		Assert.Contains("SEA_lock pos=", run.LastScreen);
	}

	[Fact]
	public void AFarDropSlidesBackToTheDeskAtItsDeskSize()
	{
		var run = new PlayerRun().Run(ToGame + "drag TABLE 900 700;wait 2;show");
		Assert.Contains("audio: play Sounds/Service/Slide", run.Output);
		Assert.Contains("TABLE pos=(535, -537, 125) size=186x186", run.LastScreen);
		Assert.DoesNotContain("PlaceFixed", run.Output);
	}
}
