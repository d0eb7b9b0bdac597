/*
 * Cross-promotion: the stamp in the main menu, the view with the promoted app, and the update of
 * its config and icons from the content server.
 */
using System.IO;
using Xunit;

public class CrossPromotionTests
{
	[Fact]
	public void TheStampShowsAnAppIconInTheMenuOnlyAndInChineseOpensTheViewBehindTheGate()
	{
		// Steps run in order, split at semicolons; this show is the first in the run, so
		// Screens[0] is the menu with the stamp.
		const string toGate = "wait 10;show;tap CPStampController;wait 1;";
		var run = new PlayerRun().ThroughGate(toGate, "wait 2;show;tap btn_close_cp;wait 2;tap butt_pazles;wait 3", "--lang Chinese");
		Assert.Contains("icon pos=(-936, -742, -796) size=150x150 tex=smartkid", run.Screens[0]);
		Assert.Contains("\"action\":\"open\"", run.Output);
		Assert.Contains("textHot pos=", run.Screens[1]);
		// InOrder needs these texts in this sequence, not merely present: two True/False pairs of
		// isShowing, the first before the view manager's line and the second around the Puzzle
		// game event.
		run.InOrder("isShowing=True", "isShowing=False", "CPUIViewManager", "isShowing=True", "\"game\":\"Puzzle\"", "isShowing=False");
	}

	[Fact]
	public void InALanguageWithoutCrossPromotionTheStampOpensTheDeveloperPageBehindTheGate()
	{
		const string toGate = "wait 10;tap CPStampController;wait 1;";
		var run = new PlayerRun().ThroughGate(toGate, "wait 2;show");
		// Only the prefix up to id= is checked, so the developer id itself is not pinned by this
		// test.
		Assert.Contains("open-url: https://play.google.com/store/apps/dev?id=", run.Output);
		Assert.DoesNotContain("textHot", run.LastScreen);
	}

	[Fact]
	public void TheInfoButtonOpensTheViewInTheCurrentLanguageWhoseItemOpensTheStorePage()
	{
		var run = new PlayerRun().Run("wait 10;tap info;wait 2;show;tap CPAppItem;wait 1;tap btn_close_cp;wait 2;show", "--lang English");
		Assert.Contains("iconHot pos=(-300, 0, -804) size=200x200 tex=smartkid_hot", run.Screens[0]);
		Assert.Contains("textHot pos=(0, 250, -804) text=\"SmartKid\"", run.Screens[0]);
		Assert.Contains("screenshot pos=(200, 0, -804) size=400x300 tex=smartkid_shot", run.Screens[0]);
		Assert.Contains("open-url: market://details?id=com.example.smartkid", run.Output);
		Assert.DoesNotContain("CPAppItem", run.LastScreen);
		Assert.Contains("stamp pos=", run.LastScreen);
	}

	[Fact]
	public void ADownloadedConfigWithItsIconsIsSavedAndActiveAtTheNextStart()
	{
		var run = new PlayerRun().Run("wait 10", "--server");
		// The downloaded files are looked for under the run's own data folder, in Lite/UI/CP/1.
		var saved = Path.Combine(run.Data, "Lite", "UI", "CP", "1");
		Assert.True(File.Exists(Path.Combine(saved, "cp31a.json")));
		Assert.True(File.Exists(Path.Combine(saved, "newgame.png")));
		// A second run on the same object reuses that data folder, so this start must pick up the
		// saved config and icon.
		run.Run("wait 10;tap info;wait 2;show", "--lang English");
		Assert.Contains("CPUIViewManager: CPAppItem -> newgame", run.Output);
		Assert.Contains("textHot pos=(0, 250, -804) text=\"NewGame\"", run.LastScreen);
	}

	[Fact]
	public void AFailedDownloadKeepsTheBundledConfig()
	{
		// Without --server the config request fails, so nothing is written under Lite and the
		// bundled SmartKid entry still shows.
		var run = new PlayerRun().Run("wait 12;tap info;wait 2;show", "--online", "--lang English");
		Assert.Contains("cp31a.json failed", run.Output);
		Assert.Contains("BeforeMakeRequest: http://u.app-studio.example/Cat/Kids/UI/CP/Android/cp31a.json", run.Output);
		Assert.False(Directory.Exists(Path.Combine(run.Data, "Lite")));
		Assert.Contains("textHot pos=(0, 250, -804) text=\"SmartKid\"", run.LastScreen);
	}
}
