using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

// The city and its buildings, and the workers, played from the launcher. A line "#name" in the input is a mark:
// the launcher echoes it ("? #name"), so what the game printed after it can be read apart.
public class CityTests
{
	const long ServerTime = 1700000000000;

	static string Play(string replies, params string[] lines)
	{
		return Game.Play(replies, Game.IntoCity.Concat(lines).ToArray());
	}

	// What the game printed from the mark to the next mark.
	static string After(string run, string mark)
	{
		int start = run.IndexOf("? " + mark + "\n", StringComparison.Ordinal);
		Assert.True(start >= 0, "no mark " + mark);
		int end = run.IndexOf("\n? #", start + 1, StringComparison.Ordinal);
		return end < 0 ? run.Substring(start) : run.Substring(start, end - start);
	}

	static int Count(string text, string part)
	{
		return text.Split(part).Length - 1;
	}

	// The start's replies with some changed: change gets start.json's replies by route.
	static string Replies(Action<JsonObject> change)
	{
		string file = null;
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); file == null || !File.Exists(file); dir = dir.Parent)
			file = Path.Combine(dir.FullName, "stubs", "Pomelo", "start.json");
		JsonObject requests = JsonNode.Parse(File.ReadAllText(file))["requests"].AsObject();
		change(requests);
		return new JsonObject { ["requests"] = requests.DeepClone() }.ToJsonString();
	}

	static JsonObject Entry(JsonObject requests)
	{
		return requests["connector.entryHandler.entry"].AsObject();
	}

	static void SetNum(JsonObject entry, string list, string idField, int id, string field, long value)
	{
		entry[list].AsArray().First(x => (int)x[idField] == id)[field] = value;
	}

	// start.json's player has every building of the first city level, the army's 1102 and 1105 too; the tests of
	// building one take it out of the login's buildings.
	static void Unbuilt(JsonObject entry, int bid)
	{
		JsonArray buildings = entry["building"].AsArray();
		buildings.Remove(buildings.First(x => (int)x["bid"] == bid));
	}

	static JsonNode Json(string text)
	{
		return JsonNode.Parse(text);
	}

	// ---- the buildings

	[Fact]
	public void ANewBuildingIsBuiltAndItsCDRunsOut()
	{
		string run = Play(Replies(r =>
		{
			Unbuilt(Entry(r), 1102);
			r["area.buildingHandler.upgrade"] = Json("{\"code\": 200, \"building\": {\"bid\": 1102, \"Level\": 0, \"tBegin\": " + (ServerTime - 60000)
				+ ", \"CD\": 1}, \"res\": {\"rids\": [1004, 1005], \"nums\": [250, 250]}}");
			r["area.buildingHandler.finishCD"] = Json("{\"code\": 200, \"leftTime\": 0, \"isInstant\": 0, \"civilian\": 20, "
				+ "\"building\": {\"bid\": 1102, \"Level\": 1, \"CD\": 0, \"tBegin\": 0}, \"newWorker\": {}}");
		}),
			"#list", "call MainUI ButtonBuildingOnClick", "frames 5", "screen",
			"#built", "call BuildingUI UpgradeBuildingOnClick", "frames 10", "screen",
			"#city", "call MainUI ButtonCityOnClick", "frames 5", "screen");

		string list = After(run, "#list");
		Assert.Contains("BuildingItem_1102/titleLabel : \"演武场\"", list);
		Assert.Contains("BuildingUIScene/buildButtonLabel : \"建造\"", list);
		Assert.Contains("requiredResourceItems0/nameLabel : \"木材\"", list);
		Assert.Contains("requiredResourceItems0/numberLabel : \"50\"", list);

		string built = After(run, "#built");
		Assert.Contains("pomelo request area.buildingHandler.upgrade {\"bid\":1102}", run);
		Assert.Contains("pomelo request area.buildingHandler.finishCD {\"bid\":1102,\"instant\":0}", run);
		Assert.Contains("BuildingItem_1102/titleLabel : \"演武场 1级\"", built);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"250\"", built);

		string city = After(run, "#city");
		Assert.DoesNotContain("BuildingUIScene", city);
		Assert.Contains("playerInfoContent/buildingInfoLabel : \"9\"", city);
	}

	[Fact]
	public void AnUpgradeIsFinishedAtOnceWithDiamonds()
	{
		string run = Play(Replies(r =>
		{
			r["area.buildingHandler.upgrade"] = Json("{\"code\": 200, \"building\": {\"bid\": 1001, \"Level\": 1, \"tBegin\": " + ServerTime
				+ ", \"CD\": 2}, \"res\": {\"rids\": [1004, 1005], \"nums\": [200, 200]}}");
			r["area.buildingHandler.finishCD"] = Json("{\"code\": 200, \"leftTime\": 0, \"isInstant\": 1, \"diamond\": 98, \"civilian\": 25, "
				+ "\"building\": {\"bid\": 1001, \"Level\": 2, \"CD\": 0, \"tBegin\": 0}, \"newWorker\": {}}");
		}),
			"#house", "call MainUI ButtonBuildingOnClick", "frames 5", "call QuickBuildingItem#0 QuickBuildingItemOnClick", "screen",
			"#building", "call BuildingUI UpgradeBuildingOnClick", "frames 5", "screen",
			"#upgraded", "call BuildingUI UpgradeBuildingOnClick", "frames 5", "screen",
			"#city", "call MainUI ButtonCityOnClick", "frames 5", "screen");

		string house = After(run, "#house");
		Assert.Contains("QuickBuildingItem_1001/backgroundSprite : [comp_1007]", house);
		Assert.Contains("BuildingUIScene/buildButtonLabel : \"升级\"", house);
		Assert.Contains("requiredResourceItems1/numberLabel : \"100\"", house);

		string building = After(run, "#building");
		Assert.Contains("pomelo request area.buildingHandler.upgrade {\"bid\":1001}", building);
		Assert.Contains("BuildingUIScene/buildSpeedUpPriceLabel : \"2\"", building);
		Assert.Contains("BuildingUIScene/buildingSpeedUpButtonLabel : \"加速\"", building);

		string upgraded = After(run, "#upgraded");
		Assert.Contains("pomelo request area.buildingHandler.finishCD {\"bid\":1001,\"instant\":1}", upgraded);
		Assert.Contains("BuildingItem_1001/titleLabel : \"民居 2级\"", upgraded);
		Assert.Contains("BuildingItem_1001/descriptionLabel : \"百姓居住之所，人口上限80\"", upgraded);
		Assert.Contains("requiredResourceItems1/numberLabel : \"150\"", upgraded);

		// the house gave its new civilians: 25 of them, with 9 workers and 10 soldiers
		Assert.Contains("playerInfoContent/populationLabel : \"44\"", After(run, "#city"));
	}

	[Fact]
	public void ABuildingNeedsItsResourcesAndTheBuildingItDependsOn()
	{
		string run = Play(Replies(r =>
		{
			Unbuilt(Entry(r), 1102);
			SetNum(Entry(r), "resource", "rid", 1004, "num", 40);
		}),
			"call MainUI ButtonBuildingOnClick", "frames 5",
			"#poor", "call QuickBuildingItem#6 QuickBuildingItemOnClick", "call BuildingUI UpgradeBuildingOnClick", "frames 5", "screen", "call AutoDialog CloseButtonOnClick",
			"#farm", "call QuickBuildingItem#1 QuickBuildingItemOnClick", "call BuildingUI UpgradeBuildingOnClick", "frames 5", "screen");

		Assert.Contains("commonDlg/contentLabel : \"木材不足\"", After(run, "#poor"));
		// the farm's next level needs the house at level 2
		string farm = After(run, "#farm");
		Assert.Contains("requiredBuildingLabel : \"[ffffff]需要2级[-][d38800][u]民居[/u][-]\"", farm);
		Assert.DoesNotContain("commonDlg/contentLabel", farm);
		Assert.DoesNotContain("area.buildingHandler.upgrade", run);
	}

	[Fact]
	public void OneBuildingIsBuiltAtATimeAndSpeedingUpTakesDiamonds()
	{
		// the house is being built since the login, and the player has 1 diamond; finishing it costs 2
		string run = Play(Replies(r =>
		{
			SetNum(Entry(r), "building", "bid", 1001, "tBegin", ServerTime);
			SetNum(Entry(r), "resource", "rid", 9999, "num", 1);
		}),
			"#house", "call MainUI ButtonBuildingOnClick", "frames 5", "screen",
			"#speedup", "call BuildingUI UpgradeBuildingOnClick", "frames 5", "screen", "call AutoDialog NoButtonOnClick",
			"#other", "call QuickBuildingItem#6 QuickBuildingItemOnClick", "call BuildingUI UpgradeBuildingOnClick", "frames 5", "screen",
			"#confirmed", "call ResourceCostDialog YesButtonOnClick", "frames 5", "screen");

		string house = After(run, "#house");
		Assert.Contains("BuildingItem_1001/titleLabel : \"民居 1级\"", house);
		Assert.Contains("BuildingUIScene/buildSpeedUpPriceLabel : \"2\"", house);
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", After(run, "#speedup"));
		string other = After(run, "#other");
		Assert.Contains("diamondCostDialog/contentLabel : \"民居正在建造，是否花费元宝立即完成？\"", other);
		Assert.Contains("diamondCostDialog/diamondCostLabel : \"2\"", other);
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", After(run, "#confirmed"));
		Assert.DoesNotContain("area.buildingHandler.upgrade", run);
		Assert.DoesNotContain("area.buildingHandler.finishCD", run);
	}

	[Fact]
	public void ARefusedBuildChangesNothingAndACDTheServerSaysIsNotOverGoesOn()
	{
		string run = Play(Replies(r =>
		{
			Unbuilt(Entry(r), 1102);
			r["area.buildingHandler.upgrade"] = Json("[{\"code\": 500}, {\"code\": 200, \"building\": {\"bid\": 1102, \"Level\": 0, \"tBegin\": "
				+ (ServerTime - 60000) + ", \"CD\": 1}, \"res\": {\"rids\": [1004, 1005], \"nums\": [250, 250]}}]");
			r["area.buildingHandler.finishCD"] = Json("{\"code\": 200, \"leftTime\": 300, \"isInstant\": 0}");
		}),
			"call MainUI ButtonBuildingOnClick", "frames 5",
			"#refused", "call BuildingUI UpgradeBuildingOnClick", "frames 5", "screen",
			"#going", "call BuildingUI UpgradeBuildingOnClick", "frames 30", "screen");

		string refused = After(run, "#refused");
		Assert.Contains("HandleBuildingCreateFinish --------------- with code:500", refused);
		Assert.Contains("BuildingUIScene/buildButtonLabel : \"建造\"", refused);
		Assert.DoesNotContain("leftTimeLabel", refused);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"300\"", refused);

		string going = After(run, "#going");
		Assert.Equal(1, Count(run, "pomelo request area.buildingHandler.finishCD {\"bid\":1102,\"instant\":0}"));
		Assert.Contains("BuildingItem_1102/titleLabel : \"演武场\"", going);
		Assert.Matches("BuildingUIScene/leftTimeLabel : \"0[45]:", going);
	}

	// ---- the city

	[Fact]
	public void TheCityDetailShowsTheCityAndPreviewsItsNextLevel()
	{
		string run = Play(Replies(r => Unbuilt(Entry(r), 1102)),
			"#detail", "call CityUI CityComponentHomeTownOnClick", "frames 5", "screen",
			"#preview", "call CityDetailUI PreviewLevelUpButtonOnClick", "frames 5", "screen",
			"#closed", "call CityLevelUpUI ButtonCollapseOnClick", "call CityDetailUI CloseButtonOnClick", "frames 5", "screen");

		string detail = After(run, "#detail");
		Assert.Contains("CityDetailUIScene/cityNameLabel : \"玩家一村\"", detail);
		Assert.Contains("CityDetailUIScene/cityLevelLabel : \"村庄\"", detail);
		Assert.Contains("CityDetailUIScene/cityBelongInfoLabel : \"隶属冀州邺城\"", detail);
		Assert.Contains("buildingNumberItem/numberLabel : \"8\"", detail);
		Assert.Contains("1101.BuildingDetailItem/nameLabel : \"仓库\"", detail);
		Assert.DoesNotContain("1102.BuildingDetailItem", detail);
		Assert.Contains("populationNumberItem/numberLabel : \"39/50\"", detail);
		Assert.Contains("workerNumberItem/numberLabel : \"9\"", detail);
		Assert.Contains("2.WorkerDetailItem/nameLabel : \"农夫\"", detail);
		// the next level needs the house at level 2; it is at 1
		Assert.Contains("cityLevelUpBuildingItems0/titleLabel : \"[683a01]民居[-]\"", detail);
		Assert.Contains("cityLevelUpBuildingItems0/stateSprite : [ui_component_0009]", detail);
		Assert.Contains("cityLevelUpBuildingItems0/requiredLevelLabel : \"[ff1b00]2[-][ff1b00]级[-]\"", detail);

		string preview = After(run, "#preview");
		Assert.Contains("CityLevelUpUIScene/titleLabel : \"乡镇(预览)\"", preview);
		Assert.Contains("CityLevelUpUIScene/buildingItems0/nameLabel : \"城墙\"", preview);
		Assert.Contains("CityLevelUpUIScene/armySoldierMaxLabel : \"100 -> [0cfe3f]200[-]\"", preview);

		string closed = After(run, "#closed");
		Assert.DoesNotContain("CityLevelUpUIScene", closed);
		Assert.DoesNotContain("CityDetailUIScene", closed);
		Assert.DoesNotContain("area.cityHandler.levelUp", run);
	}
	[Fact]
	public void TheCityLevelsUpWhenItsBuildingsAllowIt()
	{
		string run = Play(Replies(r => SetNum(Entry(r), "building", "bid", 1001, "Level", 2)),
			"#detail", "call CityUI CityComponentHomeTownOnClick", "frames 5", "screen", "call CityDetailUI CloseButtonOnClick",
			"#ask", "call CityContent ButtonLevelUpOnClick", "frames 2", "screen",
			"#up", "call AutoDialog YesButtonOnClick", "frames 40", "screen",
			"#list", "call CityLevelUpUI ButtonCollapseOnClick", "call MainUI ButtonBuildingOnClick", "frames 5", "screen");

		Assert.Contains("cityLevelUpBuildingItems0/stateSprite : [ui_component_0008]", After(run, "#detail"));
		Assert.Contains("commonDlg/contentLabel : \"确定将领地升级为乡镇吗？\"", After(run, "#ask"));

		string up = After(run, "#up");
		Assert.Contains("pomelo request area.cityHandler.levelUp {}", up);
		Assert.Contains("CityLevelUpUIScene/titleLabel : \"乡镇\"", up);
		Assert.Contains("CityLevelUpUIScene/subCityMaxLabel : \"0 -> [0cfe3f]2[-]\"", up);
		Assert.Contains("CityLevelUpUIScene/buildingItems1/nameLabel : \"箭塔\"", up);

		// the buildings the new level unlocks join the list
		string list = After(run, "#list");
		Assert.DoesNotContain("CityLevelUpUIScene", list);
		Assert.Contains("BuildingItem_1104/titleLabel : \"城墙\"", list);
		Assert.Contains("QuickBuildingItem_1209/nameLabel : \"箭塔\"", list);
	}

	[Fact]
	public void ResourcesCollectedInTheCityAreSyncedWithTheServerEachMinute()
	{
		// the last sync was 42 s before the login: the next one comes some 18 s later
		string run = Play(Replies(r =>
		{
			r["area.resourceHandler.sync"] = Json("[{\"code\": 200, \"lastSync\": " + (ServerTime - 42000) + ", \"res\": [], \"worker\": []}, "
				+ "{\"code\": 200, \"lastSync\": " + (ServerTime + 18000) + ", \"res\": [{\"rid\": 1003, \"num\": 190}], \"worker\": [{\"wid\": 2, \"hungry\": 1}]}]");
			r["area.resourceHandler.collect"] = Json("{\"code\": 200, \"newNums\": [310, 220, 300]}");
		}),
			"#collect", "call CityContent ButtonFarmOnClick", "call CityContent ButtonFarmOnClick", "call CityContent ButtonForestOnClick", "frames 2", "screen",
			"#sync", "frames 600", "screen");

		// a field gives one at a time, then cools down for a second
		string collect = After(run, "#collect");
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"201\"", collect);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"301\"", collect);
		Assert.DoesNotContain("area.resourceHandler", collect);

		string sync = After(run, "#sync");
		Assert.Contains("pomelo request area.resourceHandler.sync {}", sync);
		Assert.Contains("pomelo request area.resourceHandler.collect {\"rids\":[1004,1002,1005],\"nums\":[1,1,0],\"crazy\":0}", sync);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"190\"", sync);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"220\"", sync);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"310\"", sync);
	}

	// ---- the workers

	[Fact]
	public void PeopleAreDispatchedToWorkersAndSaved()
	{
		string run = Play(Replies(r => r["area.buildingHandler.dispatchPeople"] = Json("{\"code\": 200, \"lastSync\": " + ServerTime
			+ ", \"people\": [{\"wid\": 2, \"num\": 5}, {\"wid\": 3, \"num\": 1}], \"civilian\": 19}")),
			"#open", "call MainUI ButtonPopulationOnClick", "frames 5", "screen",
			// WorkerItem_2's + twice, WorkerItem_3's - once
			"#changed", "call AdjustNumberControl#1 IncreaseOnClick", "call AdjustNumberControl#1 IncreaseOnClick", "call AdjustNumberControl#2 DecreaseOnClick", "frames 2", "screen",
			"#saved", "call SaveDialog YesButtonOnClick", "frames 30", "screen",
			"#again", "call MainUI ButtonCityOnClick", "frames 5", "call MainUI ButtonPopulationOnClick", "frames 5", "screen");

		string open = After(run, "#open");
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"20\"", open);
		Assert.Contains("WorkerItem_2/workerNameLabel : \"农夫\"", open);
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"3/5\"", open);
		Assert.Contains("ResourceItem_1002/numberLabel : \"+20\"", open);
		Assert.Contains("ResourceItem_1003/numberLabel : \"-29\"", open);

		// 5 farmers grow 50 wheat, the 1 miller left grinds 5 of it into 5 food
		string changed = After(run, "#changed");
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"19\"", changed);
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"5/5\"", changed);
		Assert.Contains("WorkerItem_3/workerNumberLabel : \"1/5\"", changed);
		Assert.Contains("ResourceItem_1002/numberLabel : \"+45\"", changed);
		Assert.Contains("ResourceItem_1003/numberLabel : \"-34\"", changed);
		Assert.Contains("saveDialog/titleLabel : \"是否保存人口调配？\"", changed);

		string saved = After(run, "#saved");
		Assert.Contains("pomelo request area.buildingHandler.dispatchPeople {\"people\":[{\"wid\":2,\"num\":5},{\"wid\":3,\"num\":1}]}", saved);
		Assert.DoesNotContain("saveDialog", saved);

		string again = After(run, "#again");
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"5/5\"", again);
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"19\"", again);
	}

	[Fact]
	public void DispatchingKeepsToTheLimitsAndLeavingDropsWhatWasNotSaved()
	{
		string run = Play(Replies(r => SetNum(Entry(r), "resource", "rid", 1001, "num", 3)),
			"call MainUI ButtonPopulationOnClick", "frames 5",
			// farmers 3 -> 5 of 5 and no further; millers 2 -> 3 when the last civilian goes; woodcutters 2 -> 0 and no lower
			"#limits", "call AdjustNumberControl#1 IncreaseOnClick", "call AdjustNumberControl#1 IncreaseOnClick", "call AdjustNumberControl#1 IncreaseOnClick",
			"call AdjustNumberControl#2 IncreaseOnClick", "call AdjustNumberControl#2 IncreaseOnClick",
			"call AdjustNumberControl#3 DecreaseOnClick", "call AdjustNumberControl#3 DecreaseOnClick", "call AdjustNumberControl#3 DecreaseOnClick", "frames 2", "screen",
			"#left", "call MainUI ButtonCityOnClick", "frames 5", "call MainUI ButtonPopulationOnClick", "frames 5", "screen");

		string limits = After(run, "#limits");
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"5/5\"", limits);
		Assert.Contains("WorkerItem_3/workerNumberLabel : \"3/5\"", limits);
		Assert.Contains("WorkerItem_4/workerNumberLabel : \"0/5\"", limits);
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"2\"", limits);
		Assert.Contains("commonDlg/contentLabel : \"百姓不足，升级民居可增加\"", limits);

		string left = After(run, "#left");
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"3/5\"", left);
		Assert.Contains("WorkerItem_3/workerNumberLabel : \"2/5\"", left);
		Assert.Contains("WorkerItem_4/workerNumberLabel : \"2/5\"", left);
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"3\"", left);
		Assert.DoesNotContain("dispatchPeople", run);
	}

	[Fact]
	public void ARefusedDispatchPutsThePeopleBackAndEntersTheGameAgain()
	{
		string run = Play(Replies(r => r["area.buildingHandler.dispatchPeople"] = Json("{\"code\": 500}")),
			"call MainUI ButtonPopulationOnClick", "frames 5", "call AdjustNumberControl#1 IncreaseOnClick", "frames 2",
			"#refused", "call SaveDialog YesButtonOnClick", "frames 30", "screen");

		string refused = After(run, "#refused");
		Assert.Contains("pomelo request area.buildingHandler.dispatchPeople {\"people\":[{\"wid\":2,\"num\":4}]}", refused);
		Assert.Contains("WorkerItem_2/workerNumberLabel : \"3/5\"", refused);
		Assert.Contains("PopulationUIScene/civilianNumberLabel : \"20\"", refused);
		Assert.Contains("ResourceItem_1002/numberLabel : \"+20\"", refused);
		Assert.Contains("pomelo request connector.entryHandler.entry", refused);
	}
}
