/*
 * Drives the game through the statically imported Game helpers with scripts of "call", "frames"
 * and "screen" lines, then checks the printed run text. Login and other server replies are shaped
 * per test, either by patching the login JSON or by adding replies per route. Tutorial tests check
 * which step is restored, that each step is saved once in order, and what the city shows at the
 * end. Sound tests read players' clips, play state, volume and mute through Said, so each
 * assertion depends on the order of the get_ calls in its script.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Game;

public class TutorialSoundTests
{
	// The start's login with the tutorial step the server keeps ("index;version;0", "" when not started).
	static string Player(string tutorial, string routes = "")
	{
		// The routes text goes on to Replies unchanged, so a test can give other server replies,
		// as the refused-save test gives updateTutorial a code 500.
		return Replies(login => login["tutorial"]["content"] = tutorial, routes);
	}

	// The sound system's players, in its order: 0 battle lose, 1 battle, 2 battle win, 3 main, 4 prebattle,
	// 5 attack city war, 6 login; then the channels of the batch players (7: the first UI sound).
	static string[] Sound(int i, string what) { return new[] { "call BaseSoundPlayer#" + i + " get_Clip", "call BaseSoundPlayer#" + i + " get_" + what }; }

	// The values the calls returned, as the launcher prints them ("= value").
	static string[] Said(string run)
	{
		// Other output lines are dropped, so the values line up with the get_ calls in script
		// order: Sound(6, "IsPlaying") adds two entries, the clip first and then "= True" or "=
		// False".
		return run.Split('\n').Where(l => l.StartsWith("= ")).ToArray();
	}

	/// <summary>
	/// The request's JSON is left open after the content quote, so a match can read the step number
	/// after it, or close it with "84;2;0\"}" for an exact line.
	/// </summary>
	const string Saved = "pomelo request area.playerHandler.updateTutorial {\"content\":\"";

	// A new player: no step kept, the farm, the mill and the wood and rock fields to build, no workers, a house
	// that lets the city grow twice, and the three armies of the first battle.
	static string NewPlayer()
	{
		// These fields are removed from the login so they must be built, and the same list, in the
		// same order, gives one upgrade reply and one finishCD reply per field.
		int[] fields = { 1002, 1003, 1004, 1005 };
		JsonNode fight = StartReply("area.fightHandler.robberFight");
		fight["defNick"] = "张角";
		fight["turorialRess"] = Json("""[{"rid": 1002, "num": 100}, {"rid": 1004, "num": 100}]""");
		// The levelUp reply is left open so each array entry adds its own level and class: the
		// first gives cityLevel 2 with class 1, the second cityLevel 3 with class 2, which the end
		// screen checks.
		string cityLevel = """{"code": 200, "upper": {"upperNick": "", "upperClass": 0, "upperID": 0}, "newSoldier": "0", "cityLevel": """;
		return Replies(login =>
		{
			login["tutorial"]["content"] = "";
			// ToList copies the matches first, because removing from the array while Where is
			// still enumerating it would change the collection mid-enumeration.
			foreach (JsonNode field in login["building"].AsArray().Where(b => fields.Contains((int)b["bid"])).ToList())
				login["building"].AsArray().Remove(field);
			login["building"][0]["Level"] = 2;
			login["worker"] = new JsonArray();
			// The three objects are joined with ", " and wrapped by Insert(0, "[") plus "]": sid 1
			// gets pos 1, sid 2001 pos 2 and sid 2002 pos 3, each with 10 soldiers.
			login["army"] = Json(string.Join(", ", new[] { 1, 2001, 2002 }.Select((sid, i) => $$"""{"sid": {{sid}}, "num": 10, "pos": {{i + 1}}, "trainLv": 0, "tTrainEnd": 0}""")).Insert(0, "[") + "]");
			SetResource(login, 1001, 25);
		}, $$"""
			"area.buildingHandler.upgrade": [{{string.Join(", ", fields.Select(bid => $$"""{"code": 200, "building": {"bid": {{bid}}, "Level": 0, "tBegin": 1700000000000, "CD": 1}, "res": {"rids": [], "nums": []} }"""))}}],
			"area.buildingHandler.finishCD": [{{string.Join(", ", fields.Select((bid, i) => $$"""{"code": 200, "leftTime": 0, "isInstant": 1, "diamond": 90, "building": {"bid": {{bid}}, "Level": 1}, "newWorker": {"wid": {{i + 2}} } }"""))}}],
			"area.playerHandler.randomName": {"code": 200, "name": "刘关张"},
			"area.playerHandler.rename": {"code": 200},
			"area.cityHandler.levelUp": [{{cityLevel}}2, "class": 1}, {{cityLevel}}3, "class": 2}],
			"area.fightHandler.tutorialFight": {{fight.ToJsonString()}},
			"area.buildingHandler.dispatchPeople": {"code": 200, "people": [{"wid": 2, "num": 5}, {"wid": 3, "num": 5}, {"wid": 4, "num": 5}, {"wid": 5, "num": 5}], "civilian": 5},
			"area.heroHandler.randomEvent": {"code": 200, "eventID": 2, "gotStuff": {}, "newAPValue": 29},
			"area.heroHandler.upgrade": {"code": 200, "res": [], "level": 10},
			"area.resourceHandler.makeEquipment": {"code": 200, "equipments": [{"eid": 2006, "num": 10}], "newResources": {} }
			""");
	}

	const string Next = "TutorialUI ButtonNextOnClick";

	// What the new player clicks, step by step, as the tutorial shows it; each click is given 5 frames.
	static readonly string[] Guided = {
		Next, Next, Next, "MainUI ButtonBuildingOnClick",
		"BuildingUI UpgradeBuildingOnClick", "BuildingUI UpgradeBuildingOnClick", "frames 300", "MainUI ButtonCityOnClick", Next,
		"InputNameUI ButtonRandomNameOnClick", "InputNameUI ButtonConfirmOnClick",
		"CityContent ButtonLevelUpOnClick", "AutoDialog YesButtonOnClick", "frames 40", "CityLevelUpUI ButtonCollapseOnClick",
		Next, Next, Next, Next, Next, Next, Next,
		"BattleUI ArmyUpOnClick PreBattleArmyItem#0", "BattleUI ArmyUpOnClick PreBattleArmyItem#1", "BattleUI ArmyUpOnClick PreBattleArmyItem#2",
		"BattleUI StartBattleOnClick", "frames 60", "BattleUI SkipBattleOnClick", "frames 100", "BattleUI BattleResultOnClick", "BattleUI BattleFinishOnClick",
		Next, Next, Next, Next, "MainUI ButtonBuildingOnClick",
		"BuildingUI UpgradeBuildingOnClick", "BuildingUI UpgradeBuildingOnClick", "BuildingUI UpgradeBuildingOnClick",
		"BuildingUI UpgradeBuildingOnClick", "BuildingUI UpgradeBuildingOnClick", "BuildingUI UpgradeBuildingOnClick",
		"MainUI ButtonPopulationOnClick",
		"WorkerItem#0.adjustNumberControl AdjustNumberOnClick", "WorkerItem#0.adjustNumberControl IncreaseOnClick",
		"WorkerItem#1.adjustNumberControl AdjustNumberOnClick", "WorkerItem#1.adjustNumberControl IncreaseOnClick",
		"WorkerItem#2.adjustNumberControl AdjustNumberOnClick", "WorkerItem#2.adjustNumberControl IncreaseOnClick",
		"WorkerItem#3.adjustNumberControl AdjustNumberOnClick", "WorkerItem#3.adjustNumberControl IncreaseOnClick",
		"SaveDialog YesButtonOnClick", Next, Next, "MainUI ButtonCityOnClick",
		"CityContent ButtonLevelUpOnClick", "AutoDialog YesButtonOnClick", "frames 40", "CityLevelUpUI ButtonCollapseOnClick", Next, Next,
		"CityUI CityComponentRandomEventOnClick", "frames 200", "CityUI CloseRandomEventOnClick", Next,
		"CityUI CityComponentRandomEventOnClick", "frames 200", "CityUI CloseRandomEventOnClick",
		"MainUI ButtonHeroOnClick", "HeroUI ButtonOnClick_A", "HeroItem HeroItemOnClick", Next, Next, "HeroDetailItem#1 ButtonUpgradeOnClick",
		"MainUI ButtonWorkshopOnClick", "EquipmentItem.adjustNumberControl AdjustNumberOnClick", "EquipmentItem.adjustNumberControl IncreaseOnClick",
		"SaveDialog YesButtonOnClick",
		"MainUI ButtonArmyOnClick", "ArmyGroupItem ButtonEnterArmyInfoOnClick", "ArmyInfoItem.adjustNumberControl IncreaseOnClick",
		"SaveDialog YesButtonOnClick", "ArmyInfoItem ButtonChooseHeroOnClick", "HeroChoosingItem TokenOnClick", "SaveDialog YesButtonOnClick",
		"ArmyInfoUI ButtonCloseOnClick", "ArmyGroupUI ButtonAttackRobberOnClick", "frames 30", "PreBattleUI ButtonAttackOnClick",
		"BattleUI ArmyUpOnClick PreBattleArmyItem#0", "BattleUI ArmyUpOnClick PreBattleArmyItem#1", "BattleUI ArmyUpOnClick PreBattleArmyItem#2",
		"BattleUI StartBattleOnClick", "frames 60", "BattleUI SkipBattleOnClick", "frames 100", "BattleUI BattleResultOnClick", "BattleUI BattleFinishOnClick",
		Next, "MainUI ButtonCityOnClick", "CityUI CityComponentHomeTownOnClick",
	};

	[Fact]
	public void ANewPlayerIsGuidedFromTheFirstStepToTheEndAndEachStepIsSaved()
	{
		// Each Guided click becomes "call" plus "frames 5", while "frames" entries pass unchanged,
		// so wait lengths in Guided replace the default; everything after Step("end") is read by
		// Section below.
		string run = PlayInCity(NewPlayer(), Sound(6, "IsPlaying"), Sound(4, "IsPlaying"), "call TutorialIndicator get_name",
			Guided.SelectMany(l => l.StartsWith("frames") ? new[] { l } : new[] { "call " + l, "frames 5" }), Step("end"));
		Assert.Contains("Tutorial Index Change : 0", run);
		// This is the greeting the returning-player test expects only when resuming at step 84, so
		// a new player must not see it.
		Assert.DoesNotContain("欢迎回来", run);
		// the tutorial's city plays the prebattle music, and the login's is over
		Assert.Contains("= bgm_login (AudioClip)\n= False\n= bgm_prebattle (AudioClip)\n= True\n= 0.IndicatorItem\n", run);
		// Each save carries "index;2;0", and the indices must be exactly 1 through 84 in order, so
		// a skipped, repeated or out-of-order save fails here.
		Assert.Equal(Enumerable.Range(1, 84), Regex.Matches(run, Regex.Escape(Saved) + "(\\d+);2;0").Select(m => int.Parse(m.Groups[1].Value)));
		Assert.Contains("pomelo request area.fightHandler.tutorialFight {}", run);
		Assert.Contains("pomelo request area.fightHandler.robberFight {\"robberid\":7", run);
		string end = Section(run, "end");
		// The city name is the randomName reply "刘关张" followed by a suffix, and the level label
		// follows the second levelUp reply, cityLevel 3.
		Assert.Contains("CityDetailUIScene/cityNameLabel : \"刘关张镇\"", end);
		Assert.Contains("CityDetailUIScene/cityLevelLabel : \"三级城池\"", end);
		// Field 1005 is one of the removed fields, raised to level 1 by its finishCD reply.
		Assert.Contains("1005.BuildingDetailItem/numberLabel : \"1级\"", end);
	}

	[Fact]
	public void TheLastStepEndsTheTutorialOnce()
	{
		// The player starts at step 83 and opens the hometown twice, closing it in between, so the
		// second opening tests that the end step is not taken again.
		string run = PlayInCity(Player("83;2;0"),
			"call CityUI CityComponentHomeTownOnClick", "frames 5", "screen",
			"call CityDetailUI CloseButtonOnClick", "frames 5", "call CityUI CityComponentHomeTownOnClick", "frames 5");
		Assert.Contains("Tutorial Index Init : 83", run);
		// The leading newline counts only lines that begin with the request, so the second
		// hometown click must not send a second save.
		Assert.Equal(1, Count(run, "\n" + Saved));
		Assert.Contains(Saved + "84;2;0\"}", run);
		Assert.Contains("Tutorial Index Change : 84", run);
		// Player changes only the tutorial content, so this name comes from the unaltered login.
		Assert.Contains("CityDetailUIScene/cityNameLabel : \"玩家一村\"", run);
	}

	[Theory]
	[InlineData("3;1;0", 84)]   // saved by an older tutorial: finished
	[InlineData("5;2;0", 6)]    // left while speeding up the farm, which is built: on to the next step
	[InlineData("20;2;0", 13)]  // left during the first battle's preparations: back to entering it
	public void AReturningPlayerResumesWhereTheSavedStepLeadsTo(string saved, int index)
	{
		string run = PlayInCity(Player(saved), "screen");
		// The trailing newline pins the number: without it "Init : 6" would also match a line
		// reading "Init : 60".
		Assert.Contains("Tutorial Index Init : " + index + "\n", run);
		// The greeting must appear exactly when the resumed index is 84, and be absent for 6 and
		// 13.
		Assert.Equal(index == 84, run.Contains("欢迎回来，主公！"));
	}

	[Fact]
	public void OnlyTheIndicatedButtonGoesOnAndARefusedSaveDoesNotHoldThePlayerBack()
	{
		// At step 3 the population button is not the indicated one, so only the building click
		// moves on and saves, and its save gets the code 500 reply.
		string run = PlayInCity(Player("3;2;0", "\"area.playerHandler.updateTutorial\": {\"code\": 500}"),
			"call MainUI ButtonPopulationOnClick", "frames 5",
			"call MainUI ButtonBuildingOnClick", "frames 5", "call TutorialIndicator get_name");
		Assert.Equal(1, Count(run, "\n" + Saved));
		// The finish line with code 500 must follow the request directly, and the indicator still
		// shows step 4 afterwards.
		Assert.Contains(Saved + "4;2;0\"}\nUpdateTutorialDataFinish --------------- {\"code\":500}", run);
		Assert.Contains("= 4.IndicatorItem", run);
	}

	[Fact]
	public void TheMusicFollowsTheScreensAndButtonsSound()
	{
		// Play with null starts on the initial screen instead of the city, and the first 300
		// frames let the login music start before it is read.
		string run = Play(null, "frames 300", Sound(6, "IsPlaying"),
			"call InitialUI ButtonStartGameOnClick", "frames 100", Sound(6, "IsPlaying"), Sound(3, "OutputVolume"),
			"call MainUI ButtonExpandOnClick", Sound(7, "IsPlaying"),
			"call MainUI ButtonArmyOnClick", "frames 40", Sound(4, "IsPlaying"), Sound(3, "IsPlaying"));
		string[] said = Said(run);
		Assert.Equal(new[] { "= bgm_login (AudioClip)", "= True", "= bgm_login (AudioClip)", "= False" }, said.Take(4));
		// Either main clip is accepted, so said[4] may be bgm_main or bgm_main2.
		Assert.Matches("^= bgm_main2? \\(AudioClip\\)$", said[4]);
		// the main music plays its clip through, at full volume: no restart with a fade-in
		Assert.Equal(new[] { "= 1", "= sfx_button_press (AudioClip)", "= True", "= bgm_prebattle (AudioClip)", "= True" }, said.Skip(5).Take(5));
		// said[10] is player 3's clip from the last Sound(3, "IsPlaying"), and said[11] shows the
		// main music stopped once the army screen started the prebattle music.
		Assert.Equal("= False", said[11]);
	}

	[Fact]
	public void TheSettingsMuteTheMusicAndTheSoundsApart()
	{
		string[] settings = { "call CityUI ButtonMyInfoOnClick", "frames 10", "call PlayerInfoUI ButtonSettingOnClick", "frames 5" };
		// Values come in the order MusicMute, player 3's clip and volume, player 7's clip and
		// mute, then SoundMute, player 7 again, and last MusicMute and player 3's mute after the
		// second music click.
		string run = PlayInCity(null, settings,
			"call SettingContent ButtonMusicOnClick", "frames 5", "call SoundSystem get_MusicMute", Sound(3, "OutputVolume"), Sound(7, "Mute"),
			"call SettingContent ButtonSoundOnClick", "call SoundSystem get_SoundMute", Sound(7, "Mute"),
			"call SettingContent ButtonMusicOnClick", "frames 5", "call SoundSystem get_MusicMute", "call BaseSoundPlayer#3 get_Mute");
		Assert.Contains("pomelo request area.playerHandler.getPlayerInfo {\"uid\":10001}", run);
		string[] said = Said(run);
		Assert.Equal("= True", said[0]);
		Assert.Matches("^= bgm_main2? \\(AudioClip\\)$", said[1]);
		// Muting the music drops player 3's output volume to 0, while the button sound on player 7
		// stays unmuted.
		Assert.Equal(new[] { "= 0", "= sfx_button_press (AudioClip)", "= False" }, said.Skip(2).Take(3));
		// The sound click mutes player 7, and the second music click turns MusicMute off, with
		// player 3 reported unmuted.
		Assert.Equal(new[] { "= True", "= sfx_button_press (AudioClip)", "= True", "= False", "= False" }, said.Skip(5));
	}

	[Fact]
	public void ADevicePauseSilencesAllAndItsEndBringsBackThePlayersChoice()
	{
		// The three expand clicks run with no frames between, so with player 7 as the first UI
		// sound, the third overlapping sound is expected on player 9.
		string run = PlayInCity(null,
			"call CityUI ButtonMyInfoOnClick", "frames 10", "call PlayerInfoUI ButtonSettingOnClick", "frames 5",
			"call SettingContent ButtonMusicOnClick", "frames 5",
			"call SoundSystem OnSoundPause device", "call SoundSystem get_MusicMute", "call SoundSystem get_SoundMute",
			// sounds starting while the others play get channels of their own, silent as the others
			"call MainUI ButtonExpandOnClick", "call MainUI ButtonExpandOnClick", "call MainUI ButtonExpandOnClick", "call BaseSoundPlayer#9 get_Mute",
			"call SoundSystem OnSoundResume device", "call SoundSystem get_MusicMute", "call SoundSystem get_SoundMute", "call BaseSoundPlayer#9 get_Mute");
		string[] said = Said(run);
		// In order: MusicMute, SoundMute and player 9's mute during the pause, then the same three
		// after the resume.
		Assert.Equal(new[] { "= True", "= True", "= True", "= True", "= False", "= False" }, said);
	}

	[Fact]
	public void TheDevicesResumeMessageWakesTheGame()
	{
		// The pause call runs before the section, so "resumed" holds only the output of the resume
		// message and the frames after it.
		string run = PlayInCity(null, "call GameSystem OnCustomApplicationPause pause", Step("resumed", "call GameSystem OnCustomApplicationResume resume", "frames 5"));
		string resumed = Section(run, "resumed");
		// The resume message must lead straight to the game's own unpause, and then a server time
		// request must follow.
		Assert.Contains("OnCustomApplicationResume:resume\nOnApplicationPause:False", resumed);
		Assert.Contains("pomelo request area.playerHandler.getServerTime", resumed);
	}
}
