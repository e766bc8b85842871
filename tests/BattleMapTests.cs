/*
 * Plays scripted sessions through the city's UI and asserts on the text log each session returns,
 * covering robber fights and sweeps, invading another city, the arena, the protection dialogs, the
 * world map and a family's siege. Each test builds server replies (null, Replies or InFamily),
 * passes them with a script of "call" and "frames" lines to PlayInCity, and then cuts the log into
 * named parts with Section, one part per Step marker. Assertions check both the UI labels in a
 * part and the exact pomelo request lines in the whole log. The shared arrays below are reusable
 * script fragments that the tests splice in order, so a fragment that opens a screen must come
 * before any fragment that clicks on that screen.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Game;

// The battles (robbers, invading a city, the arena, the battle screen playing the server's report) and the world
// map with a city's siege, played from the city as a player would. The server answers from stubs/Pomelo/start.json
// with each test's own replies laid over it.
public class BattleMapTests
{
	/// <summary>
	/// Opens the army page and then the robber list, which the robber tests start from before
	/// clicking attack or sweep on the pre-battle screen.
	/// </summary>
	static readonly string[] Robbers = { "call MainUI ButtonArmyOnClick", "frames 10", "call ArmyGroupUI ButtonAttackRobberOnClick", "frames 30" };
	/// <summary>
	/// Puts the first prepared army on the field before pressing start; pressing start without it
	/// is refused, as the empty-field test asserts.
	/// </summary>
	static readonly string[] PlaceArmyAndStart = { "call BattleUI ArmyUpOnClick PreBattleArmyItem", "call BattleUI StartBattleOnClick" };
	/// <summary>
	/// Skips the battle playback to its result screen, while the tests that need every round shown
	/// wait out many more frames instead.
	/// </summary>
	static readonly string[] SkipToResult = { "frames 60", "call BattleUI SkipBattleOnClick", "frames 100" };
	/// <summary>
	/// Confirms the result and then finishes, which closes the battle scene so that the "back"
	/// parts contain no BattleUIScene lines.
	/// </summary>
	static readonly string[] LeaveBattle = { "call BattleUI BattleResultOnClick", "call BattleUI BattleFinishOnClick", "frames 10" };
	/// <summary>
	/// Goes from the city to the world map, opens state 1 and clicks its second city item (#1),
	/// which the siege tests expect to be city 102 because they assert a "cityid":102 request.
	/// </summary>
	static readonly string[] OpenCity102 = { "call CityUI ButtonWorldMapOnClick", "frames 10",
		"call WorldMapUI StateItemOnClick StateItem{stateId=1}", "frames 10", "call StateCityItem#1 ItemOnClick", "frames 10" };
	static readonly string[] Declare = { "call AttackCityUI DeclareWarOnClick", "frames 5", "call AutoDialog YesButtonOnClick", "frames 10" };
	/// <summary>
	/// Clicks the east gate, number 1, which is the value the gate requests send as "gate":1.
	/// </summary>
	static readonly string[] EastGate = { "call AttackCityUI CityGateOnClick Tag{intValue=1}", "frames 10" };
	/// <summary>
	/// Arranges troops and presses send, stopping before any confirm dialog so that tests expecting
	/// a refusal can use it alone.
	/// </summary>
	static readonly string[] ArrangeAndSend = { "call AttackCityUI ArmysPageArrangeTroopsButtonOnClick Tag{}", "frames 10",
		"call AttackCityUI ArmysPageSendTroopsButtonOnClick Tag{}", "frames 5" };
	/// <summary>
	/// The full send: arranging and sending followed by a yes on the confirm dialog.
	/// </summary>
	static readonly string[] SendTroops = Lines(ArrangeAndSend, "call AutoDialog YesButtonOnClick", "frames 10");

	// In a family, which a siege needs: the login names it, and its reply makes the player (uid 10001) its chief
	// (role 3) or a member (role 1).
	static string InFamily(int role, Action<JsonObject> login = null, string routes = "")
	{
		// A $$ raw string needs {{ }} to interpolate, so the single braces stay literal JSON and
		// only {{role}} is replaced. The teamid 7 here matches the teamid that the login hook
		// below puts on the player.
		string family = $$"""
			"area.familyHandler.getInfo": {"code": 200, "chat": [],
			"info": {"teamid": 7, "lv": 1, "activeness": 0, "name": "黄巾", "icon": 1, "outline": 201, "highRank": 0, "iconStr": "黄",
			"enterType": 0, "minlv": 1, "userNum": 1, "slogan": "", "bulletin": ""},
			"member": [{"uid": 10001, "nick": "玩家一", "role": {{role}}, "cityLevel": 1, "headIcon": 1001, "loginTime": 1700000000000}]}
			""";
		// Sets the player's teamid before running the caller's own login change, so a caller can
		// add props without losing the family link. The routes text is appended after the family
		// reply, so a caller's route with the same name sits after it.
		return Replies(l => { l["player"]["teamid"] = 7; login?.Invoke(l); }, family + ", " + routes);
	}

	/// <summary>
	/// Role values that InFamily writes into the member entry. Tests that do not call InFamily
	/// leave the player with no family at all, which the refused-siege test relies on.
	/// </summary>
	const int Chief = 3;
	const int Member = 1;

	[Fact]
	public void ARobberIsAttackedAndTheBattleReportPlaysToItsRewards()
	{
		// The Step names mark the parts that Section later cuts out, so every name asserted below
		// has to appear here.
		string run = PlayInCity(null, Robbers, Step("list"), "call PreBattleUI ButtonAttackOnClick", "frames 10", Step("field"),
			PlaceArmyAndStart, SkipToResult, Step("result"), LeaveBattle, Step("back"));

		string list = Section(run, "list");
		Assert.Contains("robberDetailList/007.RobberDetailItem/robberName : \"教头\"", list);
		Assert.Contains("007.RobberDetailItem/rewardValue1 : \"X 50\"", list);
		Assert.Contains("007.RobberDetailItem/robberArmyList/RobberArmyItem(Clone)/numberLabel : \"5\"", list);
		string field = Section(run, "field");
		Assert.Contains("BattleUIScene/enemyName : \"教头\"", field);
		Assert.Contains("BattleUIScene/battleFieldArmyInfoRight0/soldierLabel : \"步兵1级 x5\"", field);

		Assert.Contains("pomelo request area.fightHandler.robberFight {\"robberid\":7,\"armys\":[{\"sid\":1,\"pos\":1}]}", run);
		string result = Section(run, "result");
		// The two exchanges cost the player 1 + 1 = 2 soldiers and the robber 3 + 2 = 5. Those
		// sums are the myLoseSoldierCount of 2 and the killEnemyCount of 5 asserted below.
		Assert.Contains("battleMessage : \"第一回合 [00ff00]步兵[-] VS [ff0000]步兵[-]\n" +
			"[00ff00]步兵[-]与[ff0000]步兵[-]交战：[00ff00]步兵[-]损失1，[ff0000]步兵[-]损失3\n" +
			"[00ff00]步兵[-]与[ff0000]步兵[-]交战：[00ff00]步兵[-]损失1，[ff0000]步兵[-]损失2\n战斗结束\"", result);
		Assert.Contains("BattleUIScene/roundCount : \"一\"", result);
		Assert.Contains("BattleUIScene/rewardCount2 : \"X 30\"", result);
		Assert.Contains("BattleUIScene/killEnemyCount : \"5\"", result);
		Assert.Contains("BattleUIScene/myLoseSoldierCount : \"2\"", result);

		string back = Section(run, "back");
		Assert.DoesNotContain("BattleUIScene", back);
		Assert.DoesNotContain("robberDetailList/007", back);
		// The 250 is 200 (the count the refused-battle test sees unchanged) plus the 50 reward
		// from the robber list. The 330 pairs with the "X 30" reward.
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"250\"", back);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"330\"", back);
		// One action point is spent (30 to 29), and 10 soldiers less the 2 lost leave 8 of 100.
		Assert.Contains("ArmyGroupUIScene/apLabel : \"29/30\"", back);
		Assert.Contains("1_ArmyGroupItem(Clone)/soldierNumberLabel : \"8/100\"", back);
	}

	[Fact]
	public void ARobberIsSweptWithASweepCard()
	{
		// A sweep needs no field or playback, so the part taken right after the click already
		// holds the reward dialog and the updated counts.
		string run = PlayInCity(null, Robbers, "call PreBattleUI ButtonSweepOnClick", "frames 10", Step("swept"));

		Assert.Contains("pomelo request area.fightHandler.robberSweep {\"robberid\":7}", run);
		string swept = Section(run, "swept");
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"小麦\"", swept);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", swept);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"250\"", swept);
		Assert.Contains("ArmyGroupUIScene/apLabel : \"29/30\"", swept);
		// Once swept, robber 7 is gone from the list, just as it is after a won fight.
		Assert.DoesNotContain("robberDetailList/007", swept);
		Assert.DoesNotContain("BattleUIScene", swept);
	}

	[Fact]
	public void AnotherCityIsSearchedAndInvaded()
	{
		// The city level is raised to 3 because at the starting level the invade button is refused
		// before any invadeFind request is sent.
		string run = PlayInCity(Replies(login => login["player"]["cityLevel"] = 3),
			"call MainUI ButtonArmyOnClick", "frames 10", "call ArmyGroupUI ButtonPlunderCityOnClick", "frames 100", Step("found"),
			"call PreBattleUI ButtonAttackOnClick", "frames 10", PlaceArmyAndStart, SkipToResult, Step("result"), LeaveBattle, Step("back"));

		Assert.Contains("pomelo request area.fightHandler.invadeFind {}", run);
		string found = Section(run, "found");
		Assert.Contains("PreBattleScene/enemyNameLabel : \"玩家二\"", found);
		Assert.Contains("PreBattleScene/familyLabel : \"军团：白波\"", found);
		// Only the text up to the opening parenthesis is pinned, so whatever the label carries
		// after the name is left free.
		Assert.Contains("PreBattleScene/rewardVassalNameLabel : \"玩家二村(", found);
		Assert.Contains("PreBattleScene/rewardResources1/numberLabel : \"80\"", found);
		Assert.Contains("PreBattleScene/taxSliderValueLabel : \"500/500\"", found);
		Assert.Contains("EnemyArmyItem(Clone)/subItemTable/1001.HeroDetailItemList/nameLabel : \"大法尼章\"", found);

		Assert.Contains("pomelo request area.fightHandler.invadeFight {\"armys\":[{\"sid\":1,\"pos\":1}]}", run);
		string result = Section(run, "result");
		Assert.Contains("BattleUIScene/congratulationLabel : \"大获全胜，此城已归为属城！\"", result);
		Assert.Contains("BattleUIScene/getAwardLabel : \"玩家二村\n(", result);
		Assert.Contains("BattleUIScene/resList0/numberLabel : \"120\"", result);
		Assert.Contains("BattleUIScene/cureCount : \"1\"", result);

		string back = Section(run, "back");
		// 200 plus the 120 asserted in resList0 gives 320.
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"320\"", back);
		Assert.Contains("ArmyGroupUIScene/apLabel : \"27/30\"", back);
		Assert.Contains("1_ArmyGroupItem(Clone)/soldierNumberLabel : \"7/300\"", back);
	}

	[Fact]
	public void TheProtectionsTellTheTimeTheyHaveLeft()
	{
		// Sets the end of protection 3 × 60 + 10 = 190 minutes ahead of the test clock, so the
		// whole hours left read 3 whether or not a few seconds pass before the dialog opens.
		long outPkTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + (3 * 60 + 10) * 60000;
		string run = PlayInCity(Replies(login => login["player"]["outPkTime"] = outPkTime),
			Step("protected", "call CityContent ButtonProtectedOnClick", "frames 5"),
			Step("newcomer", "call CityContent ButtonNewBProtectedOnClick", "frames 5"));

		string shown = Section(run, "protected");
		Assert.Contains("UISystem/protectDialog/titleLabel : \"保护期\"", shown);
		// The assertion stops after the hours, so the minutes that follow can vary with timing.
		Assert.Contains("UISystem/protectDialog/contentLabel : \"保护期剩余3小时", shown);
		// the start's player registered at the server's time: a newcomer is protected for three days
		string newcomer = Section(run, "newcomer");
		Assert.Contains("UISystem/newbProtectDialog/titleLabel : \"新手保护\"", newcomer);
		// Three days are 72 hours, and the assertion expects 71 whole hours left.
		Assert.Contains("UISystem/newbProtectDialog/contentLabel : \"新手保护剩余71小时", newcomer);
	}

	[Fact]
	public void TheArenaListsRivalsAndAWinOpensTheFirstBox()
	{
		// A click on TournamentPlayerItem with no index picks the first rival, and the fight
		// request below carries "rivalid":1.
		string run = PlayInCity(null, "call CityUI ButtonTournamentOnClick", "frames 10", Step("arena"),
			"call TournamentPlayerItem OnClick", "frames 10", PlaceArmyAndStart, SkipToResult, LeaveBattle, Step("back"),
			"call TournamentUI BoxOnClick Tag{intValue=1}", "frames 10", Step("box"));

		Assert.Contains("pomelo request area.arenaHandler.getInfo {}", run);
		string arena = Section(run, "arena");
		Assert.Contains("TournamentUIScene/leftCount : \"5\"", arena);
		Assert.Contains("TournamentUIScene/resetCountLabel : \"(剩余1次)\"", arena);
		Assert.Contains("TournamentPlayerItem(Clone)/playerNameLabel : \"张角\"", arena);
		// The force label is checked in two pieces, its path and then its ending value, so the
		// text between them is not pinned.
		Assert.Contains("TournamentPlayerItem(Clone)/fightForceLabel : \"", arena);
		Assert.Contains(": 3169\"", arena);

		Assert.Contains("pomelo request area.arenaHandler.fight {\"rivalid\":1,\"armys\":[{\"sid\":1,\"pos\":1}]}", run);
		string back = Section(run, "back");
		// One fight uses one of the 5 fights shown before it, leaving 4.
		Assert.Contains("TournamentUIScene/leftCount : \"4\"", back);
		Assert.DoesNotContain("BattleUIScene", back);

		Assert.Contains("pomelo request area.arenaHandler.getReward {\"boxid\":1}", run);
		string box = Section(run, "box");
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"勋章\"", box);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x10\"", box);
	}

	[Fact]
	public void TheWorldMapShowsAStatesCitiesAndACitysSummary()
	{
		// The "back" step closes the map from the state page, and the state is then reopened,
		// because the city summary is reached only by clicking a city item on a state page.
		string run = PlayInCity(null, "call CityUI ButtonWorldMapOnClick", "frames 10", Step("world"),
			"call WorldMapUI StateItemOnClick StateItem{stateId=1}", "frames 10", Step("state"), Step("back", "call WorldMapUI CloseButtonOnClick"),
			"call WorldMapUI StateItemOnClick StateItem{stateId=1}", "frames 10", "call StateCityItem#1 ItemOnClick", "frames 10", Step("city"));

		Assert.Contains("pomelo request area.siegeHandler.getMyFamilyCityData {}", run);
		string world = Section(run, "world");
		Assert.Contains("worldMapUI/titleLabel : \"天下\"", world);
		Assert.Contains("worldMapUI/attackCityStatePromptLabel : \"攻城战：宣战及出兵阶段\"", world);

		Assert.Contains("pomelo request area.siegeHandler.getStateCityData {\"state\":1}", run);
		string state = Section(run, "state");
		Assert.Contains("worldMapUI/titleLabel : \"冀州\"", state);
		Assert.Contains("worldMapUI/citiesObj/stateCityItems0/cityNameLabel : \"邺城\"", state);
		Assert.Contains("worldMapUI/citiesObj/stateCityItems0/cityLordLabel : \"<白波>\"", state);
		Assert.Contains("worldMapUI/citiesObj/stateCityItems1/cityNameLabel : \"宛城\"", state);
		// back on the states page no city is listed
		Assert.DoesNotContain("stateCityItems", Section(run, "back"));

		// The request is matched only up to "cityid":102 and the comma after it, so any later
		// fields are not checked.
		Assert.Contains("pomelo request area.siegeHandler.getCitySummary {\"cityid\":102,", run);
		string city = Section(run, "city");
		Assert.Contains("AttackCityUIScene/cityNameLabel : \"宛城\"", city);
		Assert.Contains("AttackCityUIScene/acStateLabel : \"宣战及出兵阶段\"", city);
		Assert.Contains("AttackCityUIScene/cityFamilyLabel : \"教头\"", city);
		Assert.Contains("AttackCityUIScene/declareWarFamilysLabel1 : \"暂无军团宣战\"", city);
	}

	[Fact]
	public void EveryStateOpensWithItsCitiesAndAnUnownedCitysSummaryNamesItsSatrap()
	{
		// Each entry holds a state title and one of its city names, separated by a space. Entry s
		// − 1 belongs to stateId s; for example, entry 7 is state 8, whose city is the one opened
		// at the end.
		string[] states = { "冀州 邺城", "幽州 蓟城", "并州 晋阳", "青州 临淄", "兖州 濮阳", "徐州 下邳", "豫州 许昌", "司隶 洛阳", "荆州 襄阳", "扬州 建业", "益州 成都", "凉州 武威" };
		// The stub lists no state cities in its data and opens only city 801. The city names
		// asserted for each state therefore do not come from this reply, and the state 8 item #0
		// clicked at the end must be city 801.
		string open = """ "area.siegeHandler.getMyFamilyCityData": {"code": 200, "phase": 2, "tSendEnd": 1700086400000, "tSiegeStart": 1700090000000, "pkCityID": 0, "openCityIDs": [801], "myCityIDs": []}, "area.siegeHandler.getStateCityData": {"code": 200, "data": []}""";
		// The twelve generated fragments each open one state, take its part and close the map
		// again, so that the next state item is clicked from the states page.
		string run = PlayInCity(Replies(routes: open), "call CityUI ButtonWorldMapOnClick", "frames 10",
			Enumerable.Range(1, 12).Select(s => Lines(Step("state " + s, $"call WorldMapUI StateItemOnClick StateItem{{stateId={s}}}", "frames 5"), "call WorldMapUI CloseButtonOnClick")),
			"call WorldMapUI StateItemOnClick StateItem{stateId=8}", "frames 5", Step("city", "call StateCityItem#0 ItemOnClick", "frames 10"));

		for (int s = 1; s <= 12; s++)
		{
			string[] names = states[s - 1].Split(' ');
			Assert.Contains("worldMapUI/titleLabel : \"" + names[0] + "\"", Section(run, "state " + s));
			// A state's part must hold both its title and the named city. Section keeps state 1's
			// part apart from state 10's even though the second name starts with the first.
			Assert.Contains("cityNameLabel : \"" + names[1] + "\"", Section(run, "state " + s));
		}
		Assert.Contains("pomelo request area.siegeHandler.getCitySummary {\"cityid\":801,", run);
		Assert.Contains("AttackCityUIScene/cityNameLabel : \"洛阳\"", Section(run, "city"));
		// City 801 is owned by no family in these stubs, and its summary is expected to name the
		// satrap in the owner label.
		Assert.Contains("AttackCityUIScene/cityFamilyLabel : \"董卓\"", Section(run, "city"));
	}

	[Fact]
	public void AFamilyChiefDeclaresWarOnACityAndSendsTroopsToAGate()
	{
		// The "confirm" step is taken before the yes click so that the question dialog can be
		// checked apart from the declared result.
		string run = PlayInCity(InFamily(Chief), OpenCity102, "call AttackCityUI DeclareWarOnClick", "frames 5", Step("confirm"),
			"call AutoDialog YesButtonOnClick", "frames 10", Step("declared"), EastGate, Step("gate"),
			SendTroops, Step("sent"));

		Assert.Contains("commonDlg/contentLabel : \"确定向宛城宣战吗？\"", Section(run, "confirm"));
		// "isOwn":0 is sent because the chief declares war on a city that is not the family's own.
		Assert.Contains("pomelo request area.siegeHandler.declareWar {\"cityid\":102,\"isOwn\":0}", run);
		string declared = Section(run, "declared");
		Assert.Contains("commonDlg/contentLabel : \"已向宛城宣战！\"", declared);
		// The declared list shows server 1 and the family name from InFamily's reply.
		Assert.Contains("AttackCityUIScene/declareWarFamilysLabel1 : \"1服 黄巾\n\"", declared);

		Assert.Contains("pomelo request area.siegeHandler.getGatePreWarData {\"isOwn\":0,\"cityid\":102,\"gate\":1}", run);
		string gate = Section(run, "gate");
		Assert.Contains("AttackCityUIScene/armyPageTitleLabel : \"东门\"", gate);
		Assert.Contains("preAttackerList/AttackCityArmyItem(Clone)/playerNameLabel : \"玩家二\"", gate);
		Assert.Contains("AttackCityUIScene/troopCountLabel : \"1/40\"", gate);

		Assert.Contains("pomelo request area.siegeHandler.getArmys {}", run);
		// The send succeeds without extra stubs because the declaration made earlier in the same
		// run qualifies the city. The force 1700 is sent with no march orders (0).
		Assert.Contains("pomelo request area.siegeHandler.sendTroop {\"cityid\":102,\"gate\":1,\"isOwn\":0,\"force\":1700,\"marchToken\":0}", run);
		string sent = Section(run, "sent");
		Assert.Contains("commonDlg/contentLabel : \"出兵成功\"", sent);
		Assert.Contains("AttackCityUIScene/totalFightForceLabel : \"0\"", sent);
	}

	[Fact]
	public void TroopsInACityAreRecalled()
	{
		// Copies the start's city summary and turns its recall count from 0 to 1, so that the
		// recall button has a troop to act on. The copy is then laid over the start's reply as a
		// route of the same name.
		string summary = StartReply("area.siegeHandler.getCitySummary").ToJsonString().Replace("\"nRecall\":0", "\"nRecall\":1");
		string run = PlayInCity(InFamily(Chief, routes: """ "area.siegeHandler.getCitySummary": """ + summary), OpenCity102,
			"call AttackCityUI ButtonRecallOnClick Tag{}", "frames 10", Step("list"),
			"call AttackCityUI RecallArmyPageRecallButtonOnClick Tag{}", "frames 10", Step("recalled"));

		Assert.Contains("pomelo request area.siegeHandler.recallList {\"cityid\":102}", run);
		string list = Section(run, "list");
		Assert.Contains("recallArmyList/AttackCityArmyItem(Clone)/leaderNameLabel : \"主将:大法尼章\"", list);
		Assert.Contains("recallArmyList/AttackCityArmyItem(Clone)/recallFightForceLabel : \"", list);
		// The force label is split like the arena's, and only the trailing 1700 is pinned.
		Assert.Contains(": 1700\"", list);

		Assert.Contains("pomelo request area.siegeHandler.recallTroop {\"cityid\":102}", run);
		string recalled = Section(run, "recalled");
		Assert.Contains("commonDlg/contentLabel : \"部队已召回\"", recalled);
		Assert.DoesNotContain("recallArmyList/AttackCityArmyItem", recalled);
		// After the recall, the army shows 20 of 100 soldiers back in the pre-send list.
		Assert.Contains("preSendArmyList/1_ArmyGroupItem(Clone)/soldierNumberLabel : \"20/100\"", recalled);
	}

	[Fact]
	public void AnArrivedTroopFightsAnEnemyTroopBeforeTheWar()
	{
		// Enemy troop 31 is in wave 1 and the player's troop 41 is in wave 2, and both arrival
		// times lie before 1700000000000, the server time the AP stub below uses.
		// AttackCityArmyItem#0 is therefore the enemy troop.
		string gate = """
			"area.siegeHandler.getGatePreWarData": {"code": 200, "data": [
			{"boshu": 1, "serverid": 1, "uid": 10002, "troopid": 31, "nick": "玩家二", "teamName": "白波", "power": 900, "icon": 1001, "tArrive": 1699999000000},
			{"boshu": 2, "serverid": 1, "uid": 10001, "troopid": 41, "nick": "玩家一", "teamName": "黄巾", "power": 1700, "icon": 1001, "tArrive": 1699999500000}]}
			""";
		// Attacking troop #0 opens a grid of the player's troops, from which one is selected and
		// confirmed. The long frame wait lets the playback run to its result without skipping.
		string run = PlayInCity(InFamily(Chief, routes: gate), OpenCity102, EastGate,
			"call AttackCityArmyItem#0 ButtonAttackHimOnClick", "frames 5", Step("mine"),
			"call AttackCityArmyItem#2 ButtonSelectOnClick", "call PreAttackCityDetailContent ButtonConfirmOnClick", "frames 300", Step("result"),
			LeaveBattle, Step("back"));

		Assert.Contains("preAttackCityDetailContent/grid/AttackCityArmyItem(Clone)/fightForceLabel : \"", Section(run, "mine"));
		// The pre-fight request pairs the player's troop 41 with defender 31 and names the
		// defender's owner.
		Assert.Contains("pomelo request area.siegeHandler.preFight {\"troopid\":41,\"defTroopid\":31,\"defUid\":10002,\"defName\":\"玩家二\"}", run);
		// After winning, the client reports the winning troop's new force back to the server.
		Assert.Contains("pomelo request area.siegeHandler.updatePreFightWinnerForce {\"winner\":41,\"force\":1468}", run);
		string result = Section(run, "result");
		Assert.Contains("BattleUIScene/battleMessage : \"第一回合", result);
		Assert.Contains("BattleUIScene/preAttackCitySuccesssLabel : \"成功击退玩家二的部队！\"", result);
		Assert.Contains("BattleUIScene/resList0/nameLabel : \"勋章\"", result);
		Assert.Contains("AttackCityUIScene/preAttackCityFightCountLabel : \"剩余预战次数：2\"", result);
		string back = Section(run, "back");
		Assert.DoesNotContain("BattleUIScene", back);
		Assert.Contains("AttackCityUIScene/armyPageTitleLabel : \"东门\"", back);
	}

	[Fact]
	public void AMarchingTroopIsSpedUpWithAMarchOrderAndAnEnemyTroopIsLookedInto()
	{
		// Here troop 41 arrives at 1700007200000, which is 7,200,000 ms (two hours) after
		// 1700000000000, so the gate lists it as still marching. Its AttackCityArmyItem#1 is the
		// one sped up.
		string gate = """
			"area.siegeHandler.getGatePreWarData": {"code": 200, "data": [
			{"boshu": 1, "serverid": 1, "uid": 10002, "troopid": 31, "nick": "玩家二", "teamName": "白波", "power": 900, "icon": 1001, "tArrive": 1699999000000},
			{"boshu": 2, "serverid": 1, "uid": 10001, "troopid": 41, "nick": "玩家一", "teamName": "黄巾", "power": 1700, "icon": 1001, "tArrive": 1700007200000}]}
			""";
		string detail = """ "area.siegeHandler.getTroopDetail": {"code": 200, "troop": [{"sid": 1, "num": 9, "pos": 1, "trainLv": 0, "heros": [{"hid": 3014, "hlv": 1}]}]}""";
		// Gives the player 2 march orders with pid 1006, the prop ID that the useMarchOrder
		// request is expected to carry.
		string run = PlayInCity(InFamily(Chief, login => login["prop"] = Json("""[{"pid": 1006, "num": 2}]"""),
				gate + """, "area.siegeHandler.useMarchOrder": {"code": 200}, """ + detail),
			OpenCity102, EastGate, Step("marching"), "call AttackCityArmyItem#1 SpeedUpButtonOnClick", "frames 5", Step("orders"),
			"call SpeedUpDialog YesButtonOnClick", "frames 10", Step("sped"), "call AttackCityArmyItem#0 HeadIconOnClick", "frames 10", Step("detail"));

		Assert.Contains("AttackCityArmyItem(Clone)/arriveTimeLabel : \"第1波\"", Section(run, "marching"));
		// The arrival label is checked by its pieces, so the exact hours shown are not pinned.
		Assert.Contains("小时", Section(run, "marching"));
		Assert.Contains("后抵达\"", Section(run, "marching"));
		Assert.Contains("speedUpDialog/speedUpItemLabel : \"1\"", Section(run, "orders"));
		// One order is used on troop 41, and the reply stub confirms it with code 200.
		Assert.Contains("pomelo request area.siegeHandler.useMarchOrder {\"troopid\":41,\"propID\":1006,\"useNum\":1}", run);
		Assert.Contains("commonDlg/contentLabel : \"行军加速1小时\"", Section(run, "sped"));

		// Clicking the enemy's head icon asks for troop 31, and the getTroopDetail stub answers
		// with 9 soldiers of sid 1 and hero 3014.
		Assert.Contains("pomelo request area.siegeHandler.getTroopDetail {\"troopid\":31}", run);
		string seen = Section(run, "detail");
		Assert.Contains("AttackCityUIScene/ownerNameLabel : \"玩家二\"", seen);
		Assert.Contains("AttackCityUIScene/fightingForceLabel : \"900\"", seen);
		Assert.Contains("detailArmysTable/001/numberLabel : \"9\"", seen);
		Assert.Contains("detailArmysTable/001/subItemTable/3014.HeroDetailItemList/nameLabel : \"教头\"", seen);
	}

	[Fact]
	public void AGateAtWarShowsItsRoundsAndReplaysOne()
	{
		// Phase 4 with pkCityID 102 puts the city at war, so the gate page asks for in-war data
		// instead of pre-war data.
		string phase = """ "area.siegeHandler.getMyFamilyCityData": {"code": 200, "phase": 4, "tSendEnd": 1699990000000, "tSiegeStart": 1699999900000, "pkCityID": 102, "openCityIDs": [102], "myCityIDs": []}""";
		string gate = """
			"area.siegeHandler.getGateInWarData": {"code": 200, "tSiegeStart": 1699999900000, "atkPowerTotal": 2600, "defPowerTotal": 1800, "data": [
			{"round": 1, "pkLogid": 501, "atkNick": "玩家一", "defNick": "教头", "atkPower": 1700, "defPower": 900, "atkDead": 2, "defDead": 6, "atkIsWin": 1},
			{"round": 2, "pkLogid": 502, "atkNick": "玩家三", "defNick": "教头", "atkPower": 900, "defPower": 900, "atkDead": 9, "defDead": 3, "atkIsWin": 0}]}
			""";
		string run = PlayInCity(InFamily(Chief, routes: phase + ", " + gate),
			OpenCity102, EastGate, "frames 10", Step("war"), "call AttackCityProgressItem#0 OnClick", "frames 300", Step("replay"));

		Assert.Contains("pomelo request area.siegeHandler.getGateInWarData {\"isOwn\":0,\"cityid\":102,\"gate\":1}", run);
		string war = Section(run, "war");
		Assert.Contains("AttackCityUIScene/acStateLabel : \"攻城战进行中\"", war);
		Assert.Contains("attackProgressList/AttackCityProgressItem(Clone)/attackerNameLabel : \"玩家三\"", war);
		Assert.Contains("AttackCityUIScene/totalAttackFightForceLabel : \"1700\"", war);
		Assert.Contains("AttackCityUIScene/totalDefenceFightForceLabel : \"900\"", war);

		// Clicking progress item #0 replays pkLogid 501, which is round 1, and its attacker and
		// defender become the replay's two names.
		Assert.Contains("pomelo request area.siegeHandler.viewPklog {\"pklogid\":501}", run);
		string replay = Section(run, "replay");
		Assert.Contains("BattleUIScene/myName : \"玩家一\"", replay);
		Assert.Contains("BattleUIScene/enemyName : \"教头\"", replay);
		Assert.Contains("战斗结束\"", replay);
	}

	[Fact]
	public void ALostRobberFightKeepsTheRobberWithTheSoldiersLeft()
	{
		// Robber 7 holds 5 soldiers of sid 1 and 12 of sid 2001, and its hero 3014 leads army 1.
		string robbers = """
			"area.fightHandler.getRobberInfo": {"code": 200, "info": [{"robberID": 7, "isBoss": 0, "isWin": 0, "Quality": 2,
			"reward": [{"id": 1002, "num": 50}, {"id": 1004, "num": 30}], "heros": [{"heroid": 3014, "herolv": 1, "armyid": 1}],
			"armys": [{"sid": 1, "num": 5, "pos": 1, "trainLv": 0}, {"sid": 2001, "num": 12, "pos": 2, "trainLv": 0}], "ress": []}]}
			""";
		// The fight ends in a loss (result 0). The robber launches skill 101 before the rounds,
		// and the player's hero 1001 fails it in round one (launch 0). The losses by round are 1
		// and 5, then 6 and 4, and robberArmys and armySelf give what each side keeps.
		string fight = """
			"area.fightHandler.robberFight": {"code": 200, "atkIcon": 1001, "defIcon": 0, "atkNick": "玩家一", "defNick": "", "peerUid": 0,
			"atkHeros": [], "atkArmys": [{"sid": 1, "num": 10, "pos": 1, "trainLv": 0}], "defHeros": [{"heroid": 3014, "herolv": 1, "armyid": 1}],
			"defArmys": [{"sid": 1, "num": 5, "pos": 1, "trainLv": 0}, {"sid": 2001, "num": 12, "pos": 2, "trainLv": 0}],
			"battleResult": {"result": 0, "pevents": {"aevents": {}, "devents": {}},
			"pskills": [{"skillID": 101, "isOwnSkill": 0, "launch": 1, "heroID": 3014, "skillEffects": []}], "records": [
			{"ASID": 1, "DSID": 1, "DEMT": 1, "rec": [{"type": "skill", "skillID": 101, "isOwnSkill": 1, "launch": 0, "heroID": 1001},
			{"type": "battle", "AS": {"id": 1, "LN": 1, "NN": 9}, "DS": {"id": 1, "LN": 5, "NN": 0}},
			{"type": "event", "aevents": {"1": {"1": [2]}}, "devents": {"1": {"2001": [-3]}}}]},
			{"ASID": 1, "DSID": 2001, "rec": [{"type": "battle", "AS": {"id": 1, "LN": 6, "NN": 3}, "DS": {"id": 2001, "LN": 4, "NN": 8}}]}]},
			"robberArmys": [{"sid": 1, "num": 0}, {"sid": 2001, "num": 8}], "armySelf": [{"sid": 1, "num": 3, "begin": 10, "end": 3}],
			"armyPeer": [{"sid": 1, "begin": 5, "end": 0}, {"sid": 2001, "begin": 12, "end": 8}], "newAPValue": 29}
			""";
		string run = PlayInCity(Replies(routes: robbers + ", " + fight),
			Robbers, "call PreBattleUI ButtonAttackOnClick", "frames 10", PlaceArmyAndStart, "frames 900", Step("played"),
			LeaveBattle, "call ArmyGroupUI ButtonAttackRobberOnClick", "frames 10", Step("again"));

		string played = Section(run, "played");
		Assert.Contains("BattleUIScene/battleMessage : \"[ff0000]教头[-]发动了农事\n" +
			"第一回合 [00ff00]步兵[-] VS [ff0000]步兵[-]\n" +
			"[00ff00]大法尼章[-]发动农事失败\n" +
			"[00ff00]步兵[-]与[ff0000]步兵[-]交战：[00ff00]步兵[-]损失1，[ff0000]步兵[-]损失5\n" +
			"第二回合 [00ff00]步兵[-] VS [ff0000]山贼[-]\n" +
			"[00ff00]步兵[-]与[ff0000]山贼[-]交战：[00ff00]步兵[-]损失6，[ff0000]山贼[-]损失4\n战斗结束\"", played);
		// Two records make two rounds, and the player loses 1 + 6 = 7 soldiers.
		Assert.Contains("BattleUIScene/roundCount : \"二\"", played);
		Assert.Contains("BattleUIScene/myLoseSoldierCount : \"7\"", played);
		// No stack trace from BattleUI or BattleManager may appear in the log while this report
		// with skills and events plays.
		Assert.DoesNotContain("at BattleUI.", run);
		Assert.DoesNotContain("at BattleManager.", run);

		string again = Section(run, "again");
		// The robber list is reopened without a new getRobberInfo request, so its counts of 0 and
		// 8 must come from the fight reply's robberArmys. The army's 3 of 100 soldiers is
		// armySelf's end value.
		Assert.DoesNotContain("pomelo request area.fightHandler.getRobberInfo", again);
		Assert.Contains("robberDetailList/007.RobberDetailItem/robberArmyList/RobberArmyItem(Clone)/numberLabel : \"8\"", again);
		Assert.Contains("robberDetailList/007.RobberDetailItem/robberArmyList/RobberArmyItem(Clone)/numberLabel : \"0\"", again);
		Assert.Contains("1_ArmyGroupItem(Clone)/soldierNumberLabel : \"3/100\"", again);
	}

	[Fact]
	public void ABattleIsNotStartedWithoutAnArmyNorPlayedWhenTheServerRefusesIt()
	{
		// The robberFight stub answers with code 500, so the battle request is sent but refused.
		string run = PlayInCity(Replies(routes: """ "area.fightHandler.robberFight": {"code": 500, "msg": "robber gone"}"""),
			Robbers, "call PreBattleUI ButtonAttackOnClick", "frames 10", "call BattleUI StartBattleOnClick", "frames 5", Step("empty"),
			PlaceArmyAndStart, "frames 300", Step("refused"), "call BattleUI BattleFinishOnClick", "frames 10", Step("back"));

		Assert.Contains("commonDlg/contentLabel : \"请先让军队上阵\"", Section(run, "empty"));
		// Nothing is requested before the empty-field refusal, and the request appears only once
		// the army has been placed and started.
		Assert.DoesNotContain("pomelo request area.fightHandler.robberFight", Before(run, "? -- empty"));
		Assert.Contains("pomelo request area.fightHandler.robberFight {\"robberid\":7", Section(run, "empty"));

		string refused = Section(run, "refused");
		Assert.DoesNotContain("第一回合", refused);
		Assert.DoesNotContain("rewardCount1", refused);

		string back = Section(run, "back");
		// After the refusal nothing has changed: AP stays 30/30, the army has 10 of 100 soldiers
		// and the resource count is still 200.
		Assert.Contains("ArmyGroupUIScene/apLabel : \"30/30\"", back);
		Assert.Contains("1_ArmyGroupItem(Clone)/soldierNumberLabel : \"10/100\"", back);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"200\"", back);
	}

	[Fact]
	public void ActionPointsAreRefreshedAgainAfterARefusedRefresh()
	{
		// AP starts at 20 with its last tick 400,000 ms before the server time. The route lists
		// two replies that are served in turn, so the first refresh gets code 500 and the retry
		// gets 21.
		string run = PlayInCity(Replies(login => { login["player"]["apValue"] = 20; login["player"]["apTime"] = 1700000000000 - 400000; },
			""" "area.playerHandler.refreshAP": [{"code": 500, "msg": "busy"}, {"code": 200, "lastAPValue": 21, "lastAPTime": 1700000000000, "serverTime": 1700000000000}]"""),
			"call MainUI ButtonArmyOnClick", "frames 10", Step("army"));

		// Exactly two refresh requests prove that the refusal was retried once and not more.
		Assert.Equal(2, Count(run, "pomelo request area.playerHandler.refreshAP"));
		Assert.Contains("ArmyGroupUIScene/apLabel : \"21/30\"", Section(run, "army"));
	}

	[Fact]
	public void WithoutActionPointsOrASweepCardARobberIsNeitherAttackedNorSwept()
	{
		string run = PlayInCity(Replies(login =>
			{
				login["player"]["apValue"] = 0;
				// Drops every resource entry with rid 9993. Each kept node is deep-cloned because
				// a System.Text.Json node that already has a parent cannot be added to a new
				// array.
				login["resource"] = new JsonArray(login["resource"].AsArray().Where(r => (int)r["rid"] != 9993).Select(r => r.DeepClone()).ToArray());
			}),
			Robbers, "call PreBattleUI ButtonAttackOnClick", "frames 5", Step("attack"),
			"call PreBattleUI ButtonSweepOnClick", "frames 5", Step("sweep"));

		string attack = Section(run, "attack");
		Assert.Contains("diamondCostDialog/contentLabel : \"体力不足，是否花费元宝购买体力？\"", attack);
		Assert.DoesNotContain("BattleUIScene", attack);
		string sweep = Section(run, "sweep");
		Assert.Contains("commonDlg/contentLabel : \"扫荡令不足\"", sweep);
		// With no AP and no sweep card, neither robberFight nor robberSweep is requested.
		Assert.DoesNotContain("pomelo request area.fightHandler.robber", run);
	}

	[Fact]
	public void TheArmyPageRefusesInvadingBeforeTownAndHuntingWhenNoRobberIsNear()
	{
		// An empty robber list is answered twice, as the count below asserts, and the client shows
		// a message instead of the list.
		string run = PlayInCity(Replies(routes: """ "area.fightHandler.getRobberInfo": {"code": 200, "info": []}"""),
			"call MainUI ButtonArmyOnClick", "frames 10", "call ArmyGroupUI ButtonPlunderCityOnClick", "frames 5", Step("invade"),
			"call ArmyGroupUI ButtonAttackRobberOnClick", "frames 10", Step("robbers"));

		// At the starting city level the invade button is refused on the client, and no invadeFind
		// request is sent.
		Assert.Contains("commonDlg/contentLabel : \"城池升到镇后才能掠夺\"", Section(run, "invade"));
		Assert.DoesNotContain("invadeFind", run);
		string robbers = Section(run, "robbers");
		Assert.Equal(2, Count(run, "pomelo request area.fightHandler.getRobberInfo"));
		Assert.Contains("commonDlg/contentLabel : \"附近没有流寇了\"", robbers);
		Assert.DoesNotContain("PreBattleScene/robberDetailList", robbers);
	}

	[Fact]
	public void AnArenaWithNoFightsLeftRefusesAFightShowsUnwonBoxesAndIsReset()
	{
		// Setting the day's arena fights to 5 leaves 5 − 5 = 0, so the rival click is refused
		// without any fight request.
		string run = PlayInCity(Replies(login => login["daily"]["arenaPk"] = 5),
			"call CityUI ButtonTournamentOnClick", "frames 10", "call TournamentPlayerItem OnClick", "frames 5", Step("fight"),
			"call TournamentUI BoxOnClick Tag{intValue=2}", "frames 5", Step("box"),
			"call TournamentUI ResetOnClick Tag{}", "frames 10", Step("reset"));

		string fight = Section(run, "fight");
		Assert.Contains("TournamentUIScene/leftCount : \"0\"", fight);
		Assert.Contains("commonDlg/contentLabel : \"今日挑战次数已用完\"", fight);
		Assert.DoesNotContain("BattleUIScene", fight);
		string box = Section(run, "box");
		// Clicking unwon box 2 only previews its rewards, and no getReward request is sent.
		Assert.Contains("rewardDlg/titleLabel : \"五胜宝箱\"", box);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x500\"", box);
		Assert.DoesNotContain("arenaHandler.fight", run);
		Assert.DoesNotContain("arenaHandler.getReward", run);

		Assert.Contains("pomelo request area.arenaHandler.reset {}", run);
		string reset = Section(run, "reset");
		// A reset restores 5 fights, uses the single reset shown earlier (leaving 0), and returns
		// a new rival list.
		Assert.Contains("TournamentUIScene/leftCount : \"5\"", reset);
		Assert.Contains("TournamentUIScene/resetCountLabel : \"(剩余0次)\"", reset);
		Assert.Contains("TournamentPlayerItem(Clone)/playerNameLabel : \"玩家三\"", reset);
	}

	[Fact]
	public void ASiegeIsRefusedAtAClosedCityAnInnerGateAndWithoutAFamily()
	{
		// No family is set, so the later steps show one refusal after another. City #0 is not
		// open, while city #1 (102) opens and is still asked for its summary.
		string run = PlayInCity(null, "call CityUI ButtonWorldMapOnClick", "frames 10", "call WorldMapUI StateItemOnClick StateItem{stateId=1}", "frames 10",
			"call StateCityItem#0 ItemOnClick", "frames 5", Step("closed"), "call StateCityItem#1 ItemOnClick", "frames 10",
			"call AttackCityUI DeclareWarOnClick", "frames 5", Step("declare"),
			"call AttackCityUI CityGateOnClick Tag{intValue=5}", "frames 5", Step("inner"),
			EastGate, "call AttackCityUI ArmysPageSendTroopsButtonOnClick Tag{}", "frames 5", Step("send"));

		Assert.Contains("commonDlg/contentLabel : \"此城未开放攻城\"", Section(run, "closed"));
		Assert.Contains("pomelo request area.siegeHandler.getCitySummary {\"cityid\":102,", run);
		Assert.Contains("commonDlg/contentLabel : \"只有军团长和副军团长可以宣战\"", Section(run, "declare"));
		Assert.Contains("commonDlg/contentLabel : \"只能攻打城门\"", Section(run, "inner"));
		// Gate 5 is refused on the client, and no request carries it.
		Assert.DoesNotContain("\"gate\":5", run);
		Assert.Contains("commonDlg/contentLabel : \"加入军团后才能出兵\"", Section(run, "send"));
		Assert.DoesNotContain("declareWar {", run);
		Assert.DoesNotContain("sendTroop", run);
	}

	[Fact]
	public void TroopsGoOnlyToADeclaredCityAndALateTroopNeedsMarchOrders()
	{
		string late = """ "area.siegeHandler.sendTroop": [{"code": 501, "tNeedMore": 7200000}, {"code": 200, "acTroop": [{"sid": 1, "num": 10, "heros": [{"hid": 1001}]}], "userMarchToken": 0}]""";
		string declared = """ "area.siegeHandler.getMyFamilyCityData": {"code": 200, "phase": 2, "tSendEnd": 1700086400000, "tSiegeStart": 1700090000000, "pkCityID": 102, "openCityIDs": [102], "myCityIDs": []}""";
		// This run keeps the start's family-city reply instead of the declared stub used below, so
		// the member's send is refused for lack of a declaration, before any confirm dialog.
		string member = PlayInCity(InFamily(Member), OpenCity102, EastGate, ArrangeAndSend, Step("send"));
		Assert.Contains("commonDlg/contentLabel : \"军团未向此城宣战，不能出兵\"", Section(member, "send"));
		Assert.DoesNotContain("sendTroop", member);

		// A chief with 2 march orders sends to a declared city. The first sendTroop reply is code
		// 501 with 7,200,000 ms still needed, and the client then asks for 3 orders, which 2
		// cannot cover.
		string run = PlayInCity(InFamily(Chief, login => login["prop"] = Json("""[{"pid": 1006, "num": 2}]"""),
				declared + ", " + late),
			OpenCity102, EastGate, SendTroops, Step("short"));
		Assert.Contains("commonDlg/contentLabel : \"行军令不足，需要3个\"", Section(run, "short"));

		// With 3 orders the client asks to use them, and after a yes it sends again with
		// "marchToken":3, which gets the second reply, code 200.
		run = PlayInCity(InFamily(Chief, login => login["prop"] = Json("""[{"pid": 1006, "num": 3}]"""),
				declared + ", " + late),
			OpenCity102, EastGate, SendTroops, Step("ask"), "call AutoDialog YesButtonOnClick", "frames 10", Step("sent"));
		Assert.Contains("commonDlg/contentLabel : \"需要3个行军令加速，是否使用？\"", Section(run, "ask"));
		Assert.Contains("pomelo request area.siegeHandler.sendTroop {\"cityid\":102,\"gate\":1,\"isOwn\":0,\"force\":1700,\"marchToken\":3}", run);
		Assert.Contains("commonDlg/contentLabel : \"出兵成功\"", Section(run, "sent"));
	}
}
