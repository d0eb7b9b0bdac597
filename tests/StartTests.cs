/*
 * The start (issue: the player runs the game from the logo scene to the main menu and the
 * content picker): each job through the player, as the program joins the real classes.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void LogoWaitsForItsAnimationThenLoadsTheMenuAfterStartingTheServicesInOrder()
	{
		// The logo waits for its animation: at 2 s the scene is still Logo, and by 6 s the menu is
		// up.
		var run = new PlayerRun().Run("wait 2;show;wait 4;show");
		// InOrder requires these lines in this sequence. Every service listed starts, in this
		// order, after the logo animation plays and before Menu_Start loads.
		run.InOrder("scene: Logo", "animation: Logo plays logo", "screen 1024x768, scene Logo",
			"AppState: Start: AppDomainController run", "AppState: Start: AppsIdContoller run", "AppState: Start: AppPushController run",
			"AppState: Start: IAPProxyService run", "AppState: Start: FVTSwitch run", "AppState: Start: InputMT run", "AppState: Start: CPStateController run",
			"scene: Menu_Start", "screen 1024x768, scene Menu_Start");
		Assert.Contains("butt_pazles pos=", run.LastScreen);
		Assert.Contains("Settings pos=", run.LastScreen);
		Assert.Contains("info pos=", run.LastScreen);
	}
}

public class MainMenuTests
{
	[Fact]
	public void AGameButtonLeadsToThePickerForThatGame()
	{
		// butt_paro4ki is the Pairs button, as the analytics line shows. The tap plays the Pairs
		// sound and replaces the menu with the pack picker.
		var run = new PlayerRun().Run("wait 6;tap butt_paro4ki;wait 3;show");
		Assert.Contains("analytics: Menu_Start {\"game\":\"Pairs\"", run.Output);
		Assert.Contains("audio: play Sounds/ObjectsInfo/Pairs", run.Output);
		Assert.Contains("SEA_lock pos=", run.LastScreen);
		Assert.DoesNotContain("butt_paro4ki pos=", run.LastScreen);
	}

	[Fact]
	public void TheMusicButtonSwitchesMusicOffAndTheChoiceIsKeptForTheNextStart()
	{
		var run = new PlayerRun().Run("wait 6;tap Settings;wait 1;show");
		Assert.Contains("Settings pos=", run.LastScreen);
		Assert.Contains("tex=sound_off_bck", run.LastScreen);
		Assert.Contains("audio: pause Sounds/Music/Music", run.Output);
		// Each Run is a new start on the same data. The second one keeps the music off and never
		// plays it, and the third turns it back on.
		run.Run("wait 6;show");
		Assert.Contains("tex=sound_off_bck", run.LastScreen);
		Assert.DoesNotContain("audio: play Sounds/Music/Music", run.Output);
		run.Run("wait 6;tap Settings;wait 1;show");
		Assert.Contains("tex=sound_bck", run.LastScreen);
		Assert.Contains("audio: play Sounds/Music/Music", run.Output);
	}

	[Fact]
	public void EscapeOpensTheQuitMenuAndCancelClosesIt()
	{
		// The quit menu appears on the first screen dump and is gone from the second after cancel.
		var run = new PlayerRun().Run("wait 6;key Escape;wait 1;show;tap cancel;wait 1;show");
		Assert.Contains("quit pos=", run.Screens[0]);
		Assert.Contains("cancel pos=", run.Screens[0]);
		Assert.DoesNotContain("quit pos=", run.Screens[1]);
	}
}

public class ContentPickerTests
{
	[Fact]
	public void AFreePackStartsTheChosenGameAndBackReturnsToThePicker()
	{
		// Escape from the game leads back to the picker, where the DOM pack shows and the game's
		// chair no longer does.
		var run = new PlayerRun().Run("wait 6;tap butt_who_is_who;wait 3;tap DOM;wait 3;show;key Escape;wait 4;show", "--offline");
		Assert.Contains("analytics: Select_Content {\"game\":\"Information\",\"content\":\"DOM\"", run.Output);
		Assert.Contains("analytics: MiniGame {\"fullName\":\"Information_DOM\"", run.Output);
		Assert.Contains("DOM pos=", run.LastScreen);
		Assert.DoesNotContain("chair pos=", run.LastScreen);
	}

	[Fact]
	public void ALockedPackOpensThePurchaseView()
	{
		// SEA is a locked pack. Tapping it opens the purchase view over the picker.
		var run = new PlayerRun().Run("wait 6;tap butt_pazles;wait 3;tap SEA;wait 2;show");
		Assert.Contains("btn_purchase pos=", run.LastScreen);
		Assert.Contains("SEA_lock pos=", run.LastScreen);
	}

	[Fact]
	public void HomeReturnsFromThePickerToTheMenu()
	{
		var run = new PlayerRun().Run("wait 6;tap butt_pazles;wait 3;tap home;wait 3;show");
		Assert.Contains("butt_pazles pos=", run.LastScreen);
		Assert.DoesNotContain("SEA_lock pos=", run.LastScreen);
	}
}
