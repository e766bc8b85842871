using System;
using System.IO;
using Pomelo.DotNetClient;
using SimpleJson;
using UnityEngine;
using Xunit;



public class LaunchTests
{
	[Fact]
	public void ThePlayerLogsInAndEntersTheCity()
	{
		string run = Game.PlayInCity(null, "screen");
		Assert.Contains("pomelo request gate.gateHandler.getServerList", run);
		Assert.Contains("pomelo request connector.entryHandler.entry {\"deviceid\"", run);
		Assert.Contains("CityUIScene/myCityLabel : \"玩家一村\"", run);
		Assert.Contains("StoreHouseResourceItem(Clone)/count : \"200\"", run);
		Assert.DoesNotContain("BundleRequestFinished", run);
	}

	[Fact]
	public void AFailedLoginIsReportedAndTheCityStaysClosed()
	{
		string run = Game.PlayInCity(Game.Replies(routes: "\"connector.entryHandler.entry\": {\"code\": 500, \"msg\": \"server full\"}"), "screen");
		Assert.Contains("server full", run);
		Assert.DoesNotContain("myCityLabel", run);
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
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "{\"handshake\": {\"code\": 200, \"sys\": {\"heartbeat\": 30}}}");
		Environment.SetEnvironmentVariable("POMELO_REPLIES", file);
		string unable = null;
		JsonObject handshake = null;

		var client = new AdvancedPomeloClient("127.0.0.1", 3014, e => unable = e, e => { });
		Assert.True(client.connect(new JsonObject(), reply => handshake = reply));
		Assert.Equal(30L, ((JsonObject)handshake["sys"])["heartbeat"]);
		Assert.Null(unable);

		var nowhere = new AdvancedPomeloClient("", 3014, e => unable = e, e => { });
		Assert.False(nowhere.connect(new JsonObject(), reply => Assert.Fail("no handshake without a server")));
		Assert.Contains("ArgumentException", unable);
		Environment.SetEnvironmentVariable("POMELO_REPLIES", null);
	}
}
