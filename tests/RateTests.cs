/*
 * Rate this app: the count of returns, the rate window, and its remote settings.
 */
using System.IO;
using Xunit;

public class RateTests
{
	static PlayerRun WithRateCounts(int run, int runless)
	{
		var r = new PlayerRun();
		Directory.CreateDirectory(r.Data);
		File.WriteAllText(Path.Combine(r.Data, "playerprefs.json"), "{\"runRateThisApp\":" + run + ",\"runRateThisAppless\":" + runless + "}");
		return r;
	}

	[Fact]
	public void TheCountedReturnOpensTheRateWindowAndEscapeClosesItAndGoesBack()
	{
		var run = WithRateCounts(1, 7).Run("wait 6;tap butt_who_is_who;wait 3;tap DOM;wait 3;key Escape;wait 4;tap DOM;wait 3;key Escape;wait 2;show;key Escape;wait 4;show");
		Assert.Equal(1, run.Output.Split("analytics: MiniGame").Length - 2);
		Assert.Contains("Review pos=", run.Screens[0]);
		Assert.DoesNotContain("Review pos=", run.Screens[1]);
		Assert.Contains("SEA_lock pos=", run.Screens[1]);
	}

	[Fact]
	public void TheReviewButtonOpensTheStorePageBehindTheGateAndIsRemembered()
	{
		var run = WithRateCounts(0, 7).Run("wait 6;tap butt_who_is_who;wait 3;tap DOM;wait 3;key Escape;wait 2;tap Review;wait 1;show");
		var right = run.Output.Split("parental gate: ")[1].Split(" = ?")[0].Split(" + ");
		run.Run("wait 6;tap butt_who_is_who;wait 3;tap DOM;wait 3;key Escape;wait 2;tap Review;wait 1;tap gate_answer_" + (int.Parse(right[0]) + int.Parse(right[1])) + ";wait 1");
		Assert.Contains("open-url: market://details?id=com.example.kidsgameslite&reviewId=0", run.Output);
		run.Run("wait 6;tap butt_who_is_who;wait 3;tap DOM;wait 3;key Escape;wait 4;show");
		Assert.DoesNotContain("Review pos=", run.Output);
	}

	[Fact]
	public void RemoteSettingsAreStoredForTheNextStartAndBadJsonLeavesThemAsTheyWere()
	{
		var run = WithRateCounts(4, 9).Run("wait 8", "--server");
		var prefs = File.ReadAllText(Path.Combine(run.Data, "playerprefs.json"));
		Assert.Contains("\"runRateThisApp\": 2", prefs);
		Assert.Contains("\"runRateThisAppless\": 5", prefs);
		Assert.Null(RZ_JSONParser.JSONParse("{firstStart: 1"));
		Assert.Equal(3, RZ_JSONParser.JSONParse("{\"runRateThisApp\":3}").runRateThisApp);
	}
}
