/*
 * Interface language: the current language, choosing it, and the content that switches with it.
 */
using Xunit;

/// <summary>
/// Each test passes the system language as --lang and reads the texture and size that show prints
/// for each switcher.
/// </summary>
public class LanguageTests
{
	/// <summary>
	/// A renderer with MeshLangSwitcher. Show prints its texture as tex=LangSign_ followed by the
	/// language.
	/// </summary>
	const string Sign = "wait 6;add LangSign MeshRenderer;add LangSign MeshLangSwitcher;";
	/// <summary>
	/// A 300x300 tap target with SelectLangButton and the gate off, so a tap switches language at
	/// once.
	/// </summary>
	const string Button = "add Btn BoxCollider;set Btn BoxCollider size 300,300,1;add Btn SelectLangButton;set Btn SelectLangButton widgetSettings.parentalGate false;";

	[Fact]
	public void TheLanguageIsTheSavedChoiceElseTheSupportedSystemOneElseTheDefault()
	{
		// With nothing saved, a supported system language is used directly.
		Assert.Contains("tex=LangSign_English", new PlayerRun().Run(Sign + "wait 0.1;show", "--lang English").LastScreen);
		// French maps to no supported language, so the sign falls back to the default Russian
		// texture.
		Assert.Contains("tex=LangSign_Russian", new PlayerRun().Run(Sign + "wait 0.1;show", "--lang French").LastScreen);
		var run = new PlayerRun().Run(Sign + Button + "set Btn SelectLangButton lang English;wait 0.1;tap Btn;wait 0.5", "--lang Russian");
		// The tap saves the choice under the LangUI key in playerprefs.json, inside the run's Data
		// directory.
		Assert.Contains("\"CyreDorUIViewEvent.LangUI\": \"English\"", System.IO.File.ReadAllText(System.IO.Path.Combine(run.Data, "playerprefs.json")));
		// run.Run reuses the same PlayerRun, so the same Data directory. The saved English wins
		// over the Russian system language.
		Assert.Contains("tex=LangSign_English", run.Run(Sign + "wait 0.1;show", "--lang Russian").LastScreen);
	}

	[Fact]
	public void ChoosingALanguageShowsItsChildAndSwitchesTheMeshAndTexture()
	{
		var script = Sign + Button + "set Btn SelectLangButton lang Russian;" +
			"add Ru MeshRenderer;add En MeshRenderer;add Ch MeshRenderer;add Flags Select_Lang_GObj;set Flags Select_Lang_GObj ruGO Ru;set Flags Select_Lang_GObj enGO En;set Flags Select_Lang_GObj chGO Ch;" +
			"wait 0.1;show;tap Btn;wait 0.5;show";
		var run = new PlayerRun().Run(script, "--lang English");
		Assert.Contains("LangSign pos=(0, 0, 0) size=300x100 tex=LangSign_English", run.Screens[0]);
		// The width changes from 300x100 to 200x100, so choosing a language swaps the mesh as well
		// as the texture.
		Assert.Contains("LangSign pos=(0, 0, 0) size=200x100 tex=LangSign_Russian", run.Screens[1]);
	}

	[Fact]
	public void ASwitcherWithTexturesAndNoMeshesLooksForItsLanguageThenTheUniversalTexture()
	{
		// Title has no texture for English, so it uses Title_uni.
		Assert.Contains("tex=Title_uni", new PlayerRun().Run("wait 6;add Title MeshRenderer;add Title MeshLangSwitcher;wait 0.1;show", "--lang English").LastScreen);
	}

	[Fact]
	public void RenderersObjectsAndPositionsFollowTheLanguageWithTheirFallbacks()
	{
		// The button chooses Chinese, which none of the switchers below lists, so the second
		// screen shows each switcher's fallback.
		var script = Sign + Button + "set Btn SelectLangButton lang Chinese;" +
			"add RuText MeshRenderer;add EnText MeshRenderer;add Texts RendererLangSwitcher;set Texts RendererLangSwitcher settings.activateRendererCurrLang {\"Russian\":\"RuText\",\"English\":\"EnText\"};" +
			"add RuPic MeshRenderer;add UniPic MeshRenderer;add Pics ObjectLangSwitcher;set Pics ObjectLangSwitcher settings.langObjects {\"Russian\":\"RuPic\",\"none\":\"UniPic\"};set Pics ObjectLangSwitcher settings.uniMode true;" +
			"add Title MeshRenderer;add Title TextureLangSwitcher;add Moved MeshRenderer;add Moved PositionLangSwitcher;set Moved PositionLangSwitcher localPositions.positions {\"none\":{\"x\":1,\"y\":2,\"z\":3},\"Russian\":{\"x\":7,\"y\":8,\"z\":9}};" +
			"wait 0.1;show;tap Btn;wait 0.5;show";
		var run = new PlayerRun().Run(script, "--lang Russian");
		Assert.Contains("RuText pos=", run.Screens[0]);
		Assert.DoesNotContain("EnText pos=", run.Screens[0]);
		Assert.Contains("RuPic pos=", run.Screens[0]);
		Assert.DoesNotContain("UniPic pos=", run.Screens[0]);
		Assert.Contains("Title pos=(0, 0, 0) size=0x0 tex=Title_Russian", run.Screens[0]);
		// The Russian entry places Moved at 7,8,9.
		Assert.Contains("Moved pos=(7, 8, 9)", run.Screens[0]);

		Assert.DoesNotContain("RuText pos=", run.Screens[1]);
		// uniMode with a "none" entry shows UniPic once no entry matches the language.
		Assert.Contains("UniPic pos=", run.Screens[1]);
		Assert.DoesNotContain("RuPic pos=", run.Screens[1]);
		Assert.Contains("Title pos=(0, 0, 0) size=0x0 tex=Title_uni", run.Screens[1]);
		// LangSign has no Chinese mesh or texture, so it keeps the Russian ones.
		Assert.Contains("LangSign pos=(0, 0, 0) size=200x100 tex=LangSign_Russian", run.Screens[1]);
		// Moved falls back to its "none" position 1,2,3.
		Assert.Contains("Moved pos=(1, 2, 3)", run.Screens[1]);
	}
}
