using System.Linq;
using Xunit;
using static Game;

public class TutorialSoundTests
{
	// The start's login with the tutorial step the server keeps ("index;version;0", "" when not started).
	static string Player(string tutorial, string routes = "")
	{
		return Replies(login => login["tutorial"]["content"] = tutorial, routes);
	}

	// The sound system's players, in its order: 0 battle lose, 1 battle, 2 battle win, 3 main, 4 prebattle,
	// 5 attack city war, 6 login; then the channels of the batch players (7: the first UI sound).
	static string[] Sound(int i, string what) { return new[] { "call BaseSoundPlayer#" + i + " get_Clip", "call BaseSoundPlayer#" + i + " get_" + what }; }

	// The values the calls returned, as the launcher prints them ("= value").
	static string[] Said(string run)
	{
		return run.Split('\n').Where(l => l.StartsWith("= ")).ToArray();
	}

	const string Saved = "pomelo request area.playerHandler.updateTutorial {\"content\":\"";

	[Fact]
	public void ANewPlayerIsGuidedStepByStepAndEachStepIsSaved()
	{
		string run = PlayInCity(Player(""), Sound(6, "IsPlaying"), Sound(4, "IsPlaying"),
			"call TutorialIndicator get_name",
			"call TutorialUI ButtonNextOnClick", "frames 2", "call TutorialUI ButtonNextOnClick", "frames 2", "call TutorialUI ButtonNextOnClick", "frames 2",
			"call TutorialIndicator get_name",
			"call MainUI ButtonBuildingOnClick", "frames 5",
			"call TutorialIndicator get_name", "call TutorialIndicator#1 get_name", "screen");
		Assert.Contains("Tutorial Index Change : 0", run);
		Assert.DoesNotContain("欢迎回来", run);
		// the tutorial's city plays the prebattle music, and the login's is over
		Assert.Contains("= bgm_login (AudioClip)\n= False\n= bgm_prebattle (AudioClip)\n= True\n", run);
		Assert.Contains("= 0.IndicatorItem", run);
		Assert.Contains(Saved + "1;2;0\"}", run);
		Assert.Contains(Saved + "2;2;0\"}", run);
		Assert.Contains(Saved + "3;2;0\"}", run);
		Assert.Contains("= 3.IndicatorItem", run);
		// the building button goes to the building page, centred on the farm, and on to the next step
		Assert.Contains(Saved + "4;2;0\"}\nUpdateTutorialDataFinish --------------- {\"code\":200}", run);
		Assert.Contains("= 4.IndicatorItem\n! System.ArgumentException: no live TutorialIndicator#1", run);
		Assert.Contains("BuildingUIScene/quickBuildingGrid/QuickBuildingItem_1002/nameLabel", run);
	}

	[Fact]
	public void TheLastStepEndsTheTutorialOnce()
	{
		string run = PlayInCity(Player("83;2;0"),
			"call CityUI CityComponentHomeTownOnClick", "frames 5", "screen",
			"call CityDetailUI CloseButtonOnClick", "frames 5", "call CityUI CityComponentHomeTownOnClick", "frames 5");
		Assert.Contains("Tutorial Index Init : 83", run);
		Assert.Equal(1, Count(run, "\n" + Saved));
		Assert.Contains(Saved + "84;2;0\"}", run);
		Assert.Contains("Tutorial Index Change : 84", run);
		Assert.Contains("CityDetailUIScene/cityNameLabel : \"玩家一村\"", run);
	}

	[Theory]
	[InlineData("3;1;0", 84)]   // saved by an older tutorial: finished
	[InlineData("5;2;0", 6)]    // left while speeding up the farm, which is built: on to the next step
	[InlineData("20;2;0", 13)]  // left during the first battle's preparations: back to entering it
	public void AReturningPlayerResumesWhereTheSavedStepLeadsTo(string saved, int index)
	{
		string run = PlayInCity(Player(saved), "screen");
		Assert.Contains("Tutorial Index Init : " + index + "\n", run);
		Assert.Equal(index == 84, run.Contains("欢迎回来，主公！"));
	}

	[Fact]
	public void OnlyTheIndicatedButtonGoesOnAndARefusedSaveDoesNotHoldThePlayerBack()
	{
		string run = PlayInCity(Player("3;2;0", "\"area.playerHandler.updateTutorial\": {\"code\": 500}"),
			"call MainUI ButtonPopulationOnClick", "frames 5",
			"call MainUI ButtonBuildingOnClick", "frames 5", "call TutorialIndicator get_name");
		Assert.Equal(1, Count(run, "\n" + Saved));
		Assert.Contains(Saved + "4;2;0\"}\nUpdateTutorialDataFinish --------------- {\"code\":500}", run);
		Assert.Contains("= 4.IndicatorItem", run);
	}

	[Fact]
	public void TheMusicFollowsTheScreensAndButtonsSound()
	{
		string run = Play(null, "frames 300", Sound(6, "IsPlaying"),
			"call InitialUI ButtonStartGameOnClick", "frames 100", Sound(6, "IsPlaying"), Sound(3, "OutputVolume"),
			"call MainUI ButtonExpandOnClick", Sound(7, "IsPlaying"),
			"call MainUI ButtonArmyOnClick", "frames 40", Sound(4, "IsPlaying"), Sound(3, "IsPlaying"));
		string[] said = Said(run);
		Assert.Equal(new[] { "= bgm_login (AudioClip)", "= True", "= bgm_login (AudioClip)", "= False" }, said.Take(4));
		Assert.Matches("^= bgm_main2? \\(AudioClip\\)$", said[4]);
		// the main music plays its clip through, at full volume: no restart with a fade-in
		Assert.Equal(new[] { "= 1", "= sfx_button_press (AudioClip)", "= True", "= bgm_prebattle (AudioClip)", "= True" }, said.Skip(5).Take(5));
		Assert.Equal("= False", said[11]);
	}

	[Fact]
	public void TheSettingsMuteTheMusicAndTheSoundsApart()
	{
		string[] settings = { "call CityUI ButtonMyInfoOnClick", "frames 10", "call PlayerInfoUI ButtonSettingOnClick", "frames 5" };
		string run = PlayInCity(null, settings,
			"call SettingContent ButtonMusicOnClick", "frames 5", "call SoundSystem get_MusicMute", Sound(3, "OutputVolume"), Sound(7, "Mute"),
			"call SettingContent ButtonSoundOnClick", "call SoundSystem get_SoundMute", Sound(7, "Mute"),
			"call SettingContent ButtonMusicOnClick", "frames 5", "call SoundSystem get_MusicMute", "call BaseSoundPlayer#3 get_Mute");
		Assert.Contains("pomelo request area.playerHandler.getPlayerInfo {\"uid\":10001}", run);
		string[] said = Said(run);
		Assert.Equal("= True", said[0]);
		Assert.Matches("^= bgm_main2? \\(AudioClip\\)$", said[1]);
		Assert.Equal(new[] { "= 0", "= sfx_button_press (AudioClip)", "= False" }, said.Skip(2).Take(3));
		Assert.Equal(new[] { "= True", "= sfx_button_press (AudioClip)", "= True", "= False", "= False" }, said.Skip(5));
	}

	[Fact]
	public void ADevicePauseSilencesAllAndItsEndBringsBackThePlayersChoice()
	{
		string run = PlayInCity(null,
			"call CityUI ButtonMyInfoOnClick", "frames 10", "call PlayerInfoUI ButtonSettingOnClick", "frames 5",
			"call SettingContent ButtonMusicOnClick", "frames 5",
			"call SoundSystem OnSoundPause device", "call SoundSystem get_MusicMute", "call SoundSystem get_SoundMute",
			// sounds starting while the others play get channels of their own, silent as the others
			"call MainUI ButtonExpandOnClick", "call MainUI ButtonExpandOnClick", "call MainUI ButtonExpandOnClick", "call BaseSoundPlayer#9 get_Mute",
			"call SoundSystem OnSoundResume device", "call SoundSystem get_MusicMute", "call SoundSystem get_SoundMute", "call BaseSoundPlayer#9 get_Mute");
		string[] said = Said(run);
		Assert.Equal(new[] { "= True", "= True", "= True", "= True", "= False", "= False" }, said);
	}
}
