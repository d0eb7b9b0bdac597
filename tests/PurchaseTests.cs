/*
 * The purchase view, the get-full-version view and the full-version switch.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// Tests for the purchase view, the get-full-version view and the full-version switch.
/// </summary>
public class PurchaseTests
{
	/// <summary>
	/// Opens the puzzle picker and taps the locked SEA pack, which brings up the purchase view.
	/// </summary>
	const string ToLockedPack = "wait 10;tap butt_pazles;wait 3;tap SEA;wait 2;";

	/// <summary>A copy of Assets/Resources whose settings have in-app purchases off.</summary>
	static string WithoutInAppPurchases()
	{
		// A unique temporary folder for each copy.
		var root = Path.Combine(Path.GetTempPath(), "res-" + Guid.NewGuid().ToString("N"));
		// Assets/Resources four directories above the test output directory.
		var src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../Assets/Resources"));
		// Copies every file, keeping its relative path and creating its directories.
		foreach (var f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
		{
			var to = Path.Combine(root, Path.GetRelativePath(src, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		var settings = Path.Combine(root, "Settings", "AppSettings_Android_GOOGLE_PLAY.asset");
		// Turns off only the enabled flag directly followed by _uriPrefabs. The match depends on
		// the exact newline and two-space indent in the settings file.
		File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"enabled\": true,\n  \"_uriPrefabs\"", "\"enabled\": false,\n  \"_uriPrefabs\""));
		// Confirms that the replacement took effect.
		Assert.Contains("\"enabled\": false", File.ReadAllText(settings));
		return root;
	}

	[Fact]
	public void APurchaseBehindTheGateUnlocksThePackAndIsKeptInPlayerPrefs()
	{
		// The first part is run once to read the gate question. Its answer is tapped before the
		// second part, which reopens SEA.
		var run = new PlayerRun().ThroughGate(ToLockedPack + "show;tap btn_purchase;wait 1;", "wait 3;show;tap SEA;wait 3", "--online");
		Assert.Contains("btn_purchase pos=", run.Screens[0]);
		Assert.DoesNotContain("btn_purchase pos=", run.Screens[1]);
		Assert.DoesNotContain("SEA_lock pos=", run.Screens[1]);
		// Only the bought pack is unlocked; BUGS stays locked.
		Assert.Contains("BUGS_lock pos=", run.Screens[1]);
		Assert.Contains("analytics: Select_Content {\"game\":\"Puzzle\",\"content\":\"SEA\"", run.Output);
		// The purchase is stored in playerprefs.json as 1 under the product id.
		Assert.Contains("\"com.example.kidsgameslite.Sea\": 1", File.ReadAllText(Path.Combine(run.Data, "playerprefs.json")));
	}

	[Fact]
	public void WithoutNetworkTheViewSaysSoAndClosesByItself()
	{
		// Offline, the view is checked 4 seconds apart, first showing the message and then gone.
		var run = new PlayerRun().Run(ToLockedPack.Replace("wait 10", "wait 6") + "show;wait 4;show;tap DOM;wait 3", "--offline");
		Assert.Contains("TextIAPMessage pos=", run.Screens[0]);
		Assert.Contains("Cannot connect to Google Play!", run.Screens[0]);
		Assert.DoesNotContain("TextIAPMessage", run.Screens[1]);
		Assert.Contains("SEA_lock pos=", run.Screens[1]);
		// The picker still works afterwards: DOM opens.
		Assert.Contains("\"content\":\"DOM\"", run.Output);
	}

	[Fact]
	public void WithPurchasesOffTheFullVersionViewOpensItsStorePageBehindTheGateAndCloses()
	{
		var resources = "--resources " + WithoutInAppPurchases();
		// With purchases off, btn_full leads through the gate to the store page. btn_close_gfv
		// then closes the view.
		var run = new PlayerRun().ThroughGate(ToLockedPack + "show;tap btn_full;wait 1;", "wait 1;tap btn_close_gfv;wait 2;show;tap DOM;wait 3", resources, "--online");
		Assert.Contains("btn_full pos=", run.Screens[0]);
		Assert.Contains("open-url: market://details?id=com.example.kidsgames", run.Output);
		Assert.DoesNotContain("btn_full pos=", run.Screens[1]);
		Assert.Contains("\"content\":\"DOM\"", run.Output);
	}

	[Fact]
	public void AnInstalledFullVersionIsOfferedAndOpened()
	{
		// The full version is installed, so the view offers btn_open_full.
		var run = new PlayerRun().Run(ToLockedPack + "tap btn_full;wait 1;show;tap btn_open_full;wait 2", "--resources " + WithoutInAppPurchases(), "--installed com.example.kidsgames", "--online");
		Assert.Contains("btn_open_full pos=", run.LastScreen);
		// Opening an installed app asks no gate question.
		Assert.DoesNotContain("parental gate", run.Output);
		Assert.Contains("open-app: com.example.kidsgames", run.Output);
	}

	[Fact]
	public void ALockButtonOpensThePurchaseForItsProductAndGoesWithItsLinkedLockOncePurchased()
	{
		// Three parts with two gates. The tap on LockBtn asks for the Colors product, then
		// btn_purchase buys it.
		var run = new PlayerRun().ThroughGates(new[] { "wait 10;add LockBtn MeshFilter;set LockBtn MeshFilter sharedMesh {\"size\":[200,200]};add LockBtn MeshRenderer;add LockBtn BoxCollider;set LockBtn BoxCollider size 200,200,1;" +
			"set LockBtn Transform localPosition 0,-650,0;add LockBtn IAPUILockButton;set LockBtn IAPUILockButton productId com.example.kidsgameslite.Colors;" +
			"add Linked MeshFilter;set Linked MeshFilter sharedMesh {\"size\":[100,100]};add Linked MeshRenderer;set Linked Transform localPosition 300,-650,0;add Linked IAPUILinkedLock;set Linked IAPUILinkedLock lockButton LockBtn;" +
			"wait 0.5;tap LockBtn;wait 1;", "wait 2;show;tap btn_purchase;wait 1;", "wait 3;show" }, "--online");
		Assert.Contains("btn_purchase pos=", run.Screens[0]);
		Assert.Contains("LockBtn pos=", run.Screens[0]);
		// After the purchase, the lock button and the lock linked to it both disappear.
		Assert.DoesNotContain("LockBtn pos=", run.Screens[1]);
		Assert.DoesNotContain("Linked pos=", run.Screens[1]);
	}
}
