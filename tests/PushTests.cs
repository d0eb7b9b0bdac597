/*
 * Push notifications: set-up, an opened notification with its banner, and the banner scene.
 */
using Xunit;

/// <summary>
/// Drives the player through scripted runs and checks the push-notification flow from its output
/// and screen dumps. It covers the service's start-up tags, an opened notification that downloads
/// its banner and loads the banner scene, the banner's buttons, and a banner whose download fails
/// and leaves the menu in place. The whole flow is judged by the order of log lines.
/// </summary>
public class PushTests
{
	const string Push = "push {\"notificationID\":\"n1\",\"title\":\"New\",\"body\":\"Try it\",\"additionalData\":{\"bundleID\":\"com.example.newgame\",\"banner_en\":\"http://banners.example/push/BANNER.png\"}}";

	[Fact]
	public void ThePushServiceStartsWithTheAppTypeTag()
	{
		var run = new PlayerRun().Run("wait 6");
		run.InOrder("push: init stand-in-app", "push: initialised", "push: tag appType=Lite", "push: tags");
	}

	[Fact]
	public void AnOpenedNotificationLoadsTheBannerSceneWithTheDownloadedBanner()
	{
		// Both this run and the failing-download run use --server, so only the banner URL differs
		// between them. The one-second wait lets the banner scene load before show dumps the
		// screen.
		var run = new PlayerRun().Run("wait 6;" + Push.Replace("BANNER", "banner_en") + ";wait 1;show", "--server");
		run.InOrder("HandleNotificationOpened: n1", "\"state\":\"push_opened\"", "push: notifications cleared",
			"{\"bundleID\":\"com.example.newgame\",\"state\":\"banner_loaded\"}", "scene: PushBanner");
		Assert.Contains("Banner pos=", run.LastScreen);
		Assert.Contains("tex=http://banners.example/push/banner_en.png", run.LastScreen);
	}

	[Fact]
	public void TheBannerOpensTheAppsStorePageBehindTheGateAndCloseReturnsToTheStart()
	{
		var script = "wait 6;" + Push.Replace("BANNER", "banner_en") + ";wait 1;tap Banner;wait 1;";
		var run = new PlayerRun().ThroughGate(script, "wait 1", "--server");
		// The banner tap must pass the parental gate before the store URL for the notification's
		// bundleID opens. The game then goes back to the Logo scene.
		run.InOrder("parental gate: ", "\"state\":\"banner_open\"", "open-url: market://details?id=com.example.newgame", "scene: Logo");
		run.Run("wait 6;" + Push.Replace("BANNER", "banner_en") + ";wait 1;tap btn_close;wait 6;show", "--server");
		run.InOrder("scene: PushBanner", "\"state\":\"banner_close\"", "scene: Logo", "scene: Menu_Start");
		Assert.Contains("butt_pazles pos=", run.LastScreen);
	}

	[Fact]
	public void ABannerThatCantBeDownloadedKeepsTheGameWhereItIs()
	{
		var run = new PlayerRun().Run("wait 6;" + Push.Replace("BANNER", "missing") + ";wait 1;show", "--server");
		Assert.Contains("\"state\":\"banner_is_null\"", run.Output);
		Assert.DoesNotContain("scene: PushBanner", run.Output);
		Assert.Contains("butt_pazles pos=", run.LastScreen);
	}
}
