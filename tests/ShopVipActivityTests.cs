using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using Node = System.Text.Json.Nodes;

// The shops (market, medal shop, exclusive trader, secret shop), the recharge and gift-bag screens, the VIP screen
// and the activities, played from the city as a player would. Payment always stays unpaid: the recharge path is
// tested up to the payment SDK, which answers nothing.
public class ShopVipActivityTests
{
	// ---- helpers ----

	static readonly string StartReplies = FindStartReplies();

	static string FindStartReplies()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "stubs", "Pomelo", "start.json")))
				return Path.Combine(dir.FullName, "stubs", "Pomelo", "start.json");
		throw new FileNotFoundException("start.json");
	}

	// The start's login reply with some of its fields changed: { "player": { "vip": 1 }, "daily": {...} }.
	static Node.JsonObject Login(string changes)
	{
		var entry = Node.JsonNode.Parse(File.ReadAllText(StartReplies))["requests"]["connector.entryHandler.entry"].DeepClone().AsObject();
		foreach (var part in Node.JsonNode.Parse(changes).AsObject().ToList())
		{
			if (part.Value is Node.JsonObject fields && entry[part.Key] is Node.JsonObject target)
				foreach (var field in fields.ToList())
					target[field.Key] = field.Value?.DeepClone();
			else
				entry[part.Key] = part.Value?.DeepClone();
		}
		return entry;
	}

	// The test's replies: a changed login, some routes ("route": reply, ...) and the pushes.
	static string Replies(string login = null, string routes = "", string pushes = null)
	{
		var requests = Node.JsonNode.Parse("{" + routes + "}").AsObject();
		if (login != null)
			requests["connector.entryHandler.entry"] = Login(login);
		var replies = new Node.JsonObject { ["requests"] = requests };
		if (pushes != null)
			replies["pushes"] = Node.JsonNode.Parse(pushes);
		return replies.ToJsonString();
	}

	// Plays from the start into the city, then the lines; "-- name" marks a step (the launcher echoes it).
	static string[] Play(string replies, params string[] lines)
	{
		string run = Game.Play(replies, Game.IntoCity.Concat(lines).ToArray());
		Assert.DoesNotContain("Exception", run.Substring(run.IndexOf("HandleResourceSyncFinish", StringComparison.Ordinal)));
		return run.Split("? -- ");
	}

	static int Count(string text, string part)
	{
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	// ---- the market ----

	[Fact]
	public void TheMarketShowsItsWaresAndSellsOneForGold()
	{
		string[] steps = Play(null,
			"call CityUI ButtonMarketOnClick", "frames 10", "screen",
			"-- buy", "call MarketItem#0 ItemOnClick", "frames 2", "screen", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"call MarketItem#0 get_IsSold",
			"-- close", "call MarketUI BlackOnClick", "frames 5", "screen");

		Assert.Contains("pomelo request area.shopHandler.shopData {}", steps[0]);
		Assert.Contains("MarketUIScene/title : \"集市\"", steps[0]);
		Assert.Contains("MarketUIScene/itemList0/itemTitleNameLabel : \"小麦x100\"", steps[0]);
		Assert.Contains("MarketUIScene/itemList0/moneyNumberLabel : \"50\"", steps[0]);
		Assert.Contains("MarketUIScene/itemList0/moneyIconSprite : [resource_9998]", steps[0]);
		Assert.Contains("MarketUIScene/itemList4/itemTitleNameLabel : \"改名卡x1\"", steps[0]);
		Assert.Contains("MarketUIScene/remainingRefreshCountLabel : \"今日剩余刷新次数：1\"", steps[0]);

		Assert.Contains("commonDlg/contentLabel : \"确定购买吗？\n当前拥有200\"", steps[1]);
		Assert.Contains("pomelo request area.shopHandler.shopBuy {\"index\":1,\"id\":1002,\"num\":100}", steps[1]);
		Assert.Contains("MarketUIScene/girlHelperItem/tipLabel : \"多谢惠顾！\"", steps[1]);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"300\"\nUISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/icon : [resource_1003]", steps[1]);
		Assert.Contains("= True", steps[1]);

		Assert.DoesNotContain("MarketUIScene/", steps[2]);
	}

	[Fact]
	public void TheMarketSellsNothingThePlayerCannotPayForOrIsSoldOut()
	{
		string shop = """
			"area.shopHandler.shopData": {"code": 200, "shopTime": 1700000000000, "shop": [
				{"type": 1, "pos": 1, "rid": 1002, "num": 100, "currency": 9998, "price": 600, "canBuy": true, "isCut": false},
				{"type": 1, "pos": 2, "rid": 1003, "num": 100, "currency": 9998, "price": 600, "canBuy": true, "isCut": false},
				{"type": 1, "pos": 3, "rid": 1004, "num": 100, "currency": 9998, "price": 10, "canBuy": false, "isCut": false},
				{"type": 1, "pos": 4, "rid": 1005, "num": 100, "currency": 9998, "price": 10, "canBuy": true, "isCut": false},
				{"type": 3, "pos": 5, "rid": 1, "num": 1, "currency": 9999, "price": 20, "canBuy": true, "isCut": false},
				{"type": 1, "pos": 6, "rid": 2006, "num": 50, "currency": 9999, "price": 500, "canBuy": true, "isCut": false}]}
			""";
		string[] steps = Play(Replies(routes: shop),
			"call CityUI ButtonMarketOnClick", "frames 10",
			"call MarketItem#0 ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10",
			"-- gold spent", "call MarketItem#1 ItemOnClick", "frames 2", "screen",
			"-- sold out", "call AutoDialog YesButtonOnClick", "call MarketItem#2 ItemOnClick", "frames 2", "screen",
			"-- diamonds", "call MarketItem#5 ItemOnClick", "frames 2", "screen",
			"-- jump", "call AutoDialog YesButtonOnClick", "frames 5", "screen");

		Assert.Equal(1, Count(string.Concat(steps), "pomelo request area.shopHandler.shopBuy"));
		Assert.Contains("commonDlg/contentLabel : \"金币不足\"", steps[1]);
		Assert.DoesNotContain("commonDlg/", steps[2]);
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", steps[3]);
		Assert.Contains("commonDlg/yesButtonLabel : \"前往\"", steps[3]);
		Assert.Contains("RechargeUIScene/itemList0/moneyNumberLabel : \"￥6\"", steps[4]);
		Assert.DoesNotContain("MarketUIScene/", steps[4]);
	}

	[Fact]
	public void TheMarketRefreshesWhenSoldOutAndAsOftenAsTheVipLevelAllows()
	{
		string shop = """
			"area.shopHandler.shopData": {"code": 200, "shopTime": 1700000000000, "shop": [
				{"type": 1, "pos": 1, "rid": 1002, "num": 100, "currency": 9998, "price": 50, "canBuy": true, "isCut": false},
				{"type": 1, "pos": 2, "rid": 1003, "num": 100, "currency": 9998, "price": 50, "canBuy": false, "isCut": false},
				{"type": 1, "pos": 3, "rid": 1004, "num": 100, "currency": 9998, "price": 40, "canBuy": false, "isCut": false},
				{"type": 1, "pos": 4, "rid": 1005, "num": 100, "currency": 9998, "price": 60, "canBuy": false, "isCut": false},
				{"type": 3, "pos": 5, "rid": 1, "num": 1, "currency": 9999, "price": 20, "canBuy": false, "isCut": false},
				{"type": 1, "pos": 6, "rid": 2006, "num": 50, "currency": 9999, "price": 500, "canBuy": false, "isCut": false}]}
			""";
		string[] steps = Play(Replies(routes: shop),
			"call CityUI ButtonMarketOnClick", "frames 10",
			"-- last one", "call MarketItem#0 ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 30", "screen",
			"-- again", "call MarketUI RefreshButtonOnClick", "frames 10", "screen");

		Assert.Contains("pomelo request area.shopHandler.shopBuy {\"index\":1,\"id\":1002,\"num\":100}", steps[1]);
		Assert.Contains("pomelo request area.shopHandler.shopRefresh {}", steps[1]);
		Assert.Contains("MarketUIScene/itemList0/itemTitleNameLabel : \"木材x200\"", steps[1]);
		Assert.Contains("MarketUIScene/itemList4/itemTitleNameLabel : \"行军令x1\"", steps[1]);
		Assert.Contains("MarketUIScene/girlHelperItem/tipLabel : \"有打折的好货哦！\"", steps[1]);
		Assert.Contains("MarketUIScene/remainingRefreshCountLabel : \"今日剩余刷新次数：0\"", steps[1]);

		Assert.DoesNotContain("pomelo request", steps[2]);
		Assert.Contains("commonDlg/contentLabel : \"今日刷新次数已用完\"", steps[2]);
	}

	[Fact]
	public void TheMedalShopTradesMedalsAndLeadsBackToTheTournament()
	{
		string[] steps = Play(null,
			"call CityUI ButtonTournamentOnClick", "frames 10",
			"call TournamentUI MedalShopOnClick TournamentUI", "frames 10", "screen",
			"-- buy", "call MarketItem#6 ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"-- close", "call MarketUI BlackOnClick", "frames 5", "screen");

		Assert.Contains("pomelo request area.shopHandler.medalShopData {}", steps[0]);
		Assert.Contains("MarketUIScene/title : \"勋章商店\"", steps[0]);
		Assert.Contains("MarketUIScene/medalItemList0/itemTitleNameLabel : \"小麦x500\"", steps[0]);
		Assert.Contains("MarketUIScene/medalItemList0/moneyIconSprite : [resource_9996]", steps[0]);
		Assert.Contains("MarketUIScene/totalMedalLabel : \"100\"", steps[0]);

		Assert.Contains("pomelo request area.shopHandler.medalShopBuy {\"index\":1,\"id\":1002,\"num\":500}", steps[1]);
		Assert.Contains("MarketUIScene/totalMedalLabel : \"90\"", steps[1]);
		Assert.Contains("MarketUIScene/girlHelperItem/tipLabel : \"多谢惠顾！\"", steps[1]);

		Assert.DoesNotContain("MarketUIScene/", steps[2]);
		Assert.Contains("TournamentUIScene/", steps[2]);
	}

	// ---- the exclusive trader and the secret shop ----

	[Fact]
	public void TheExclusiveTraderSellsTheGoodsOfTheCityLevel()
	{
		string[] steps = Play(null,
			"call CityUI ButtonExclusiveShopOnClick", "frames 10", "screen",
			"-- buy", "call ExclusiveShopItem ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"-- close", "call ExclusiveShopUI CloseOnClick", "frames 5", "screen");

		Assert.Contains("ExclusiveShopUIScene/grid/ExclusiveShopItem(Clone)/titleLabel : \"小麦x100\"", steps[0]);
		Assert.Contains("ExclusiveShopUIScene/grid/ExclusiveShopItem(Clone)/costLabel : \"10\"", steps[0]);
		Assert.Contains("ExclusiveShopUIScene/remainingBuyCountLabel : \"今日剩余购买次数：10\"", steps[0]);

		Assert.Contains("pomelo request area.shopHandler.buyTraderItem {\"id\":1}", steps[1]);
		Assert.Contains("ExclusiveShopUIScene/remainingBuyCountLabel : \"今日剩余购买次数：9\"", steps[1]);
		Assert.Contains("ExclusiveShopUIScene/ladyHelperItem/tipLabel : \"客官慢走！\"", steps[1]);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"300\"", steps[1]);

		Assert.DoesNotContain("ExclusiveShopUIScene/", steps[2]);
	}

	[Fact]
	public void TheTradersDailyBuyCountRunsOutAndIsResetForDiamonds()
	{
		string[] steps = Play(Replies(login: """{"daily": {"nTraderBuy": 10}}"""),
			"call CityUI ButtonExclusiveShopOnClick", "frames 10", "screen",
			"-- buy", "call ExclusiveShopItem ItemOnClick", "frames 2", "screen",
			"-- reset", "call AutoDialog YesButtonOnClick", "frames 10", "screen");

		Assert.Contains("ExclusiveShopUIScene/remainingBuyCountLabel : \"今日剩余购买次数：0\"", steps[0]);
		Assert.DoesNotContain("buyTraderItem", string.Concat(steps));
		Assert.Contains("commonDlg/contentLabel : \"今日购买次数已用完，花费10元宝重置购买次数？\"", steps[1]);

		Assert.Contains("pomelo request area.shopHandler.resetTraderBuyCount {}", steps[2]);
		Assert.Contains("ExclusiveShopUIScene/remainingBuyCountLabel : \"今日剩余购买次数：10\"", steps[2]);
		Assert.Contains("ExclusiveShopUIScene/remainingRefreshCountLabel : \"今日已重置次数：1\"", steps[2]);
		Assert.Contains("ExclusiveShopUIScene/remainingRefreshCostLabel : \"20\"", steps[2]);
		Assert.Contains("ExclusiveShopUIScene/ladyHelperItem/tipLabel : \"又可以买了哦！\"", steps[2]);
	}

	[Fact]
	public void TheSecretShopOpensForAnHourAndSellsItsGoods()
	{
		string[] steps = Play(Replies(login: """{"player": {"mysticShopTime": 1699999940000}}"""),
			"screen",
			"-- open", "call CityUI ButtonSecretShopOnClick", "frames 5", "screen",
			"-- buy", "call SecretShopItem ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"-- close", "call SecretShopUI CloseOnClick", "frames 5", "screen");

		Assert.Contains("CityUIScene/secrectShopLeftTimeLabel : \"0天0小时5", steps[0]);
		Assert.Contains("SecretShopUIScene/leftTimeLabel : \"剩余时间：0:5", steps[1]);
		Assert.Contains("SecretShopUIScene/grid/SecretShopItem(Clone)/titleLabel : \"改名卡x1\"", steps[1]);
		Assert.Contains("SecretShopUIScene/grid/SecretShopItem(Clone)/costLabel : \"50\"", steps[1]);

		Assert.Contains("pomelo request area.shopHandler.buyMysticItem {\"id\":1}", steps[2]);
		Assert.Contains("SecretShopUIScene/leftBuyCountLabel : \"今日剩余购买次数：9\"", steps[2]);
		Assert.Contains("SecretShopUIScene/gayHelperItem/tipLabel : \"好眼光！\"", steps[2]);

		Assert.DoesNotContain("SecretShopUIScene/", steps[3]);
	}

	[Fact]
	public void RefusedSecretShopPurchasesAndResetsChangeNothing()
	{
		string[] steps = Play(Replies(routes: """
				"area.shopHandler.buyMysticItem": {"code": 500, "msg": "sold out"},
				"area.shopHandler.resetMysticBuyCount": {"code": 500, "msg": "not enough diamonds"}
				"""),
			"call CityUI ButtonSecretShopOnClick", "frames 5",
			"-- buy", "call SecretShopItem ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"-- reset", "call SecretShopUI ResetBuyCountOnCLick", "frames 2", "screen",
			"-- confirmed", "call AutoDialog YesButtonOnClick", "frames 10", "screen");

		Assert.Contains("pomelo request area.shopHandler.buyMysticItem {\"id\":1}", steps[1]);
		Assert.Contains("SecretShopUIScene/leftBuyCountLabel : \"今日剩余购买次数：10\"", steps[1]);
		Assert.DoesNotContain("好眼光！", steps[1]);

		Assert.Contains("commonDlg/contentLabel : \"购买次数尚未用完，确定要重置吗？\"", steps[2]);
		Assert.DoesNotContain("pomelo request", steps[2]);
		Assert.Contains("pomelo request area.shopHandler.resetMysticBuyCount {}", steps[3]);
		Assert.Contains("SecretShopUIScene/leftRefreshCountLabel : \"今日已重置次数：0\"", steps[3]);
		Assert.Contains("SecretShopUIScene/remainingRefreshCostLabel : \"10\"", steps[3]);
	}

	// ---- recharge and gift bags: the payment stays unpaid ----

	[Fact]
	public void ARechargeGoesToThePaymentAndStaysUnpaid()
	{
		string[] steps = Play(null,
			"call CityUI ButtonRechargeOnClick", "frames 10", "screen",
			"-- pay", "call RechargeItem#1 ItemOnClick", "frames 10", "screen",
			"-- close", "call RechargeUI BlackOnClick", "frames 5", "screen");

		Assert.Contains("RechargeUIScene/itemList0/itemTitleLabel : \"60元宝\"", steps[0]);
		Assert.Contains("RechargeUIScene/itemList0/moneyNumberLabel : \"￥6\"", steps[0]);
		Assert.Contains("RechargeUIScene/itemList1/itemTitleLabel : \"300元宝\"", steps[0]);
		Assert.Contains("RechargeUIScene/itemList1/rewardPrompt : \"额外赠送30元宝\"", steps[0]);
		Assert.Contains("RechargeUIScene/currentVipLabel : \"VIP0\"", steps[0]);
		Assert.Contains("RechargeUIScene/sliderValueLabel : \"0/100\"", steps[0]);

		Assert.Contains("pomelo request area.payHandler.payStart {\"price\":\"30\",\"payid\":1002,\"channel\":\"\"}", steps[1]);
		Assert.Contains("AndroidInterfaces.CallSdkPay : no payment SDK on LinuxPlayer, order 10001-1700000000000 stays unpaid", steps[1]);
		Assert.DoesNotContain("RechargeResultFinish", steps[1]);
		Assert.Contains("RechargeUIScene/currentVipLabel : \"VIP0\"", steps[1]);
		Assert.Contains("RechargeUIScene/sliderValueLabel : \"0/100\"", steps[1]);

		Assert.DoesNotContain("RechargeUIScene/", steps[2]);
	}

	[Fact]
	public void RechargeBonusesFollowFirstPayLimitedTimeAndVipLevel()
	{
		string[] steps = Play(Replies(login: """
				{"player": {"vip": 1, "vipExp": 100, "paidPayid": [{"payid": 1001}]}, "daily": {"tLimitTimeReward": 1700003600000}}
				"""),
			"call CityUI ButtonRechargeOnClick", "frames 10", "screen");

		Assert.Contains("RechargeUIScene/itemList0/rewardPrompt : \"额外赠送3元宝\"", steps[0]);
		Assert.Contains("RechargeUIScene/itemList1/rewardPrompt : \"额外赠送60元宝\"", steps[0]);
		Assert.Contains("RechargeUIScene/promptLabel : \"限时充值奖励剩余0天0小时5", steps[0]);
		Assert.Contains("RechargeUIScene/tipLabel1 : \"已达到最高VIP等级\"", steps[0]);
	}

	[Fact]
	public void TheGiftBagIsOfferedForPaymentAndItsLevelUpPageWaitsForTheCityLevel()
	{
		string[] steps = Play(null,
			"call CityUI ButtonGiftBagOnClick", "frames 10", "screen",
			"-- buy", "call GiftBagUI BuyOnClick", "frames 10", "screen",
			"-- level up reward", "call GiftBagUI BlackOnClick", "call CityUI ButtonLevelUpRewardOnClick", "frames 5",
			"call GiftBagUI ButtonLevelUpRewardOnClick", "frames 5", "screen");

		Assert.Contains("GiftBagUIScene/titleLabel : \"超值礼包\"", steps[0]);
		Assert.Contains("GiftBagUIScene/priceLabel : \"￥1\"", steps[0]);
		Assert.Contains("GiftBagUIScene/itemList/GiftBagItem(Clone)/nameLabel : \"金币\"\nUISystem/uiRoot/GiftBagUIScene/itemList/GiftBagItem(Clone)/numLabel : \"x500\"", steps[0]);
		Assert.Contains("GiftBagUIScene/itemList/GiftBagItem(Clone)/nameLabel : \"改名卡\"\nUISystem/uiRoot/GiftBagUIScene/itemList/GiftBagItem(Clone)/numLabel : \"x2\"", steps[0]);

		Assert.Contains("pomelo request area.payHandler.payStart {\"price\":\"1\",\"payid\":3001,\"channel\":\"\"}", steps[1]);
		Assert.Contains("stays unpaid", steps[1]);
		Assert.DoesNotContain("payGiftRecv", steps[1]);
		Assert.Contains("CityUIScene/giftBagButtonLabel : \"超值礼包\"", steps[1]);

		Assert.DoesNotContain("gainLevelUpReward", steps[2]);
		Assert.Contains("commonDlg/contentLabel : \"城邑达到3级可领取升级奖励\"", steps[2]);
	}

	[Fact]
	public void APaidGiftBagIsReceivedAndTheNextOneIsOffered()
	{
		string[] steps = Play(Replies(login: """{"player": {"payGiftIDs": [{"payid": 3001, "isrecv": 0}]}}"""),
			"call CityUI ButtonGiftBagOnClick", "frames 10", "screen",
			"-- receive", "call GiftBagUI BuyOnClick", "frames 10", "screen");

		Assert.Contains("GiftBagUIScene/gainLabel : \"领取\"", steps[0]);
		Assert.Contains("pomelo request area.payHandler.payGiftRecv {\"payid\":3001}", steps[1]);
		Assert.DoesNotContain("payStart", string.Concat(steps));
		Assert.Contains("commonDlg/contentLabel : \"礼包领取成功\"", steps[1]);
		Assert.DoesNotContain("GiftBagUIScene/", steps[1]);
		Assert.Contains("CityUIScene/giftBagButtonLabel : \"豪华礼包\"", steps[1]);
	}

	[Fact]
	public void TheMonthCardGivesItsDiamondsOncePerDay()
	{
		string[] steps = Play(Replies(login: """{"player": {"monthCardDays": 30}}"""),
			"call CityUI ButtonMonthCardOnClick", "frames 10", "screen",
			"-- receive", "call GiftBagUI BuyMonthCardOnClick", "frames 10", "screen",
			"-- again", "call CityUI ButtonMonthCardOnClick", "frames 10", "call GiftBagUI BuyMonthCardOnClick", "frames 10", "screen");

		Assert.Contains("GiftBagUIScene/titleLabelMonthCard : \"月卡\"", steps[0]);
		Assert.Contains("GiftBagUIScene/monthCardDaysLabel : \"剩余30天\"", steps[0]);
		Assert.Contains("GiftBagUIScene/gainLabelMonthCard : \"领取\"", steps[0]);

		Assert.Contains("pomelo request area.payHandler.monthCardRecv {}", steps[1]);
		Assert.Contains("commonDlg/contentLabel : \"领取了100元宝\"", steps[1]);
		Assert.DoesNotContain("GiftBagUIScene/", steps[1]);

		Assert.DoesNotContain("pomelo request", steps[2]);
		Assert.Contains("commonDlg/contentLabel : \"今日已领取\"", steps[2]);
	}

	// ---- VIP ----

	[Fact]
	public void AVipPlayerTakesTheGiftOfHisLevelOnce()
	{
		string[] steps = Play(Replies(login: """{"player": {"vip": 1, "vipExp": 100}}"""),
			"call CityUI ButtonRechargeOnClick", "frames 5", "call RechargeUI VipInfoOnClick", "frames 5", "screen",
			"-- gift", "call VipInfoItem ButtonRewardOnlick", "frames 10", "screen",
			"-- again", "call VipInfoItem ButtonRewardOnlick", "frames 10",
			"-- close", "call VipUI ButtonCloseOnClick", "frames 5", "screen");

		Assert.Contains("VipUIScene/currentVipLabel : \"VIP1\"", steps[0]);
		Assert.Contains("VipUIScene/sliderValueLabel : \"100/100\"", steps[0]);
		Assert.Contains("VipUIScene/tipLabel1 : \"已达到最高VIP等级\"", steps[0]);
		Assert.Contains("VipUIScene/grid/001/titleLabel : \"VIP1特权\"", steps[0]);
		Assert.Contains("每日可多刷新1次集市", steps[0]);
		Assert.Contains("VipUIScene/grid/001/rewardList0/iconRoot/CommonIconItem(Clone)/iconSprite : [resource_9999]", steps[0]);

		Assert.Contains("pomelo request area.playerHandler.gainVipGift {\"vip\":1}", steps[1]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"元宝\"\nUISystem/rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", steps[1]);
		Assert.DoesNotContain("pomelo request", steps[2]);
		Assert.DoesNotContain("VipUIScene/", steps[3]);
	}

	[Fact]
	public void AGiftAboveThePlayersVipLevelIsNotAskedFor()
	{
		string[] steps = Play(null,
			"call CityUI ButtonRechargeOnClick", "frames 5", "call RechargeUI VipInfoOnClick", "frames 5", "screen",
			"-- gift", "call VipInfoItem ButtonRewardOnlick", "frames 10",
			"-- recharge", "call VipUI ButtonGoRechargeOnClick", "frames 5", "screen");

		Assert.Contains("VipUIScene/currentVipLabel : \"VIP0\"", steps[0]);
		Assert.Contains("VipUIScene/nextVipLabel : \"VIP1\"", steps[0]);
		Assert.Contains("VipUIScene/tipLabel2 : \"100\"", steps[0]);
		Assert.DoesNotContain("pomelo request", steps[1]);
		Assert.DoesNotContain("VipUIScene/", steps[2]);
		Assert.Contains("RechargeUIScene/currentVipLabel : \"VIP0\"", steps[2]);
	}

	// ---- activities ----

	[Fact]
	public void TheLoginRewardOfTheFirstDayIsReceivedOnce()
	{
		string[] steps = Play(null,
			"call CityUI ButtonActivityOnClick", "frames 10", "screen",
			"-- receive", "call ActivityItem ButtonOnClick", "frames 10", "screen",
			"-- again", "call ActivityItem ButtonOnClick", "frames 10", "screen",
			"-- close", "call ActivityUI CloseOnClick", "frames 5", "screen");

		Assert.Contains("ActivityUIScene/activitySummaryGrid/ActivitySummaryItem(Clone)/nameLabel : \"每月签到\"", steps[0]);
		Assert.Contains("ActivityUIScene/titleLabel : \"开服登录\"", steps[0]);
		Assert.Contains("ActivityUIScene/loginRewardTable/ActivityItem(Clone)/titleLabel : \"开服第1天登录\"", steps[0]);

		Assert.Contains("pomelo request area.activityHandler.reward {\"actid\":10010001}", steps[1]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"金币\"\nUISystem/rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x100\"", steps[1]);

		Assert.DoesNotContain("pomelo request", steps[2]);
		Assert.Contains("commonDlg/contentLabel : \"登录天数不足\"", steps[2]);

		Assert.DoesNotContain("ActivityUIScene/", steps[3]);
	}

	[Fact]
	public void DailyJobsAreReceivedWhenDoneAsTheServerReportsTheirProgress()
	{
		string replies = Replies(
			routes: """
				"area.activityHandler.jobReward": [{"code": 200, "jobid": 1, "reward": {"type": [1], "id": [9998], "num": [100]}},
					{"code": 200, "jobid": 2, "reward": {"type": [2, 3], "id": [9999, 1], "num": [50, 1]}}]
				""",
			pushes: """[{"route": "onJobProgress", "after": "area.activityHandler.jobReward", "body": {"code": 200, "jobid": 2, "num": 3}}]""");
		string[] steps = Play(replies,
			"call CityUI ButtonActivityOnClick", "frames 10", "call ActivitySummaryItem#1 ItemOnClick", "frames 5", "screen",
			"-- unfinished", "call ActivityItem#2 ButtonOnClick", "frames 5", "screen",
			"-- done", "call ActivityItem#1 ButtonOnClick", "frames 10", "screen",
			"-- pushed", "call ActivityItem#2 ButtonOnClick", "frames 10", "screen",
			"-- box", "call ActivityUI DailyTaskBoxOnClick", "frames 10", "screen");

		Assert.Contains("ActivityUIScene/taskPromptLabel : \"完成1个任务可开启宝箱\"", steps[0]);
		Assert.Contains("ActivityUIScene/dailyTaskTable/ActivityItem(Clone)/titleLabel : \"巡城1次\"\nUISystem/uiRoot/ActivityUIScene/dailyTaskTable/ActivityItem(Clone)/progressLabel : \"1/1\"", steps[0]);
		Assert.Contains("ActivityUIScene/dailyTaskTable/ActivityItem(Clone)/titleLabel : \"击败山贼3次\"\nUISystem/uiRoot/ActivityUIScene/dailyTaskTable/ActivityItem(Clone)/progressLabel : \"0/3\"", steps[0]);

		Assert.DoesNotContain("pomelo request", steps[1]);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", steps[1]);

		Assert.Contains("pomelo request area.activityHandler.jobReward {\"jobid\":1}", steps[2]);
		Assert.Contains("pomelo push onJobProgress", steps[2]);
		Assert.Contains("ActivityItem(Clone)/titleLabel : \"击败山贼3次\"\nUISystem/uiRoot/ActivityUIScene/dailyTaskTable/ActivityItem(Clone)/progressLabel : \"3/3\"", steps[2]);

		Assert.Contains("pomelo request area.activityHandler.jobReward {\"jobid\":2}", steps[3]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", steps[3]);

		Assert.Contains("pomelo request area.activityHandler.jobBoxReward {}", steps[4]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x200\"", steps[4]);
		Assert.DoesNotContain("ActivityUIScene/boxRewardLabel", steps[4]);
	}

	[Fact]
	public void TheOnlineRewardIsReceivedOnceItsTimeIsUp()
	{
		string[] steps = Play(null,
			"call CityUI ButtonOnlineRewardOnClick", "frames 10", "screen",
			"-- receive", "call ActivityItem ButtonOnClick", "frames 10", "screen",
			"-- again", "call ActivityItem ButtonOnClick", "frames 10", "screen");

		Assert.Contains("ActivityUIScene/titleLabel : \"在线奖励\"", steps[0]);
		Assert.Contains("ActivityUIScene/onlineRewardTable/ActivityItem(Clone)/titleLabel : \"在线0天0小时5分\"", steps[0]);

		Assert.Contains("pomelo request area.activityHandler.onlineReward {}", steps[1]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x100\"", steps[1]);

		Assert.DoesNotContain("pomelo request", steps[2]);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", steps[2]);
	}

	[Fact]
	public void TheOnlineRewardWaitsForItsTime()
	{
		string[] steps = Play(Replies(login: """{"player": {"olRwTime": 1700000000000}}"""),
			"call CityUI ButtonOnlineRewardOnClick", "frames 10", "screen",
			"-- receive", "call ActivityItem ButtonOnClick", "frames 10", "screen");

		Assert.Contains("ActivityUIScene/onlineRewardTable/ActivityItem(Clone)/progressLabel : \"0天0小时4分\"", steps[0]);
		Assert.DoesNotContain("pomelo request", steps[1]);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", steps[1]);
	}

	[Fact]
	public void TheMonthCheckInIsOncePerDay()
	{
		string[] steps = Play(null,
			"call CityUI ButtonActivityOnClick", "frames 10", "call ActivitySummaryItem#10 ItemOnClick", "frames 5", "screen",
			"-- check in", "call ActivityItem#1 ButtonOnClick", "frames 10", "screen",
			"-- again", "call ActivityItem#1 ButtonOnClick", "frames 10", "screen");

		Assert.Contains("ActivityUIScene/titleLabel : \"每月签到\"", steps[0]);
		Assert.Contains("ActivityUIScene/monthCheckInTable/ActivityItem(Clone)/titleLabel : \"签到第1天\"", steps[0]);
		Assert.Contains("pomelo request area.activityHandler.monthCheckIn {}", steps[1]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x100\"", steps[1]);
		Assert.DoesNotContain("pomelo request", steps[2]);
		Assert.Contains("commonDlg/contentLabel : \"尚不能签到\"", steps[2]);
	}

	[Fact]
	public void TheGrowFundPaysOutOnlyOnceBoughtAndTheCityLevelReached()
	{
		string[] steps = Play(Replies(routes: """ "area.activityHandler.reward": {"code": 200, "actid": 10060001, "reward": {"type": [2], "id": [9999], "num": [50]}}"""),
			"call CityUI ButtonGrowingFundOnClick", "frames 10", "screen",
			"-- not bought", "call ActivityItem#2 ButtonOnClick", "frames 5", "screen",
			"-- buy", "call ActivityUI BuyGrowFundOnClick", "frames 10",
			"-- level not reached", "call ActivityItem#1 ButtonOnClick", "frames 5", "screen",
			"-- receive", "call ActivityItem#2 ButtonOnClick", "frames 10", "screen");

		Assert.Contains("ActivityUIScene/titleLabel : \"成长基金\"", steps[0]);
		Assert.Contains("ActivityUIScene/growFundTable/ActivityItem(Clone)/titleLabel : \"城邑达到2级\"\nUISystem/uiRoot/ActivityUIScene/growFundTable/ActivityItem(Clone)/progressLabel : \"1/2\"", steps[0]);
		Assert.Contains("ActivityUIScene/growFundTable/ActivityItem(Clone)/titleLabel : \"城邑达到1级\"\nUISystem/uiRoot/ActivityUIScene/growFundTable/ActivityItem(Clone)/progressLabel : \"1/1\"", steps[0]);

		Assert.DoesNotContain("pomelo request", steps[1]);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", steps[1]);
		Assert.Contains("pomelo request area.activityHandler.buyGrowFund {}", steps[2]);
		Assert.DoesNotContain("pomelo request", steps[3]);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", steps[3]);
		Assert.Contains("pomelo request area.activityHandler.reward {\"actid\":10060001}", steps[4]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", steps[4]);
	}

	[Fact]
	public void CityAndHeroLevelRewardsWaitForTheLevelsReached()
	{
		string[] steps = Play(Replies(login: """{"heros": [{"heroid": 1001, "herolv": 2, "star": 0, "armyid": 0, "bid": 0, "sForce": 0, "sLeader": 0, "sWisdom": 0, "busy": 0}]}""",
				routes: """ "area.activityHandler.reward": {"code": 200, "actid": 10070002, "reward": {"type": [2], "id": [9999], "num": [50]}}"""),
			"call CityUI ButtonActivityOnClick", "frames 10", "call ActivitySummaryItem#4 ItemOnClick", "frames 5", "screen",
			"-- city", "call ActivityItem#1 ButtonOnClick", "frames 10", "screen",
			"-- hero", "call ActivitySummaryItem#6 ItemOnClick", "frames 5", "screen", "call ActivityItem#3 ButtonOnClick", "frames 10", "screen",
			"-- hero level 5", "call ActivityItem#2 ButtonOnClick", "frames 10", "screen");

		Assert.Contains("ActivityUIScene/cityLevelUpRewardTable/ActivityItem(Clone)/titleLabel : \"城邑升为乡镇\"\nUISystem/uiRoot/ActivityUIScene/cityLevelUpRewardTable/ActivityItem(Clone)/progressLabel : \"1/2\"", steps[0]);
		Assert.DoesNotContain("pomelo request", steps[1]);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", steps[1]);

		Assert.Contains("ActivityUIScene/heroLevelUpRewardTable/ActivityItem(Clone)/titleLabel : \"[大法尼章] 达到5级\"\nUISystem/uiRoot/ActivityUIScene/heroLevelUpRewardTable/ActivityItem(Clone)/progressLabel : \"0/1\"", steps[2]);
		Assert.Contains("ActivityUIScene/heroLevelUpRewardTable/ActivityItem(Clone)/titleLabel : \"[大法尼章] 达到2级\"\nUISystem/uiRoot/ActivityUIScene/heroLevelUpRewardTable/ActivityItem(Clone)/progressLabel : \"1/1\"", steps[2]);
		Assert.Contains("pomelo request area.activityHandler.reward {\"actid\":10070002}", steps[2]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", steps[2]);

		Assert.DoesNotContain("pomelo request", steps[3]);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", steps[3]);
	}

	[Fact]
	public void ACdKeyIsExchangedForItsReward()
	{
		string[] steps = Play(null,
			"call CityUI ButtonActivityOnClick", "frames 10", "call ActivitySummaryItem#2 ItemOnClick", "frames 5", "screen",
			"-- exchange", "call ActivityUI CDKeyExchangeButtonOnClick", "frames 10", "screen");

		Assert.Contains("ActivityUIScene/titleLabel : \"兑换码\"", steps[0]);
		Assert.Contains("pomelo request area.playerHandler.cdkeyExchange {\"cdkey\":\"\"}", steps[1]);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"金币\"\nUISystem/rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x100\"", steps[1]);
	}

	[Fact]
	public void TheRechargeActivitiesShowTheRankingTheRewardAndTheTotals()
	{
		string[] steps = Play(null,
			"call CityUI ButtonHeroPayOnClick", "frames 10", "screen",
			"-- gain", "call RechargeActivityUI GainButtonOnClick", "frames 10", "screen",
			"-- nothing left", "call RechargeActivityUI GainButtonOnClick", "frames 10", "screen",
			"-- totals", "call CityUI ButtonOpPayOnClick", "frames 10", "screen",
			"-- close", "call RechargeActivity2UI CloseOnClick", "frames 5", "screen");

		Assert.Contains("pomelo request area.activityHandler.heroPayInfo {}", steps[0]);
		Assert.Contains("RechargeActivityUIScene/rechargeActivityNo1Label : \"第一名：大法尼章\"", steps[0]);
		Assert.Contains("RechargeActivityUIScene/rankItemList1/rankNameLabel : \"第2名 玩家三\"", steps[0]);
		Assert.Contains("RechargeActivityUIScene/totalRewardLabel : \"x120\"", steps[0]);
		Assert.Contains("RechargeActivityUIScene/gainOrRechargeLabel : \"领取\"", steps[0]);

		Assert.Contains("pomelo request area.activityHandler.heroPayReward {}", steps[1]);
		Assert.Contains("RechargeActivityUIScene/totalRewardLabel : \"x0\"", steps[1]);
		Assert.Contains("RechargeActivityUIScene/gainOrRechargeLabel : \"充值\"", steps[1]);

		Assert.DoesNotContain("pomelo request", steps[2]);
		Assert.Contains("RechargeUIScene/itemList0/moneyNumberLabel : \"￥6\"", steps[2]);

		Assert.Contains("pomelo request area.activityHandler.opTotalPay {}", steps[3]);
		Assert.Contains("RechargeActivity2UIScene/itemsTable/ActivityItem(Clone)/titleLabel : \"累计充值60元宝\"\nUISystem/uiRoot/RechargeActivity2UIScene/itemsTable/ActivityItem(Clone)/progressLabel : \"60/60\"", steps[3]);
		Assert.Contains("RechargeActivity2UIScene/itemsTable/ActivityItem(Clone)/progressLabel : \"60/300\"", steps[3]);

		Assert.DoesNotContain("RechargeActivity2UIScene/", steps[4]);
	}
}
