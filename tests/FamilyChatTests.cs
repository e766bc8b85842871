/*
 * Drives the family and world chat screens through scripted play in the city and checks the
 * printed run. Each test builds the start's login and server replies with Replies, plays named
 * steps of commands and frames with PlayInCity, then reads each step's section of the print for
 * request lines, push lines and widget label lines. Replies take a login editor such as Level2 or
 * InFamily, extra route replies written as JSON fragments, and pushes that fire after a named
 * request. A route given an array of replies answers its successive requests in turn. Commands
 * call handlers by component name, with #-1 and #-2 picking the newer and older of the instances,
 * and set input values before the handler that reads them. Assertions are substring matches, so a
 * label's path, quoting and exact text all matter.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Game;

// The family screen (joining, creating, checking in, the shop, money packets, appointments, family chat, family
// teams, leaving) and the world chat screen (world and private chat, the blacklist), played from the launcher.
public class FamilyChatTests
{
	/// <summary>
	/// Path prefix of every family screen widget line; tests append the child path and compare it
	/// with the printed value after " : ".
	/// </summary>
	const string Family = "UISystem/familyUI/";
	/// <summary>
	/// Path prefix of the world chat screen's widgets, shared by the world, private and blacklist
	/// tests.
	/// </summary>
	const string Chat = "UISystem/uiRoot/WorldChatUIScene/";

	// The widget lines of a screen print, without the game's log.
	static string Widgets(string run)
	{
		// Keeps only lines that begin with a widget root. Text that shows up only in the game's
		// log, such as "pomelo request …" lines, then can neither satisfy nor break a widget
		// check.
		return string.Join("\n", run.Split('\n').Where(l => l.StartsWith("UISystem/") || l.StartsWith("GameManager/")));
	}

	// The player at city level 2, where the family opens, and in the start's family 501.
	static void Level2(JsonObject login) => login["player"]["cityLevel"] = 2;
	/// <summary>
	/// InFamily also applies Level2, since the family stays closed below city level 2.
	/// </summary>
	static void InFamily(JsonObject login) { Level2(login); login["player"]["teamid"] = 501; }
	/// <summary>
	/// Opens the family screen from the city. Without a family it shows the list; with a teamid it
	/// shows the member's page.
	/// </summary>
	const string OpenFamily = "call CityUI ButtonFamilyOnClick";

	// A family where the player is the chief and 关羽 a member.
	const string ChiefOfFamily = """
		"area.familyHandler.getInfo": {"code": 200, "info": {"teamid": 501, "lv": 1, "activeness": 30, "name": "桃园", "icon": 1, "outline": 101,
		  "highRank": 0, "iconStr": "", "enterType": 0, "minlv": 1, "userNum": 2, "slogan": "同心协力", "bulletin": ""},
		  "member": [{"uid": 10001, "nick": "玩家一", "role": 3, "cityLevel": 2, "headIcon": 1001, "loginTime": 0},
		             {"uid": 10003, "nick": "关羽", "role": 1, "cityLevel": 2, "headIcon": 1001, "loginTime": 0}], "chat": []},
		"area.playerHandler.getPlayerInfo": {"code": 200, "uid": 10003, "houseLevel": 1, "rank": [],
		  "player": {"nick": "关羽", "cityLevel": 2, "headIcon": 1001, "cityNO": 101, "vip": 0, "subNum": 0, "teamid": 501, "teamName": "桃园", "role": 1}}
		""";

	// 张飞 of the world chat, whose head a player clicks.
	const string ZhangFei = """
		"area.playerHandler.getPlayerInfo": {"code": 200, "uid": 10004, "houseLevel": 1, "rank": [],
		  "player": {"nick": "张飞", "cityLevel": 2, "headIcon": 1001, "cityNO": 101, "vip": 0, "subNum": 0, "teamid": 502, "teamName": "赤壁"}}
		""";

	[Fact]
	public void APlayerJoinsAFamilyFromTheListAndSeesItsMembersAndChat()
	{
		// Level2 leaves the player without a family, so opening shows the list. #-2 picks the
		// older list item, whose join is allowed at level 2; the newer one is refused in the
		// refusal test.
		string run = PlayInCity(Replies(Level2),
			Step("list", OpenFamily, "frames 5"),
			Step("join", "call UIEventTrigger#-2 OnClick", "call FamilyUI ButtonJoinFamilyOnClick", "frames 5"),
			Step("close", "call FamilyUI BlackOnClick", "frames 2"));
		string list = Section(run, "list");
		Assert.Contains("pomelo request area.familyHandler.searchAll {}", list);
		Assert.Contains(Family + "familyListObject/familyItemTable/FamilyItem(Clone)/nameLabel : \"1级  桃园\"", list);
		Assert.Contains(Family + "familyListObject/familyItemTable/FamilyItem(Clone)/requireCityLevelLabel : \"城池5级以上可加入\"", list);

		// Joining sends the chosen item's family id 501, then rereads the family and shows the
		// member's page.
		string joined = Section(run, "join");
		Assert.Contains("pomelo request area.familyHandler.join {\"teamid\":501}", joined);
		// Right after joining, the family is read with chatTime -1. Later reads in the family chat
		// test carry a message time instead.
		Assert.Contains("pomelo request area.familyHandler.getInfo {\"chatTime\":-1}", joined);
		Assert.Contains("UISystem/commonDlg/contentLabel : \"成功加入家族\"", joined);
		Assert.Contains(Family + "inFamilyContent/inFamilyContentTitleLabel : \"1级  桃园\"", joined);
		// The count is userNum over the level's cap: 20 at level 1. The level-2 and level-3 tests
		// show 25 and 30.
		Assert.Contains(Family + "inFamilyContent/familyMemberCountLabel : \"成员 2/20\"", joined);
		Assert.Contains(Family + "inFamilyContent/familyMemberItemTable/0/memberNameLabel : \"刘备\"", joined);
		Assert.Contains(Family + "inFamilyContent/familyMemberItemTable/0/roleLabel : \"族长\"", joined);
		Assert.Contains(Family + "inFamilyContent/dismissLabel : \"退出家族\"", joined);
		Assert.Contains("/CommonChatItem(Clone)/wordsLabel : \"欢迎新成员\"", joined);
		// Closing with BlackOnClick must leave no family widget in the close step's print.
		Assert.DoesNotContain(Family, Section(run, "close"));
	}

	[Fact]
	public void APlayerCreatesAFamilyAndBecomesItsChief()
	{
		// Resource 9999 is set to 600, above the x500 the create page shows. Without it, the
		// refusal test gets 元宝不足 and no create request.
		string run = PlayInCity(Replies(login => { Level2(login); SetResource(login, 9999, 600); }, """
			"area.familyHandler.getInfo": {"code": 200, "info": {"teamid": 503, "lv": 1, "activeness": 0, "name": "蜀汉", "icon": 0, "outline": 0,
			  "highRank": 0, "iconStr": "", "enterType": 0, "minlv": 1, "userNum": 1, "slogan": "", "bulletin": ""},
			  "member": [{"uid": 10001, "nick": "玩家一", "role": 3, "cityLevel": 2, "headIcon": 1001, "loginTime": 0}], "chat": []}
			"""),
			Step("create", OpenFamily, "frames 5", "call FamilyUI ButtonCreateFamilyOnClick"),
			Step("created", "call FamilyUI.familyNameInput set_value 蜀汉", "call FamilyUI ButtonConfirmCreateFamilyOnClick", "frames 5"));
		Assert.Contains(Family + "createFamilyTipLabel : \"x500\"", Section(run, "create"));
		string created = Section(run, "created");
		// Creating sends the typed name with icon 0, and the client also sends changeIcon with
		// empty art. The reply's family 503 then fills the page with the player as chief.
		Assert.Contains("pomelo request area.familyHandler.create {\"icon\":0,\"name\":\"蜀汉\"}", created);
		Assert.Contains("pomelo request area.familyHandler.changeIcon {\"icon\":0,\"outline\":0,\"iconStr\":\"\"}", created);
		Assert.Contains("UISystem/commonDlg/contentLabel : \"家族创建成功\"", created);
		Assert.Contains(Family + "inFamilyContent/familyIDLabel : \"家族ID\n503\"", created);
		Assert.Contains(Family + "inFamilyContent/familyMemberItemTable/0/roleLabel : \"族长\"", created);
		// The chief's button reads 解散家族, where a plain member's reads 退出家族, as the join test
		// shows.
		Assert.Contains(Family + "inFamilyContent/dismissLabel : \"解散家族\"", created);
	}

	[Fact]
	public void AMemberChecksInForTheDayAndGetsItsReward()
	{
		// getLog gets two replies for two reads: the tab's read, then the read after checking in,
		// whose list has one more entry at its head.
		string run = PlayInCity(Replies(InFamily, """
			"area.familyHandler.checkIn": {"code": 200, "activeness": 40, "reward": {"type": [1], "id": [1002], "num": [50]}},
			"area.familyHandler.getLog": [{"code": 200, "data": [{"log": "玩家一,2"}, {"log": "刘备,5"}]},
			  {"code": 200, "data": [{"log": "玩家一,1"}, {"log": "玩家一,2"}, {"log": "刘备,5"}]}]
			"""),
			Step("tab", OpenFamily, "frames 5", "call FamilyUI CheckInTabOnClick", "frames 2", "call FamilyUI.checkInFamilyIconContent.outlineSprite get_atlas"),
			Step("check in", "call FamilyUI ButtonCheckInOnClick", "frames 5"));
		string tab = Section(run, "tab");
		// the family art, not yet unpacked when the family's icon asked for it at the start, is loaded when the page shows
		Assert.Contains("= Family (UIAtlas)", tab);
		Assert.DoesNotContain("DynamicAtlasProvider", tab);
		Assert.Contains("pomelo request area.familyHandler.getLog {}", tab);
		// The label lists the reply's entries last first, each line ending in a newline. The reply
		// 玩家一,2 then 刘备,5 therefore prints 刘备's line above 玩家一's.
		Assert.Contains(Family + "checkInLogLabel : \"刘备创建了家族\n玩家一加入了家族\n\"", tab);
		Assert.Contains(Family + "inFamilyContent/checkItemList0/prizeResource : [resource_9995]", tab);
		Assert.Contains(Family + "inFamilyContent/checkItemList3/prizeSoldier : [army_1]", tab);
		// The slider shows activeness over the next level's need: 30 of 100 at level 1.
		Assert.Contains(Family + "inFamilyContent/levelUpSliderLabel : \"30/100\"", tab);

		string checkedIn = Section(run, "check in");
		Assert.Contains("pomelo request area.familyHandler.checkIn {}", checkedIn);
		// The checkIn reply's activeness of 40 replaces the 30, so the need line reads 100 − 40 =
		// 60.
		Assert.Contains(Family + "inFamilyContent/levelUpSliderLabel : \"40/100\"", checkedIn);
		Assert.Contains(Family + "inFamilyContent/levelUpInfoLabel : \"还需60活跃度升到2级\"", checkedIn);
		// The new entry 玩家一,1 at the head of the second getLog reply prints as the last line.
		Assert.Contains(Family + "checkInLogLabel : \"刘备创建了家族\n玩家一加入了家族\n玩家一完成了签到\n\"", checkedIn);
		// The reward of 50 is added to the storehouse count. The shop test shows that count at 200
		// beforehand, giving 250.
		Assert.Contains("MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"250\"", checkedIn);
	}

	[Fact]
	public void CheckingInIsOncePerDay()
	{
		// Two clicks with frames between them must still send only one checkIn.
		string run = PlayInCity(Replies(InFamily),
			Step("twice", OpenFamily, "frames 5", "call FamilyUI CheckInTabOnClick", "call FamilyUI ButtonCheckInOnClick", "frames 3",
				"call FamilyUI ButtonCheckInOnClick", "frames 3"));
		// The leading newline in the counted text makes only lines that begin with the request
		// print count.
		Assert.Equal(1, Count(run, "\npomelo request area.familyHandler.checkIn"));

		// Setting daily.teamCheckin to 1 marks the day as checked in at login. The tab still reads
		// its log, but a click sends no checkIn.
		string checkedAtLogin = PlayInCity(Replies(login => { InFamily(login); login["daily"]["teamCheckin"] = 1; }),
			Step("checked at login", OpenFamily, "frames 5", "call FamilyUI CheckInTabOnClick", "call FamilyUI ButtonCheckInOnClick", "frames 3"));
		Assert.Contains("pomelo request area.familyHandler.getLog", checkedAtLogin);
		Assert.DoesNotContain("area.familyHandler.checkIn", checkedAtLogin);
	}

	[Fact]
	public void AMemberBuysFromTheFamilyShopWithFamilyCoins()
	{
		// the shop tab shows its content, which asks for the shop when it is enabled
		string run = PlayInCity(Replies(login => { InFamily(login); SetResource(login, 9995, 30); }),
			Step("shop", OpenFamily, "frames 5", "call FamilyUI ShopTabOnClick", "frames 3"),
			Step("buy", "call FamilyShopItem#0 ButtonBuyOnClick"),
			Step("confirm", "call AutoDialog YesButtonOnClick", "frames 3"));
		// Resource 9995 set to 30 at login is the value familyCoinLabel shows.
		string shop = Section(run, "shop");
		Assert.Contains("pomelo request area.familyHandler.getShopData {}", shop);
		Assert.Contains(Family + "pageGameObject/familyShopContent/familyCoinLabel : \"30\"", shop);
		// Shop items sit in grid rows 001 and 002 in order; the first row sells 100 of an item for
		// 20 coins.
		Assert.Contains(Family + "pageGameObject/familyShopContent/grid/001/itemNameLabel : \"小麦x100\"", shop);
		Assert.Contains(Family + "pageGameObject/familyShopContent/grid/001/itemCostCountLabel : \"20\"", shop);
		Assert.Contains(Family + "pageGameObject/familyShopContent/grid/002/itemNameLabel : \"金币x500\"", shop);
		// Before asking, the buy dialog shows how many of the item the player holds: 200 here.
		Assert.Contains("UISystem/commonDlg/contentLabel : \"确定购买吗？\n当前拥有200\"", Section(run, "buy"));
		string bought = Section(run, "confirm");
		// Confirming sends position 1, item id 1002 and amount 100. Afterwards 30 − 20 = 10 coins
		// remain, and the store count goes from 200 to 200 + 100 = 300.
		Assert.Contains("pomelo request area.familyHandler.buyShopItem {\"pos\":1,\"rid\":1002,\"num\":100}", bought);
		Assert.Contains(Family + "pageGameObject/familyShopContent/familyCoinLabel : \"10\"", bought);
		Assert.Contains("MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"300\"", bought);
	}

	[Fact]
	public void TheShopSellsEachItemOnceAndOnlyForEnoughCoins()
	{
		// After one buy leaves 10 coins, a second click on the bought item opens no dialog. The
		// item picked by #1 costs more than 10 and is refused without a request.
		string run = PlayInCity(Replies(login => { InFamily(login); SetResource(login, 9995, 30); }),
			Step("bought", OpenFamily, "frames 5", "call FamilyUI ShopTabOnClick", "frames 3",
				"call FamilyShopItem#0 ButtonBuyOnClick", "call AutoDialog YesButtonOnClick", "frames 3"),
			Step("again", "call FamilyShopItem#0 ButtonBuyOnClick", "frames 3"),
			Step("too dear", "call FamilyShopItem#1 ButtonBuyOnClick", "frames 3"));
		// Only the confirmed first purchase reaches the server.
		Assert.Equal(1, Count(run, "\npomelo request area.familyHandler.buyShopItem"));
		Assert.DoesNotContain("确定购买吗", Section(run, "again"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"家族币不足\"", Section(run, "too dear"));
	}

	[Fact]
	public void AMemberGrabsAMoneyPacketAndSeesWhoGotWhat()
	{
		// Row 999992 holds this start's packet; each path check below prepends it.
		const string packet = Family + "familyMoneyPacketContent/table/999992/";
		string run = PlayInCity(Replies(InFamily),
			Step("packets", OpenFamily, "frames 5", "call FamilyUI RankOnClick", "frames 3"),
			Step("grab", "call MoneyPacketGiverItem ReceiveMoneyPacketOnClick", "frames 3"),
			Step("detail", "call AutoDialog CloseButtonOnClick", "frames 3"));
		string packets = Section(run, "packets");
		Assert.Contains("pomelo request area.familyHandler.getMoneyPacketList {}", packets);
		Assert.Contains(packet + "playerNameLabel : \"刘备\"", packets);
		// 已领取 counts grabs over packets: 1 of 20 before the player's grab, and 2 of 20 after the
		// detail read.
		Assert.Contains(packet + "descriptionLabel : \"已领取1/20\"", packets);
		string grabbed = Section(run, "grab");
		// Grabbing sends the packet's id 7. The reply's amount goes into the dialog, and the
		// receive button turns to its pressed text.
		Assert.Contains("pomelo request area.familyHandler.receiveMoneyPacket {\"packetid\":7}", grabbed);
		Assert.Contains("UISystem/commonDlg/contentLabel : \"抢到30元宝\"", grabbed);
		Assert.Contains(packet + "receiveButton/pressedObject : \"已领取\"", grabbed);
		// Closing that dialog reads the packet's detail, which fills the receiver rows under
		// childRoot and refreshes the count.
		string detail = Section(run, "detail");
		Assert.Contains("pomelo request area.familyHandler.getMoneyPacketDetail {\"packetid\":7}", detail);
		Assert.Contains(packet + "descriptionLabel : \"已领取2/20\"", detail);
		Assert.Contains(packet + "childRoot/MoneyPacketReceiverItem(Clone)/playerNameLabel : \"关羽\"", detail);
		Assert.Contains(packet + "childRoot/MoneyPacketReceiverItem(Clone)/descriptionLabel : \"手气不错，抢到30元宝\"", detail);
	}

	[Fact]
	public void AnEmptiedMoneyPacketIsReadAgainAndShownEmpty()
	{
		// Twenty receivers, uids 20001 to 20020, fill the whole packet of 20, so the detail alone
		// shows it empty.
		string receivers = string.Join(", ", Enumerable.Range(1, 20).Select(i =>
			"{\"uid\": " + (20000 + i) + ", \"nick\": \"族人" + i + "\", \"ybget\": 5, \"headIcon\": 1001, \"vip\": 0, \"tget\": 1700000070000}"));
		// A code-500 reply to the grab makes the client read the detail instead of showing a win.
		string run = PlayInCity(Replies(InFamily, "\"area.familyHandler.receiveMoneyPacket\": {\"code\": 500, \"msg\": \"empty\"},"
			+ "\"area.familyHandler.getMoneyPacketDetail\": {\"code\": 200, \"list\": [" + receivers + "]}"),
			Step("refused", OpenFamily, "frames 5", "call FamilyUI RankOnClick", "call MoneyPacketGiverItem ReceiveMoneyPacketOnClick", "frames 3"),
			Step("again", "call MoneyPacketGiverItem ReceiveMoneyPacketOnClick", "frames 3"));
		string refused = Section(run, "refused");
		Assert.Contains("pomelo request area.familyHandler.receiveMoneyPacket {\"packetid\":7}", refused);
		Assert.Contains("pomelo request area.familyHandler.getMoneyPacketDetail {\"packetid\":7}", refused);
		Assert.DoesNotContain("UISystem/commonDlg/contentLabel : \"抢到", refused);
		// With 20 receivers listed, the count reads 20/20 and the button shows 已抢完.
		Assert.Contains("999992/descriptionLabel : \"已领取20/20\"", refused);
		Assert.Contains("999992/receiveButton/pressedObject : \"已抢完\"", refused);
		// Once the packet is shown empty, a further click sends no grab.
		Assert.DoesNotContain("area.familyHandler.receiveMoneyPacket", Section(run, "again"));
	}

	[Fact]
	public void TheChiefAppointsAMemberViceChiefThenPutsHimOut()
	{
		// ChiefOfFamily replaces the start's family reply, so the player is chief (role 3) and 关羽
		// a member (role 1). The appoint and kickMember routes just answer 200.
		string run = PlayInCity(Replies(InFamily, ChiefOfFamily + ", \"area.familyHandler.appoint\": {\"code\": 200}, \"area.familyHandler.kickMember\": {\"code\": 200}"),
			Step("members", OpenFamily, "frames 5", "call FamilyUI ManageTabOnClick"),
			// the manage tab refills the list: 关羽 now sits in the older of the two items
			Step("member", "call UIEventTrigger#-2 OnClick", "frames 5"),
			Step("appoint", "call PlayerInfoUI ButtonFamilyAppointOnClick"),
			Step("confirm", "call AutoDialog YesButtonOnClick", "frames 5"),
			// the list is refilled twice more (the screen shown again, its manage tab): 关羽 is back in the older item
			Step("kick", "call UIEventTrigger#-2 OnClick", "frames 5", "call PlayerInfoUI ButtonKickFamilyMemberOnClick"),
			Step("kicked", "call AutoDialog YesButtonOnClick", "frames 5"));
		// 关羽's row in the member table is named 10002.
		Assert.Contains(Family + "inFamilyContent/familyMemberItemTable/10002/memberNameLabel : \"关羽\"", Section(run, "members"));
		string member = Section(run, "member");
		// Clicking the member reads 关羽's info by his uid 10003 and opens PlayerInfoUI, whose
		// appoint button the chief sees.
		Assert.Contains("pomelo request area.playerHandler.getPlayerInfo {\"uid\":10003}", member);
		Assert.Contains("PlayerInfoUIScene/playerNameLabel : \"关羽\"", member);
		Assert.Contains("PlayerInfoUIScene/familyAppointButtonLabel : \"任命为副族长\"", member);
		Assert.Contains("UISystem/commonDlg/contentLabel : \"确定任命吗？\"", Section(run, "appoint"));
		string appointed = Section(run, "confirm");
		// Appointing sends role 2, closes the player info and rereads the family.
		Assert.Contains("pomelo request area.familyHandler.appoint {\"uid\":10003,\"role\":2}", appointed);
		Assert.Contains("UISystem/commonDlg/contentLabel : \"任命成功\"", appointed);
		Assert.Contains("pomelo request area.familyHandler.getInfo", appointed);
		Assert.DoesNotContain("PlayerInfoUIScene/playerNameLabel", appointed);
		Assert.Contains("UISystem/commonDlg/contentLabel : \"确定将其踢出家族吗？\"", Section(run, "kick"));
		string kicked = Section(run, "kicked");
		// Kicking asks for confirmation first, then sends kickMember with the same uid.
		Assert.Contains("pomelo request area.familyHandler.kickMember {\"uid\":10003}", kicked);
		Assert.Contains("UISystem/commonDlg/contentLabel : \"已踢出家族\"", kicked);
	}

	[Fact]
	public void OnlyTheChiefChangesTheFamilyAndAppoints()
	{
		// Only InFamily is applied, so the player is not chief of the start's family. The info
		// reply describes 刘备 with role 3.
		string run = PlayInCity(Replies(InFamily, "\"area.playerHandler.getPlayerInfo\": {\"code\": 200, \"uid\": 10002, \"houseLevel\": 1, \"rank\": [],"
			+ " \"player\": {\"nick\": \"刘备\", \"cityLevel\": 2, \"headIcon\": 1001, \"cityNO\": 101, \"vip\": 1, \"subNum\": 0, \"teamid\": 501, \"teamName\": \"桃园\", \"role\": 3}}"),
			Step("settings", OpenFamily, "frames 5", "call FamilyUI ButtonSettingsOnClick"),
			// the manage tab refills the list: the chief 刘备 now sits in the newer of the two items
			Step("chief", "call FamilyUI ManageTabOnClick", "call UIEventTrigger#-1 OnClick", "frames 5"));
		// For a non-chief, the settings button is refused without a request.
		Assert.Contains("UISystem/commonDlg/contentLabel : \"只有族长可以修改\"", Section(run, "settings"));
		string chief = Section(run, "chief");
		Assert.Contains("pomelo request area.playerHandler.getPlayerInfo {\"uid\":10002}", chief);
		Assert.Contains("PlayerInfoUIScene/playerNameLabel : \"刘备\"", chief);
		// A non-chief viewing the chief is offered no appoint button.
		Assert.DoesNotContain("familyAppointButtonLabel", chief);
	}

	[Fact]
	public void FamilyChatShowsWhatTheMemberSaysAndWhatTheServerPushes()
	{
		// CHAT marks where each reply's chat list goes. The player has role 1 here and 刘备 role 3.
		const string info = """
			{"code": 200, "info": {"teamid": 501, "lv": 1, "activeness": 30, "name": "桃园", "icon": 1, "outline": 101, "highRank": 0,
			  "iconStr": "", "enterType": 0, "minlv": 1, "userNum": 2, "slogan": "", "bulletin": ""},
			  "member": [{"uid": 10002, "nick": "刘备", "role": 3, "cityLevel": 2, "headIcon": 1001, "loginTime": 0},
			             {"uid": 10001, "nick": "玩家一", "role": 1, "cityLevel": 2, "headIcon": 1001, "loginTime": 0}], "chat": CHAT}
			""";
		// old and newer each hold a single message. The player's own row "我来了" therefore appears
		// even though no reply lists it.
		string old = info.Replace("CHAT", """[{"uid": 10002, "nick": "刘备", "words": "欢迎新成员", "time": 1700000050000, "headIcon": 1001, "vip": 1}]""");
		string newer = info.Replace("CHAT", """[{"uid": 10002, "nick": "刘备", "words": "明天一起攻城", "time": 1700000200000, "headIcon": 1001, "vip": 1}]""");
		// Chat rows are named by the message time followed by -d.
		const string table = Family + "inFamilyContent/chatContentTable/";
		// the family is asked for at login, when the screen opens, and when the server pushes new family chat
		string run = PlayInCity(Replies(InFamily, "\"area.familyHandler.getInfo\": [" + old + ", " + old + ", " + newer + "]",
			"""[{"route": "onFamilyChat", "after": "area.familyHandler.speak", "body": {}}]"""),
			Step("open", OpenFamily, "frames 5"),
			Step("say", "call FamilyUI.chatInput set_value 我来了", "call FamilyUI ButtonSendChatMessageOnClick", "frames 5"));
		Assert.Contains(table + "1700000050000-d/root/CommonChatItem(Clone)/wordsLabel : \"欢迎新成员\"", Section(run, "open"));
		Assert.DoesNotContain("明天一起攻城", Section(run, "open"));
		string said = Section(run, "say");
		Assert.Contains("pomelo request area.familyHandler.speak {\"content\":\"我来了\"}", said);
		Assert.Contains("pomelo push onFamilyChat {}", said);
		// After the push, the family is read with chatTime equal to the time of the player's own
		// row, 1700000100000.
		Assert.Contains("pomelo request area.familyHandler.getInfo {\"chatTime\":1700000100000}", said);
		Assert.Contains(table + "1700000050000-d/root/CommonChatItem(Clone)/wordsLabel : \"欢迎新成员\"", said);
		Assert.Contains(table + "1700000100000-d/root/MyChatItem(Clone)/wordsLabel : \"我来了\"", said);
		// The pushed reply's message is added, while the earlier rows stay in place.
		Assert.Contains(table + "1700000200000-d/root/CommonChatItem(Clone)/wordsLabel : \"明天一起攻城\"", said);
	}

	[Fact]
	public void TheEnemyTabListsWhoAttackedTheFamily()
	{
		// the tab shows its content, which asks once per opening of the screen, when it is enabled
		string run = PlayInCity(Replies(InFamily), Step("enemies", OpenFamily, "frames 5", "call FamilyUI EnemyOnClick", "frames 3"));
		string enemies = Section(run, "enemies");
		Assert.Contains("pomelo request area.familyHandler.getEnemyLog {}", enemies);
		// The log line is markup: the family name and the attacker's name are coloured, underlined
		// and wrapped in url tags that carry an f- or p-prefixed id.
		Assert.Contains(Family + "pageGameObject/familyEnemyLogContent/table/FamilyEnemyLogItem(Clone)/logLabel : "
			+ "\"[ffff00][u][url=f502]赤壁[/url][/u][-]的[ff7733][u][url=p10005]吕布[/url][/u][-]攻打了我们的城池\"", enemies);
	}

	[Fact]
	public void TheFamilyPageReopenedOnTheEnemyTabAsksForTheEnemyLogAgain()
	{
		// Commands outside any Step run before the named steps and are not checked. Here they
		// leave the screen closed while on the enemy tab.
		string run = PlayInCity(Replies(InFamily), OpenFamily, "frames 5", "call FamilyUI EnemyOnClick", "frames 3", "call FamilyUI BlackOnClick", "frames 2",
			Step("reopened", OpenFamily, "frames 5"));
		// Reopening returns to the enemy tab and must read the log again.
		Assert.Contains("pomelo request area.familyHandler.getEnemyLog {}", Section(run, "reopened"));
	}

	/// <summary>
	/// STATE is replaced in each test with the members' status. Both members share formid 9001,
	/// which names the team's row.
	/// </summary>
	const string TeamMembers = """
		{"code": 200, "data": [
		  {"uid": 10001, "nick": "玩家一", "status": STATE, "formid": 9001, "formpower": 300, "heropower": 300, "heroid": 1001, "herolv": 1, "star": 0, "sForce": 0, "sLeader": 0, "sWisdom": 0},
		  {"uid": 10002, "nick": "刘备", "status": STATE, "formid": 9001, "formpower": 200, "heropower": 200, "heroid": 1001, "herolv": 1, "star": 0, "sForce": 0, "sLeader": 0, "sWisdom": 0}]}
		""";

	[Fact]
	public void TheTeamTabDrawsTheFamilysTeamsWithTheirMembers()
	{
		// Sets familyTeamSwitch to 1 in the login's global settings, and renames the first team
		// member to 关羽 with uid 10003.
		string run = PlayInCity(Replies(login => { InFamily(login); login["global"]["familyTeamSwitch"] = 1; },
			"\"area.familyHandler.getTeamData\": " + TeamMembers.Replace("STATE", "0").Replace("10001, \"nick\": \"玩家一\"", "10003, \"nick\": \"关羽\"")),
			Step("teams", OpenFamily, "frames 5", "call FamilyUI FamilyTeamTabOnClick", "frames 3"));
		string teams = Section(run, "teams");
		// Members fill familyTeamMemberItemList0, 1, … in reply order, under the row named by
		// formid 9001.
		Assert.Contains(Family + "familyTeamTable/9001/familyTeamMemberItemList0/playerNameLabel : \"关羽\"", teams);
		Assert.Contains(Family + "familyTeamTable/9001/familyTeamMemberItemList1/playerNameLabel : \"刘备\"", teams);
	}

	[Fact]
	public void AFamilyTeamsFinishPushedByTheServerOffersItsRewardAndHoldsTheMemberIn()
	{
		// the player's hero is in a family team at login: its team is asked for, then again when the server pushes its new state
		string run = PlayInCity(Replies(login =>
			{
				InFamily(login);
				login["heros"] = Json("""[{"heroid": 1001, "herolv": 1, "star": 0, "armyid": 0, "bid": 0, "sForce": 0, "sLeader": 0, "sWisdom": 0, "busy": 3}]""");
			},
			"\"area.familyHandler.getTeamData\": [" + TeamMembers.Replace("STATE", "0") + ", " + TeamMembers.Replace("STATE", "2") + "]",
			"""[{"route": "onFamilyTeamState", "after": "area.familyHandler.getMoneyPacketList", "body": {}}]"""),
			Step("open", OpenFamily, "frames 5"),
			Step("team tab", "call FamilyUI FamilyTeamTabOnClick", "frames 3"),
			Step("quit", "call FamilyUI ManageTabOnClick", "call FamilyUI ButtonDismissOnClick", "call AutoDialog YesButtonOnClick", "frames 3"));
		// There are two team reads: one at login and one after onFamilyTeamState is pushed
		// following getMoneyPacketList. The second reply, with status 2, turns the button to 领取奖励.
		Assert.Equal(2, Count(run, "\npomelo request area.familyHandler.getTeamData {\"teamid\":501}"));
		Assert.Contains("pomelo push onFamilyTeamState {}", run);
		Assert.Contains(Family + "buttonNormalLabel : \"领取奖励\"", Section(run, "open"));
		// the team tab is switched off (Constant.ENABLE_FAMILY_TEAM): it asks for nothing
		Assert.DoesNotContain("getTeamData", Section(run, "team tab"));
		string quit = Section(run, "quit");
		// While the hero is held in the team, leaving is refused without a request and no quit is
		// sent.
		Assert.Contains("UISystem/commonDlg/contentLabel : \"武将还在家族队伍中，不能退出家族\"", quit);
		Assert.DoesNotContain("area.familyHandler.quit", quit);

		// a hero free at login whom the pushed team state lists is held in the team
		run = PlayInCity(Replies(login =>
			{
				InFamily(login);
				login["heros"] = Json("""[{"heroid": 1001, "herolv": 1, "star": 0, "armyid": 0, "bid": 0, "sForce": 0, "sLeader": 0, "sWisdom": 0, "busy": 0}]""");
			},
			"\"area.familyHandler.getTeamData\": " + TeamMembers.Replace("STATE", "0"),
			"""[{"route": "onFamilyTeamState", "after": "area.familyHandler.getMoneyPacketList", "body": {}}]"""),
			Step("open", OpenFamily, "frames 5"));
		// With a single status-0 reply, the button reads 退出队伍 rather than 领取奖励.
		Assert.Contains(Family + "buttonNormalLabel : \"退出队伍\"", Section(run, "open"));
	}

	[Fact]
	public void AMemberLeavesTheFamilyAndTheScreenCloses()
	{
		// Leaving asks for confirmation, sends quit and closes the screen; reopening then shows
		// the search list.
		string run = PlayInCity(Replies(InFamily),
			Step("leave", OpenFamily, "frames 5", "call FamilyUI ManageTabOnClick", "call FamilyUI ButtonDismissOnClick"),
			Step("confirm", "call AutoDialog YesButtonOnClick", "frames 5"),
			Step("again", OpenFamily, "frames 5"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"确定退出家族吗？\"", Section(run, "leave"));
		string left = Section(run, "confirm");
		Assert.Contains("pomelo request area.familyHandler.quit {}", left);
		// Widgets limits the check to widget lines, so log lines of the step can't match the
		// family path.
		Assert.DoesNotContain(Family, Widgets(left));
		string again = Section(run, "again");
		Assert.Contains("pomelo request area.familyHandler.searchAll {}", again);
		// The reopened list shows a 赤壁 item, since the player has no family any more.
		Assert.Contains(Family + "familyListObject/familyItemTable/FamilyItem(Clone)/nameLabel : \"1级  赤壁\"", again);
	}

	[Fact]
	public void TheFamilyRefusesWhatThePlayerCannotDoWithoutAskingTheServer()
	{
		// With no reply changes, the player is at city level 1, and opening the family is refused
		// before any family request.
		string tooLow = PlayInCity(null, Step("city level 1", OpenFamily, "frames 3"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"城池2级开启家族\"", Section(tooLow, "city level 1"));
		Assert.DoesNotContain("area.familyHandler", tooLow);

		// #-1 picks the newer list item, whose city-level need is above the player's. No resource
		// is set, so creating is refused too.
		string run = PlayInCity(Replies(Level2),
			Step("join", OpenFamily, "frames 5", "call UIEventTrigger#-1 OnClick", "call FamilyUI ButtonJoinFamilyOnClick", "frames 3"),
			Step("create", "call FamilyUI ButtonCreateFamilyOnClick", "call FamilyUI.familyNameInput set_value 蜀汉", "call FamilyUI ButtonConfirmCreateFamilyOnClick", "frames 3"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"城池等级不足，无法加入该家族\"", Section(run, "join"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"元宝不足\"", Section(run, "create"));
		// Neither refusal reaches the server.
		Assert.DoesNotContain("area.familyHandler.join", run);
		Assert.DoesNotContain("area.familyHandler.create", run);
	}

	[Fact]
	public void AFamilyRefusedByTheServerIsNotJoined()
	{
		// The server refuses the join with code 500.
		string run = PlayInCity(Replies(Level2, """ "area.familyHandler.join": {"code": 500, "msg": "full"}"""),
			Step("list", OpenFamily, "frames 5"),
			Step("join", "call UIEventTrigger#-2 OnClick", "call FamilyUI ButtonJoinFamilyOnClick", "frames 5"));
		string refused = Section(run, "join");
		Assert.Contains("pomelo request area.familyHandler.join {\"teamid\":501}", refused);
		// After a refused join the client reads no family, shows no success and keeps the list on
		// screen.
		Assert.DoesNotContain("area.familyHandler.getInfo", refused);
		Assert.DoesNotContain("成功加入家族", refused);
		Assert.DoesNotContain(Family + "inFamilyContent/inFamilyContentTitleLabel", refused);
		Assert.Contains(Family + "familyListObject/familyItemTable/FamilyItem(Clone)/nameLabel : \"1级  桃园\"", refused);
	}

	[Fact]
	public void ALevel2FamilyIsFoundJoinedAndShownWithItsMembers()
	{
		// One info object serves both searchById and getInfo, so the found item and the joined
		// page agree. userNum 21 is shown against the level-2 cap of 25.
		const string info = """{"teamid": 504, "lv": 2, "activeness": 120, "name": "铜雀", "icon": 11005, "outline": 103, "highRank": 0, "iconStr": "", "enterType": 0, "minlv": 1, "userNum": 21, "slogan": "广纳贤才", "bulletin": ""}""";
		// With $$, {{info}} is the interpolation, while single braces stay literal JSON.
		string run = PlayInCity(Replies(Level2, $$"""
			"area.familyHandler.searchById": {"code": 200, "info": {{info}}},
			"area.familyHandler.getInfo": {"code": 200, "info": {{info}}, "chat": [],
			  "member": [{"uid": 10006, "nick": "曹丕", "role": 3, "cityLevel": 3, "headIcon": 1001, "loginTime": 0},
			             {"uid": 10001, "nick": "玩家一", "role": 1, "cityLevel": 2, "headIcon": 1001, "loginTime": 0}]}
			"""),
			OpenFamily, "frames 5", "call FamilyUI ButtonSearchFamilyOnClick", "call FamilyUI.familyIDInput set_value 504",
			Step("found", "call FamilyUI ButtonDoSearchFamilyOnClick", "frames 5"),
			Step("join", "call UIEventTrigger#-1 OnClick", "call FamilyUI ButtonJoinFamilyOnClick", "frames 5", "call FamilyUI CheckInTabOnClick", "frames 2"));
		string found = Section(run, "found");
		Assert.Contains("pomelo request area.familyHandler.searchById {\"teamid\":504}", found);
		Assert.Contains(Family + "familyListObject/familyItemTable/FamilyItem(Clone)/nameLabel : \"2级  铜雀\"", found);
		Assert.Contains(Family + "familyListObject/familyItemTable/FamilyItem(Clone)/memeberCountLabel : \"21/25\"", found);
		// Icon 11005 is drawn with the sprite resource_1005.
		Assert.Contains(Family + "familyListObject/familyItemTable/FamilyItem(Clone)/familyIconContent/iconSprite : [resource_1005]", found);

		string joined = Section(run, "join");
		Assert.Contains("pomelo request area.familyHandler.join {\"teamid\":504}", joined);
		Assert.Contains(Family + "inFamilyContent/inFamilyContentTitleLabel : \"2级  铜雀\"", joined);
		Assert.Contains(Family + "inFamilyContent/familyMemberItemTable/0/memberNameLabel : \"曹丕\"", joined);
		Assert.Contains(Family + "inFamilyContent/familyMemberCountLabel : \"成员 21/25\"", joined);
		// 120 activeness plus the 180 shown makes 300 for level 3. A level-2 family's check-in
		// reward reads 80.
		Assert.Contains(Family + "inFamilyContent/levelUpInfoLabel : \"还需180活跃度升到3级\"", joined);
		Assert.Contains(Family + "inFamilyContent/checkItemList0/numberLabel : \"80\"", joined);
	}

	[Fact]
	public void TheChiefLevelsUpALevel2FamilyWithItsActiveness()
	{
		// Replace must match the fragment exactly; otherwise ChiefOfFamily passes through
		// unchanged, with level 1 and 30 activeness.
		string run = PlayInCity(Replies(InFamily, ChiefOfFamily.Replace("\"lv\": 1, \"activeness\": 30", "\"lv\": 2, \"activeness\": 300")
			+ ", \"area.familyHandler.upgrade\": {\"code\": 200}"),
			OpenFamily, "frames 5", Step("up", "call FamilyUI ButtonLevelUpOnClick", "frames 5", "call FamilyUI ManageTabOnClick", "frames 2"));
		string up = Section(run, "up");
		Assert.Contains("pomelo request area.familyHandler.upgrade {}", up);
		// The upgrade reply carries only code 200, yet the page then shows level 3. It also shows
		// a need of 300 more for level 4, a member cap of 30 and a check-in reward of 110.
		Assert.Contains(Family + "inFamilyContent/inFamilyContentTitleLabel : \"3级  桃园\"", up);
		Assert.Contains(Family + "inFamilyContent/levelUpInfoLabel : \"还需300活跃度升到4级\"", up);
		Assert.Contains(Family + "inFamilyContent/familyMemberCountLabel : \"成员 2/30\"", up);
		Assert.Contains(Family + "inFamilyContent/checkItemList0/numberLabel : \"110\"", up);
	}

	[Fact]
	public void AVip6MemberSendsAMoneyPacket()
	{
		// VIP 6 with vipExp 5000 on the player. getMoneyPacketList gets three replies, and the new
		// packet 8 appears only in the third, at the head of its list.
		string run = PlayInCity(Replies(login => { InFamily(login); login["player"]["vip"] = 6; login["player"]["vipExp"] = 5000; }, """
			"area.familyHandler.sendMoneyPacket": {"code": 200, "leftDiamond": 0},
			"area.familyHandler.getMoneyPacketList": [{"code": 200, "list": [EMPTIED]}, {"code": 200, "list": [EMPTIED]}, {"code": 200, "list": [
			  {"packetid": 8, "uid": 10001, "nick": "玩家一", "headIcon": 1001, "vip": 6, "isrecv": 0, "tsend": 1700000100000, "nrecv": 0, "npacket": 20}, EMPTIED]}]
			""".Replace("EMPTIED", """{"packetid": 7, "uid": 10002, "nick": "刘备", "headIcon": 1001, "vip": 1, "isrecv": 0, "tsend": 1700000000000, "nrecv": 20, "npacket": 20}""")),
			OpenFamily, "frames 5", "call FamilyUI RankOnClick", "frames 3", "call FamilyMoneyPacketContent SendMoneyPacketOnClick", "frames 2",
			Step("send", "call SendMoneyPacketDialog YesButtonOnClick", "frames 5", "call AutoDialog CloseButtonOnClick", "frames 5"));
		string sent = Section(run, "send");
		// The send asks for diamond 100 split into num 20.
		Assert.Contains("pomelo request area.familyHandler.sendMoneyPacket {\"diamond\":100,\"num\":20}", sent);
		// The new packet fills row 999991, while the emptied packet 7 keeps row 999992.
		Assert.Contains(Family + "familyMoneyPacketContent/table/999991/playerNameLabel : \"玩家一\"", sent);
		Assert.Contains(Family + "familyMoneyPacketContent/table/999991/descriptionLabel : \"已领取0/20\"", sent);
		// the new packet, shown by the item that showed the emptied one, offers its grab button
		Assert.DoesNotContain("999991/receiveButton/pressedObject", sent);
		Assert.Contains("999992/receiveButton/pressedObject : \"已抢完\"", sent);
	}

	[Fact]
	public void WorldChatShowsTheWorldAndTheMessageThePlayerSent()
	{
		const string table = Chat + "chatScrollView/chatTable/";
		// The world chat needs no reply changes, because the start's replies already hold 张飞's
		// message.
		string run = PlayInCity(null,
			Step("open", "call CityUI ButtonWorldChatOnClick", "frames 10"),
			Step("send", "call WorldChatUI.wordsInput set_value 大家好", "call WorldChatUI ButtonSendOnClick", "frames 20"),
			Step("close", "call WorldChatUI ButtonCloseOnClick", "frames 5"));
		string open = Section(run, "open");
		Assert.Contains("pomelo request chat.chatHandler.getBlacklist {}", open);
		// Opening reads the blacklist, then world and private chat from time 0.
		Assert.Contains("pomelo request chat.chatHandler.getWorld {\"time\":0}", open);
		Assert.Contains("pomelo request chat.chatHandler.getPrivate {\"time\":0}", open);
		Assert.Contains(table + "1700000040000-d/root/CommonChatItem(Clone)/speakerNameLabel : \"张飞\"", open);
		Assert.Contains(table + "1700000040000-d/root/CommonChatItem(Clone)/wordsLabel : \"有人一起攻城吗\"", open);
		Assert.Contains(Chat + "chatTargetLabel : \"未选择私聊对象\"", open);
		string sent = Section(run, "send");
		Assert.Contains("pomelo request chat.chatHandler.sendWorld {\"words\":\"大家好\"}", sent);
		// After sending, the server pushes onWorldChat, and the client reads world chat from the
		// time of the world message it showed at opening.
		Assert.Contains("pomelo push onWorldChat {}", sent);
		Assert.Contains("pomelo request chat.chatHandler.getWorld {\"time\":1700000040000}", sent);
		// The player's own message gets a MyChatItem row named by its own time.
		Assert.Contains(table + "1700000110000-d/root/MyChatItem(Clone)/wordsLabel : \"大家好\"", sent);
		Assert.Contains(table + "1700000040000-d/root/CommonChatItem(Clone)/wordsLabel : \"有人一起攻城吗\"", sent);
		Assert.DoesNotContain(Chat, Section(run, "close"));
	}

	[Fact]
	public void TheServersBroadcastOfANewPlayerNamesTheirStateAndCity()
	{
		// The pushes argument is named. This broadcast fires after the entry request, and no route
		// or login change is needed.
		string run = PlayInCity(Replies(pushes: """
			[{"route": "onBroadcast", "after": "connector.entryHandler.entry", "body": {"nick": "玩家二", "type": 1, "value1": "101", "value2": 0}}]
			"""), Step("city"));
		// either of the two new player's texts, with the name, the state and the city coloured
		string broadcast = After(Section(run, "city"), "UISystem/broadcastLabel : ").Split('\n')[0];
		// The name is wrapped in green colour markup, and each place name in red.
		Assert.Contains("[00FF00]玩家二[-]", broadcast);
		Assert.Contains("[FF0000]冀州[-][FF0000]邺城[-]", broadcast);
	}

	[Fact]
	public void APlayerChatsPrivatelyWithSomeoneFromTheWorldChat()
	{
		// #-1 picks the newest chat item, 张飞's, whose head click reads his info from the ZhangFei
		// reply.
		string run = PlayInCity(Replies(routes: ZhangFei),
			Step("player", "call CityUI ButtonWorldChatOnClick", "frames 10", "call CommonChatItem#-1 HeadIconOnClick", "frames 5"),
			Step("send", "call SimplePlayerInfoDialog ButtonChatToHimOnClick", "call WorldChatUI.privateChatInput set_value 你好", "call WorldChatUI ButtonSendToTargetOnClick", "frames 5"));
		string player = Section(run, "player");
		Assert.Contains("pomelo request area.playerHandler.getPlayerInfo {\"uid\":10004}", player);
		Assert.Contains("UISystem/playerInfoDialog/playerNameLabel : \"张飞\"", player);
		Assert.Contains("UISystem/playerInfoDialog/playerFamilyLabel : \"家族：赤壁\"", player);
		string sent = Section(run, "send");
		// sendPrivate carries both ends: the player's uid, head, name and vip from the login, and
		// the target's from 张飞's info.
		Assert.Contains("pomelo request chat.chatHandler.sendPrivate {\"uid\":10001,\"words\":\"你好\",\"headIconId\":1001,\"playerName\":\"玩家一\",\"vip\":0,"
			+ "\"receivePlayerId\":10004,\"receiveHeadIconId\":1001,\"receivePlayerName\":\"张飞\",\"receiveVip\":0}", sent);
		Assert.Contains(Chat + "chatTargetLabel : \"张飞\"", sent);
		// The player's own private rows read 对, then the target's name, then 说.
		Assert.Contains(Chat + "chatScrollView/chatTable/1700000120000-d/root/MyChatItem(Clone)/speakerNameLabel : \"对张飞说\"", sent);
		Assert.Contains(Chat + "chatScrollView/chatTable/1700000120000-d/root/MyChatItem(Clone)/wordsLabel : \"你好\"", sent);
		// The private view holds no world rows.
		Assert.DoesNotContain("chatTable/1700000040000-d", sent);
	}

	[Fact]
	public void ABlacklistedPlayersWordsNoLongerReachTheChat()
	{
		// The pushed world read lists words from both 张飞 and 刘备; once 张飞 is blacklisted, only 刘备's
		// may appear.
		const string pushed = """
			{"code": 200, "data": [{"uid": 10004, "nick": "张飞", "words": "还在吗", "time": 1700000300000, "headIcon": 1001, "vip": 0},
			  {"uid": 10002, "nick": "刘备", "words": "我在", "time": 1700000310000, "headIcon": 1001, "vip": 0}]}
			""";
		// The start's own first getWorld reply is reused, so opening shows the usual world. The
		// pushed reply answers the second read.
		string getWorld = StartReply("chat.chatHandler.getWorld")[0].ToJsonString();
		// City level 1 here. onWorldChat is pushed after addBlacklist, which triggers the second
		// world read.
		string run = PlayInCity(Replies(login => login["player"]["cityLevel"] = 1, ZhangFei + ", \"chat.chatHandler.getWorld\": [" + getWorld + ", " + pushed + "]",
			"""[{"route": "onWorldChat", "after": "chat.chatHandler.addBlacklist", "body": {}}]"""),
			Step("blacklist him", "call CityUI ButtonWorldChatOnClick", "frames 10", "call CommonChatItem#-1 HeadIconOnClick", "frames 5",
				"call SimplePlayerInfoDialog ButtonAddToBlacklistOnClick"),
			Step("confirm", "call AutoDialog YesButtonOnClick", "frames 20"),
			Step("blacklist", "call WorldChatUI ButtonBlacklistOnClick"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"屏蔽后将不再收到此人的消息，确定吗？\"", Section(run, "blacklist him"));
		string confirmed = Section(run, "confirm");
		Assert.Contains("pomelo request chat.chatHandler.addBlacklist {\"uid\":10004}", confirmed);
		Assert.Contains("pomelo request chat.chatHandler.getBlacklist {}", confirmed);
		Assert.Contains("pomelo request chat.chatHandler.getWorld {\"time\":1700000040000}", confirmed);
		Assert.Contains("chatTable/1700000310000-d/root/CommonChatItem(Clone)/wordsLabel : \"我在\"", confirmed);
		// Widgets is used so that words appearing only in log lines don't fail the check.
		Assert.DoesNotContain("还在吗", Widgets(confirmed));
		// Each blacklisted name ends with a newline.
		Assert.Contains(Chat + "blacklistLabel : \"张飞\n\"", Section(run, "blacklist"));
	}

	[Fact]
	public void ChatRefusesEmptyOrLongWordsAndPrivateWordsWithoutATarget()
	{
		// 101 characters is one over the 100-character limit.
		string run = PlayInCity(null,
			Step("empty", "call CityUI ButtonWorldChatOnClick", "frames 10", "call WorldChatUI ButtonSendOnClick"),
			Step("long", "call WorldChatUI.wordsInput set_value " + new string('话', 101), "call WorldChatUI ButtonSendOnClick"),
			Step("nobody", "call WorldChatUI ButtonPrivateChatOnClick", "call WorldChatUI.privateChatInput set_value 你好", "call WorldChatUI ButtonSendToTargetOnClick"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"请输入聊天内容\"", Section(run, "empty"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"聊天内容不能超过100字\"", Section(run, "long"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"未选择私聊对象\"", Section(run, "nobody"));
		// None of the three refusals sends a chat request.
		Assert.DoesNotContain("chat.chatHandler.send", run);
	}
}
