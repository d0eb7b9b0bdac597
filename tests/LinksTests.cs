/*
 * Links to other apps and to the web: app links, partner-app buttons, app ids, URL buttons, the
 * counter-offer menus.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests for links to other apps: install-state refreshes, partner buttons, cached app ids and URL
/// buttons.
/// </summary>
public class AppLinksTests
{
	[Fact]
	public void TheRefreshAfterStartAndAfterAPauseTellsWhichLinkedAppChanged()
	{
		Engine.Fresh();
		var changes = new List<string>();
		Messenger.AddListener<string, bool>("mg_adChangeStateAppLink", (app, installed) => changes.Add(app + "=" + installed));
		var links = AppDomainController.instance;
		Assert.False(links.AppIsInstalled("SmartKid"));
		// DeviceOS.installedApps stands for what is installed on the device. Within 10 frames the
		// refresh must report SmartKid as installed, exactly once.
		DeviceOS.installedApps.Add("com.example.smartkid");
		for (int i = 0; i < 10; i++) Host.Frame();
		Assert.Equal(new[] { "SmartKid=True" }, changes);
		DeviceOS.installedApps.Clear();
		// A pause callback with false marks a resume. That triggers a new refresh, which reports
		// SmartKid as removed.
		Host.Broadcast("OnApplicationPause", false);
		for (int i = 0; i < 5; i++) Host.Frame();
		Assert.Equal(new[] { "SmartKid=True", "SmartKid=False" }, changes);
	}

	[Fact]
	public void APartnerAppOpensWhenInstalledElseItsGetTheAppViewLeadsToTheStore()
	{
		// Only FunnyFoods is installed, so its link opens the app. The SmartKid link shows a
		// get-the-app view instead, whose get button leads to the store and whose close button
		// returns to the menu.
		var run = new PlayerRun().Run("wait 6;tap butt_ff_link;wait 1;tap butt_sk_link;wait 1;show;tap btn_get_SmartKid;wait 1;tap btn_close_SmartKid;wait 1;tap butt_pazles;wait 3;show", "--installed com.example.funnyfoods");
		run.InOrder("analytics: AppLink {\"action\":\"open\",\"app\":\"FunnyFoods\"}", "open-app: com.example.funnyfoods",
			"analytics: AppLink {\"action\":\"touch\",\"app\":\"SmartKid\"}", "open-url: market://details?id=com.example.smartkid");
		Assert.Contains("btn_get_SmartKid pos=", run.Screens[0]);
		Assert.Contains("SEA_lock pos=", run.LastScreen);
	}

	[Fact]
	public void WithACounterOfferOnlineTheWayHomeLeadsToItsMenuWhoseGamesStart()
	{
		// The PlayerPrefs start with counterOffer set to 2. The first wait is 10 seconds rather
		// than 6.
		var run = new PlayerRun("{\"counterOffer\":2}").Run("wait 10;tap butt_pazles;wait 3;tap home;wait 6;show;tap butt_stihi;wait 3;show", "--online");
		Assert.Contains("analytics: Select_Content {\"game\":\"Puzzle\",\"content\":\"Menu_Start_2\"", run.Output);
		Assert.Contains("butt_stihi pos=", run.Screens[0]);
		Assert.Contains("stamp pos=", run.Screens[0]);
		Assert.Contains("SEA_lock pos=", run.LastScreen);
	}

	[Fact]
	public void AppIdsComeFromTheCacheElseResourcesAndANewRemoteVersionIsSaved()
	{
		// A first run with --server writes the cache file with dataVersion 2.
		var run = new PlayerRun().Run("wait 6", "--server");
		var cached = Path.Combine(run.Data, "dynamiclinks", "appsidstate-v1.json");
		Assert.Contains("\"dataVersion\": \"2\"", File.ReadAllText(cached));
		// The next run without --server reads the tags from that cache, including newgame.
		Assert.Contains("push: tags smartkid=0, funnyfoods=0, newgame=0", run.Run("wait 6").Output);
		File.WriteAllText(cached, File.ReadAllText(cached).Replace("newgame", "oldgame"));
		// After the cache is edited, a run with --server still pushes oldgame. The remote version
		// matches the cached one, so the cache is kept.
		Assert.Contains("push: tags smartkid=0, funnyfoods=0, oldgame=0", run.Run("wait 6", "--server").Output);
		// A fresh run with no cache falls back to the resources, which list only two tags.
		Assert.Contains("push: tags smartkid=0, funnyfoods=0", new PlayerRun().Run("wait 6").Output);
	}

	[Fact]
	public void UrlButtonsOpenTheirAddressBehindTheGateWithTheirEvents()
	{
		var script = "wait 6;add Mail BoxCollider;set Mail BoxCollider size 300,300,1;add Mail SupportButton;add Web BoxCollider;set Web BoxCollider size 200,200,1;set Web Transform localPosition 0,-650,0;add Web UrlHomeButton;set Web UrlHomeButton widgetSettings.parentalGate false;wait 0.1;tap Web;wait 0.5;tap Mail;wait 0.5;";
		// Web has the gate off and opens directly. Mail goes through the gate: ThroughGate runs
		// the first part once to read the question, then taps the answer before "wait 0.5".
		var run = new PlayerRun().ThroughGate(script, "wait 0.5");
		run.InOrder("analytics: UrlHomeButton {\"action\":\"touch\"", "analytics: UrlHomeButton {\"action\":\"open\"", "open-url: http://app-studio.example",
			"analytics: SupportButton {\"action\":\"touch\"", "parental gate:", "analytics: SupportButton {\"action\":\"open\"", "open-url: mailto:");
	}
}
