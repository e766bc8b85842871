/*
 * Plays the city screens end to end against canned server replies. Each test builds its setup with
 * Replies, an edit of the start.json login plus JSON text for the routes it answers, then runs a
 * script of UI calls and frame advances with PlayInCity and searches the recorded text of the run.
 * Step groups commands under a name so that Section can cut out the output they produced, while
 * requests are often checked over the whole run. Where a route's reply is a JSON array, its
 * entries answer that route's requests in turn, which lets a test refuse a first request and
 * accept the next.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Game;

// The city and its buildings, and the workers, played from the launcher.
public class CityTests
{
	/// <summary>
	/// Taken as the moment of the login: a tBegin equal to it means started at login, and offsets
	/// from it are in milliseconds, as the sync test's 42000 for its 42 s shows.
	/// </summary>
	const long ServerTime = 1700000000000;

	// start.json's player has every building of the first city level, the army's 1102 and 1105 too; the tests of
	// building one take it out of the login's buildings.
	static void Unbuilt(JsonObject login, int bid)
	{
		// Remove matches by reference, which works because Building returns the very node held in
		// the array; a bid not in the login makes First throw before anything is removed.
		login["building"].AsArray().Remove(Building(login, bid));
	}

	/// <summary>
	/// Returns the login's own building entry, so tests can change its Level or tBegin in place
	/// before the login is played; First throws if no entry has that bid.
	/// </summary>
	static JsonNode Building(JsonObject login, int bid)
	{
		return login["building"].AsArray().First(b => (int)b["bid"] == bid);
	}

	// ---- the buildings

	[Fact]
	public void ANewBuildingIsBuiltAndItsCDRunsOut()
	{
		// The upgrade reply starts 1102 60000 ms before ServerTime with a CD of 1, and finishCD
		// with instant 0 still goes out although the built step clicks only once, so the client
		// itself finds the cooldown over.
		string run = PlayInCity(Replies(login => Unbuilt(login, 1102),
			$$"""
			"area.buildingHandler.upgrade": {"code": 200, "building": {"bid": 1102, "Level": 0, "tBegin": {{ServerTime - 60000}}, "CD": 1},
			  "res": {"rids": [1004, 1005], "nums": [250, 250]} },
			"area.buildingHandler.finishCD": {"code": 200, "leftTime": 0, "isInstant": 0, "civilian": 20,
			  "building": {"bid": 1102, "Level": 1, "CD": 0, "tBegin": 0}, "newWorker": {} }
			"""),
			Step("list", "call MainUI ButtonBuildingOnClick", "frames 5"),
			Step("built", "call BuildingUI UpgradeBuildingOnClick", "frames 10"),
			Step("city", "call MainUI ButtonCityOnClick", "frames 5"));

		string list = Section(run, "list");
		// Before it is built, 1102's title carries no level, its panel offers to build, and its
		// first cost is 50 wood.
		Assert.Contains("BuildingItem_1102/titleLabel : \"演武场\"", list);
		Assert.Contains("BuildingUIScene/buildButtonLabel : \"建造\"", list);
		Assert.Contains("requiredResourceItems0/nameLabel : \"木材\"", list);
		Assert.Contains("requiredResourceItems0/numberLabel : \"50\"", list);

		string built = Section(run, "built");
		Assert.Contains("pomelo request area.buildingHandler.upgrade {\"bid\":1102}", run);
		Assert.Contains("pomelo request area.buildingHandler.finishCD {\"bid\":1102,\"instant\":0}", run);
		Assert.Contains("BuildingItem_1102/titleLabel : \"演武场 1级\"", built);
		// 250 comes from the upgrade reply's nums: the 300 wood in stock, which the refused build
		// test shows untouched, less the 50 the list asked for.
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"250\"", built);

		string city = Section(run, "city");
		Assert.DoesNotContain("BuildingUIScene", city);
		// With 1102 built the label reads 9, one more than the 8 buildings the city detail counts
		// when 1102 is taken out.
		Assert.Contains("playerInfoContent/buildingInfoLabel : \"9\"", city);
	}

	[Fact]
	public void AnUpgradeIsFinishedAtOnceWithDiamonds()
	{
		// The upgrade starts the house at ServerTime with CD 2, so it is still running when the
		// panel shows its speed-up price, and the next click of the same button is taken as a
		// speed-up: finishCD goes out with instant 1.
		string run = PlayInCity(Replies(routes: $$"""
			"area.buildingHandler.upgrade": {"code": 200, "building": {"bid": 1001, "Level": 1, "tBegin": {{ServerTime}}, "CD": 2},
			  "res": {"rids": [1004, 1005], "nums": [200, 200]} },
			"area.buildingHandler.finishCD": {"code": 200, "leftTime": 0, "isInstant": 1, "diamond": 98, "civilian": 25,
			  "building": {"bid": 1001, "Level": 2, "CD": 0, "tBegin": 0}, "newWorker": {} }
			"""),
			Step("house", "call MainUI ButtonBuildingOnClick", "frames 5", "call QuickBuildingItem#0 QuickBuildingItemOnClick"),
			Step("building", "call BuildingUI UpgradeBuildingOnClick", "frames 5"),
			Step("upgraded", "call BuildingUI UpgradeBuildingOnClick", "frames 5"),
			Step("city", "call MainUI ButtonCityOnClick", "frames 5"));

		string house = Section(run, "house");
		// QuickBuildingItem#0 is the house, 1001; at level 1 its panel's second cost reads 100.
		Assert.Contains("QuickBuildingItem_1001/backgroundSprite : [comp_1007]", house);
		Assert.Contains("BuildingUIScene/buildButtonLabel : \"升级\"", house);
		Assert.Contains("requiredResourceItems1/numberLabel : \"100\"", house);

		string building = Section(run, "building");
		Assert.Contains("pomelo request area.buildingHandler.upgrade {\"bid\":1001}", building);
		Assert.Contains("BuildingUIScene/buildSpeedUpContent/buildSpeedUpPriceLabel : \"2\"", building);
		Assert.Contains("BuildingUIScene/buildSpeedUpContent/buildingSpeedUpButtonLabel : \"加速\"", building);

		string upgraded = Section(run, "upgraded");
		Assert.Contains("pomelo request area.buildingHandler.finishCD {\"bid\":1001,\"instant\":1}", upgraded);
		// After finishCD the house is at level 2: its population limit reads 80 and the next
		// level's second cost has grown from 100 to 150.
		Assert.Contains("BuildingItem_1001/titleLabel : \"民居 2级\"", upgraded);
		Assert.Contains("BuildingItem_1001/descriptionLabel : \"百姓居住之所，人口上限80\"", upgraded);
		Assert.Contains("requiredResourceItems1/numberLabel : \"150\"", upgraded);

		// the house gave its new civilians: 25 of them, with 9 workers and 10 soldiers
		Assert.Contains("playerInfoContent/populationLabel : \"44\"", Section(run, "city"));
	}

	[Fact]
	public void ABuildingNeedsItsResourcesAndTheBuildingItDependsOn()
	{
		// Wood is set to 40 while building 1102 costs 50 of it; 1102 is taken out so that
		// QuickBuildingItem#6 offers to build it, and #1 is the farm.
		string run = PlayInCity(Replies(login => { Unbuilt(login, 1102); SetResource(login, 1004, 40); }),
			"call MainUI ButtonBuildingOnClick", "frames 5",
			Step("poor", "call QuickBuildingItem#6 QuickBuildingItemOnClick", "call BuildingUI UpgradeBuildingOnClick", "frames 5"), "call AutoDialog CloseButtonOnClick",
			Step("farm", "call QuickBuildingItem#1 QuickBuildingItemOnClick", "call BuildingUI UpgradeBuildingOnClick", "frames 5"));

		Assert.Contains("commonDlg/contentLabel : \"木材不足\"", Section(run, "poor"));
		// the farm's next level needs the house at level 2
		string farm = Section(run, "farm");
		Assert.Contains("requiredBuildingLabel : \"[ffffff]需要2级[-][d38800][u]民居[/u][-]\"", farm);
		// The building the farm depends on is shown in the panel's requirement label, not in a
		// dialog.
		Assert.DoesNotContain("commonDlg/contentLabel", farm);
		// Both refusals happen in the client: no upgrade request is sent anywhere in the run.
		Assert.DoesNotContain("area.buildingHandler.upgrade", run);
	}

	[Fact]
	public void OneBuildingIsBuiltAtATimeAndSpeedingUpTakesDiamonds()
	{
		// the house is being built since the login, and the player has 1 diamond; finishing it costs 2
		string run = PlayInCity(Replies(login => { Building(login, 1001)["tBegin"] = ServerTime; SetResource(login, 9999, 1); }),
			Step("house", "call MainUI ButtonBuildingOnClick", "frames 5"),
			Step("speedup", "call BuildingUI UpgradeBuildingOnClick", "frames 5"), "call AutoDialog NoButtonOnClick",
			Step("other", "call QuickBuildingItem#6 QuickBuildingItemOnClick", "call BuildingUI UpgradeBuildingOnClick", "frames 5"),
			Step("confirmed", "call ResourceCostDialog YesButtonOnClick", "frames 5"));

		string house = Section(run, "house");
		// While it builds the house stays at level 1, and its speed-up costs 2 against the
		// player's 1 diamond.
		Assert.Contains("BuildingItem_1001/titleLabel : \"民居 1级\"", house);
		Assert.Contains("BuildingUIScene/buildSpeedUpContent/buildSpeedUpPriceLabel : \"2\"", house);
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", Section(run, "speedup"));
		string other = Section(run, "other");
		// Asking to build 1102 while the house builds offers to finish the house first for its 2
		// diamonds; confirming runs into the same shortage.
		Assert.Contains("diamondCostDialog/contentLabel : \"民居正在建造，是否花费元宝立即完成？\"", other);
		Assert.Contains("diamondCostDialog/diamondCostLabel : \"2\"", other);
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", Section(run, "confirmed"));
		// Neither the new build nor the speed-up reaches the server.
		Assert.DoesNotContain("area.buildingHandler.upgrade", run);
		Assert.DoesNotContain("area.buildingHandler.finishCD", run);
	}

	[Fact]
	public void ARefusedBuildChangesNothingAndACDTheServerSaysIsNotOverGoesOn()
	{
		// The upgrade route answers twice: code 500 to the first click, then a start 60000 ms back
		// with CD 1; finishCD answers leftTime 300, so the server says the cooldown still runs.
		string run = PlayInCity(Replies(login => Unbuilt(login, 1102),
			$$"""
			"area.buildingHandler.upgrade": [{"code": 500}, {"code": 200, "building": {"bid": 1102, "Level": 0, "tBegin": {{ServerTime - 60000}}, "CD": 1},
			  "res": {"rids": [1004, 1005], "nums": [250, 250]} }],
			"area.buildingHandler.finishCD": {"code": 200, "leftTime": 300, "isInstant": 0}
			"""),
			"call MainUI ButtonBuildingOnClick", "frames 5",
			Step("refused", "call BuildingUI UpgradeBuildingOnClick", "frames 5"),
			Step("going", "call BuildingUI UpgradeBuildingOnClick", "frames 30"));

		string refused = Section(run, "refused");
		// The refused build leaves everything as it was: the build label, no countdown, and wood
		// still at 300.
		Assert.Contains("HandleBuildingCreateFinish --------------- with code:500", refused);
		Assert.Contains("BuildingUIScene/buildButtonLabel : \"建造\"", refused);
		Assert.DoesNotContain("leftTimeLabel", refused);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"300\"", refused);

		string going = Section(run, "going");
		// finishCD is asked once only: after the server's leftTime 300 the client counts down
		// instead of asking again, and 1102 keeps its level-less title.
		Assert.Equal(1, Count(run, "pomelo request area.buildingHandler.finishCD {\"bid\":1102,\"instant\":0}"));
		Assert.Contains("BuildingItem_1102/titleLabel : \"演武场\"", going);
		// 300 s left reads 05:00 and a few seconds later 04:..., so the pattern accepts either
		// minute.
		Assert.Matches("BuildingUIScene/buildTimeInfo/leftTimeLabel : \"0[45]:", going);
	}

	[Fact]
	public void ALoginWithBuildingsAtLevel3OpensTheCityAndTheHouseStopsAtItsHighestLevel()
	{
		// Every building is set to level 3, then the house to 5, which the checks below show is
		// its highest.
		string run = PlayInCity(Replies(login => { foreach (JsonNode b in login["building"].AsArray()) b["Level"] = 3; Building(login, 1001)["Level"] = 5; }),
			Step("city"),
			Step("house", "call MainUI ButtonBuildingOnClick", "frames 5", "call QuickBuildingItem#0 QuickBuildingItemOnClick", "frames 5"),
			Step("farm", "call QuickBuildingItem#1 QuickBuildingItemOnClick", "frames 5"));

		// The label reads 29, which fits the sum of the nine buildings' levels: eight at 3 and the
		// house at 5.
		Assert.Contains("playerInfoContent/buildingInfoLabel : \"29\"", Section(run, "city"));
		string house = Section(run, "house");
		Assert.Contains("BuildingItem_1001/descriptionLabel : \"百姓居住之所，人口上限170\"", house);
		Assert.Contains("BuildingUIScene/requiredBuildingLabel : \"[622602]已达最高等级[-]\"", house);
		// At its highest level the house shows no build button, only the notice in its requirement
		// label.
		Assert.DoesNotContain("buildButtonLabel", house);
		string farm = Section(run, "farm");
		Assert.Contains("BuildingItem_1002/titleLabel : \"农田 3级\"", farm);
		// The farm at level 3 can still be upgraded; its first cost for the next level reads 200.
		Assert.Contains("requiredResourceItems0/numberLabel : \"200\"", farm);
		Assert.Contains("BuildingUIScene/buildButtonLabel : \"升级\"", farm);
	}

	// ---- the city

	[Fact]
	public void TheCityDetailShowsTheCityAndPreviewsItsNextLevel()
	{
		// 1102 is taken out, so the detail counts 8 buildings and lists no 1102 item.
		string run = PlayInCity(Replies(login => Unbuilt(login, 1102)),
			Step("detail", "call CityUI CityComponentHomeTownOnClick", "frames 5"),
			Step("preview", "call CityDetailUI PreviewLevelUpButtonOnClick", "frames 5"),
			Step("closed", "call CityLevelUpUI ButtonCollapseOnClick", "call CityDetailUI CloseButtonOnClick", "frames 5"));

		string detail = Section(run, "detail");
		Assert.Contains("CityDetailUIScene/cityNameLabel : \"玩家一村\"", detail);
		Assert.Contains("CityDetailUIScene/cityLevelLabel : \"村庄\"", detail);
		Assert.Contains("CityDetailUIScene/cityBelongInfoLabel : \"隶属冀州邺城\"", detail);
		Assert.Contains("buildingNumberItem/numberLabel : \"8\"", detail);
		Assert.Contains("1101.BuildingDetailItem/nameLabel : \"仓库\"", detail);
		Assert.DoesNotContain("1102.BuildingDetailItem", detail);
		// 39 is the 20 civilians the population screen shows, the 9 workers and the 10 soldiers.
		Assert.Contains("populationNumberItem/numberLabel : \"39/50\"", detail);
		Assert.Contains("workerNumberItem/numberLabel : \"9\"", detail);
		Assert.Contains("2.WorkerDetailItem/nameLabel : \"农夫\"", detail);
		// each hero quality of the hero table is named
		Assert.DoesNotContain("CityDetailSubItem/nameLabel : \"hero_quality_", detail);
		// the next level needs the house at level 2; it is at 1
		Assert.Contains("cityLevelUpBuildingItems0/titleLabel : \"[683a01]民居[-]\"", detail);
		// Sprite 0009 marks the house as short of its required level 2; the level-up test shows
		// 0008 once the house is at 2.
		Assert.Contains("cityLevelUpBuildingItems0/stateSprite : [ui_component_0009]", detail);
		// The required level is coloured red because the house is below it.
		Assert.Contains("cityLevelUpBuildingItems0/requiredLevelLabel : \"[ff1b00]2[-][ff1b00]级[-]\"", detail);

		string preview = Section(run, "preview");
		Assert.Contains("CityLevelUpUIScene/titleLabel : \"乡镇(预览)\"", preview);
		Assert.Contains("CityLevelUpUIScene/buildingItems0/nameLabel : \"城墙\"", preview);
		// The preview shows the soldier limit going from this level's value to the next level's.
		Assert.Contains("CityLevelUpUIScene/armySoldierMaxLabel : \"100 -> [0cfe3f]200[-]\"", preview);

		string closed = Section(run, "closed");
		Assert.DoesNotContain("CityLevelUpUIScene", closed);
		Assert.DoesNotContain("CityDetailUIScene", closed);
		// Closing both windows leaves neither scene, and a preview never asks the server to level
		// up.
		Assert.DoesNotContain("area.cityHandler.levelUp", run);
	}
	[Fact]
	public void TheCityLevelsUpWhenItsBuildingsAllowIt()
	{
		// With the house set to level 2 the city's next level is allowed.
		string run = PlayInCity(Replies(login => Building(login, 1001)["Level"] = 2),
			Step("detail", "call CityUI CityComponentHomeTownOnClick", "frames 5"), "call CityDetailUI CloseButtonOnClick",
			Step("ask", "call CityContent ButtonLevelUpOnClick", "frames 2"),
			Step("up", "call AutoDialog YesButtonOnClick", "frames 40"),
			Step("list", "call CityLevelUpUI ButtonCollapseOnClick", "call MainUI ButtonBuildingOnClick", "frames 5"));

		Assert.Contains("cityLevelUpBuildingItems0/stateSprite : [ui_component_0008]", Section(run, "detail"));
		// Levelling up first asks for confirmation; only the yes sends levelUp, with an empty
		// body.
		Assert.Contains("commonDlg/contentLabel : \"确定将领地升级为乡镇吗？\"", Section(run, "ask"));

		string up = Section(run, "up");
		Assert.Contains("pomelo request area.cityHandler.levelUp {}", up);
		// The level-up window then shows what the new level gives, here sub-cities from 0 to 2.
		Assert.Contains("CityLevelUpUIScene/titleLabel : \"乡镇\"", up);
		Assert.Contains("CityLevelUpUIScene/subCityMaxLabel : \"0 -> [0cfe3f]2[-]\"", up);
		Assert.Contains("CityLevelUpUIScene/buildingItems1/nameLabel : \"箭塔\"", up);

		// the buildings the new level unlocks join the list
		string list = Section(run, "list");
		Assert.DoesNotContain("CityLevelUpUIScene", list);
		// The wall 1104 joins the building list and the arrow tower 1209 the quick items.
		Assert.Contains("BuildingItem_1104/titleLabel : \"城墙\"", list);
		Assert.Contains("QuickBuildingItem_1209/nameLabel : \"箭塔\"", list);
	}

	[Fact]
	public void ResourcesCollectedInTheCityAreSyncedWithTheServerEachMinute()
	{
		// the last sync was 42 s before the login: the next one comes some 18 s later
		string run = PlayInCity(Replies(routes: $$"""
			"area.resourceHandler.sync": [{"code": 200, "lastSync": {{ServerTime - 42000}}, "res": [], "worker": []},
			  {"code": 200, "lastSync": {{ServerTime + 18000}}, "res": [{"rid": 1003, "num": 190}], "worker": [{"wid": 2, "hungry": 1}]}],
			"area.resourceHandler.collect": {"code": 200, "newNums": [310, 220, 300]}
			"""),
			Step("collect", "call CityContent ButtonFarmOnClick", "call CityContent ButtonFarmOnClick", "call CityContent ButtonForestOnClick", "frames 2"),
			Step("sync", "frames 600"));

		// a field gives one at a time, then cools down for a second
		string collect = Section(run, "collect");
		// Wheat goes from 200 to 201 and wood from 300 to 301; the second farm click falls in the
		// farm's cooldown and adds nothing.
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"201\"", collect);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"301\"", collect);
		// Collecting stays local at first: nothing goes to the resource routes until the sync.
		Assert.DoesNotContain("area.resourceHandler", collect);

		string sync = Section(run, "sync");
		Assert.Contains("pomelo request area.resourceHandler.sync {}", sync);
		// The collect request carries what was gathered since: 1 wood, 1 wheat (the second farm
		// click gave none) and 0 of 1005.
		Assert.Contains("pomelo request area.resourceHandler.collect {\"rids\":[1004,1002,1005],\"nums\":[1,1,0],\"crazy\":0}", sync);
		// The counts then come from the replies: 190 of 1003 from the second sync, 310 and 220
		// from collect's newNums for wood and wheat.
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"190\"", sync);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"220\"", sync);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"310\"", sync);
	}

	/// <summary>
	/// The route's two replies, event 11 then event 10, are joined into one JSON array by the
	/// string concatenation.
	/// </summary>
	[Fact]
	public void AStrollRollsToTheServersEventAndTheNextStrollGoesOut()
	{
		// event 11, a prop (two march orders), then event 10, crazy collect: the tiger machine rolls, stops on the
		// event's symbol and shows its item
		string run = PlayInCity(Replies(routes: """ "area.heroHandler.randomEvent": [{"code": 200, "eventID": 11, "gotStuff": {"propID": 1006, "getNum": 2, "newNum": 2}, "newAPValue": 9},"""
			+ """{"code": 200, "eventID": 10, "gotStuff": {}, "newAPValue": 8}]"""),
			Step("prop", "call CityUI CityComponentRandomEventOnClick", "frames 150"),
			Step("crazy", "call CityUI CloseRandomEventOnClick", "call CityUI CityComponentRandomEventOnClick", "frames 150"),
			Step("again", "call CityUI CloseRandomEventOnClick", "call CityUI CityComponentRandomEventOnClick", "frames 2"));

		string prop = Section(run, "prop");
		// The log line names the branch that handled the stopped roll, one per event kind.
		Assert.Contains("CityUI::HandleTigerMachineRollEnd::GetProp", prop);
		Assert.Contains("CityUIScene/randomEventItem/eventLabel : \"意外获得行军令x2\"", prop);
		// the machine closed once it had shown its event
		Assert.DoesNotContain("randomEventTigerMachine/", prop);
		string crazy = Section(run, "crazy");
		Assert.Contains("CityUI::HandleTigerMachineRollEnd::CrazyCollect", crazy);
		Assert.Contains("CityUIScene/randomEventItem/eventLabel : \"百姓热情高涨，快去疯狂采集吧！\"", crazy);
		Assert.DoesNotContain("randomEventTigerMachine/", crazy);
		// A third stroll still sends its request after the two events are closed.
		Assert.Contains("pomelo request area.heroHandler.randomEvent {}", Section(run, "again"));
	}

	// ---- the workers

	[Fact]
	public void PeopleAreDispatchedToWorkersAndSaved()
	{
		// The reply repeats the dispatch the client sends and leaves the 19 civilians the client
		// computed.
		string run = PlayInCity(Replies(routes: $$"""
			"area.buildingHandler.dispatchPeople": {"code": 200, "lastSync": {{ServerTime}}, "people": [{"wid": 2, "num": 5}, {"wid": 3, "num": 1}], "civilian": 19}
			"""),
			Step("open", "call MainUI ButtonPopulationOnClick", "frames 5"),
			// WorkerItem_2's + twice, WorkerItem_3's - once
			Step("changed", "call AdjustNumberControl#1 IncreaseOnClick", "call AdjustNumberControl#1 IncreaseOnClick", "call AdjustNumberControl#2 DecreaseOnClick", "frames 2"),
			Step("saved", "call SaveDialog YesButtonOnClick", "frames 30"),
			Step("again", "call MainUI ButtonCityOnClick", "frames 5", "call MainUI ButtonPopulationOnClick", "frames 5"));

		string open = Section(run, "open");
		// At login there are 20 civilians and 3 of 5 farmers; wheat +20 is the 3 farmers' 30 less
		// the 10 that 2 millers grind.
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"20\"", open);
		Assert.Contains("WorkerItem_2/workerNameLabel : \"农夫\"", open);
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"3/5\"", open);
		Assert.Contains("ResourceItem_1002/numberLabel : \"+20\"", open);
		Assert.Contains("ResourceItem_1003/numberLabel : \"-29\"", open);

		// 5 farmers grow 50 wheat, the 1 miller left grinds 5 of it into 5 food
		string changed = Section(run, "changed");
		// 20 civilians, less 2 new farmers, plus the 1 miller sent back, leave 19.
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"19\"", changed);
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"5/5\"", changed);
		Assert.Contains("WorkerItem_3/workerNumberLabel : \"1/5\"", changed);
		// +45 is 50 less 5, and food drops by the 5 the second miller no longer makes: -29 becomes
		// -34.
		Assert.Contains("ResourceItem_1002/numberLabel : \"+45\"", changed);
		Assert.Contains("ResourceItem_1003/numberLabel : \"-34\"", changed);
		Assert.Contains("saveDialog/titleLabel : \"是否保存当前的修改？\"", changed);

		string saved = Section(run, "saved");
		// Only the changed workers are sent, each with its new total; the untouched woodcutters
		// are left out.
		Assert.Contains("pomelo request area.buildingHandler.dispatchPeople {\"people\":[{\"wid\":2,\"num\":5},{\"wid\":3,\"num\":1}]}", saved);
		Assert.DoesNotContain("saveDialog", saved);

		string again = Section(run, "again");
		// Reopening after leaving shows the saved numbers, not the login's.
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"5/5\"", again);
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"19\"", again);
	}

	[Fact]
	public void DispatchingKeepsToTheLimitsAndLeavingDropsWhatWasNotSaved()
	{
		// Civilians, resource 1001, are set to 3 so that the millers' second increase finds none
		// left.
		string run = PlayInCity(Replies(login => SetResource(login, 1001, 3)),
			"call MainUI ButtonPopulationOnClick", "frames 5",
			// farmers 3 -> 5 of 5 and no further; millers 2 -> 3 when the last civilian goes; woodcutters 2 -> 0 and no lower
			Step("limits", "call AdjustNumberControl#1 IncreaseOnClick", "call AdjustNumberControl#1 IncreaseOnClick", "call AdjustNumberControl#1 IncreaseOnClick",
			"call AdjustNumberControl#2 IncreaseOnClick", "call AdjustNumberControl#2 IncreaseOnClick",
			"call AdjustNumberControl#3 DecreaseOnClick", "call AdjustNumberControl#3 DecreaseOnClick", "call AdjustNumberControl#3 DecreaseOnClick", "frames 2"),
			Step("left", "call MainUI ButtonCityOnClick", "frames 5", "call MainUI ButtonPopulationOnClick", "frames 5"));

		string limits = Section(run, "limits");
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"5/5\"", limits);
		Assert.Contains("WorkerItem_3/workerNumberLabel : \"3/5\"", limits);
		Assert.Contains("WorkerItem_4/workerNumberLabel : \"0/5\"", limits);
		// 3 civilians, less 2 farmers and 1 miller, leave 0; the capped farmer and the refused
		// miller take none, and the 2 woodcutters sent back make 2.
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"2\"", limits);
		Assert.Contains("commonDlg/contentLabel : \"百姓不足，升级民居可增加\"", limits);

		string left = Section(run, "left");
		// Leaving unsaved restores the login's numbers, and no dispatch reaches the server.
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"3/5\"", left);
		Assert.Contains("WorkerItem_3/workerNumberLabel : \"2/5\"", left);
		Assert.Contains("WorkerItem_4/workerNumberLabel : \"2/5\"", left);
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"3\"", left);
		Assert.DoesNotContain("dispatchPeople", run);
	}

	[Fact]
	public void ARefusedDispatchPutsThePeopleBackAndEntersTheGameAgain()
	{
		string run = PlayInCity(Replies(routes: """ "area.buildingHandler.dispatchPeople": {"code": 500}"""),
			"call MainUI ButtonPopulationOnClick", "frames 5", "call AdjustNumberControl#1 IncreaseOnClick", "frames 2",
			Step("refused", "call SaveDialog YesButtonOnClick", "frames 30"));

		string refused = Section(run, "refused");
		// One farmer increase sends the farmers' new total of 4.
		Assert.Contains("pomelo request area.buildingHandler.dispatchPeople {\"people\":[{\"wid\":2,\"num\":4}]}", refused);
		// After the code 500 the screen shows the login's numbers again and the client asks the
		// entry route anew.
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"3/5\"", refused);
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"20\"", refused);
		Assert.Contains("ResourceItem_1002/numberLabel : \"+20\"", refused);
		Assert.Contains("pomelo request connector.entryHandler.entry", refused);
	}

	// ---- the workshop, the props and the random events

	[Fact]
	public void TheWorkshopMakesBricksAndBows()
	{
		// The workshop is played at city level 2, set in the login; the reply gives the new
		// equipment totals and the stock of 1004 and 1005.
		string run = PlayInCity(Replies(login => login["player"]["cityLevel"] = 2, """
			"area.resourceHandler.makeEquipment": {"code": 200, "equipments": [{"eid": 2006, "num": 51}, {"eid": 2007, "num": 1}], "newResources": {"1004": 298, "1005": 298}}
			"""),
			"call MainUI ButtonWorkshopOnClick", "frames 5",
			Step("made", "call EquipmentItem#0.adjustNumberControl IncreaseOnClick", "call EquipmentItem#1.adjustNumberControl IncreaseOnClick", "frames 5"),
			Step("saved", "call SaveDialog YesButtonOnClick", "frames 5"));

		string made = Section(run, "made");
		Assert.Contains("produceEquipmentGrid/2007/nameLabel : \"木弓\"", made);
		Assert.Contains("produceEquipmentGrid/2007/requiredResourceItemArray0/iconSprite : [resource_1004]", made);
		Assert.Contains("produceEquipmentGrid/2006/nameLabel : \"砖块\"", made);
		// One increase of each item sends both in a single request, one of each.
		Assert.Contains("pomelo request area.resourceHandler.makeEquipment {\"equips\":[{\"rid\":2006,\"num\":1},{\"rid\":2007,\"num\":1}]}", run);
		string saved = Section(run, "saved");
		// The newline ties the count of 1 to the bow's own store item, not to any other item with
		// a count of 1.
		Assert.Contains("StoreHouseResourceItem(Clone)/resName : \"木弓\"\nUISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"1\"", saved);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"298\"", saved);
	}

	[Fact]
	public void AMarchOrderDoesNotMoveTheCityAndTheMigrationPropDoes()
	{
		// The login holds props 1, 2 and two of 1006; as the requests show, PropResourceItem#2 is
		// 1006 and #1 is 2.
		string run = PlayInCity(Replies(login => login["prop"] = Json("""[{"pid": 1, "num": 1}, {"pid": 2, "num": 1}, {"pid": 1006, "num": 2}]"""),
			""" "area.cityHandler.useMigrationProp": {"code": 200, "cityID": 102, "propNum": 0}"""),
			"call MainUI ButtonWorkshopOnClick", "frames 5", "call WorkShopUI TabStockPropOnClick", "frames 5",
			Step("order", "call PropResourceItem#2 ItemOnClick", "frames 5"),
			Step("used", "call UISystem.resourceDialog YesButtonOnClick", "frames 10"),
			Step("migration", "call PropResourceItem#1 ItemOnClick", "frames 5", "call UISystem.resourceDialog YesButtonOnClick", "frames 10",
				"call WorldMapUI StateItemOnClick StateItem{stateId=1}", "frames 10", "call StateCityItem#1 ItemOnClick", "frames 10"),
			Step("moved", "call AutoDialog YesButtonOnClick", "frames 10"));

		Assert.Contains("resourceDialog/titleLabel : \"行军令\"", Section(run, "order"));
		string used = Section(run, "used");
		// Using 1006, the march order, sends useProp and opens no world map.
		Assert.Contains("pomelo request area.playerHandler.useProp {\"propID\":1006,\"useNum\":1}", used);
		Assert.DoesNotContain("worldMapUI", used);
		Assert.Contains("worldMapUI/citiesObj/stateCityItems1/cityNameLabel : \"宛城\"", Section(run, "migration"));
		// Prop 2 opens the world map; picking a city of state 1 and confirming sends
		// useMigrationProp with the chosen city, 102.
		Assert.Contains("pomelo request area.cityHandler.useMigrationProp {\"propID\":2,\"cityid\":102}", Section(run, "moved"));
		// The reply's propNum 0 takes prop 2 out of the stock grid.
		Assert.DoesNotContain("stockPropGrid/2/", Section(run, "moved"));
	}

	[Fact]
	public void ARandomEventOfEachKindPlaysToItsItem()
	{
		// each kind's event id, what the server says was found, and what its item shows
		(int id, string found, string shows)[] events = {
			(1002, """{"heroid": 1002, "state": 1, "herolv": 1}""", "eventLabel : \"赵云慕名来投，已收入麾下\""),
			(7, """{"rid": 1004, "getNum": 30, "newNum": 330}""", "eventLabel : \"路遇商队，获得木材x30\""),
			(8, """{"rid": 1002, "getNum": 60, "newNum": 260}""", "eventLabel : \"丰收之年，获得双倍小麦x60\""),
			(1, "{}", "resourceSprite : [resource_9001]"),
			(9, "{}", "eventLabel : \"四处巡视一番，一无所获\""),
			(10, "{}", "eventLabel : \"百姓热情高涨，快去疯狂采集吧！\""),
			(2, "{}", "resourceSprite : [resource_9003]"),
			(3, "{}", "resourceSprite : [resource_9004]"),
			(4, "{}", "resourceSprite : [resource_9005]"),
			(5, """{"exist": false}""", "resourceSprite : [resource_9006]"),
			(11, """{"propID": 2, "getNum": 1, "newNum": 1}""", "eventLabel : \"意外获得迁城令x1\""),
			(6, """{"mysticShopTime": 1700000000000}""", "resourceSprite : [resource_9007]"),
			(12, """{"sid": 1003, "state": 2, "newNumber": 5}""", "eventLabel : \"寻访名士，获得黄忠之魂x5\""),
		};
		// The replies are joined in table order, and each summon below takes the next one, so step
		// and event stay paired.
		string replies = string.Join(", ", events.Select(e => $$"""{"code": 200, "eventID": {{e.id}}, "newAPValue": 28, "gotStuff": {{e.found}}}"""));
		// the house is being built, so that finishing a building has one to finish
		string run = PlayInCity(Replies(login => Building(login, 1001)["tBegin"] = ServerTime, $""" "area.heroHandler.randomEvent": [{replies}]"""),
			"call CityUI ButtonDiamondDrawOnClick", "frames 5",
			events.Select(e => Step(e.id.ToString(), "call PortralUI NormalSummonOnClick", "frames 30",
				"call PortralUI.normalSummonItemAniamtion AnimationFinished", "frames 30").Append("call PortralUI CloseRandomEventOnClick")));

		// Each step is named by its event id, unique in the table, so Section finds that event's
		// own output; the close call appended to each step clears the event before the next
		// summon.
		foreach (var e in events)
			Assert.Contains("PortralUIScene/randomEventItem/" + e.shows, Section(run, e.id.ToString()));
		// the hero's name shows with the hero only
		Assert.DoesNotContain("heroNameLabel", Section(run, "7"));
	}
}
