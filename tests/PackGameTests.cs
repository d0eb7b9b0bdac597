/*
 * Who-is-who and Poems on the pack scenes, and the shared way back to the picker.
 */
using Xunit;

/// <summary>
/// Tests for the Who-is-who and Poems pack scenes, and the way back from a game to the picker.
/// </summary>
public class WhoIsWhoAndPoemsTests
{
	[Fact]
	public void WhoIsWhoSaysTheNameThenAFactAndLocksThePictureWhileSpeaking()
	{
		// The second tap on chair, 0.3 s after the first, falls while the name is still playing.
		var run = new PlayerRun().Run("wait 6;tap butt_who_is_who;wait 3;tap DOM;wait 3;tap chair;wait 0.3;show;tap chair;wait 4;tap table;wait 4;show");
		Assert.Contains("Small(Clone) pos=(-450, 0,", run.Screens[0]);
		run.InOrder("audio: play Sounds/ObjectsInfo/chair", "audio: play Sounds/ObjectsInfo/chair_", "audio: play Sounds/ObjectsInfo/table", "audio: play Sounds/ObjectsInfo/table_");
		// The marker also matches chair_, so a count of 2 is the name plus the fact. The second
		// tap added nothing.
		Assert.Equal(2, run.Output.Split("play Sounds/ObjectsInfo/chair").Length - 1);
		Assert.DoesNotContain("chair_copy pos=", run.LastScreen);
	}

	[Fact]
	public void APoemZoomsThePictureWithItsOutlineAndShrinksBackWhenTheVerseEnds()
	{
		var run = new PlayerRun().Run("wait 6;tap butt_stihi;wait 3;tap FRUKTU;wait 3;tap apple;wait 1;show;wait 4;show");
		Assert.Contains("audio: play Sounds/STIXI/apple__verse", run.Output);
		Assert.Contains("apple_copy pos=(0, 0,", run.Screens[0]);
		Assert.Contains("tex=bg_pink", run.Screens[0]);
		// Once the verse ends, apple is back in its place at 600x600.
		Assert.Contains("apple pos=(-450, 0, 100) size=600x600", run.Screens[1]);
	}

	[Fact]
	public void BackFromAGameReturnsToThePickerWithTheMiniGameEvent()
	{
		// Escape while offline leaves the game and returns to the picker.
		var run = new PlayerRun().Run("wait 6;tap butt_stihi;wait 3;tap DOM;wait 3;key Escape;wait 4;show", "--offline");
		run.InOrder("analytics: MiniGame {\"fullName\":\"Stixi_DOM\"", "audio: play Sounds/ObjectsInfo/Problems");
		// Back in the puzzle picker, the SEA pack is still locked.
		Assert.Contains("SEA_lock pos=", run.LastScreen);
	}
}
