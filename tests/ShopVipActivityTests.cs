/*
 * Drives the game from its city screen through each shop, the recharge and gift-bag screens, the
 * VIP screen and the activity pages by replaying scripted calls and asserting on the resulting run
 * text. Each test builds server replies with Replies, either from the defaults or with the login
 * data and route answers changed. It hands them with a script of calls, frame waits and screen
 * dumps to Play. It then cuts the run into named sections at its "-- name" markers with Before,
 * Section and After. Every check is a substring match against the logged pomelo requests and
 * pushes or the dumped label values.
 */
using System;
using Xunit;
using static Game;

// The shops (market, medal shop, exclusive trader, secret shop), the recharge and gift-bag screens, the VIP screen
// and the activities, played from the city as a player would. Payment always stays unpaid: the recharge path is
// tested up to the payment SDK, which answers nothing.
public class ShopVipActivityTests
{
	// Plays from the city: nothing may throw once the game is in it.
	static string Play(string replies, params string[] lines)
	{
		// The run is the full text the scripted session produced: requests, pushes, call results
		// and screen dumps.
		string run = PlayInCity(replies, lines);
		// Only the text after the resource sync finishes is checked, so anything logged while
		// logging in is not covered. The run must contain that marker: if IndexOf returns -1,
		// Substring(-1) throws ArgumentOutOfRangeException and the test fails before any
		// assertion.
		Assert.DoesNotContain("Exception", run.Substring(run.IndexOf("HandleResourceSyncFinish", StringComparison.Ordinal)));
		return run;
	}

	// ---- the market ----

	[Fact]
	public void TheMarketShowsItsWaresAndSellsOneForGold()
	{
		// The script buys the first ware through the confirm dialog, then reads that slot's IsSold
		// property and closes the market. The "-- name" markers let the assertions below take each
		// step's text on its own.
		string run = Play(null,
			"call CityUI ButtonMarketOnClick", "frames 10", "screen",
			"-- buy", "call MarketItem#0 ItemOnClick", "frames 2", "screen", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"call MarketItem#0 get_IsSold",
			"-- close", "call MarketUI BlackOnClick", "frames 5", "screen");

		// Everything before the "-- buy" marker is the market as first opened from the default
		// replies.
		string opened = Before(run, "-- buy");
		// Opening the market asks the server for the shop data with an empty body.
		Assert.Contains("pomelo request area.shopHandler.shopData {}", opened);
		Assert.Contains("MarketUIScene/title : \"集市\"", opened);
		Assert.Contains("MarketUIScene/itemList0/itemTitleNameLabel : \"小麦x100\"", opened);
		Assert.Contains("MarketUIScene/itemList0/moneyNumberLabel : \"50\"", opened);
		// The icon sprite is dumped as a resource name built from the ware's currency id.
		Assert.Contains("MarketUIScene/itemList0/moneyIconSprite : [resource_9998]", opened);
		Assert.Contains("MarketUIScene/itemList4/itemTitleNameLabel : \"改名卡x1\"", opened);
		// With the default login the player has one refresh left for the day.
		Assert.Contains("MarketUIScene/remainingRefreshCountLabel : \"今日剩余刷新次数：1\"", opened);

		string buy = Section(run, "buy");
		// The confirm dialog shows how many of the ware the player already holds, here 200.
		Assert.Contains("commonDlg/contentLabel : \"确定购买吗？\n当前拥有200\"", buy);
		// The request carries the ware's 1-based position as index: slot MarketItem#0 is sent as
		// index 1, with the ware's resource id and amount.
		Assert.Contains("pomelo request area.shopHandler.shopBuy {\"index\":1,\"id\":1002,\"num\":100}", buy);
		Assert.Contains("MarketUIScene/girlHelperItem/tipLabel : \"多谢惠顾！\"", buy);
		// Both lines of the storehouse item must appear back to back. The count goes from the
		// dialog's 200 to 300 once the 100 bought are added.
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"300\"\nUISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/icon : [resource_1003]", buy);
		// "= True" is the logged result of the get_IsSold call made after the purchase.
		Assert.Contains("= True", buy);

		// Closing by the dark backdrop removes every market label from the later dumps.
		Assert.DoesNotContain("MarketUIScene/", Section(run, "close"));
	}

	[Fact]
	public void TheMarketSellsNothingThePlayerCannotPayForOrIsSoldOut()
	{
		// Ware 0 and ware 1 both cost 600 of the same currency. Ware 2 has canBuy false. Ware 5 is
		// priced in currency 9999, so each click below meets a different refusal.
		string shop = """
			"area.shopHandler.shopData": {"code": 200, "shopTime": 1700000000000, "shop": [
				{"type": 1, "pos": 1, "rid": 1002, "num": 100, "currency": 9998, "price": 600, "canBuy": true, "isCut": false},
				{"type": 1, "pos": 2, "rid": 1003, "num": 100, "currency": 9998, "price": 600, "canBuy": true, "isCut": false},
				{"type": 1, "pos": 3, "rid": 1004, "num": 100, "currency": 9998, "price": 10, "canBuy": false, "isCut": false},
				{"type": 1, "pos": 4, "rid": 1005, "num": 100, "currency": 9998, "price": 10, "canBuy": true, "isCut": false},
				{"type": 3, "pos": 5, "rid": 1, "num": 1, "currency": 9999, "price": 20, "canBuy": true, "isCut": false},
				{"type": 1, "pos": 6, "rid": 2006, "num": 50, "currency": 9999, "price": 500, "canBuy": true, "isCut": false}]}
			""";
		// Only the first ware is actually bought. The remaining clicks are each expected to stop
		// before any request is sent.
		string run = Play(Replies(routes: shop),
			"call CityUI ButtonMarketOnClick", "frames 10",
			"call MarketItem#0 ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10",
			"-- gold spent", "call MarketItem#1 ItemOnClick", "frames 2", "screen",
			"-- sold out", "call AutoDialog YesButtonOnClick", "call MarketItem#2 ItemOnClick", "frames 2", "screen",
			"-- diamonds", "call MarketItem#5 ItemOnClick", "frames 2", "screen",
			"-- jump", "call AutoDialog YesButtonOnClick", "frames 5", "screen");

		// Exactly one shopBuy request for the whole run: the first 600 purchase goes through, and
		// none of the later clicks reaches the server.
		Assert.Equal(1, Count(run, "pomelo request area.shopHandler.shopBuy"));
		// The second ware at the same price of 600 now gets the shortfall dialog instead of a
		// purchase.
		Assert.Contains("commonDlg/contentLabel : \"金币不足\"", Section(run, "gold spent"));
		// A ware with canBuy false opens no dialog at all. The YesButton call at the start of this
		// step only closes the previous dialog.
		Assert.DoesNotContain("commonDlg/", Section(run, "sold out"));
		string diamonds = Section(run, "diamonds");
		Assert.Contains("commonDlg/contentLabel : \"元宝不足\"", diamonds);
		// For the 9999-priced ware the shortfall dialog's yes button is relabelled, so confirming
		// it leads elsewhere instead of buying.
		Assert.Contains("commonDlg/yesButton/yesButtonLabel : \"前往\"", diamonds);
		string jump = Section(run, "jump");
		// Confirming that dialog opens the recharge screen, showing its first pack at ￥6, and the
		// market is gone from the dump.
		Assert.Contains("RechargeUIScene/itemList0/moneyNumberLabel : \"￥6\"", jump);
		Assert.DoesNotContain("MarketUIScene/", jump);
	}

	[Fact]
	public void TheMarketRefreshesWhenSoldOutAndAsOftenAsTheVipLevelAllows()
	{
		// Only ware 0 can still be bought. Buying it leaves the whole shop sold out, which is what
		// should set off the automatic refresh.
		string shop = """
			"area.shopHandler.shopData": {"code": 200, "shopTime": 1700000000000, "shop": [
				{"type": 1, "pos": 1, "rid": 1002, "num": 100, "currency": 9998, "price": 50, "canBuy": true, "isCut": false},
				{"type": 1, "pos": 2, "rid": 1003, "num": 100, "currency": 9998, "price": 50, "canBuy": false, "isCut": false},
				{"type": 1, "pos": 3, "rid": 1004, "num": 100, "currency": 9998, "price": 40, "canBuy": false, "isCut": false},
				{"type": 1, "pos": 4, "rid": 1005, "num": 100, "currency": 9998, "price": 60, "canBuy": false, "isCut": false},
				{"type": 3, "pos": 5, "rid": 1, "num": 1, "currency": 9999, "price": 20, "canBuy": false, "isCut": false},
				{"type": 1, "pos": 6, "rid": 2006, "num": 50, "currency": 9999, "price": 500, "canBuy": false, "isCut": false}]}
			""";
		// The 30 frames after the purchase give the automatic refresh request and its answer time
		// to arrive before the dump.
		string run = Play(Replies(routes: shop),
			"call CityUI ButtonMarketOnClick", "frames 10",
			"-- last one", "call MarketItem#0 ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 30", "screen",
			"-- again", "call MarketUI RefreshButtonOnClick", "frames 10", "screen");

		string lastOne = Section(run, "last one");
		// The purchase itself is the same index-1 request as in the first test.
		Assert.Contains("pomelo request area.shopHandler.shopBuy {\"index\":1,\"id\":1002,\"num\":100}", lastOne);
		// The client sends shopRefresh on its own after the last ware is sold, without the refresh
		// button being pressed.
		Assert.Contains("pomelo request area.shopHandler.shopRefresh {}", lastOne);
		// After the refresh the list shows the default refreshed wares, so slot 0 and slot 4
		// change title.
		Assert.Contains("MarketUIScene/itemList0/itemTitleNameLabel : \"木材x200\"", lastOne);
		Assert.Contains("MarketUIScene/itemList4/itemTitleNameLabel : \"行军令x1\"", lastOne);
		Assert.Contains("MarketUIScene/girlHelperItem/tipLabel : \"有打折的好货哦！\"", lastOne);
		// The automatic refresh used the player's single daily refresh at VIP0, dropping the
		// counter from 1 to 0.
		Assert.Contains("MarketUIScene/remainingRefreshCountLabel : \"今日剩余刷新次数：0\"", lastOne);

		string again = Section(run, "again");
		// With the count at zero the refresh button sends nothing and only shows the used-up
		// dialog.
		Assert.DoesNotContain("pomelo request", again);
		Assert.Contains("commonDlg/contentLabel : \"今日刷新次数已用完\"", again);
	}

	[Fact]
	public void TheMedalShopTradesMedalsAndLeadsBackToTheTournament()
	{
		// The medal shop is reached through the tournament screen and is closed the same way as
		// the market.
		string run = Play(null,
			"call CityUI ButtonTournamentOnClick", "frames 10",
			"call TournamentUI MedalShopOnClick TournamentUI", "frames 10", "screen",
			"-- buy", "call MarketItem#6 ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"-- close", "call MarketUI BlackOnClick", "frames 5", "screen");

		string opened = Before(run, "-- buy");
		// The medal shop loads its wares through its own route, not through shopData.
		Assert.Contains("pomelo request area.shopHandler.medalShopData {}", opened);
		Assert.Contains("MarketUIScene/title : \"勋章商店\"", opened);
		Assert.Contains("MarketUIScene/medalItemList0/itemTitleNameLabel : \"小麦x500\"", opened);
		// Medal wares show a different currency icon from the market's gold wares.
		Assert.Contains("MarketUIScene/medalItemList0/moneyIconSprite : [resource_9996]", opened);
		Assert.Contains("MarketUIScene/totalMedalLabel : \"100\"", opened);

		string buy = Section(run, "buy");
		Assert.Contains("pomelo request area.shopHandler.medalShopBuy {\"index\":1,\"id\":1002,\"num\":500}", buy);
		// The medal total drops from 100 to 90, so this ware costs 10 medals.
		Assert.Contains("MarketUIScene/totalMedalLabel : \"90\"", buy);
		Assert.Contains("MarketUIScene/girlHelperItem/tipLabel : \"多谢惠顾！\"", buy);

		string close = Section(run, "close");
		Assert.DoesNotContain("MarketUIScene/", close);
		// Closing the medal shop returns to the tournament screen that opened it, not to the city.
		Assert.Contains("TournamentUIScene/", close);
	}

	// ---- the exclusive trader and the secret shop ----

	[Fact]
	public void TheExclusiveTraderSellsTheGoodsOfTheCityLevel()
	{
		// The exclusive trader lists wares picked by the city level and counts daily purchases.
		string run = Play(null,
			"call CityUI ButtonExclusiveShopOnClick", "frames 10", "screen",
			"-- buy", "call ExclusiveShopItem ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"-- close", "call ExclusiveShopUI CloseOnClick", "frames 5", "screen");

		string opened = Before(run, "-- buy");
		Assert.Contains("ExclusiveShopUIScene/grid/ExclusiveShopItem(Clone)/titleLabel : \"小麦x100\"", opened);
		Assert.Contains("ExclusiveShopUIScene/grid/ExclusiveShopItem(Clone)/costLabel : \"10\"", opened);
		// Ten buys a day is the limit the default login shows.
		Assert.Contains("ExclusiveShopUIScene/remainingBuyCountLabel : \"今日剩余购买次数：10\"", opened);

		string buy = Section(run, "buy");
		// The trader request names the ware by id only, without index or amount.
		Assert.Contains("pomelo request area.shopHandler.buyTraderItem {\"id\":1}", buy);
		// A successful buy lowers the remaining daily count by one, from 10 to 9.
		Assert.Contains("ExclusiveShopUIScene/remainingBuyCountLabel : \"今日剩余购买次数：9\"", buy);
		Assert.Contains("ExclusiveShopUIScene/ladyHelperItem/tipLabel : \"客官慢走！\"", buy);
		// The bought wheat lands in the storehouse: 200 held plus 100 bought is 300.
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"300\"", buy);

		Assert.DoesNotContain("ExclusiveShopUIScene/", Section(run, "close"));
	}

	[Fact]
	public void TheTradersDailyBuyCountRunsOutAndIsResetForDiamonds()
	{
		// Setting the daily trader buy count to 10 uses up the whole day's limit before the screen
		// opens.
		string run = Play(Replies(login => login["daily"]["nTraderBuy"] = 10),
			"call CityUI ButtonExclusiveShopOnClick", "frames 10", "screen",
			"-- buy", "call ExclusiveShopItem ItemOnClick", "frames 2", "screen",
			"-- reset", "call AutoDialog YesButtonOnClick", "frames 10", "screen");

		// With 10 of 10 used, the label shows zero buys left.
		Assert.Contains("ExclusiveShopUIScene/remainingBuyCountLabel : \"今日剩余购买次数：0\"", Before(run, "-- buy"));
		// No buyTraderItem request appears anywhere in the run: with the limit reached, a click
		// only offers the paid reset.
		Assert.DoesNotContain("buyTraderItem", run);
		// The offer names the reset price of 10 diamonds.
		Assert.Contains("commonDlg/contentLabel : \"今日购买次数已用完，花费10元宝重置购买次数？\"", Section(run, "buy"));

		string reset = Section(run, "reset");
		Assert.Contains("pomelo request area.shopHandler.resetTraderBuyCount {}", reset);
		// After the reset the daily count is full again at 10.
		Assert.Contains("ExclusiveShopUIScene/remainingBuyCountLabel : \"今日剩余购买次数：10\"", reset);
		Assert.Contains("ExclusiveShopUIScene/remainingRefreshCountLabel : \"今日已重置次数：1\"", reset);
		// Having reset once, the next reset is quoted at 20, up from the 10 in the offer.
		Assert.Contains("ExclusiveShopUIScene/remainingRefreshCostLabel : \"20\"", reset);
		Assert.Contains("ExclusiveShopUIScene/ladyHelperItem/tipLabel : \"又可以买了哦！\"", reset);
	}

	[Fact]
	public void TheSecretShopOpensForAnHourAndSellsItsGoods()
	{
		// The secret shop counts from mysticShopTime. Putting it 60 seconds before 1700000000000
		// leaves most of an hour when the city screen is dumped.
		string run = Play(Replies(login => login["player"]["mysticShopTime"] = 1699999940000),
			"screen",
			"-- open", "call CityUI ButtonSecretShopOnClick", "frames 5", "screen",
			"-- buy", "call SecretShopItem ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"-- close", "call SecretShopUI CloseOnClick", "frames 5", "screen");

		// Only the prefix up to the first minute digit is checked, so the exact seconds elapsed do
		// not matter for a time in the fifties of minutes.
		Assert.Contains("CityUIScene/secrectShopLeftTimeLabel : \"0天0小时5", Before(run, "-- open"));
		string open = Section(run, "open");
		// The shop's own timer shows the same remaining time in a shorter hour:minute form.
		Assert.Contains("SecretShopUIScene/leftTimeLabel : \"剩余时间：0:5", open);
		Assert.Contains("SecretShopUIScene/grid/SecretShopItem(Clone)/titleLabel : \"改名卡x1\"", open);
		Assert.Contains("SecretShopUIScene/grid/SecretShopItem(Clone)/costLabel : \"50\"", open);

		string buy = Section(run, "buy");
		// Like the trader, the secret shop request carries only the ware id.
		Assert.Contains("pomelo request area.shopHandler.buyMysticItem {\"id\":1}", buy);
		// A secret shop purchase lowers its daily count from 10 to 9.
		Assert.Contains("SecretShopUIScene/leftBuyCountLabel : \"今日剩余购买次数：9\"", buy);
		Assert.Contains("SecretShopUIScene/gayHelperItem/tipLabel : \"好眼光！\"", buy);

		Assert.DoesNotContain("SecretShopUIScene/", Section(run, "close"));
	}

	[Fact]
	public void RefusedSecretShopPurchasesAndResetsChangeNothing()
	{
		// Both secret shop routes answer with code 500, so the purchase and the reset are refused
		// by the server.
		string run = Play(Replies(routes: """
				"area.shopHandler.buyMysticItem": {"code": 500, "msg": "sold out"},
				"area.shopHandler.resetMysticBuyCount": {"code": 500, "msg": "not enough diamonds"}
				"""),
			"call CityUI ButtonSecretShopOnClick", "frames 5",
			"-- buy", "call SecretShopItem ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen",
			"-- reset", "call SecretShopUI ResetBuyCountOnCLick", "frames 2", "screen",
			"-- confirmed", "call AutoDialog YesButtonOnClick", "frames 10", "screen");

		string buy = Section(run, "buy");
		Assert.Contains("pomelo request area.shopHandler.buyMysticItem {\"id\":1}", buy);
		// A refused purchase leaves the daily count at 10, and the thanks tip is not shown.
		Assert.Contains("SecretShopUIScene/leftBuyCountLabel : \"今日剩余购买次数：10\"", buy);
		Assert.DoesNotContain("好眼光！", buy);

		string reset = Section(run, "reset");
		// Resetting while buys are still left first asks for confirmation, and nothing is sent
		// until it is confirmed.
		Assert.Contains("commonDlg/contentLabel : \"购买次数尚未用完，确定要重置吗？\"", reset);
		Assert.DoesNotContain("pomelo request", reset);
		string confirmed = Section(run, "confirmed");
		Assert.Contains("pomelo request area.shopHandler.resetMysticBuyCount {}", confirmed);
		// After the refused reset, the reset counter stays at 0 and its price stays at 10.
		Assert.Contains("SecretShopUIScene/leftRefreshCountLabel : \"今日已重置次数：0\"", confirmed);
		Assert.Contains("SecretShopUIScene/remainingRefreshCostLabel : \"10\"", confirmed);
	}

	[Fact]
	public void TheExclusiveAndTheSecretShopEachSellASecondWare()
	{
		// Both replies are overridden so that buying the second ware of each shop returns a reward
		// of its own. The request ids, not the reward, are what the test checks.
		string run = Play(Replies(routes: """
				"area.shopHandler.buyTraderItem": {"code": 200, "reward": {"type": [3], "id": [1006], "num": [1]}, "leftDiamond": 80, "nTraderBuy": 1},
				"area.shopHandler.buyMysticItem": {"code": 200, "reward": {"type": [1], "id": [9997], "num": [500]}, "leftDiamond": 50, "nMysticBuy": 1}
				"""),
			"call CityUI ButtonExclusiveShopOnClick", "frames 10", "screen",
			"-- trader", "call ExclusiveShopItem#1 ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "call ExclusiveShopUI CloseOnClick", "frames 5",
			"call CityUI ButtonSecretShopOnClick", "frames 5", "screen",
			"-- secret", "call SecretShopItem#1 ItemOnClick", "frames 2", "call AutoDialog YesButtonOnClick", "frames 10", "screen");

		// The trader lists at least these two wares, so ExclusiveShopItem#1 exists.
		Assert.Contains("ExclusiveShopUIScene/grid/ExclusiveShopItem(Clone)/titleLabel : \"小麦x100\"", Before(run, "-- trader"));
		Assert.Contains("ExclusiveShopUIScene/grid/ExclusiveShopItem(Clone)/titleLabel : \"行军令x1\"", Before(run, "-- trader"));
		string trader = Section(run, "trader");
		// Slot #1 is sent as id 2, one more than the slot index.
		Assert.Contains("pomelo request area.shopHandler.buyTraderItem {\"id\":2}", trader);
		// The secret shop is opened and dumped inside the trader step, so its ware titles are
		// looked for in that section.
		Assert.Contains("SecretShopUIScene/grid/SecretShopItem(Clone)/titleLabel : \"改名卡x1\"", trader);
		Assert.Contains("SecretShopUIScene/grid/SecretShopItem(Clone)/titleLabel : \"勾玉x500\"", trader);
		string secret = Section(run, "secret");
		// The same index-to-id rule holds in the secret shop: slot #1 sends id 2.
		Assert.Contains("pomelo request area.shopHandler.buyMysticItem {\"id\":2}", secret);
		// One successful purchase brings the secret shop count from 10 to 9.
		Assert.Contains("SecretShopUIScene/leftBuyCountLabel : \"今日剩余购买次数：9\"", secret);
	}

	// ---- recharge and gift bags: the payment stays unpaid ----

	[Fact]
	public void ARechargeGoesToThePaymentAndStaysUnpaid()
	{
		// The recharge screen is opened, its second pack is chosen, and the screen is closed by
		// the dark backdrop.
		string run = Play(null,
			"call CityUI ButtonRechargeOnClick", "frames 10", "screen",
			"-- pay", "call RechargeItem#1 ItemOnClick", "frames 10", "screen",
			"-- close", "call RechargeUI BlackOnClick", "frames 5", "screen");

		string opened = Before(run, "-- pay");
		Assert.Contains("RechargeUIScene/itemList0/itemTitleLabel : \"60元宝\"", opened);
		Assert.Contains("RechargeUIScene/itemList0/moneyNumberLabel : \"￥6\"", opened);
		Assert.Contains("RechargeUIScene/itemList1/itemTitleLabel : \"300元宝\"", opened);
		// With the default login every pack still carries its first-purchase bonus, 30 on the 300
		// pack.
		Assert.Contains("RechargeUIScene/itemList1/rewardPrompt : \"额外赠送30元宝\"", opened);
		Assert.Contains("RechargeUIScene/currentVipLabel : \"VIP0\"", opened);
		// A VIP0 player with no experience shows 0 of the 100 needed for VIP1.
		Assert.Contains("RechargeUIScene/sliderValueLabel : \"0/100\"", opened);

		string pay = Section(run, "pay");
		// The second pack starts a payment with price "30", payid 1002 and an empty channel.
		Assert.Contains("pomelo request area.payHandler.payStart {\"price\":\"30\",\"payid\":1002,\"channel\":\"\"}", pay);
		// The payment call reaches the Android bridge, which finds no SDK on this platform and
		// leaves the order unpaid. The order id is formed from 10001 and the time 1700000000000.
		Assert.Contains("AndroidInterfaces.CallSdkPay : no payment SDK on LinuxPlayer, order 10001-1700000000000 stays unpaid", pay);
		// No recharge-result handler runs, so the VIP level and progress below stay unchanged.
		Assert.DoesNotContain("RechargeResultFinish", pay);
		Assert.Contains("RechargeUIScene/currentVipLabel : \"VIP0\"", pay);
		Assert.Contains("RechargeUIScene/sliderValueLabel : \"0/100\"", pay);

		Assert.DoesNotContain("RechargeUIScene/", Section(run, "close"));
	}

	[Fact]
	public void RechargeBonusesFollowFirstPayLimitedTimeAndVipLevel()
	{
		// The login is changed to a VIP1 player with 100 experience, who has already paid pack
		// 1001, with a limited-time reward ending at 1700003600000.
		string run = Play(Replies(login =>
			{
				login["player"]["vip"] = 1;
				login["player"]["vipExp"] = 100;
				login["player"]["paidPayid"] = Json("""[{"payid": 1001}]""");
				login["daily"]["tLimitTimeReward"] = 1700003600000;
			}),
			"call CityUI ButtonRechargeOnClick", "frames 10", "screen");

		// Pack 1001 was already paid, so its first-purchase bonus is gone and only the smaller
		// bonus of 3 is shown.
		Assert.Contains("RechargeUIScene/itemList0/rewardPrompt : \"额外赠送3元宝\"", run);
		// Pack 1002 is still unpaid, and its bonus shows as 60, twice the 30 in the default run.
		Assert.Contains("RechargeUIScene/itemList1/rewardPrompt : \"额外赠送60元宝\"", run);
		// The limited-time prompt ends about an hour after the session's clock, so only the prefix
		// up to the first minute digit is checked.
		Assert.Contains("RechargeUIScene/promptLabel : \"限时充值奖励剩余0天0小时5", run);
		// VIP1 at 100 of the 300 needed for VIP2 leaves 300 - 100 = 200 to go.
		Assert.Contains("RechargeUIScene/tipLabel2 : \"200\"", run);
	}

	[Fact]
	public void TheGiftBagIsOfferedForPaymentAndItsLevelUpPageWaitsForTheCityLevel()
	{
		// The gift bag's buy is tried, then the level-up reward page is opened from the city and
		// its own button pressed.
		string run = Play(null,
			"call CityUI ButtonGiftBagOnClick", "frames 10", "screen",
			"-- buy", "call GiftBagUI BuyOnClick", "frames 10", "screen",
			"-- level up reward", "call GiftBagUI BlackOnClick", "call CityUI ButtonLevelUpRewardOnClick", "frames 5",
			"call GiftBagUI ButtonLevelUpRewardOnClick", "frames 5", "screen");

		string opened = Before(run, "-- buy");
		Assert.Contains("GiftBagUIScene/titleLabel : \"超值礼包\"", opened);
		// The first bag is priced at ￥1, and its items are dumped as pairs of name and count
		// lines.
		Assert.Contains("GiftBagUIScene/priceLabel : \"￥1\"", opened);
		Assert.Contains("GiftBagUIScene/itemList/GiftBagItem(Clone)/nameLabel : \"金币\"\nUISystem/uiRoot/GiftBagUIScene/itemList/GiftBagItem(Clone)/numLabel : \"x500\"", opened);
		Assert.Contains("GiftBagUIScene/itemList/GiftBagItem(Clone)/nameLabel : \"改名卡\"\nUISystem/uiRoot/GiftBagUIScene/itemList/GiftBagItem(Clone)/numLabel : \"x2\"", opened);

		string buy = Section(run, "buy");
		// Buying the bag starts a payment with price "1" and payid 3001, which stays unpaid like a
		// recharge.
		Assert.Contains("pomelo request area.payHandler.payStart {\"price\":\"1\",\"payid\":3001,\"channel\":\"\"}", buy);
		Assert.Contains("stays unpaid", buy);
		// Since nothing was paid, the bag is never received, and the city button still offers the
		// same bag.
		Assert.DoesNotContain("payGiftRecv", buy);
		Assert.Contains("CityUIScene/giftBagButtonLabel : \"超值礼包\"", buy);

		string levelUpReward = Section(run, "level up reward");
		// At the default city level the level-up reward page refuses locally and sends no
		// gainLevelUpReward request.
		Assert.DoesNotContain("gainLevelUpReward", levelUpReward);
		// The refusal names city level 3 as the level needed.
		Assert.Contains("commonDlg/contentLabel : \"城邑达到3级可领取升级奖励\"", levelUpReward);
	}

	[Fact]
	public void APaidGiftBagIsReceivedAndTheNextOneIsOffered()
	{
		// A login listing bag 3001 as paid but not received (isrecv 0) turns the buy button into a
		// receive button.
		string run = Play(Replies(login => login["player"]["payGiftIDs"] = Json("""[{"payid": 3001, "isrecv": 0}]""")),
			"call CityUI ButtonGiftBagOnClick", "frames 10", "screen",
			"-- receive", "call GiftBagUI BuyOnClick", "frames 10", "screen");

		Assert.Contains("GiftBagUIScene/gainLabel : \"领取\"", Before(run, "-- receive"));
		string receive = Section(run, "receive");
		// Receiving sends payGiftRecv for that payid instead of starting a payment.
		Assert.Contains("pomelo request area.payHandler.payGiftRecv {\"payid\":3001}", receive);
		// No payStart appears anywhere in the run, so a paid bag is never charged again.
		Assert.DoesNotContain("payStart", run);
		Assert.Contains("commonDlg/contentLabel : \"礼包领取成功\"", receive);
		// After receiving, the gift-bag screen closes and the city button moves on to the next
		// bag.
		Assert.DoesNotContain("GiftBagUIScene/", receive);
		Assert.Contains("CityUIScene/giftBagButtonLabel : \"豪华礼包\"", receive);
	}

	[Fact]
	public void TheMonthCardGivesItsDiamondsOncePerDay()
	{
		// Thirty remaining month-card days make the card's receive button active.
		string run = Play(Replies(login => login["player"]["monthCardDays"] = 30),
			"call CityUI ButtonMonthCardOnClick", "frames 10", "screen",
			"-- receive", "call GiftBagUI BuyMonthCardOnClick", "frames 10", "screen",
			"-- again", "call CityUI ButtonMonthCardOnClick", "frames 10", "call GiftBagUI BuyMonthCardOnClick", "frames 10", "screen");

		string opened = Before(run, "-- receive");
		Assert.Contains("GiftBagUIScene/titleLabelMonthCard : \"月卡\"", opened);
		Assert.Contains("GiftBagUIScene/monthCardDaysLabel : \"剩余30天\"", opened);
		Assert.Contains("GiftBagUIScene/gainLabelMonthCard : \"领取\"", opened);

		string receive = Section(run, "receive");
		Assert.Contains("pomelo request area.payHandler.monthCardRecv {}", receive);
		// One day's card reward is 100 diamonds.
		Assert.Contains("commonDlg/contentLabel : \"领取了100元宝\"", receive);
		// Receiving closes the gift-bag screen, so the second attempt has to reopen it from the
		// city.
		Assert.DoesNotContain("GiftBagUIScene/", receive);

		string again = Section(run, "again");
		// The second claim on the same day sends nothing and only shows the already-received
		// dialog.
		Assert.DoesNotContain("pomelo request", again);
		Assert.Contains("commonDlg/contentLabel : \"今日已领取\"", again);
	}

	// ---- VIP ----

	[Fact]
	public void AVipPlayerTakesTheGiftOfHisLevelOnce()
	{
		// A VIP1 player with 100 experience opens the VIP screen from the recharge screen and
		// claims the level gift twice before closing.
		string run = Play(Replies(login => { login["player"]["vip"] = 1; login["player"]["vipExp"] = 100; }),
			"call CityUI ButtonRechargeOnClick", "frames 5", "call RechargeUI VipInfoOnClick", "frames 5", "screen",
			"-- gift", "call VipInfoItem ButtonRewardOnlick", "frames 10", "screen",
			"-- again", "call VipInfoItem ButtonRewardOnlick", "frames 10",
			"-- close", "call VipUI ButtonCloseOnClick", "frames 5", "screen");

		string opened = Before(run, "-- gift");
		Assert.Contains("VipUIScene/currentVipLabel : \"VIP1\"", opened);
		// The slider shows 100 of the 300 needed for VIP2, and tipLabel2 the 200 still missing.
		Assert.Contains("VipUIScene/sliderValueLabel : \"100/300\"", opened);
		Assert.Contains("VipUIScene/tipLabel2 : \"200\"", opened);
		// The page for VIP1 is the grid child named 001. Its privileges include one extra market
		// refresh.
		Assert.Contains("VipUIScene/grid/001/titleLabel : \"VIP1特权\"", opened);
		Assert.Contains("每日可多刷新1次集市", opened);
		Assert.Contains("VipUIScene/grid/001/rewardList0/iconRoot/CommonIconItem(Clone)/iconSprite : [resource_9999]", opened);

		string gift = Section(run, "gift");
		// The gift request names the VIP level whose gift is taken.
		Assert.Contains("pomelo request area.playerHandler.gainVipGift {\"vip\":1}", gift);
		// The reward dialog lists 50 of the first reward item shown on the page.
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"元宝\"\nUISystem/rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", gift);
		// A second click on the same gift sends nothing, so the gift is taken only once.
		Assert.DoesNotContain("pomelo request", Section(run, "again"));
		Assert.DoesNotContain("VipUIScene/", Section(run, "close"));
	}

	[Fact]
	public void AGiftAboveThePlayersVipLevelIsNotAskedFor()
	{
		// At VIP0 the page shown still holds a gift, but its level is above the player's.
		string run = Play(null,
			"call CityUI ButtonRechargeOnClick", "frames 5", "call RechargeUI VipInfoOnClick", "frames 5", "screen",
			"-- gift", "call VipInfoItem ButtonRewardOnlick", "frames 10",
			"-- recharge", "call VipUI ButtonGoRechargeOnClick", "frames 5", "screen");

		string opened = Before(run, "-- gift");
		Assert.Contains("VipUIScene/currentVipLabel : \"VIP0\"", opened);
		Assert.Contains("VipUIScene/nextVipLabel : \"VIP1\"", opened);
		// VIP0 with no experience needs 100 to reach VIP1.
		Assert.Contains("VipUIScene/tipLabel2 : \"100\"", opened);
		// Clicking a gift of a level not yet reached sends no request.
		Assert.DoesNotContain("pomelo request", Section(run, "gift"));
		string recharge = Section(run, "recharge");
		Assert.DoesNotContain("VipUIScene/", recharge);
		// The go-recharge button swaps the VIP screen for the recharge screen.
		Assert.Contains("RechargeUIScene/currentVipLabel : \"VIP0\"", recharge);
	}

	[Fact]
	public void TheVipArrowsPageTheLevels()
	{
		// Paging right from the default page and back again, reading the centred page after each
		// move.
		string run = Play(null, "call CityUI ButtonRechargeOnClick", "frames 5", "call RechargeUI VipInfoOnClick", "frames 5",
			"call VipUI ButtonRightOnClick", "call VipUI.centerOnChild get_centeredObject", "call VipUI ButtonLeftOnClick", "call VipUI.centerOnChild get_centeredObject");

		// One step right from VIP1 centres page 002.
		Assert.Contains("= 002 (GameObject)", run);
		// The left arrow then brings the centred page back to 001, looked for only after the 002
		// result.
		Assert.Contains("= 001 (GameObject)", After(run, "= 002 (GameObject)"));
	}

	[Fact]
	public void TheVipScreenOpensOnThePlayersLevel()
	{
		// the centred page, and the arrows' alpha: a shown arrow pulses down to 0.5, a hidden one stays at 0
		string Open(int vip, int vipExp) => Play(Replies(login => { login["player"]["vip"] = vip; login["player"]["vipExp"] = vipExp; }),
			"call CityUI ButtonRechargeOnClick", "frames 5", "call RechargeUI VipInfoOnClick", "frames 5", "call VipUI.centerOnChild get_centeredObject",
			"call VipUI.arrowIndicatorItem.arrowLeftSprite get_value", "call VipUI.arrowIndicatorItem.arrowRightSprite get_value");

		// At VIP2 the screen opens on page 002 with both arrows shown, pulsing at 0.5.
		Assert.Contains("= 002 (GameObject)\n= 0.5\n= 0.5\n", Open(2, 300));
		// At VIP8, the highest level, page 008 is centred and the right arrow stays at 0, since no
		// higher page exists.
		Assert.Contains("= 008 (GameObject)\n= 0.5\n= 0\n", Open(8, 20000));
	}

	[Fact]
	public void TheVipScreenHoldsAPageForEachLevelUpToTheHighest()
	{
		// A VIP8 player at 20000 experience has the highest level, and the last gift item on the
		// screen is clicked.
		string run = Play(Replies(login => { login["player"]["vip"] = 8; login["player"]["vipExp"] = 20000; }),
			"call CityUI ButtonRechargeOnClick", "frames 5", "call RechargeUI VipInfoOnClick", "frames 5", "screen",
			"-- gift", "call VipInfoItem#-1 ButtonRewardOnlick", "frames 10", "screen");

		string opened = Before(run, "-- gift");
		Assert.Contains("VipUIScene/currentVipLabel : \"VIP8\"", opened);
		// At the highest level the slider shows the experience over itself, 20000/20000.
		Assert.Contains("VipUIScene/sliderValueLabel : \"20000/20000\"", opened);
		Assert.Contains("VipUIScene/tipLabel1 : \"已达到最高VIP等级\"", opened);
		// The "00{vip}" name only holds for single-digit levels, which this loop of 1 to 8 keeps
		// to. For example, vip 3 checks VipUIScene/grid/003/titleLabel.
		for (int vip = 1; vip <= 8; vip++)
			Assert.Contains($"VipUIScene/grid/00{vip}/titleLabel : \"VIP{vip}特权\"", opened);
		// The highest page lists the secret shop as always open among its privileges.
		Assert.Contains("神秘商店常驻开放", opened);
		// The last gift item asks for the VIP8 gift.
		Assert.Contains("pomelo request area.playerHandler.gainVipGift {\"vip\":8}", Section(run, "gift"));
	}

	// ---- activities ----

	[Fact]
	public void TheLoginRewardOfTheFirstDayIsReceivedOnce()
	{
		// The activity screen opens on the server-opening login page. The day-1 reward is claimed
		// twice and the screen closed.
		string run = Play(null,
			"call CityUI ButtonActivityOnClick", "frames 10", "screen",
			"-- receive", "call ActivityItem ButtonOnClick", "frames 10", "screen",
			"-- again", "call ActivityItem ButtonOnClick", "frames 10", "screen",
			"-- close", "call ActivityUI CloseOnClick", "frames 5", "screen");

		string opened = Before(run, "-- receive");
		// The summary grid lists the other activities, among them the month check-in.
		Assert.Contains("ActivityUIScene/activitySummaryGrid/ActivitySummaryItem(Clone)/nameLabel : \"每月签到\"", opened);
		Assert.Contains("ActivityUIScene/titleLabel : \"开服登录\"", opened);
		Assert.Contains("ActivityUIScene/loginRewardRegion/loginRewardTable/ActivityItem(Clone)/titleLabel : \"开服第1天登录\"", opened);

		string receive = Section(run, "receive");
		// Claiming sends the activity id of the first login day.
		Assert.Contains("pomelo request area.activityHandler.reward {\"actid\":10010001}", receive);
		// The reward dialog shows 100 of the first reward.
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"金币\"\nUISystem/rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x100\"", receive);

		string again = Section(run, "again");
		Assert.DoesNotContain("pomelo request", again);
		// A second claim sends nothing: there are not enough login days for the next reward.
		Assert.Contains("commonDlg/contentLabel : \"登录天数不足\"", again);

		Assert.DoesNotContain("ActivityUIScene/", Section(run, "close"));
	}

	[Fact]
	public void DailyJobsAreReceivedWhenDoneAsTheServerReportsTheirProgress()
	{
		// Two jobReward answers are given for the two claims in order. A push for job 2 with
		// progress 3 is queued to follow the first jobReward.
		string replies = Replies(
			routes: """
				"area.activityHandler.jobReward": [{"code": 200, "jobid": 1, "reward": {"type": [1], "id": [9998], "num": [100]}},
					{"code": 200, "jobid": 2, "reward": {"type": [2, 3], "id": [9999, 1], "num": [50, 1]}}]
				""",
			pushes: """[{"route": "onJobProgress", "after": "area.activityHandler.jobReward", "body": {"code": 200, "jobid": 2, "num": 3}}]""");
		// ActivitySummaryItem#1 switches to the daily-task page. Job #1 is tried unfinished, job
		// #0 is claimed, the pushed job is claimed, and the box is opened.
		string run = Play(replies,
			"call CityUI ButtonActivityOnClick", "frames 10", "call ActivitySummaryItem#1 ItemOnClick", "frames 5", "screen",
			"-- unfinished", "call ActivityItem#1 ButtonOnClick", "frames 5", "screen",
			"-- done", "call ActivityItem#0 ButtonOnClick", "frames 10", "screen",
			"-- pushed", "call ActivityItem#1 ButtonOnClick", "frames 10", "screen",
			"-- box", "call ActivityUI DailyTaskBoxOnClick", "frames 10", "screen");

		string opened = Before(run, "-- unfinished");
		// One finished task is enough to open the daily box.
		Assert.Contains("ActivityUIScene/taskPromptLabel : \"完成1个任务可开启宝箱\"", opened);
		Assert.DoesNotContain("loginRewardTable", opened);
		// The patrol job is already done (1/1) at login, while the bandit job stands at 0/3.
		Assert.Contains("ActivityUIScene/activityPageDailyTask/dailyTaskTable/ActivityItem(Clone)/titleLabel : \"巡城1次\"\nUISystem/uiRoot/ActivityUIScene/activityPageDailyTask/dailyTaskTable/ActivityItem(Clone)/progressLabel : \"1/1\"", opened);
		Assert.Contains("ActivityUIScene/activityPageDailyTask/dailyTaskTable/ActivityItem(Clone)/titleLabel : \"击败山贼3次\"\nUISystem/uiRoot/ActivityUIScene/activityPageDailyTask/dailyTaskTable/ActivityItem(Clone)/progressLabel : \"0/3\"", opened);

		string unfinished = Section(run, "unfinished");
		// An unfinished job sends no request and shows the not-done dialog.
		Assert.DoesNotContain("pomelo request", unfinished);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", unfinished);

		string done = Section(run, "done");
		// Claiming job 1 sends its id. The queued push arrives right after and is logged as it is
		// handled.
		Assert.Contains("pomelo request area.activityHandler.jobReward {\"jobid\":1}", done);
		Assert.Contains("pomelo push onJobProgress", done);
		// The push sets job 2's progress to 3, so its label reads 3/3 without any further request.
		Assert.Contains("ActivityItem(Clone)/titleLabel : \"击败山贼3次\"\nUISystem/uiRoot/ActivityUIScene/activityPageDailyTask/dailyTaskTable/ActivityItem(Clone)/progressLabel : \"3/3\"", done);

		string pushed = Section(run, "pushed");
		// Once the push has completed it, job 2 can be claimed.
		Assert.Contains("pomelo request area.activityHandler.jobReward {\"jobid\":2}", pushed);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", pushed);
		// Its two reward entries fit in the reward dialog without the recycle part appearing.
		Assert.DoesNotContain("rewardDlg/recycle", pushed);

		string box = Section(run, "box");
		// With a task done, the box is opened through its own route with an empty body.
		Assert.Contains("pomelo request area.activityHandler.jobBoxReward {}", box);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x200\"", box);
		// Once the box is taken, its reward label is no longer shown.
		Assert.DoesNotContain("ActivityUIScene/boxRewardLabel", box);
	}

	[Fact]
	public void TheOnlineRewardIsReceivedOnceItsTimeIsUp()
	{
		// The online reward page is opened straight from the city, and its reward claimed twice.
		string run = Play(null,
			"call CityUI ButtonOnlineRewardOnClick", "frames 10", "screen",
			"-- receive", "call ActivityItem ButtonOnClick", "frames 10", "screen",
			"-- again", "call ActivityItem ButtonOnClick", "frames 10", "screen");

		string opened = Before(run, "-- receive");
		Assert.Contains("ActivityUIScene/titleLabel : \"在线奖励\"", opened);
		// The first online reward is due after 5 minutes online.
		Assert.Contains("ActivityUIScene/onlineRewardRegion/onlineRewardTable/ActivityItem(Clone)/titleLabel : \"在线0天0小时5分\"", opened);

		string receive = Section(run, "receive");
		// The claim sends onlineReward with an empty body, as the server keeps track of which
		// reward is next.
		Assert.Contains("pomelo request area.activityHandler.onlineReward {}", receive);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x100\"", receive);

		string again = Section(run, "again");
		Assert.DoesNotContain("pomelo request", again);
		// Right after a claim the next reward is not due, so the second click only shows the
		// not-done dialog.
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", again);
	}

	[Fact]
	public void TheOnlineRewardWaitsForItsTime()
	{
		// Setting olRwTime to 1700000000000 makes the first reward wait out its time from the
		// session's clock.
		string run = Play(Replies(login => login["player"]["olRwTime"] = 1700000000000),
			"call CityUI ButtonOnlineRewardOnClick", "frames 10", "screen",
			"-- receive", "call ActivityItem ButtonOnClick", "frames 10", "screen");

		// The row's progress shows 4 whole minutes still to wait.
		Assert.Contains("ActivityUIScene/onlineRewardRegion/onlineRewardTable/ActivityItem(Clone)/progressLabel : \"0天0小时4分\"", Before(run, "-- receive"));
		string receive = Section(run, "receive");
		// A click before that time sends nothing.
		Assert.DoesNotContain("pomelo request", receive);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", receive);
	}

	[Fact]
	public void TheMonthCheckInIsOncePerDay()
	{
		// ActivitySummaryItem#10 opens the month check-in page. The first day is checked in, then
		// the same slot is tried again.
		string run = Play(null,
			"call CityUI ButtonActivityOnClick", "frames 10", "call ActivitySummaryItem#10 ItemOnClick", "frames 5", "screen",
			"-- check in", "call ActivityItem#0 ButtonOnClick", "frames 10", "screen",
			"-- again", "call ActivityItem#0 ButtonOnClick", "frames 10", "screen");

		string opened = Before(run, "-- check in");
		Assert.Contains("ActivityUIScene/titleLabel : \"每月签到\"", opened);
		// A player with no check-ins is offered day 1.
		Assert.Contains("ActivityUIScene/monthCheckInRegion/monthCheckInTable/ActivityItem(Clone)/titleLabel : \"签到第1天\"", opened);
		string checkIn = Section(run, "check in");
		Assert.Contains("pomelo request area.activityHandler.monthCheckIn {}", checkIn);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x100\"", checkIn);
		string again = Section(run, "again");
		Assert.DoesNotContain("pomelo request", again);
		// A second check-in on the same day sends nothing, and the dialog says check-in is not yet
		// possible.
		Assert.Contains("commonDlg/contentLabel : \"尚不能签到\"", again);
	}

	[Fact]
	public void TheSecondDaysLoginRewardTheSecondOnlineRewardAndTheSecondCheckInAreReceived()
	{
		// The login marks the day-1 login reward as received and day 2 as open, records one month
		// check-in, and sets the last online reward to 1001.
		string run = Play(Replies(login =>
			{
				login["activity"]["status"] = Json("""[{"actid": 10010001, "isrecv": 1}, {"actid": 10010002, "isrecv": 0}]""");
				login["player"]["nMonthCheckin"] = 1;
				login["player"]["olRwID"] = 1001;
			}, """
				"area.activityHandler.reward": {"code": 200, "actid": 10010002, "reward": {"type": [2, 3], "id": [9999, 1], "num": [50, 1]}},
				"area.activityHandler.onlineReward": {"code": 200, "olRwTime": 1700000100000, "olRwID": 1002, "reward": {"type": [2, 3], "id": [9999, 1], "num": [50, 1]}}
				"""),
			"call CityUI ButtonActivityOnClick", "frames 10", "screen",
			"-- login", "call ActivityItem#1 ButtonOnClick", "frames 10",
			"-- check in", "call ActivitySummaryItem#10 ItemOnClick", "frames 5", "screen", "call ActivityItem#1 ButtonOnClick", "frames 10",
			"-- online", "call CityUI ButtonOnlineRewardOnClick", "frames 10", "screen", "call ActivityItem#1 ButtonOnClick", "frames 10", "screen");

		// The dump before any claim shows the day-2 login row.
		Assert.Contains("loginRewardTable/ActivityItem(Clone)/titleLabel : \"开服第2天登录\"", Before(run, "-- login"));
		Assert.Contains("pomelo request area.activityHandler.reward {\"actid\":10010002}", Section(run, "login"));
		string checkIn = Section(run, "check in");
		// One recorded check-in moves the offered day to day 2.
		Assert.Contains("monthCheckInTable/ActivityItem(Clone)/titleLabel : \"签到第2天\"", checkIn);
		Assert.Contains("pomelo request area.activityHandler.monthCheckIn {}", checkIn);
		string online = Section(run, "online");
		// After reward 1001, the next online reward is due at 10 minutes.
		Assert.Contains("onlineRewardTable/ActivityItem(Clone)/titleLabel : \"在线0天0小时10分\"", online);
		Assert.Contains("pomelo request area.activityHandler.onlineReward {}", online);
		// The online claim's reward dialog shows the item given in the overridden answer.
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"改名卡\"", online);
	}

	[Fact]
	public void TheGrowFundPaysOutOnlyOnceBoughtAndTheCityLevelReached()
	{
		// The reward route is overridden to answer for the grow fund's first-level item.
		string run = Play(Replies(routes: """ "area.activityHandler.reward": {"code": 200, "actid": 10060001, "reward": {"type": [2], "id": [9999], "num": [50]}}"""),
			"call CityUI ButtonGrowingFundOnClick", "frames 10", "screen",
			"-- not bought", "call ActivityItem#1 ButtonOnClick", "frames 5", "screen",
			"-- buy", "call ActivityUI BuyGrowFundOnClick", "frames 10",
			"-- level not reached", "call ActivityItem#0 ButtonOnClick", "frames 5", "screen",
			"-- receive", "call ActivityItem#1 ButtonOnClick", "frames 10", "screen");

		// The fund rows list city level 2 before level 1, so ActivityItem#0 is the level-2 row and
		// #1 the level-1 row.
		string opened = Before(run, "-- not bought");
		Assert.Contains("ActivityUIScene/titleLabel : \"成长基金\"", opened);
		// The city is at level 1: the level-2 row stands at 1/2 and the level-1 row is full at
		// 1/1.
		Assert.Contains("ActivityUIScene/activityPageGrowFund/growFundTable/ActivityItem(Clone)/titleLabel : \"城邑达到2级\"\nUISystem/uiRoot/ActivityUIScene/activityPageGrowFund/growFundTable/ActivityItem(Clone)/progressLabel : \"1/2\"", opened);
		Assert.Contains("ActivityUIScene/activityPageGrowFund/growFundTable/ActivityItem(Clone)/titleLabel : \"城邑达到1级\"\nUISystem/uiRoot/ActivityUIScene/activityPageGrowFund/growFundTable/ActivityItem(Clone)/progressLabel : \"1/1\"", opened);

		string notBought = Section(run, "not bought");
		// Before the fund is bought even a reached row refuses locally, with no request.
		Assert.DoesNotContain("pomelo request", notBought);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", notBought);
		// Buying the fund sends buyGrowFund with an empty body, and its dump is not taken.
		Assert.Contains("pomelo request area.activityHandler.buyGrowFund {}", Section(run, "buy"));
		string levelNotReached = Section(run, "level not reached");
		// After buying, the level-2 row still refuses, since the city is only at level 1.
		Assert.DoesNotContain("pomelo request", levelNotReached);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", levelNotReached);
		string receive = Section(run, "receive");
		// The reached level-1 row now pays out, sending its activity id.
		Assert.Contains("pomelo request area.activityHandler.reward {\"actid\":10060001}", receive);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", receive);
	}

	[Fact]
	public void CityAndHeroLevelRewardsWaitForTheLevelsReached()
	{
		// One hero at level 2 is given in the login, and the reward route answers for the hero
		// reward 10070002.
		string run = Play(Replies(login => login["heros"] = Json("""[{"heroid": 1001, "herolv": 2, "star": 0, "armyid": 0, "bid": 0, "sForce": 0, "sLeader": 0, "sWisdom": 0, "busy": 0}]"""),
				routes: """ "area.activityHandler.reward": {"code": 200, "actid": 10070002, "reward": {"type": [2], "id": [9999], "num": [50]}}"""),
			"call CityUI ButtonActivityOnClick", "frames 10", "call ActivitySummaryItem#4 ItemOnClick", "frames 5", "screen",
			"-- city", "call ActivityItem#0 ButtonOnClick", "frames 10", "screen",
			"-- hero", "call ActivitySummaryItem#6 ItemOnClick", "frames 5", "screen", "call ActivityItem#1 ButtonOnClick", "frames 10", "screen",
			"-- hero level 5", "call ActivityItem#0 ButtonOnClick", "frames 10", "screen");

		// The first city reward needs level 2 while the city stands at 1, so its row shows 1/2.
		Assert.Contains("ActivityUIScene/cityLevelUpRewardRegion/cityLevelUpRewardTable/ActivityItem(Clone)/titleLabel : \"城邑升为乡镇\"\nUISystem/uiRoot/ActivityUIScene/cityLevelUpRewardRegion/cityLevelUpRewardTable/ActivityItem(Clone)/progressLabel : \"1/2\"", Before(run, "-- city"));
		string city = Section(run, "city");
		Assert.DoesNotContain("pomelo request", city);
		// That unreached city reward refuses with no request.
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", city);

		string hero = Section(run, "hero");
		// The hero rows list level 5 first. With the hero at level 2 it shows 0/1, while the
		// level-2 row is full at 1/1.
		Assert.Contains("ActivityUIScene/heroLevelUpRewardRegion/heroLevelUpRewardTable/ActivityItem(Clone)/titleLabel : \"[大法尼章] 达到5级\"\nUISystem/uiRoot/ActivityUIScene/heroLevelUpRewardRegion/heroLevelUpRewardTable/ActivityItem(Clone)/progressLabel : \"0/1\"", hero);
		Assert.Contains("ActivityUIScene/heroLevelUpRewardRegion/heroLevelUpRewardTable/ActivityItem(Clone)/titleLabel : \"[大法尼章] 达到2级\"\nUISystem/uiRoot/ActivityUIScene/heroLevelUpRewardRegion/heroLevelUpRewardTable/ActivityItem(Clone)/progressLabel : \"1/1\"", hero);
		// ActivityItem#1, the level-2 row, sends the hero reward's activity id.
		Assert.Contains("pomelo request area.activityHandler.reward {\"actid\":10070002}", hero);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", hero);

		string heroLevel5 = Section(run, "hero level 5");
		// The level-5 row refuses locally with no request.
		Assert.DoesNotContain("pomelo request", heroLevel5);
		Assert.Contains("commonDlg/contentLabel : \"尚未完成\"", heroLevel5);
	}

	[Fact]
	public void ACdKeyIsExchangedForItsReward()
	{
		// ActivitySummaryItem#2 opens the exchange-code page. The code is typed by setting the
		// input's value before the exchange button is pressed.
		string run = Play(null,
			"call CityUI ButtonActivityOnClick", "frames 10", "call ActivitySummaryItem#2 ItemOnClick", "frames 5", "screen",
			"-- exchange", "call ActivityUI.exchangeInput set_value SG2024", "call ActivityUI CDKeyExchangeButtonOnClick", "frames 10", "screen");

		Assert.Contains("ActivityUIScene/titleLabel : \"兑换码\"", Before(run, "-- exchange"));
		string exchange = Section(run, "exchange");
		// The typed code is sent as is, in the cdkey field of cdkeyExchange.
		Assert.Contains("pomelo request area.playerHandler.cdkeyExchange {\"cdkey\":\"SG2024\"}", exchange);
		Assert.Contains("rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"金币\"\nUISystem/rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x100\"", exchange);
	}

	[Fact]
	public void TheRechargeActivitiesShowTheRankingTheRewardAndTheTotals()
	{
		// The hero-pay ranking is opened from the city and its reward claimed twice. The total-pay
		// activity is then opened and closed.
		string run = Play(null,
			"call CityUI ButtonHeroPayOnClick", "frames 10", "screen",
			"-- gain", "call RechargeActivityUI GainButtonOnClick", "frames 10", "screen",
			"-- nothing left", "call RechargeActivityUI GainButtonOnClick", "frames 10", "screen",
			"-- totals", "call CityUI ButtonOpPayOnClick", "frames 10", "screen",
			"-- close", "call RechargeActivity2UI CloseOnClick", "frames 5", "screen");

		string opened = Before(run, "-- gain");
		// Opening the ranking loads heroPayInfo with an empty body.
		Assert.Contains("pomelo request area.activityHandler.heroPayInfo {}", opened);
		Assert.Contains("RechargeActivityUIScene/rechargeActivityNo1Label : \"第一名：大法尼章\"", opened);
		Assert.Contains("RechargeActivityUIScene/rankItemList1/rankNameLabel : \"第2名 玩家三\"", opened);
		// 120 is waiting to be claimed, so the button reads as a claim.
		Assert.Contains("RechargeActivityUIScene/totalRewardLabel : \"x120\"", opened);
		Assert.Contains("RechargeActivityUIScene/gainOrRechargeLabel : \"领取\"", opened);

		string gain = Section(run, "gain");
		Assert.Contains("pomelo request area.activityHandler.heroPayReward {}", gain);
		// Claiming sends heroPayReward, after which the total drops to 0 and the button turns into
		// a recharge button.
		Assert.Contains("RechargeActivityUIScene/totalRewardLabel : \"x0\"", gain);
		Assert.Contains("RechargeActivityUIScene/gainOrRechargeLabel : \"充值\"", gain);

		string nothingLeft = Section(run, "nothing left");
		// With nothing left, the same button sends no request and opens the recharge screen.
		Assert.DoesNotContain("pomelo request", nothingLeft);
		Assert.Contains("RechargeUIScene/itemList0/moneyNumberLabel : \"￥6\"", nothingLeft);

		string totals = Section(run, "totals");
		// The total-pay activity loads opTotalPay and lists its thresholds with the player's total
		// paid, 0 so far.
		Assert.Contains("pomelo request area.activityHandler.opTotalPay {}", totals);
		Assert.Contains("RechargeActivity2UIScene/itemsTable/ActivityItem(Clone)/titleLabel : \"累计充值60元宝\"\nUISystem/uiRoot/RechargeActivity2UIScene/itemsTable/ActivityItem(Clone)/progressLabel : \"0/60\"", totals);
		// Each threshold row has its own progress label, here 0/300 for the 300 tier.
		Assert.Contains("RechargeActivity2UIScene/itemsTable/ActivityItem(Clone)/progressLabel : \"0/300\"", totals);

		// Closing the total-pay screen removes its labels from the final dump.
		Assert.DoesNotContain("RechargeActivity2UIScene/", Section(run, "close"));
	}
}
