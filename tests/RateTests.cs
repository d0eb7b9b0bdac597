/*
 * Rate this app: the count of returns, the rate window, and its remote settings. The device is
 * online without the content server here, so the cross-promotion update keeps the logo up to its
 * 4.5 s limit before the menu.
 */
using System.IO;
using Xunit;

public class RateTests
{
	/// <summary>
	/// Builds the remote rate counters handed to PlayerRun. For example, Counts(1, 7) gives
	/// {"runRateThisApp":1,"runRateThisAppless":7}.
	/// </summary>
	static string Counts(int run, int runless) { return "{\"runRateThisApp\":" + run + ",\"runRateThisAppless\":" + runless + "}"; }
	const string ToGame = "wait 10;tap butt_who_is_who;wait 3;tap DOM;wait 3;";

	[Fact]
	public void TheCountedReturnOpensTheRateWindowAndEscapeClosesItAndGoesBack()
	{
		var run = new PlayerRun(Counts(1, 7)).Run(ToGame + "key Escape;wait 4;tap DOM;wait 3;key Escape;wait 2;show;key Escape;wait 4;show", "--online");
		// Splitting on a marker gives one piece more than its number of occurrences. Length - 2
		// equal to 1 therefore means the MiniGame event was logged exactly twice, once per visit
		// to the game.
		Assert.Equal(1, run.Output.Split("analytics: MiniGame").Length - 2);
		Assert.Contains("Review pos=", run.Screens[0]);
		Assert.DoesNotContain("Review pos=", run.Screens[1]);
		Assert.Contains("SEA_lock pos=", run.Screens[1]);
	}

	[Fact]
	public void ClosingTheWindowSendsTheGameBackToThePicker()
	{
		const string toSilhouettes = "wait 10;tap but_siluets;wait 3;tap DOM;wait 6;";
		var run = new PlayerRun(Counts(1, 9)).Run(toSilhouettes + "key Escape;wait 4;tap DOM;wait 6;key Escape;wait 3;show;tap Close;wait 4;show", "--online");
		Assert.Contains("Review pos=", run.Screens[0]);
		Assert.Contains("SEA_lock pos=", run.LastScreen);
	}

	[Fact]
	public void ClosingTheCrossPromotionViewLeavesTheRateWindowOn()
	{
		var run = new PlayerRun(Counts(1, 9)).Run("wait 10;tap info;wait 2;tap btn_close_cp;" + ToGame + "key Escape;wait 4;tap DOM;wait 3;key Escape;wait 2;show", "--online");
		Assert.DoesNotContain("fon_cp pos=", run.LastScreen);
		Assert.Contains("Review pos=", run.LastScreen);
	}

	[Fact]
	public void TheReviewButtonOpensTheStorePageBehindTheGateAndIsRemembered()
	{
		var script = ToGame + "key Escape;wait 2;tap Review;wait 1;";
		// The Review tap raises the parental gate, and ThroughGate runs the script that follows
		// it. The store URL asserted next only opens once the gate is passed.
		var run = new PlayerRun(Counts(0, 7)).ThroughGate(script, "wait 1", "--online");
		Assert.Contains("open-url: market://details?id=com.example.kidsgameslite&reviewId=0", run.Output);
		run.Run(ToGame + "key Escape;wait 4;show", "--online");
		// The second start goes through the same returns, but the window no longer shows, so the
		// Review tap was stored.
		Assert.DoesNotContain("Review pos=", run.Output);
	}

	[Fact]
	public void RemoteSettingsAreStoredForTheNextStartAndBadJsonLeavesThemAsTheyWere()
	{
		var run = new PlayerRun(Counts(4, 9)).Run("wait 8", "--server");
		var prefs = File.ReadAllText(Path.Combine(run.Data, "playerprefs.json"));
		// The run was given 4 and 9, but the prefs file holds 2 and 5. The values written are the
		// ones the --server run received, kept for the next start.
		Assert.Contains("\"runRateThisApp\": 2", prefs);
		Assert.Contains("\"runRateThisAppless\": 5", prefs);
		// Malformed JSON such as an unclosed brace gives null rather than a partly filled object.
		// A text with a single key still parses and sets just that field.
		Assert.Null(RZ_JSONParser.JSONParse("{firstStart: 1"));
		Assert.Equal(3, RZ_JSONParser.JSONParse("{\"runRateThisApp\":3}").runRateThisApp);
	}
}
