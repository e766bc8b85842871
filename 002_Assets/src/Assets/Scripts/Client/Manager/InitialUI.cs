/*
 * This is the login screen behind the server list. GetServerList asks the network layer for the
 * servers and, on reply, rebuilds the list rows, picks the chosen server and may pop up the
 * notice. A failed reply shows a dialog whose confirm repeats the same request. The start button
 * moves GameManager to Loading; ConnectGameServer then enters the chosen server. The reply from
 * that server feeds each Player, GameSystem, activity and tutorial sync call in turn, then
 * switches to the Menu state and opens the first page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// The login page: the server list, the chosen server, and entering the game on it.
/// </summary>
public class InitialUI : BaseUI
{
    /// <summary>
    /// Set in Awake, so Instance stays null until the page object has woken.
    /// </summary>
    static InitialUI instance;

    public static InitialUI Instance
    {
        get { return instance; }
    }

    public UITexture backgroundTexture;
    // the chosen server; clicking it opens the server list
    public ServerItem currentServerItem;
    public GameObject serverListPage;
    public UIGrid serverGrid;

    /// <summary>
    /// Read only by GetServerListFinish: once it is true, later server lists no longer pop up the
    /// notice on their own.
    /// </summary>
    bool hasShowNotice = false;
    GameObject serverItemPrefab;
    List<ServerItem> serverItems = new List<ServerItem>();

    public bool HasShowNotice
    {
        get { return hasShowNotice; }
        set { hasShowNotice = value; }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UISystem.Instance.initialUI = this;
        // The list page and the chosen-server widget stay hidden until a server list arrives and a
        // server is selected.
        serverListPage.SetActive(false);
        currentServerItem.gameObject.SetActive(false);
        pageGameObject.SetActive(true);
        // The launch page stays visible only while UISystem reports the fonts as not loaded yet.
        GameManager.Instance.gameLaunchUI.pageObject.SetActive(!UISystem.isFontLoaded);
        SoundSystem.Instance.PlayBgmLogin();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        // Hiding the login page always stops the login music; showing it does not restart the
        // music.
        if (!visible)
        {
            SoundSystem.Instance.StopBgmLogin();
        }
    }

    // Asks the gate for the servers; selectDefault chooses the last server played (or the first one).
    public void GetServerList(bool selectDefault)
    {
        NetworkManager.Instance.GetServerList(delegate(JsonObject data)
        {
            // The closure keeps selectDefault, so a retry after a failure asks with the same
            // choice.
            GetServerListFinish(data, selectDefault);
        });
    }

    void GetServerListFinish(JsonObject data, bool selectDefault)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetServerListFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        {
            // The dialog's answer is ignored; confirming always asks for the list again.
            UISystem.ShowNetworkTimeOutDlg(Convert.ToString(data["msg"]), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal,
                delegate(bool result) { GetServerList(selectDefault); });
            return;
        }

        // Rows from an earlier reply are destroyed first, so repeated requests do not stack
        // duplicate rows.
        foreach (ServerItem item in serverItems)
        {
            Destroy(item.gameObject);
        }
        serverItems.Clear();

        if (serverItemPrefab == null)
        {
            // The row prefab is loaded once and kept for later lists.
            serverItemPrefab = Resources.Load("Prefab/ServerItem") as GameObject;
        }

        int lastServerId = Convert.ToInt32(data["lastServerId"]);
        ServerItem defaultItem = null;
        foreach (JsonObject server in data["servers"] as JsonArray)
        {
            ServerData serverData = new ServerData();
            serverData.areaId = Convert.ToInt32(server["areaId"]);
            serverData.serverId = Convert.ToInt32(server["serverId"]);
            serverData.serverName = Convert.ToString(server["serverName"]);
            serverData.host = Convert.ToString(server["host"]);
            serverData.port = Convert.ToInt32(server["port"]);
            serverData.status = Convert.ToInt32(server["status"]);
            serverData.statusStr = Convert.ToString(server["statusStr"]);

            ServerItem item = NGUITools.AddChild(serverGrid.gameObject, serverItemPrefab).GetComponent<ServerItem>();
            item.SetContent(serverData);
            serverItems.Add(item);

            // The first server becomes the default, and a server whose id equals lastServerId
            // replaces it. For example, ids 3, 7, 9 with last 7 select the row for 7, and last 5
            // selects the row for 3.
            if (defaultItem == null || serverData.serverId == lastServerId)
            {
                defaultItem = item;
            }
        }
        serverGrid.Reposition();

        // An empty server list leaves defaultItem null, so nothing is selected.
        if (selectDefault && defaultItem != null)
        {
            SelectServer(defaultItem);
        }

        JsonArray notice = data["notice"] as JsonArray;
        // The notice content is refreshed on every reply, but the popup opens only while none has
        // been shown and the array has entries.
        UISystem.Instance.noticeUI.SetContent(notice);
        if (!HasShowNotice && notice.Count > 0)
        {
            UISystem.Instance.noticeUI.Show(true, true);
        }

        GameManager.Instance.ServerListReceived = true;
    }

    public void ServerButtonOnClick(ServerItem item)
    {
        // The chosen-server widget also carries this click handler: clicking it opens the list,
        // while clicking a row selects that row and closes the list.
        if (item == currentServerItem)
        {
            serverListPage.SetActive(true);
            return;
        }
        SelectServer(item);
        serverListPage.SetActive(false);
    }

    public void ButtonCloseServerListOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        serverListPage.SetActive(false);
    }

    public void ButtonStartGameOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // An empty host means no server has been selected yet, so the list is opened instead of
        // starting to load.
        if (string.IsNullOrEmpty(currentServerItem.host))
        {
            serverListPage.SetActive(true);
            return;
        }
        GameManager.Instance.ChangeState(GameManager.State.Loading);
    }

    void SelectServer(ServerItem item)
    {
        currentServerItem.gameObject.SetActive(true);
        // CopyConstruct copies the row's data onto the chosen-server widget, and the start button
        // later reads that widget.
        currentServerItem.CopyConstruct(item);
    }

    // Connects to the chosen server and enters the game with the login data.
    public void ConnectGameServer()
    {
        // Server id and name are recorded before the request, from the same widget whose host and
        // port are used.
        Player.ServerId = currentServerItem.serverId;
        Player.ServerName = currentServerItem.ServerNameNoStatus;
        NetworkManager.Instance.EnterGame(currentServerItem.host, currentServerItem.port, currentServerItem.serverId, EnterGameFinish);
    }

    void EnterGameFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("EnterGameFinish --------------- with code:{0}", code));
        if (NetworkManager.CODE_OK != code)
        {
            // On failure the whole connection is tried again, with the widget's current data, when
            // the dialog is confirmed.
            UISystem.ShowNetworkTimeOutDlg(Convert.ToString(data["msg"]), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal,
                delegate(bool result) { ConnectGameServer(); });
            return;
        }

        Player.UID = Convert.ToInt32(data["uid"]);
        // The server's time is stored together with the local time at which the reply was handled.
        GameSystem.GameStartServerTime = Convert.ToInt64(data["serverTime"]);
        GameSystem.GameStartLocalTime = DateTime.Now;
        Constant.SyncGlobalData(data["global"] as JsonObject);

        Player.InitSyncPlayerData(data["player"] as JsonObject);
        Player.InitSyncUpperData(data["upper"] as JsonObject);
        Player.InitDiamondDrawData(data["draw"] as JsonObject);
        Player.InitSyncDailyData(data["daily"] as JsonObject);
        Player.InitSyncVipGiftData(data["vipGift"] as JsonArray);

        GameSystem.InitSyncBuildingData(data["building"] as JsonArray);
        GameSystem.InitSyncWorkerData(data["worker"] as JsonArray);
        GameSystem.InitSyncArmyData(data["army"] as JsonArray);
        GameSystem.InitSyncHeroData(data["heros"] as JsonArray);
        GameSystem.InitSyncSoldierEvolutionData(data["soldierEvolve"] as JsonArray);
        GameSystem.InitSyncHeroSoulData(data["heroSoul"] as JsonArray);
        GameSystem.InitSyncResourceData(data["resource"] as JsonArray);
        GameSystem.InitSyncPropData(data["prop"] as JsonArray);
        GameSystem.InitSyncTaskData(data["task"] as JsonArray);

        Activity.InitSyncActivityData(data["activity"] as JsonObject);
        UISystem.Instance.activityUI.InitTaskProgress(data["job"] as JsonArray);
        CitySummary.Instance.InitACRewardData(data["acReward"] as JsonArray);
        TutorialManager.LoadServerData(data["tutorial"] as JsonObject);

        // The population and production totals are computed only after all the sync calls above
        // have loaded their data.
        GameSystem.ComputeTotalPopulation();
        GameSystem.Instance.ComputeRealProduceRate();

        // NotificationManager schedules nothing while neverEnterGame is true, so clearing it here
        // lets notifications start.
        NetworkManager.Instance.neverEnterGame = false;
        GameSystem.ChangeState(GameState.Menu);

        // The UI is initialised only after the state switch to Menu and after every sync above.
        UISystem.Instance.Init();
        UISystem.Instance.ShowFirstPage();

        Player.SubmitUserInfoToAGame(1);
    }
}
