/*
 * Drives the game client from the city through scripted UI calls and then searches the run's log
 * for the pomelo requests sent and the labels printed. Each test builds stubbed server answers
 * with Replies, usually by editing the login payload or overriding one route. It feeds click lines
 * through Play, and Section or Before then cut the log at a named step or marker, so a check can
 * target what one screen showed. The constants name clicks that several tests reuse.
 */
using System;
using System.Linq;
using Xunit;
using static Game;

// The army (recruiting, training, the academy, the battle formation) and the heroes (list, upgrade, evolve,
// training, dispatching, hero groups, summoning), played from the city as a player would.
// Some clicks name the i-th live component of a type (Type#i): the order in which the screens made them.
public class ArmyHeroTests
{
	/// <summary>
	/// Opens the army group page from the main UI; the recruiting, formation and dispatch tests all
	/// start here.
	/// </summary>
	const string Army = "call MainUI ButtonArmyOnClick";
	/// <summary>
	/// Enters the detail page of the first army group, where each soldier type has its own recruit
	/// controls.
	/// </summary>
	const string ArmyInfo = "call ArmyGroupItem ButtonEnterArmyInfoOnClick";
	/// <summary>
	/// Index 5 among the live AdjustNumberControls is the infantry's recruit counter. Each click
	/// adds one soldier to the pending change, and Save later sends all pending recruits as a
	/// single soldierDispatch.
	/// </summary>
	const string Recruit = "call AdjustNumberControl#5 IncreaseOnClick";
	const string ArmyTraining = "call CityUI ButtonArmyTrainOnClick";
	/// <summary>
	/// The academy is reached as button index 6 of the building list, so any button the screen
	/// creates before it shifts this click.
	/// </summary>
	const string AcademyBuilding = "call UIButton#6 OnClick";
	const string Heroes = "call MainUI ButtonHeroOnClick";
	const string ChooseFirstHero = "call HeroChoosingItem TokenOnClick";
	/// <summary>
	/// Holds no method of its own: callers append the button, as in HeroDetail + "
	/// ButtonUpgradeOnClick".
	/// </summary>
	const string HeroDetail = "call HeroDetailItem#1";
	/// <summary>
	/// Recruits and formation changes reach the server only through this dialog: Save is followed
	/// by soldierDispatch or setPkArmys, while the No button in a later test sends nothing.
	/// </summary>
	const string Save = "call SaveDialog YesButtonOnClick";

	// From the city, each line given 5 frames; the last screen is printed in the step "last".
	static string Play(string replies, params object[] lines)
	{
		// Lines flattens the mix of strings and string arrays that callers pass. SelectMany then
		// puts "frames 5" after every one of them, "screen" lines included, so a click always runs
		// after the previous one has had frames to take effect.
		return PlayInCity(replies, Lines(lines).SelectMany(l => new[] { l, "frames 5" }), Step("last"));
	}

	/// <summary>
	/// Starting from 10 infantry, two recruits are sent as one dispatch with num 2, and the group
	/// then reads 12/100 (10 + 2). Closing ArmyInfo must remove its scene from the last screen.
	/// </summary>
	[Fact]
	public void ThePlayerRecruitsSoldiersAndSavesThem()
	{
		string run = Play(null, Army, ArmyInfo, Recruit, Recruit, Save, "call ArmyInfoUI ButtonCloseOnClick");

		Assert.Contains("pomelo request area.armyHandler.soldierDispatch {\"armys\":[{\"sid\":1,\"num\":2}]}", run);
		Assert.Contains("SoldierDispatchCallback --------------- with code:200", run);
		string after = Section(run, "last");
		Assert.Contains("ArmyGroupItem(Clone)/soldierNumberLabel : \"12/100\"", after);
		Assert.DoesNotContain("ArmyInfoUIScene", after);
	}

	/// <summary>
	/// With resource 2006 set to 1, only the first recruit succeeds: 10 becomes 11, and the second
	/// click shows the shortage text instead. The dispatch, answered with code 500, carries num 1.
	/// The last screen is back at the values from before recruiting: 10 soldiers, 20 civilians and
	/// 1 of the resource.
	/// </summary>
	[Fact]
	public void RecruitingStopsWithoutBricksAndARefusedSaveGivesTheSoldiersBack()
	{
		// The second argument holds JSON members without outer braces, keyed by route name. Each
		// gives the answer for that route in place of the start's answer.
		string replies = Replies(login => SetResource(login, 2006, 1), """ "area.armyHandler.soldierDispatch": {"code": 500}""");
		string run = Play(replies, Army, ArmyInfo, Recruit, Recruit, "screen", Save);

		// Cutting the log at the dispatch request keeps only what the "screen" step printed before
		// Save.
		string beforeSave = Before(run, "pomelo request area.armyHandler.soldierDispatch");
		Assert.Contains("grid/1/soldierNumberLabel : \"11\"", beforeSave);
		Assert.Contains("grid/1/resNotEnoughText : \"装备不足\"", beforeSave);
		Assert.Contains("pomelo request area.armyHandler.soldierDispatch {\"armys\":[{\"sid\":1,\"num\":1}]}", run);
		// Two logins appear in the log, the opening one and one more after the refused save. The
		// restored counts on the last screen follow that second login.
		Assert.Equal(2, Count(run, "pomelo request connector.entryHandler.entry"));
		string after = Section(run, "last");
		Assert.Contains("grid/1/soldierNumberLabel : \"10\"", after);
		Assert.Contains("grid/1/civilianNumberLabel : \"20\"", after);
		Assert.Contains("grid/1/resourceAmountLabel0 : \"1\"", after);
	}

	/// <summary>
	/// At cityLevel 2 the ArmyInfo list has a second item, the archers, whose cost uses resource
	/// 2007 (set to 10). Each item is reached through its own adjustNumberControl, so one recruit
	/// of each goes into a single dispatch carrying both sids. Clicking the token of
	/// ArmyGroupItem#1 and saving then places sid 2 at position 2, beside sid 1 at position 1.
	/// </summary>
	[Fact]
	public void TheArchersOfTheSecondCityLevelAreRecruitedAndPlacedBesideTheInfantry()
	{
		// The dispatch reply lists 11 infantry and 1 archer, and the new group label then reads
		// 1/200.
		string replies = Replies(login => { login["player"]["cityLevel"] = 2; SetResource(login, 2007, 10); },
			""" "area.armyHandler.soldierDispatch": {"code": 200, "equip": {"eids": [2006, 2007], "nums": [49, 9]}, "armys": [{"sid": 1, "num": 11}, {"sid": 2, "num": 1}]}""");
		string run = Play(replies, Army, ArmyInfo, "call ArmyInfoItem#0.adjustNumberControl IncreaseOnClick", "call ArmyInfoItem#1.adjustNumberControl IncreaseOnClick",
			"screen", Save, "call ArmyInfoUI ButtonCloseOnClick", "call ArmyGroupItem#1 TokenOnClick", Save);

		Assert.Contains("grid/2/topTitleLabel : \"弓兵\"", run);
		Assert.Contains("grid/2/resourceIconSprite0 : [resource_2007]", run);
		Assert.Contains("pomelo request area.armyHandler.soldierDispatch {\"armys\":[{\"sid\":1,\"num\":1},{\"sid\":2,\"num\":1}]}", run);
		Assert.Contains("pomelo request area.armyHandler.setPkArmys {\"armys\":[{\"sid\":1,\"pos\":1},{\"sid\":2,\"pos\":2}]}", run);
		string after = Section(run, "last");
		Assert.Contains("2_ArmyGroupItem(Clone)/soldierNameLabel : \"弓兵\"", after);
		Assert.Contains("2_ArmyGroupItem(Clone)/soldierNumberLabel : \"1/200\"", after);
	}

	/// <summary>
	/// With 5 of resource 2006, the dialog shows those 5, a cost of 30 in resource 1005 and 20
	/// soldiers to add, and sends num 20. The reply sets the infantry to 30 (10 + 20), and the
	/// civilians then read 0.
	/// </summary>
	[Fact]
	public void AutoAddFillsTheArmyMakingTheMissingBricksFromStone()
	{
		string replies = Replies(login => SetResource(login, 2006, 5),
			""" "area.armyHandler.autoAddSoldier": {"code": 200, "resChange": {"1001": 0, "1005": 270, "2006": 0}, "soldier": {"sid": 1, "num": 30}}""");
		string run = Play(replies, Army, ArmyInfo, "call ArmyInfoItem ButtonAutoAddSoldierOnClick", "screen", "call AutoAddSoldierDialog YesButtonOnClick");

		Assert.Contains("autoAddSoldierDialog/equipmentLabelArray0 : \"5\"", run);
		Assert.Contains("autoAddSoldierDialog/resourceSpriteArray0 : [resource_1005]", run);
		Assert.Contains("autoAddSoldierDialog/resourceLabelArray0 : \"30\"", run);
		Assert.Contains("autoAddSoldierDialog/soldierCountLabel : \"20\"", run);
		Assert.Contains("pomelo request area.armyHandler.autoAddSoldier {\"sid\":1,\"num\":20}", run);
		string after = Section(run, "last");
		Assert.Contains("grid/1/soldierNumberLabel : \"30\"", after);
		Assert.Contains("grid/1/civilianNumberLabel : \"0\"", after);
	}

	/// <summary>
	/// The dialog is opened first and a recruit is made while it is open, with 200 of resource 1001
	/// available. Its count must then read 89, and the confirm sends 89, so the count follows the
	/// recruit made after opening.
	/// </summary>
	[Fact]
	public void AutoAddCountsTheSoldiersRecruitedWhileItIsOpen()
	{
		string replies = Replies(login => { SetResource(login, 2006, 5); SetResource(login, 1001, 200); },
			""" "area.armyHandler.autoAddSoldier": {"code": 200, "resChange": {"1001": 0, "1005": 270, "2006": 0}, "soldier": {"sid": 1, "num": 30}}""");
		string run = Play(replies, Army, ArmyInfo, "call ArmyInfoItem ButtonAutoAddSoldierOnClick", Recruit, "screen", "call AutoAddSoldierDialog YesButtonOnClick");

		Assert.Contains("autoAddSoldierDialog/soldierCountLabel : \"89\"", run);
		Assert.Contains("pomelo request area.armyHandler.autoAddSoldier {\"sid\":1,\"num\":89}", run);
	}

	/// <summary>
	/// The help tip that opens with the training screen must be closed before a soldier can be
	/// picked. The "chosen" step shows a cost of 100 and a next HP of 110. The first upgrade sends
	/// train and starts a timer beginning "04:", and the second buys the training off with instant
	/// 1. The level then reads 2 with HP 110, and the next-level label shows the cap text.
	/// </summary>
	[Fact]
	public void ASoldierTypeIsTrainedAndItsTrainingBoughtOff()
	{
		string run = Play(null, ArmyTraining, "call HelpTipOnceDialog CloseButtonOnClick", "call ArmyTrainingUI SoldierImageOnClick",
			Step("chosen", "call ArmyTrainChoosingItem ItemOnClick"), Step("training", "call ArmyTrainingUI ButtonUpgradeOnClick"), "call ArmyTrainingUI ButtonUpgradeOnClick");

		Assert.Contains("ArmyTrainingUIScene/nextHPLabel : \"110\"", run);
		Assert.Contains("requiredResourceItemList0/numberLabel : \"100\"", Section(run, "chosen"));
		string training = Section(run, "training");
		Assert.Contains("pomelo request area.armyHandler.train {\"sid\":1}", training);
		Assert.Contains("ArmyTrainingUIScene/sliderContent/timerLabel : \"04:", training);
		// the costs are not shown while the soldier trains
		Assert.DoesNotContain("requiredResourceItemList0", training);
		Assert.Contains("pomelo request area.armyHandler.trainFinishCD {\"sid\":1,\"instant\":1}", run);
		string after = Section(run, "last");
		Assert.Contains("ArmyTrainingUIScene/currentLevelLabel : \"步兵2级\"", after);
		Assert.Contains("ArmyTrainingUIScene/currentHPLabel : \"110\"", after);
		Assert.Contains("ArmyTrainingUIScene/nextLevelLabel : \"已达当前最高等级\"", after);
	}

	/// <summary>
	/// With trainLv 1 and building 1103 at level 3, the instant finish's reply trainLv 2 shows as
	/// level 3, consistent with a shown level of trainLv + 1 (1 → 2 in the next test). HP becomes
	/// 120, and the next level 4 is listed with a cost of 300 in place of the cap text.
	/// </summary>
	[Fact]
	public void ASoldierTrainedToLevel3EndsItsTrainingAndShowsItsLevel()
	{
		// Enumerable.First throws when no building has bid 1103, so the start login must contain
		// that building.
		string replies = Replies(login => { login["army"][0]["trainLv"] = 1; login["building"].AsArray().First(b => (int)b["bid"] == 1103)["Level"] = 3; },
			""" "area.armyHandler.trainFinishCD": {"code": 200, "leftTime": 0, "isInstant": 1, "diamond": 96, "trainLv": 2}""");
		string run = Play(replies, ArmyTraining, "call HelpTipOnceDialog CloseButtonOnClick", "call ArmyTrainingUI SoldierImageOnClick",
			"call ArmyTrainChoosingItem ItemOnClick", "call ArmyTrainingUI ButtonUpgradeOnClick", "call ArmyTrainingUI ButtonUpgradeOnClick");

		Assert.Contains("pomelo request area.armyHandler.trainFinishCD {\"sid\":1,\"instant\":1}", run);
		string after = Section(run, "last");
		Assert.Contains("ArmyTrainingUIScene/currentLevelLabel : \"步兵3级\"", after);
		Assert.Contains("ArmyTrainingUIScene/currentHPLabel : \"120\"", after);
		Assert.Contains("ArmyTrainingUIScene/nextLevelLabel : \"步兵4级\"", after);
		Assert.Contains("ArmyTrainingUIScene/resourceContent/requiredResourceItemList0/numberLabel : \"300\"", after);
	}

	/// <summary>
	/// A training end time that has already passed at login makes opening the army page alone send
	/// trainFinishCD with instant 0. No new train request follows. The reply's trainLv 1 shows as
	/// level 2.
	/// </summary>
	[Fact]
	public void ATrainingWhoseTimeIsUpAtLoginIsFinishedWithoutPaying()
	{
		string replies = Replies(login => login["army"][0]["tTrainEnd"] = 1699999999000L,
			""" "area.armyHandler.trainFinishCD": {"code": 200, "leftTime": 0, "isInstant": 0, "diamond": 0, "trainLv": 1}""");
		string run = Play(replies, Army);

		Assert.Contains("pomelo request area.armyHandler.trainFinishCD {\"sid\":1,\"instant\":0}", run);
		Assert.Contains("soldierLevelLabel : \"2级\"", run);
		// The trailing space keeps this check from matching trainFinishCD, which this run must
		// send.
		Assert.DoesNotContain("pomelo request area.armyHandler.train ", run);
	}

	/// <summary>
	/// The first run sets resource 9998 to 50: the upgrade stops at a dialog and no train request
	/// is sent. The second run sets a later end time, 1700003600000, so the infantry is still
	/// training at login. The screen opens with it already chosen, and the upgrade button goes to
	/// the speed-up, which with resource 9999 at 0 stops at a dialog.
	/// </summary>
	[Fact]
	public void TrainingNeedsGoldAndItsSpeedUpNeedsDiamonds()
	{
		string noGold = Play(Replies(login => SetResource(login, 9998, 50)),
			ArmyTraining, "call HelpTipOnceDialog CloseButtonOnClick", "call ArmyTrainingUI SoldierImageOnClick",
			"call ArmyTrainChoosingItem ItemOnClick", "call ArmyTrainingUI ButtonUpgradeOnClick");
		Assert.Contains("commonDlg/contentLabel : \"金币不足\"", noGold);
		// Without a trailing space this prefix also matches trainFinishCD, so no training request
		// of any kind may appear.
		Assert.DoesNotContain("pomelo request area.armyHandler.train", noGold);

		string noDiamonds = Play(Replies(login => { login["army"][0]["tTrainEnd"] = 1700003600000L; SetResource(login, 9999, 0); }),
			ArmyTraining, "call HelpTipOnceDialog CloseButtonOnClick", "call ArmyTrainingUI ButtonUpgradeOnClick");
		Assert.Contains("ArmyTrainingUIScene/soldierNameLabel : \"步兵\"", noDiamonds);
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", noDiamonds);
		Assert.DoesNotContain("pomelo request area.armyHandler.trainFinishCD", noDiamonds);
	}

	/// <summary>
	/// Starting the first research and finishing it instantly sends startResearch and then
	/// finishResearch with the same sid, type and value plus instant 1. Back on the army page, the
	/// group shows the soldier's transferred name.
	/// </summary>
	[Fact]
	public void TheAcademyResearchesASoldierTransfer()
	{
		string run = Play(null, "call MainUI ButtonBuildingOnClick", AcademyBuilding, "call ArmyAcademyResearchItem ResearchOnClick", "screen",
			"call ArmyAcademyUI ButtonInstantFinishOnClick", "call ArmyAcademyUI ButtonCloseOnClick", Army);

		Assert.Contains("ArmyAcademyResearchItem(Clone)/nameLabel : \"步兵进阶为精锐\"", run);
		Assert.Contains("ArmyAcademyResearchItem(Clone)/timeLabel : \"0天0小时5分\"", run);
		Assert.Contains("pomelo request area.armyHandler.startResearch {\"sid\":1,\"type\":1,\"value\":1}", run);
		Assert.Contains("ArmyAcademyUIScene/currentResearchContent/currentResearchLabel : \"正在研究：步兵进阶为精锐\"", run);
		Assert.Contains("pomelo request area.armyHandler.finishResearch {\"sid\":1,\"type\":1,\"value\":1,\"instant\":1}", run);
		Assert.Contains("ArmyGroupItem(Clone)/soldierNameLabel : \"精锐步兵\"", Section(run, "last"));
	}

	/// <summary>
	/// The item at index 2 needs academy level 2. Clicking it sends nothing, and no request carries
	/// type 2. The first item still starts, but with resource 9999 at 0 its instant finish stops at
	/// a dialog and no finishResearch is sent.
	/// </summary>
	[Fact]
	public void TheAcademyKeepsALockedResearchAndAnUnpaidSpeedUp()
	{
		string run = Play(Replies(login => SetResource(login, 9999, 0)),
			"call MainUI ButtonBuildingOnClick", AcademyBuilding, "call ArmyAcademyResearchItem#2 ResearchOnClick",
			"call ArmyAcademyResearchItem ResearchOnClick", "call ArmyAcademyUI ButtonInstantFinishOnClick");

		Assert.Contains("nameLabel : \"学习兵法：铁壁\"", run);
		Assert.Contains("conditionLabel : \"需要军学院2级\"", run);
		Assert.DoesNotContain("\"type\":2", run);
		Assert.Contains("pomelo request area.armyHandler.startResearch {\"sid\":1,\"type\":1,\"value\":1}", run);
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", Section(run, "last"));
		Assert.DoesNotContain("pomelo request area.armyHandler.finishResearch", run);
	}

	/// <summary>
	/// Clicking the only group's token takes it out of the formation. Save then sends an empty
	/// armys list, total power drops to 0 and no group shows a numLabel.
	/// </summary>
	[Fact]
	public void TheFormationIsChangedAndSaved()
	{
		string run = Play(null, Army, "call ArmyGroupItem TokenOnClick", Save);

		Assert.Contains("pomelo request area.armyHandler.setPkArmys {\"armys\":[]}", run);
		Assert.Contains("HandleSetPkArmysFinish --------------- with code:200", run);
		string after = Section(run, "last");
		Assert.Contains("totalFightingPowerNumberLabel : \"总战斗力: 0\"", after);
		Assert.DoesNotContain("numLabel", after);
	}

	/// <summary>
	/// The same removal, answered No, puts the formation back: power returns from 0 to 1150 and the
	/// group shows numLabel 1 again. No setPkArmys is sent at any point.
	/// </summary>
	[Fact]
	public void ACancelledFormationChangeRestoresTheArmy()
	{
		string run = Play(null, Army, "call ArmyGroupItem TokenOnClick", "screen", "call SaveDialog NoButtonOnClick");

		Assert.Contains("totalFightingPowerNumberLabel : \"总战斗力: 0\"", run);
		Assert.DoesNotContain("setPkArmys", run);
		string after = Section(run, "last");
		Assert.Contains("ArmyGroupItem(Clone)/numLabel : \"1\"", after);
		Assert.Contains("totalFightingPowerNumberLabel : \"总战斗力: 1150\"", after);
	}

	/// <summary>
	/// Hero 1001 is idle at level 1. An upgrade costs 300 of resource 9997 against a stock of 500.
	/// After one upgrade the stock reads 500 - 300 = 200, the next cost reads 600, and the hero is
	/// at level 2 with HP 373.
	/// </summary>
	[Fact]
	public void TheHeroListOpensAHerosDetailAndUpgradesHim()
	{
		string run = Play(null, Heroes, "call HeroUI ButtonOnClick_A", "call HeroItem HeroItemOnClick", "screen",
			HeroDetail + " ButtonUpgradeOnClick");

		Assert.Contains("HeroItem(Clone)/nameLabel1 : \"大法尼章\"", run);
		Assert.Contains("HeroItem(Clone)/levelLabel : \"1级\"", run);
		Assert.Contains("wrapContent/1/heroStateLabel : \"空闲\"", run);
		Assert.Contains("wrapContent/1/consumeResourceSprite : [resource_9997]", run);
		Assert.Contains("wrapContent/1/consumeResourceCountLabel : \"300\"", run);
		Assert.Contains("wrapContent/1/gouyuSumLabel : \"库存：500\"", run);
		Assert.Contains("pomelo request area.heroHandler.upgrade {\"heroid\":1001}", run);
		string after = Section(run, "last");
		Assert.Contains("wrapContent/1/levelLabel : \"2\"", after);
		Assert.Contains("wrapContent/1/hpLabel : \"373\"", after);
		Assert.Contains("wrapContent/1/consumeResourceCountLabel : \"600\"", after);
		Assert.Contains("wrapContent/1/gouyuSumLabel : \"库存：200\"", after);
	}

	/// <summary>
	/// Adding hero 1002 to the login's heros places him second in the same tab, so HeroItem#1 opens
	/// his page with his skill and story. A third name is also listed though the login does not own
	/// that hero.
	/// </summary>
	[Fact]
	public void AHeroTabListsEachHeroOfItsQuality()
	{
		// Json parses the literal into a node so it can be added to the login's heros array.
		string replies = Replies(login => login["heros"].AsArray().Add(Json("""{"heroid": 1002, "herolv": 1, "star": 0, "armyid": 0, "bid": 0, "sForce": 0, "sLeader": 0, "sWisdom": 0, "busy": 0}""")));
		string run = Play(replies, Heroes, "call HeroUI ButtonOnClick_A", "screen", "call HeroItem#1 HeroItemOnClick");

		Assert.Contains("HeroItem(Clone)/nameLabel1 : \"大法尼章\"", run);
		Assert.Contains("HeroItem(Clone)/nameLabel1 : \"赵云\"", run);
		Assert.Contains("HeroItem(Clone)/nameLabel1 : \"黄忠\"", run);
		string after = Section(run, "last");
		Assert.Contains("wrapContent/1/heroNameLabel : \"赵云\"", after);
		Assert.Contains("wrapContent/1/skillTable/1.HeroSkillItem/skillNameLabel : \"屯田\"", after);
		Assert.Contains("wrapContent/1/heroStoryLabel : \"赵云，常山名将，一身是胆\"", after);
	}

	/// <summary>
	/// 45 souls and 3000 of resource 9998 cover the 40 souls and 2000 that evolving asks (the
	/// figures from the refusal in a later test). After the reply, the soul label reads 5/80, the 5
	/// being 45 - 40, and the evolution dialog is gone.
	/// </summary>
	[Fact]
	public void AHeroWithEnoughSoulsAndGoldEvolves()
	{
		string replies = Replies(login => { login["heroSoul"] = Json("""[{"sid": 1001, "num": 45}]"""); SetResource(login, 9998, 3000); },
			""" "area.heroHandler.evolve": {"code": 200, "star": 1, "spiritNum": 5, "goldNum": 1000}""");
		string run = Play(replies, Heroes, "call HeroUI ButtonOnClick_A", "call HeroItem HeroItemOnClick", HeroDetail + " ButtonEvolveOnClick",
			"screen", "call HeroEvolutionDialog ButtonEvolveOnClick");

		Assert.Contains("heroEvolutionDialog/afterForceLabel : \"88\"", run);
		Assert.Contains("heroEvolutionDialog/goldResourceItem/numberLabel : \"2000\"", run);
		Assert.Contains("pomelo request area.heroHandler.evolve {\"heroid\":1001}", run);
		string after = Section(run, "last");
		// The force value 88 sits in colour markup, followed by an empty second coloured part.
		Assert.Contains("wrapContent/1/forceLabel : \"[bb2424]88[-][009900][-]\"", after);
		Assert.Contains("wrapContent/1/soulSummaryLabel : \"5/80\"", after);
		Assert.DoesNotContain("heroEvolutionDialog", after);

		// a hero not yet gained is summoned from his souls: his page shows him gained, at level 1
		replies = Replies(login => { login["heroSoul"] = Json("""[{"sid": 1002, "num": 45}]"""); SetResource(login, 9998, 30000); },
			""" "area.heroHandler.evolve": {"code": 200, "star": 0, "spiritNum": 5, "goldNum": 1000}""");
		// For a hero not yet owned, the evolve button goes through the gold cost dialog, not
		// HeroEvolutionDialog.
		after = Section(Play(replies, Heroes, "call HeroUI ButtonOnClick_A", "call HeroItem#1 HeroItemOnClick", HeroDetail + " ButtonEvolveOnClick",
			"call UISystem.goldCostDialog YesButtonOnClick"), "last");
		Assert.Contains("wrapContent/1/levelLabel : \"1\"", after);
		Assert.Contains("wrapContent/1/heroStateLabel : \"空闲\"", after);
	}

	/// <summary>
	/// 100 of resource 9997 is under the upgrade cost of 300, and the start login has no souls.
	/// Both buttons therefore end in dialogs, and neither upgrade nor evolve is sent.
	/// </summary>
	[Fact]
	public void AHeroIsNeitherUpgradedWithoutGouYuNorEvolvedWithoutSouls()
	{
		string run = Play(Replies(login => SetResource(login, 9997, 100)),
			Heroes, "call HeroUI ButtonOnClick_A", "call HeroItem HeroItemOnClick", HeroDetail + " ButtonUpgradeOnClick", "screen",
			HeroDetail + " ButtonEvolveOnClick", "call HeroEvolutionDialog ButtonEvolveOnClick");

		Assert.Contains("commonDlg/contentLabel : \"勾玉不足\"", run);
		Assert.Contains("commonDlg/contentLabel : \"进化需要40个武将之魂和2000金币\"", Section(run, "last"));
		Assert.DoesNotContain("pomelo request area.heroHandler.upgrade", run);
		Assert.DoesNotContain("pomelo request area.heroHandler.evolve", run);
	}

	/// <summary>
	/// Training needs herolv 30. The train route is answered with an array, whose elements answer
	/// the two train requests in turn: force, then leader after the leadership tab is chosen, each
	/// +1.
	/// </summary>
	[Fact]
	public void AHeroIsTrainedInForceAndLeadership()
	{
		string replies = Replies(login => login["heros"][0]["herolv"] = 30,
			""" "area.heroHandler.train": [{"code": 200, "rids": [9998], "newNums": [900], "studyParam": "force", "studyval": 1},"""
			+ """{"code": 200, "rids": [9998], "newNums": [800], "studyParam": "leader", "studyval": 1}]""");
		string run = Play(replies, "call CityUI ButtonHeroTrainOnclick", "call HelpTipOnceDialog CloseButtonOnClick",
			"call HeroTrainingUI HeroImageOnClick", ChooseFirstHero, "call HeroTrainingUI ButtonUpgradeOnClick",
			"call HeroTrainingUI ButtonLeadershipOnClick", "call HeroTrainingUI ButtonUpgradeOnClick");

		Assert.Contains("HeroTrainingUIScene/heroNameLabel : \"大法尼章\"", run);
		Assert.Contains("pomelo request area.heroHandler.train {\"heroid\":1001,\"prop\":\"force\",\"times\":1}", run);
		Assert.Contains("pomelo request area.heroHandler.train {\"heroid\":1001,\"prop\":\"leader\",\"times\":1}", run);
		string after = Section(run, "last");
		Assert.Contains("HeroTrainingUIScene/changeForceLabel : \"+1\"", after);
		Assert.Contains("HeroTrainingUIScene/changeLeadershipLabel : \"+1\"", after);
		Assert.Contains("textRiseUpVFX/subVFX/label : \"历练成功\"", after);
	}

	/// <summary>
	/// In the first run the level 1 hero is refused and the picker returns to its choose prompt. In
	/// the second, herolv 30 and sForce 2 let the hero be chosen, but the force upgrade shows the
	/// hall-level warning and no train request is sent.
	/// </summary>
	[Fact]
	public void HeroTrainingNeedsLevel30AndStopsAtTheHallsLimit()
	{
		string low = Play(null, "call CityUI ButtonHeroTrainOnclick", "call HelpTipOnceDialog CloseButtonOnClick",
			"call HeroTrainingUI HeroImageOnClick", ChooseFirstHero);
		Assert.Contains("commonDlg/contentLabel : \"武将等级不足30级，不能历练\"", Section(low, "last"));
		Assert.Contains("HeroTrainingUIScene/heroNameLabel : \"选择武将\"", Section(low, "last"));

		string atLimit = Play(Replies(login => { login["heros"][0]["herolv"] = 30; login["heros"][0]["sForce"] = 2; }),
			"call CityUI ButtonHeroTrainOnclick", "call HelpTipOnceDialog CloseButtonOnClick",
			"call HeroTrainingUI HeroImageOnClick", ChooseFirstHero, "call HeroTrainingUI ButtonUpgradeOnClick");
		Assert.Contains("HeroTrainingUIScene/warningForceLabel : \"演武场等级不足\"", Section(atLimit, "last"));
		Assert.DoesNotContain("pomelo request area.heroHandler.train", atLimit);
	}

	/// <summary>
	/// Choosing the first hero for infantry and saving sends dispatchToSoldier. The group's power
	/// label, with two spaces after the colon, then reads 1700 and shows a 7.5% attack effect.
	/// </summary>
	[Fact]
	public void AHeroIsDispatchedToTheArmy()
	{
		string run = Play(null, Army, ArmyInfo, "call ArmyInfoItem ButtonChooseHeroOnClick", ChooseFirstHero, "screen", Save);

		Assert.Contains("HeroChoosingUIScene/selectedHeroItemList0/heroNameLabel : \"大法尼章\"", run);
		Assert.Contains("pomelo request area.heroHandler.dispatchToSoldier {\"sid\":1,\"heros\":[1001]}", run);
		string after = Section(run, "last");
		Assert.Contains("grid/1/fightingPowerLabel : \"战斗力:  1700\"", after);
		Assert.Contains("grid/1/heroImpactAttackLabel : \"7.5%\"", after);
		Assert.DoesNotContain("HeroChoosingUIScene", after);
	}

	/// <summary>
	/// busy 3 together with teamid 501 makes the picker show the hero on family team standby.
	/// Choosing him must first send quitTeam for that team and then the dispatch, which the check
	/// below makes by ordinal positions in the log.
	/// </summary>
	[Fact]
	public void AHeroIdleInTheFamilyTeamLeavesItBeforeJoiningTheArmy()
	{
		// The player is in the start's family (501, which its getInfo reply names), his hero idle in its team.
		string replies = Replies(login => { login["heros"][0]["busy"] = 3; login["player"]["teamid"] = 501; },
			""" "area.familyHandler.quitTeam": {"code": 200, "heroid": 1001}""");
		string run = Play(replies, Army, ArmyInfo, "call ArmyInfoItem ButtonChooseHeroOnClick", "screen", ChooseFirstHero, Save);

		Assert.Contains("HeroChoosingItem(Clone)/heroStateValueLabel : \"[b]家族队伍待命[/b]\"", run);
		int quit = run.IndexOf("pomelo request area.familyHandler.quitTeam {\"teamid\":501,\"heroid\":1001}", StringComparison.Ordinal);
		int dispatch = run.IndexOf("pomelo request area.heroHandler.dispatchToSoldier {\"sid\":1,\"heros\":[1001]}", StringComparison.Ordinal);
		// A missing request has index -1: quit >= 0 rules out a missing quitTeam, and dispatch >
		// quit then also fails if the dispatch is missing or came first.
		Assert.True(quit >= 0 && dispatch > quit);
		Assert.Contains("grid/1/fightingPowerLabel : \"战斗力:  1700\"", Section(run, "last"));
	}

	/// <summary>
	/// The same input runs twice. With the start's answer, the hero goes to building 1002, reached
	/// as QuickBuildingItem#1, and the hero list no longer shows him idle. When dispatchToBuilding
	/// is refused with code 500, the same request is sent but he shows idle again.
	/// </summary>
	[Fact]
	public void AHeroIsDispatchedToABuildingAndARefusalLeavesHimFree()
	{
		string[] input = { "call MainUI ButtonBuildingOnClick", "call BuildingUI QuickBuildingItemOnClick QuickBuildingItem#1",
			"call BuildingUI HeroSlotOnClock", ChooseFirstHero, Save, Heroes, "call HeroUI ButtonOnClick_A", "call HeroItem HeroItemOnClick" };

		string run = Play(null, input);
		Assert.Contains("pomelo request area.heroHandler.dispatchToBuilding {\"bid\":1002,\"heros\":[1001]}", run);
		Assert.DoesNotContain("heroStateLabel : \"空闲\"", Section(run, "last"));

		// Only routes are given, so the login is left as the start has it.
		string refused = Play(Replies(routes: """ "area.heroHandler.dispatchToBuilding": {"code": 500}"""), input);
		Assert.Contains("pomelo request area.heroHandler.dispatchToBuilding {\"bid\":1002,\"heros\":[1001]}", refused);
		Assert.Contains("heroStateLabel : \"空闲\"", Section(refused, "last"));
	}

	/// <summary>
	/// The stored group at lineid 0 names button 0; button 1 keeps its default name. Applying it
	/// dispatches hero 1001 to sid 1. Saving writes index 0 back, with group ahead of gname in the
	/// JSON, and each step ends in its own dialog.
	/// </summary>
	[Fact]
	public void ASavedHeroGroupIsAppliedAndSavedAgain()
	{
		string replies = Replies(routes: """ "area.heroHandler.getHeroGroup": {"code": 200, "list": [{"lineid": 0, "data": {"gname": "主力", "group": [{"sid": 1, "hids": [1001]}]}}]}""");
		string run = Play(replies, Army, "call ArmyGroupUI ButtonHeroGroupOnClick", "screen", "call HeroGroupUI ButtonApplyCurrentHeroGroups",
			"screen", "call ArmyGroupUI ButtonHeroGroupOnClick", "call HeroGroupUI ButtonSaveHeroConfigToCurrentHeroGroups");

		Assert.Contains("buttonGrid/0/pressedLabel : \"主力\"", run);
		Assert.Contains("buttonGrid/1/pressedLabel : \"兵团2\"", run);
		Assert.Contains("table/1000/memberItemList0/heroNameLabel : \"大法尼章\"", run);
		Assert.Contains("pomelo request area.heroHandler.dispatchToSoldier {\"sid\":1,\"heros\":[1001]}", run);
		Assert.Contains("commonDlg/contentLabel : \"派遣成功\"", run);
		Assert.Contains("pomelo request area.heroHandler.setHeroGroup {\"index\":0,\"data\":{\"group\":[{\"sid\":1,\"hids\":[1001]}],\"gname\":\"主力\"}}", run);
		Assert.Contains("commonDlg/contentLabel : \"保存成功\"", Section(run, "last"));
	}

	/// <summary>
	/// An empty heroids in the dispatch reply means hero 1001 was not placed, and the result dialog
	/// names him instead of reporting plain success.
	/// </summary>
	[Fact]
	public void AGroupHeroTheServerDidNotPlaceIsNamed()
	{
		string replies = Replies(routes: """ "area.heroHandler.getHeroGroup": {"code": 200, "list": [{"lineid": 0, "data": {"gname": "主力", "group": [{"sid": 1, "hids": [1001]}]}}]},"""
			+ """ "area.heroHandler.dispatchToSoldier": {"code": 200, "armyid": 1, "heroids": [], "affectedBuilding": []}""");
		string run = Play(replies, Army, "call ArmyGroupUI ButtonHeroGroupOnClick", "call HeroGroupUI ButtonApplyCurrentHeroGroups");

		Assert.Contains("pomelo request area.heroHandler.dispatchToSoldier {\"sid\":1,\"heros\":[1001]}", run);
		Assert.Contains("commonDlg/contentLabel : \"派遣完成，但大法尼章未能派遣\"", Section(run, "last"));
	}

	/// <summary>
	/// The free draw's card is AnimationHelper#6, whose animation must finish before
	/// SummonResourceItem#6 can be clicked. Calling get_IsResultShowed logs "= True" before the
	/// result is confirmed. The ten souls then read 10/40 on the hero page.
	/// </summary>
	[Fact]
	public void AFreeAdvanceSummonGivesHeroSouls()
	{
		string run = Play(null, "call CityUI ButtonDiamondDrawOnClick", "screen", "call PortralUI AdvanceSummonOnClick", "frames 30",
			"call AnimationHelper#6 AnimationFinished", "frames 30", "call SummonResourceItem#6 ItemOnClick", "frames 30", "screen",
			"call SummonResourceItem#6 get_IsResultShowed", "call PortralUI ConfirmResultOnClick", Heroes, "call HeroUI ButtonOnClick_A", "call HeroItem HeroItemOnClick");

		Assert.Contains("PortralUIScene/nextFreeDrawTimeLabel : \"本次免费\"", run);
		Assert.Contains("pomelo request area.heroHandler.advanceSummon {\"isFree\":1}", run);
		Assert.Contains("advanceSummonItem/nameLabel : \"大法尼章之魂x10\"", run);
		Assert.Contains("= True", run);
		Assert.Contains("wrapContent/1/soulSummaryLabel : \"10/40\"", Section(run, "last"));
	}

	[Fact]
	public void AnExtremeSummonOpensSixCards()
	{
		// One AnimationFinished for each of the six cards, AnimationHelper#0 to #5, passed as a
		// single array that Play flattens.
		string[] cardsAppear = Enumerable.Range(0, 6).Select(i => "call AnimationHelper#" + i + " AnimationFinished").ToArray();
		string run = Play(null, "call CityUI ButtonDiamondDrawOnClick", "call PortralUI ExtremeSummonOnClick", "frames 90", cardsAppear,
			"frames 30", "call PortralUI OpenAllOnClick", "frames 60", "screen", "call PortralUI ConfirmResultOnClick",
			Heroes, "call HeroUI ButtonOnClick_A", "call HeroItem HeroItemOnClick");

		// extremeSummon sends an empty object. Once all cards are open, the hero page reads 35 of
		// the 40 souls.
		Assert.Contains("pomelo request area.heroHandler.extremeSummon {}", run);
		Assert.Contains("extremeSummonItemArray5/nameLabel : \"大法尼章之魂x10\"", run);
		Assert.Contains("wrapContent/1/soulSummaryLabel : \"35/40\"", Section(run, "last"));
	}

	/// <summary>
	/// Resource 9999 at 5 and a set lastFreeTime make the draw paid, with a countdown shown.
	/// Neither summon is sent: the shared ending "Summon {" matches both request names.
	/// </summary>
	[Fact]
	public void SummonsWithoutDiamondsAreRefused()
	{
		string run = Play(Replies(login => { SetResource(login, 9999, 5); login["draw"]["lastFreeTime"] = 1700000000000L; }),
			"call CityUI ButtonDiamondDrawOnClick", "call PortralUI AdvanceSummonOnClick", "screen", "call PortralUI ExtremeSummonOnClick");

		Assert.Contains("PortralUIScene/nextFreeDrawTimeLabel : \"距下次免费：0:00:", run);
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", Section(run, "last"));
		Assert.DoesNotContain("Summon {", run);
	}
}
