/*
 * Each test plays from the city with PlayInCity, overriding single routes of the start's stubs,
 * then narrows the printed run with After, Before and Section before asserting on screen prints.
 * After searches forward from its first match, so nested calls pin an order: a print counts only
 * if it follows the request or mark found before it. A route given an array answers successive
 * requests with successive replies, which lets a test refuse one request and accept the next. The
 * "= value" lines that "call" inputs print are asserted beside the screens.
 */
using Xunit;
using static Game;

// The mail, task and ranking screens, played from the city as a player would.
public class MailTaskRankingTests
{
	/// <summary>
	/// Ending in a newline, Grain is joined in asserts to the count line that follows it, so the
	/// count checked is the grain row's and not any storehouse row's.
	/// </summary>
	const string Grain = "StoreHouseResourceItem(Clone)/resName : \"粮食\"\n";
	/// <summary>
	/// An assert on this prefix alone, with no title, checks that no mail row is listed at all.
	/// </summary>
	const string MailTable = "MailUIScene/mailTable/MailItem(Clone)/titleLabel : ";

	// ---------------------------------------------------------------- mail

	[Fact]
	public void TheMailScreenListsTheMailsAndTakesAnAttachment()
	{
		string run = PlayInCity(null,
			"call CityUI ButtonMailOnClick", "frames 5", "screen",
			"call MailItem OnClick", "frames 2", "screen",
			"call MailUI ConfirmButtonOnClick", "frames 60", "screen",
			"call MailUI CloseOnClick", "frames 2", "screen");
		// Before(list, "readMail") limits the battle report check to what the default tab showed
		// before the attachment was taken.
		string list = After(run, "pomelo request area.mailHandler.getMailList {}");
		Assert.Contains(MailTable + "\"开服礼包\"", list);
		Assert.DoesNotContain(MailTable + "\"防守战报\"", Before(list, "readMail"));
		string detail = After(list, "MailUIScene/mailTitleLabel");
		Assert.Contains("MailUIScene/confirmButtonLabel : \"领取\"", detail);
		Assert.Contains("attachmentGrid/MailAttachmentItem(Clone)/nameLabel : \"50\"", detail);
		Assert.Contains("MailAttachmentItem(Clone)/iconRoot/CommonIconItem(Clone)/iconSprite : [resource_1003]", detail);

		// The attachment's 50 lands on the grain row, so its count goes from 200 at login to 250;
		// from this read on, no mail row is printed.
		string taken = After(run, "pomelo request area.mailHandler.readMail {\"mailid\":1}");
		Assert.Contains(Grain + "UISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"250\"", taken);
		Assert.DoesNotContain(MailTable, taken);
		Assert.DoesNotContain("MailUIScene", taken.Substring(taken.LastIndexOf("CityUIScene/myCityLabel")));
	}

	[Fact]
	public void ABattleReportReplaysItsBattleFromTheMail()
	{
		string run = PlayInCity(null,
			"call CityUI ButtonMailOnClick", "frames 5",
			"call MailUI TabBattleInfoOnClick", "call MailItem OnClick", "frames 2", "screen",
			"call MailUI ConfirmButtonOnClick", "frames 3", "screen");
		Assert.Contains(MailTable + "\"防守战报\"", run);
		Assert.Contains("MailUIScene/confirmButtonLabel : \"战斗回放\"", run);
		// The replay request carries the report's log id and its mail id; from it on only the
		// battle screen is printed, neither the mail screen nor the city.
		string replay = After(run, "pomelo request area.fightHandler.pvpReplay {\"pklogid\":77,\"mailid\":2}");
		Assert.Contains("BattleUIScene/myName : \"玩家一\"", replay);
		Assert.Contains("BattleUIScene/enemyName : \"张三\"", replay);
		Assert.DoesNotContain("MailUIScene", replay);
		Assert.DoesNotContain("CityUIScene/myCityLabel", replay);
	}

	/// <summary>
	/// The five mails cover each case the list sorts: mid 5 is read with an attachment, mid 6 read
	/// without one, mid 1 unread with 50 of resource 1003, mid 2 a type 2 report whose reward is a
	/// number, mid 3 a type 3 notice. Each test replaces READ with its own readMail reply.
	/// </summary>
	const string MailList = """
		{"requests": {"area.mailHandler.getMailList": {"code": 200, "mails": [
		{"mid": 5, "type": 1, "title": "旧礼包", "content": "已领", "from": "系统", "begin": 1, "end": 2, "state": 2, "hasAttach": 1, "reward": {"type": [1], "id": [1003], "num": [9]}},
		{"mid": 6, "type": 1, "title": "旧通知", "content": "已读", "from": "系统", "begin": 1, "end": 2, "state": 2, "hasAttach": 0},
		{"mid": 1, "type": 1, "title": "开服礼包", "content": "粮草", "from": "系统", "begin": 1, "end": 2, "state": 1, "hasAttach": 1, "reward": {"type": [1], "id": [1003], "num": [50]}},
		{"mid": 2, "type": 2, "title": "防守战报", "content": "战报", "from": "张三", "begin": 1, "end": 2, "state": 1, "hasAttach": 0, "reward": 77},
		{"mid": 3, "type": 3, "title": "维护公告", "content": "维护", "from": "系统", "begin": 1, "end": 2, "state": 1, "hasAttach": 0}]},
		"area.mailHandler.readMail": READ}}
		""";

	[Fact]
	public void TakenAttachmentsLeaveTheListAndAnUnreadNoticeIsReadOnClosing()
	{
		// Traced: the first MailItem is mid 6, since mid 5 is left out, so confirming only closes
		// it; the announce tab then shows mid 3, and closing it sends the only readMail. Unread
		// are mids 1, 2 and 3, hence "= 3" first and "= 2" after that read.
		string run = PlayInCity(MailList.Replace("READ", "{\"code\": 200}"),
			"call CityUI ButtonMailOnClick", "frames 5", "screen", "call MailUI CheckUnreadMail",
			"call MailItem OnClick", "call MailUI ConfirmButtonOnClick", "frames 2",
			"call MailUI TabAnnounceOnClick", "screen", "call MailItem OnClick", "call MailUI CloseOnClick", "frames 60", "screen",
			"call MailUI get_UnreadCount");
		string system = After(run, "RequestMailListFinish");
		Assert.Contains(MailTable + "\"旧通知\"", system);
		Assert.Contains(MailTable + "\"开服礼包\"", system);
		Assert.DoesNotContain(MailTable + "\"旧礼包\"", system);
		Assert.Contains("= 3", system);
		// a read mail without attachment is only closed; an unread notice is read on closing, then leaves the list
		Assert.Equal(1, Count(run, "pomelo request area.mailHandler.readMail"));
		string notice = After(run, "pomelo request area.mailHandler.readMail {\"mailid\":3}");
		Assert.DoesNotContain(MailTable, notice);
		Assert.Contains("\n= 2\n", notice);
		// the all tab lists each kind of mail
		run = PlayInCity(MailList.Replace("READ", "{\"code\": 200}"), "call CityUI ButtonMailOnClick", "frames 5", Step("all", "call MailUI TabAllOnClick"));
		string all = Section(run, "all");
		Assert.Contains(MailTable + "\"开服礼包\"", all);
		Assert.Contains(MailTable + "\"防守战报\"", all);
	}

	[Fact]
	public void ARefusedReadLeavesTheMailItsAttachmentAndTheUnreadCount()
	{
		// Here MailItem#1 is mid 1, the unread gift; after the 500 its row, its take label, the
		// grain count of 200 and the unread count of 3 all stay as they were.
		string run = PlayInCity(MailList.Replace("READ", "{\"code\": 500}"),
			"call CityUI ButtonMailOnClick", "frames 5",
			"call MailItem#1 OnClick", "call MailUI ConfirmButtonOnClick", "frames 60", "screen",
			"call MailUI get_UnreadCount");
		string refused = After(run, "ReadMailFinish --------------- with code:500");
		Assert.Contains(MailTable + "\"开服礼包\"", refused);
		Assert.Contains("MailUIScene/confirmButtonLabel : \"领取\"", refused);
		Assert.Contains(Grain + "UISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"200\"", refused);
		Assert.Contains("= 3", refused);
	}

	[Fact]
	public void TakingAllAttachmentsReadsEachAttachmentMailInTurn()
	{
		// Two attachment mails around a plain one; the readMail replies come in order, 30 of 1004
		// and then 50 of 1003, matching the reads of mid 4 and then mid 1 that the asserts expect.
		string replies = """
			{"requests": {"area.mailHandler.getMailList": {"code": 200, "mails": [
			{"mid": 1, "type": 1, "title": "粮草", "content": "", "from": "系统", "begin": 1, "end": 2, "state": 1, "hasAttach": 1, "reward": {"type": [1], "id": [1003], "num": [50]}},
			{"mid": 6, "type": 1, "title": "通知", "content": "", "from": "系统", "begin": 1, "end": 2, "state": 1, "hasAttach": 0},
			{"mid": 4, "type": 1, "title": "木材", "content": "", "from": "系统", "begin": 1, "end": 2, "state": 1, "hasAttach": 1, "reward": {"type": [1], "id": [1004], "num": [30]}}]},
			"area.mailHandler.readMail": [{"code": 200, "reward": {"type": [1], "id": [1004], "num": [30]}}, {"code": 200, "reward": {"type": [1], "id": [1003], "num": [50]}}]}}
			""";
		string run = PlayInCity(replies,
			"call CityUI ButtonMailOnClick", "frames 5",
			"call MailUI ButtonReadAllAttachmentMailOnClick", "frames 30", "screen");
		// Mid 4's read must print before mid 1's, and mid 6, which has no attachment, is not read,
		// which makes two reads in all.
		string reads = After(run, "pomelo request area.mailHandler.readMail {\"mailid\":4}");
		Assert.Contains("pomelo request area.mailHandler.readMail {\"mailid\":1}", reads);
		Assert.Equal(2, Count(run, "pomelo request area.mailHandler.readMail"));
		Assert.Contains("UISystem/commonDlg/contentLabel : \"所有附件已领取\"", reads);
		// The wood row reaches 330 from the 30, and of the three mails only the plain notice stays
		// in the table.
		Assert.Contains(Grain + "UISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"250\"", reads);
		Assert.Contains("resName : \"木材\"\nUISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"330\"", reads);
		Assert.Contains(MailTable + "\"通知\"", reads);
		Assert.DoesNotContain(MailTable + "\"粮草\"", reads);
	}

	[Fact]
	public void ARefusedReadWhileTakingAllLeavesTheMailsOpenable()
	{
		// MailList has one attachment mail not yet taken, mid 1, so taking all sends one read;
		// after its 500, mid 1 still opens as MailItem#1.
		string run = PlayInCity(MailList.Replace("READ", "{\"code\": 500}"),
			"call CityUI ButtonMailOnClick", "frames 5", "call MailUI ButtonReadAllAttachmentMailOnClick", "frames 30",
			Step("open", "call MailItem#1 OnClick", "frames 2"));
		Assert.Equal(1, Count(run, "pomelo request area.mailHandler.readMail"));
		Assert.Contains("MailUIScene/mailTitleLabel : \"开服礼包\"", Section(run, "open"));
	}

	// ---------------------------------------------------------------- tasks

	[Fact]
	public void TheTaskScreenShowsTheLoginTasksAndJumpsToTheTasksPage()
	{
		// Each TaskState print is sought after its own tab's title: Jump for the major task at
		// 1/2, Disable for the minor one at 200/250.
		string run = PlayInCity(null,
			"call CityUI ButtonTaskOnClick", "frames 2", "screen", "call TaskActionButton get_TaskState",
			"call TaskUI MinorTaskTabOnclick", "screen", "call TaskActionButton get_TaskState",
			"call TaskUI MajorTaskTabOnclick", "call TaskUI OnTaskDetailButtonClick", "frames 5", "screen");
		string major = After(run, "TaskUIScene/grid/TaskItem(Clone)/titlePressedLabel : \"扩建主城\"");
		Assert.Contains("TaskUIScene/taskTargetLabel : \"主城升到2级\"", major);
		Assert.Contains("TaskUIScene/taskProgressLabel : \"1/2\"", major);
		Assert.Contains("taskBonusIcons0/iconRoot/CommonIconItem(Clone)/iconSprite : [resource_9998]", major);
		Assert.Contains("= Jump", major);
		string minor = After(major, "TaskUIScene/grid/TaskItem(Clone)/titlePressedLabel : \"囤积粮草\"");
		Assert.Contains("TaskUIScene/taskProgressLabel : \"200/250\"", minor);
		Assert.Contains("taskBonusIcons1/iconRoot/CommonIconItem(Clone)/iconSprite : [prop_1]", minor);
		Assert.Contains("= Disable", minor);
		// The detail button is pressed on the major tab, so its Jump opens the building screen,
		// and the task screen is no longer printed.
		string jumped = After(minor, "= Disable");
		Assert.Contains("BuildingUIScene/buildingGrid/BuildingItem_1001", jumped);
		Assert.DoesNotContain("TaskUIScene", jumped);
	}

	[Fact]
	public void GrainFromTheMailFinishesTheSubmitTaskWhichPaysItsReward()
	{
		string run = PlayInCity(null,
			"call CityUI ButtonMailOnClick", "frames 5", "call MailItem OnClick", "call MailUI ConfirmButtonOnClick", "frames 60",
			"call MailUI CloseOnClick", "call TaskUI RemoveNotifiedTask 2 2", "call TaskUI AddNotifiedTaskId 2 2",
			"call CityUI ButtonTaskOnClick", "call TaskUI MinorTaskTabOnclick", "frames 2", "screen",
			"call TaskActionButton get_TaskState", "call TaskUI OnTaskDetailButtonClick", "frames 5", "screen");
		// the grain's watcher flagged the task as done as the grain came in
		Assert.Contains("= True\n= True\n", After(run, "ReadMailFinish"));
		string submit = After(run, "TaskUIScene/taskProgressLabel : \"250/250\"");
		Assert.Contains("= Submit", submit);
		// Finishing hands in the 250 grain, which leaves the row at 0, shows a reward dialog with
		// both rewards, and the list then shows another task in place of the finished one.
		string done = After(submit, "pomelo request area.taskHandler.finishTask {\"tid\":2}");
		Assert.Contains(Grain + "UISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"0\"", done);
		Assert.Contains("UISystem/rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"元宝\"\nUISystem/rewardDlg/itemList/GiftBagItem(Clone)/numLabel : \"x50\"", done);
		Assert.Contains("UISystem/rewardDlg/itemList/GiftBagItem(Clone)/nameLabel : \"改名卡\"", done);
		Assert.Contains("TaskUIScene/grid/TaskItem(Clone)/titlePressedLabel : \"升级城池\"", done);
		Assert.DoesNotContain("grid/TaskItem(Clone)/titlePressedLabel : \"囤积粮草\"", done);
	}

	[Fact]
	public void ATaskIsFinishedOnlyWhenItsTargetIsMetAndTheServerAgrees()
	{
		// at 200 of 250 grain the button sends nothing; at 250 it asks, and the server refuses
		string run = PlayInCity("""{"requests": {"area.taskHandler.finishTask": {"code": 500}}}""",
			"call CityUI ButtonTaskOnClick", "call TaskUI MinorTaskTabOnclick", "call TaskUI OnTaskDetailButtonClick", "frames 2",
			"call TaskUI BlackOnClick", "call CityUI ButtonMailOnClick", "frames 5", "call MailItem OnClick", "call MailUI ConfirmButtonOnClick", "frames 60",
			"call MailUI CloseOnClick", "call CityUI ButtonTaskOnClick", "call TaskUI MinorTaskTabOnclick", "call TaskUI OnTaskDetailButtonClick", "frames 2", "screen");
		// A single finishTask proves that the first detail click, at 200, sent nothing; the nested
		// After picks out the request made after the mail read.
		Assert.Equal(1, Count(run, "pomelo request area.taskHandler.finishTask"));
		string refused = After(After(run, "pomelo request area.mailHandler.readMail"), "pomelo request area.taskHandler.finishTask {\"tid\":2}");
		Assert.Contains("TaskUIScene/taskProgressLabel : \"250/250\"", refused);
		Assert.Contains(Grain + "UISystem/uiRoot/MainUIScene/expand/StoreHouseResourceItem(Clone)/count : \"250\"", refused);
		Assert.DoesNotContain("rewardDlg", refused);
	}

	[Fact]
	public void ANewTaskPushedByTheServerJoinsTheTaskScreen()
	{
		// The push's after field names getMailList, so each run opens the mail screen to bring the
		// new task, tid 3 in state 0.
		string replies = Replies(pushes: """[{"route": "onNewTask", "after": "area.mailHandler.getMailList", "body": {"code": 200, "tasks": [{"tid": 3, "state": 0}]}}]""");
		string run = PlayInCity(replies, "call CityUI ButtonMailOnClick", "frames 5", "call MailUI CloseOnClick",
			Step("tasks", "call CityUI ButtonTaskOnClick", "call TaskUI MinorTaskTabOnclick", "frames 2"));
		Assert.Contains("pomelo push onNewTask", run);
		Assert.Contains("TaskUIScene/grid/TaskItem(Clone)/titleUnpressedlabel : \"升级城池\"", Section(run, "tasks"));
		// pushed while the major tab is shown, the minor task leaves that tab's list as it is
		run = PlayInCity(replies, "call CityUI ButtonTaskOnClick", "frames 2", "call CityUI ButtonMailOnClick", "frames 5", Step("major", "call MailUI CloseOnClick", "frames 2"));
		Assert.Contains("TaskUIScene/grid/TaskItem(Clone)/titlePressedLabel : \"扩建主城\"", Section(run, "major"));
		Assert.DoesNotContain("升级城池", Section(run, "major"));
	}

	[Fact]
	public void AGoldenHeroFromTheMailMovesTheFamousHeroesTask()
	{
		// task 4 asks for a golden hero; the mail's attachment is 吕布, a golden one
		string replies = Replies(login => login["task"].AsArray().Add(Json("""{"tid": 4, "state": 0}""")),
			""" "area.mailHandler.readMail": {"code": 200, "reward": {"type": [4], "id": [1004], "num": [1]}}""");
		string run = PlayInCity(replies,
			"call CityUI ButtonMailOnClick", "frames 5", "call MailItem OnClick", "call MailUI ConfirmButtonOnClick", "frames 60", "call MailUI CloseOnClick",
			"call TaskUI RemoveNotifiedTask 4 3", Step("task", "call CityUI ButtonTaskOnClick", "call TaskUI DelegateTaskTabOnclick", "frames 2"));
		// the watcher flagged the task as done as the hero came
		Assert.Contains("\n= True\n", After(run, "ReadMailFinish"));
		Assert.Contains("TaskUIScene/taskProgressLabel : \"1/1\"", Section(run, "task"));
	}

	// ---------------------------------------------------------------- ranking and a player's info

	[Fact]
	public void TheRankingScreenListsPlayersAndOpensAnotherPlayersInfo()
	{
		string run = PlayInCity(null,
			"call CityUI ButtonRankingOnClick", "frames 2", "screen",
			"call RankingItem#1 OpenPlayerInfo", "frames 5", "screen",
			"call PlayerInfoUI ButtonCloseOnClick", "frames 30", "call RankingUI BlackOnClick", "frames 2", "screen");
		string ranking = After(run, "pomelo request area.rankHandler.getRanking {\"type\":2}");
		Assert.Contains("RankingUIScene/titleLabel : \"繁荣度排行\"", ranking);
		Assert.Contains("RankingUIScene/grid/0/playerNameLabel : \"张三\"\nUISystem/uiRoot/RankingUIScene/grid/0/contentNameLabel : \"繁荣度\"\n"
			+ "UISystem/uiRoot/RankingUIScene/grid/0/contentValueLabel : \"300\"", ranking);
		// below city level 3 a player's value is not shown
		Assert.Contains("RankingUIScene/grid/1/playerNameLabel : \"玩家一\"", ranking);
		Assert.DoesNotContain("grid/1/contentValueLabel", ranking);
		Assert.Contains("RankingUIScene/myRankingItem/rankingChangeUpLabel : \"1\"", ranking);

		// RankingItem#1 opens player 10002; another player's info shows family, location and rank
		// but no UID label, unlike one's own.
		string info = After(ranking, "pomelo request area.playerHandler.getPlayerInfo {\"uid\":10002}");
		Assert.Contains("PlayerInfoUIScene/playerNameLabel : \"张三\"", info);
		Assert.Contains("PlayerInfoUIScene/playerFamilyLabel : \"家族：桃园\"", info);
		Assert.Contains("PlayerInfoUIScene/locationLabel : \"冀州邺城\"", info);
		Assert.Contains("PlayerInfoUIScene/buildingRankLabel : \"第1名\"", info);
		Assert.Contains("PlayerInfoUIScene/positionLabel : \"县令\"", info);
		Assert.DoesNotContain("uidLabel", info);
		string closed = info.Substring(info.LastIndexOf("CityUIScene/myCityLabel"));
		Assert.DoesNotContain("PlayerInfoUIScene", closed);
		Assert.DoesNotContain("RankingUIScene", closed);
	}

	[Fact]
	public void TheFamilyRankingListsFamiliesAndOpensAFamilysInfo()
	{
		// The first reply answers the opening type 2 request, the second the family tab's type 5.
		// In a top row the first field is the id a click asks for (501 becomes teamid 501), the
		// fifth is the shown value (900) and the sixth the name.
		string replies = """
			{"requests": {"area.rankHandler.getRanking": [
			{"code": 200, "self": {"rtype": 2, "rnow": 2, "rlast": 3, "rval": 150}, "top": "10002,1001,1,1,300,张三,3"},
			{"code": 200, "self": {"rtype": 5, "rnow": 0, "rlast": 0, "rval": 0}, "top": "501,1,1,1,900,桃园,2,1,"}]}}
			""";
		string run = PlayInCity(replies,
			"call CityUI ButtonRankingOnClick", "frames 2", "call RankingUI ButtonFamilyOnClick", "frames 2", "screen",
			"call RankingItem#1 OpenPlayerInfo", "frames 5", "screen");
		string family = After(run, "pomelo request area.rankHandler.getRanking {\"type\":5}");
		Assert.Contains("RankingUIScene/titleLabel : \"家族繁荣度排行\"", family);
		Assert.Contains("RankingUIScene/grid/0/playerNameLabel : \"桃园\"", family);
		Assert.Contains("RankingUIScene/grid/0/contentValueLabel : \"900\"", family);
		Assert.Contains("RankingUIScene/myRankingItem/rankingNoFamily : \"你还没有加入家族\"", family);
		string info = After(family, "pomelo request area.rankHandler.getFamilyInfo {\"teamid\":501}");
		Assert.Contains("PlayerInfoUIScene/familyNameLabel : \"桃园\"", info);
		Assert.Contains("PlayerInfoUIScene/familyOwnerNameLabel : \"张三\"", info);
		Assert.Contains("PlayerInfoUIScene/familyMemberCountLabel : \"3/25\"", info);
		Assert.Contains("PlayerInfoUIScene/familyFightingLabel : \"40\"", info);
		Assert.Contains("PlayerInfoUIScene/familyIdLabel : \"家族ID：501\"", info);
	}

	[Fact]
	public void EachRankingTypeIsAskedOnceARefusalIsAskedAgainAndMyEntryOpensMyInfo()
	{
		// Three replies for four tab clicks: opening asks type 2 and gets 500; heroes asks type 3
		// and gets the row; building asks type 2 again, as it was refused, and gets 500; back on
		// heroes nothing is sent, since type 3 was answered. That gives two type 2 requests and
		// one type 3.
		string replies = """
			{"requests": {"area.rankHandler.getRanking": [{"code": 500},
			{"code": 200, "self": {"rtype": 3, "rnow": 1, "rlast": 1, "rval": 1}, "top": "10001,1001,1,1,1,玩家一,1"},
			{"code": 500}],
			"area.playerHandler.getPlayerInfo": {"code": 200, "uid": 10001, "houseLevel": 1, "player": {"nick": "玩家一", "cityLevel": 1, "headIcon": 1001, "cityNO": 101, "vip": 0, "subNum": 0, "teamid": 0, "teamName": ""}, "rank": []}}}
			""";
		string run = PlayInCity(replies,
			"call CityUI ButtonRankingOnClick", "frames 2", "screen",
			"call RankingUI ButtonRankingHerosOnClick", "frames 2", "call RankingUI ButtonRankingBuildingOnClick", "frames 2",
			"call RankingUI ButtonRankingHerosOnClick", "frames 2", "screen",
			"call RankingItem OpenPlayerInfo", "frames 5", "screen");
		string refused = After(run, "GetRankingDataCallback --------------- with code:500");
		// A refused type shows rankingNotDemandLabel and no grid rows, up to the heroes request.
		Assert.Contains("RankingUIScene/myRankingItem/rankingNotDemandLabel : \"统计中\"", refused);
		Assert.DoesNotContain("RankingUIScene/grid/", Before(refused, "type\":3"));
		Assert.Equal(2, Count(run, "pomelo request area.rankHandler.getRanking {\"type\":2}"));
		Assert.Equal(1, Count(run, "pomelo request area.rankHandler.getRanking {\"type\":3}"));
		string mine = After(run, "pomelo request area.playerHandler.getPlayerInfo {\"uid\":10001}");
		// The last type 2 request came from the building tab, so the heroes title printed after it
		// shows that the final click switched tabs without a request.
		Assert.Contains("RankingUIScene/titleLabel : \"名将排行\"", run.Substring(run.LastIndexOf("type\":2}")));
		// The only row is the player's own, uid 10001, and own info shows the UID label; with
		// teamid 0 in the reply, no family label is printed.
		Assert.Contains("PlayerInfoUIScene/uidLabel : \"UID: 10001\"", mine);
		Assert.DoesNotContain("PlayerInfoUIScene/playerFamilyLabel", mine);
	}

	[Fact]
	public void MyHeadIconChoicesShowTheirIconsFromTheirAtlases()
	{
		// The two tabs draw from different atlases: icon 10002 uses sprite worker_2 on the workers
		// tab, and 40001 uses shop_npc on the others tab.
		string run = PlayInCity(null, "call CityUI ButtonMyInfoOnClick", "frames 5", "call PlayerInfoUI ButtonChangeHeadIconOnClick", "frames 5",
			Step("workers", "call HeadIconChoosingUI ButtonNormalOnClick", "frames 2"), Step("others", "call HeadIconChoosingUI ButtonOthersOnClick", "frames 2"));
		Assert.Contains("HeadIconChoosingUIScene/headIconGrid/10002/iconSprite : [worker_2]", Section(run, "workers"));
		Assert.Contains("HeadIconChoosingUIScene/headIconGrid/40001/iconSprite : [shop_npc]", Section(run, "others"));
	}

	[Fact]
	public void AChatSpeakersShortInfoOpensFromTheWorldChat()
	{
		// The blacklist and private chat are answered empty, so the world chat shows one message,
		// from uid 10002, and its head icon asks for that uid's info.
		string replies = """
			{"requests": {"chat.chatHandler.getBlacklist": {"code": 200, "data": []},
			"chat.chatHandler.getWorld": {"code": 200, "data": [{"uid": 10002, "nick": "张三", "words": "有人吗", "time": 1700000000000, "headIcon": 1001, "vip": 1}]},
			"chat.chatHandler.getPrivate": {"code": 200, "data": []}}}
			""";
		string run = PlayInCity(replies,
			"call CityUI ButtonWorldChatOnClick", "frames 5", "call CommonChatItem HeadIconOnClick", "frames 5", "screen");
		string info = After(run, "pomelo request area.playerHandler.getPlayerInfo {\"uid\":10002}");
		// The short info opens as UISystem's playerInfoDialog, not the full PlayerInfoUIScene,
		// with name, position, VIP level and family.
		Assert.Contains("UISystem/playerInfoDialog/playerNameLabel : \"张三\"", info);
		Assert.Contains("UISystem/playerInfoDialog/socialPositionLabel : \"县令\"", info);
		Assert.Contains("UISystem/playerInfoDialog/vipLabel : \"VIP1\"", info);
		Assert.Contains("UISystem/playerInfoDialog/playerFamilyLabel : \"家族：桃园\"", info);
	}
}
