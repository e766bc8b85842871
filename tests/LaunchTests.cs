/*
 * Checks launch, login and data download by running the launcher through Game.Play and searching
 * what it printed, and checks two network pieces directly in the test process. The last two tests
 * build a NetworkWaitingMask and an AdvancedPomeloClient without the launcher: one engine frame is
 * run with EngineLoop.Frame, and the client reads its replies from the file named by
 * POMELO_REPLIES.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Pomelo.DotNetClient;
using SimpleJson;
using UnityEngine;
using Xunit;



public class LaunchTests
{
	[Fact]
	public void ThePlayerLogsInAndEntersTheCity()
	{
		// the launch page is gone once the login page shows
		string run = Game.Play(null, Game.IntoCity[0], "call GameLaunchUI.pageObject get_activeSelf", Game.IntoCity.Skip(1), "screen");
		Assert.Contains("= False", run);
		Assert.Contains("pomelo request gate.gateHandler.getServerList", run);
		Assert.Contains("pomelo request connector.entryHandler.entry {\"deviceid\"", run);
		Assert.Contains("CityUIScene/myCityLabel : \"玩家一村\"", run);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"200\"", run);
		Assert.DoesNotContain("BundleRequestFinished", run);
		// every font bundle the start loads is there
		Assert.DoesNotContain("get null!", run);
	}

	[Fact]
	public void ARefusedLoginIsReportedAndItsRetryEntersTheCity()
	{
		// The route's array answers its requests in turn: the 500 goes first, then the start's own
		// entry reply, so the retry logs in as an unrefused run would.
		string entry = Game.StartReply("connector.entryHandler.entry").ToJsonString();
		string run = Game.PlayInCity(Game.Replies(routes: "\"connector.entryHandler.entry\": [{\"code\": 500, \"msg\": \"server full\"}, " + entry + "]"),
			Game.Step("refused"), Game.Step("retry", "call UISystem.networkTimeOutDialog YesButtonOnClick", "frames 100"));
		string refused = Game.Section(run, "refused");
		Assert.Contains("networkTimeOutDialog/contentLabel : \"server full\"", refused);
		Assert.DoesNotContain("myCityLabel", refused);
		Assert.Contains("CityUIScene/myCityLabel : \"玩家一村\"", Game.Section(run, "retry"));
	}

	// A newer data version: the data server stand-in (python3's http.server over stubs/DataServer) serves its
	// verify file and zip, which swaps the storehouse places of wood and stone; with that server down, the game says so.
	[Fact]
	public void ANewerDataVersionIsDownloadedCheckedAndShownAndAMissingDataServerIsReported()
	{
		// Port 0 lets the server pick a free port, and -u keeps its output unbuffered, so the
		// first line, which names that port, can be read at once.
		var info = new ProcessStartInfo("python3", "-u -m http.server 0 --bind 127.0.0.1 --directory " + Path.Combine(Game.Checkout, "stubs", "DataServer")) { RedirectStandardOutput = true };
		string replies, run;
		using (Process server = Process.Start(info))
		{
			string port = Regex.Match(server.StandardOutput.ReadLine(), @"port (\d+)").Groups[1].Value;
			replies = Game.Replies(routes: "\"gate.gateHandler.queryServerAddress\": {\"code\": 200, \"dataserver\": \"127.0.0.1:" + port
				+ "\", \"webserver\": \"127.0.0.1:3002\"}, \"gate.gateHandler.getDataVersion\": {\"code\": 200, \"version\": 1}");
			run = Game.PlayInCity(replies, "screen");
			server.Kill();
			server.WaitForExit();
		}
		Assert.Contains("开始校验热更数据", run);
		Assert.Equal("小麦 粮食 石料 木材 砖块 木弓", string.Join(" ", Regex.Matches(run, "resName : \"(.+)\"").Select(m => m.Groups[1].Value)));

		// The same replies are used again after the server was killed, so the data server address
		// points at a closed port; without the rest of IntoCity only the launch and its error
		// dialog are played.
		string down = Game.Play(replies, "frames 300", "screen");
		Assert.Contains("commonDlg/contentLabel : \"更新服务器数据出错，请检查游戏版本\"", down);
		Assert.DoesNotContain("Exception", down);
	}

	[Fact]
	public void NetworkWaitingMaskShowsItsPageWhileRequestsAreOpen()
	{
		GameObject go = SceneLoader.Create(typeof(NetworkWaitingMask), "NetworkWaitingMask", false);
		EngineLoop.Frame();
		NetworkWaitingMask mask = NetworkWaitingMask.Instance;
		Assert.Same(go.GetComponent<NetworkWaitingMask>(), mask);
		Assert.False(mask.pageObject.activeSelf);

		NetworkWaitingMask.ShowMask(true, "connector.entryHandler.entry");
		NetworkWaitingMask.ShowMask(true, "area.playerHandler.enter");
		// Closing one of two open routes leaves the page shown; it hides only once the second
		// route closes too.
		NetworkWaitingMask.ShowMask(false, "connector.entryHandler.entry");
		Assert.True(mask.pageObject.activeSelf);
		NetworkWaitingMask.ShowMask(false, "area.playerHandler.enter");
		Assert.False(mask.pageObject.activeSelf);

		NetworkWaitingMask.ShowMask(true, "a");
		NetworkWaitingMask.ClearMask(true);
		Assert.False(mask.IsShowing());
		UnityEngine.Object.DestroyImmediate(go);
	}

	[Fact]
	public void GameServerClientConnectsOrReportsWhyNot()
	{
		// The file holds only a handshake reply; the variable is process-wide, which is why it is
		// cleared at the end of the test.
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "{\"handshake\": {\"code\": 200, \"sys\": {\"heartbeat\": 30}}}");
		Environment.SetEnvironmentVariable("POMELO_REPLIES", file);
		string unable = null;
		JsonObject handshake = null;

		var client = new AdvancedPomeloClient("127.0.0.1", 3014, e => unable = e, e => { });
		Assert.True(client.connect(new JsonObject(), reply => handshake = reply));
		// The heartbeat comes back as a long, so the expected value is 30L and not the int 30.
		Assert.Equal(30L, ((JsonObject)handshake["sys"])["heartbeat"]);
		Assert.Null(unable);

		var nowhere = new AdvancedPomeloClient("", 3014, e => unable = e, e => { });
		Assert.False(nowhere.connect(new JsonObject(), reply => Assert.Fail("no handshake without a server")));
		Assert.Contains("ArgumentException", unable);
		Environment.SetEnvironmentVariable("POMELO_REPLIES", null);
	}
}
