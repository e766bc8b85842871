/*
 * Wraps a single Pomelo client connection in a lazily created singleton and turns every server
 * call into a CallBackItem. That item travels from Send through pendingItems, then the
 * callBackItems queue, to the caller's callback in Update. QueryServerAddress opens the gate
 * connection that the other gate calls then reuse, and EnterGame later replaces that client with
 * one for the game server, registering push handlers only after a successful entry. For each
 * pending request, a reply and a lost connection race to remove it from pendingItems, and only the
 * one that finds it delivers a result. Nothing reaches a caller unless Update is called regularly,
 * because connection, reply, failure and push callbacks are all only queued until then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// Every request to the game server. Each one is sent with the Pomelo client, its reply is queued as a
/// CallBackItem and handed to the callback in Update (on the main thread); the waiting mask shows while a
/// request with needMask is open, and a justOne request is not sent twice while it is open.
///
/// The first server (the gate) is asked for the addresses, the server list and the data version; its address
/// comes from the settings GAME_GATE_HOST and GAME_GATE_PORT. The game server is the one chosen in the server list.
/// Routes are "server.handler.method": gate.gateHandler.*, connector.entryHandler.*, area.*Handler.*, chat.chatHandler.*.
/// Pushes: onBroadcast, onJobProgress, onEatBread, onNewTask, onFamilyTeamState, onWorldChat (new world chat to fetch),
/// onPrivateChat (the message: send, recv), onFamilyChat (new family chat to fetch).
/// </summary>
public class NetworkManager {
    /// <summary>
    /// Status codes compared with each reply's "code" field; Failed builds local errors with
    /// CODE_FAILED, so callers handle a dropped or refused request with the same check as a
    /// server-side failure.
    /// </summary>
    public const int CODE_OK = 200;
    public const int CODE_FAILED = 500;

    /// <summary>
    /// Names of environment variables read by GateHost and GatePort; when they are unset or
    /// unusable, the defaults below are used.
    /// </summary>
    const string GATE_HOST_SETTING = "GAME_GATE_HOST";
    const string GATE_PORT_SETTING = "GAME_GATE_PORT";
    const string DEFAULT_GATE_HOST = "127.0.0.1";
    const int DEFAULT_GATE_PORT = 3014;

    /// <summary>
    /// Read once when the class is first used; a null from the platform call becomes an empty
    /// string, so it can be sent and passed to Uri.EscapeDataString, which throws on null.
    /// </summary>
    public static string channel = AndroidInterfaces.CallGetChannel() ?? string.Empty;

    /// <summary>
    /// Static flag polled by Update: setting it asks for one getServerTime request on a later
    /// Update after the game has been entered, and Update clears it before sending.
    /// </summary>
    public static bool needUpdateServerTime = false;

    /// <summary>
    /// Created on first access and kept for the life of the process; the static Request helpers
    /// always send through this instance.
    /// </summary>
    static NetworkManager instance;
    public static NetworkManager Instance {
        get {
            if (instance == null) {
                instance = new NetworkManager();
            }
            return instance;
        }
    }

    public string dataServerAddress;
    /// <summary>
    /// Filled outside this class; ActiveGame uses it as a format string whose {0} receives the
    /// statistics query.
    /// </summary>
    public string accountServerAddress;
    /// <summary>
    /// While this stays true, Update leaves needUpdateServerTime set and sends nothing.
    /// </summary>
    public bool neverEnterGame = true;

    /// <summary>
    /// Null before the first Connect, after Close, and after a connect attempt that fails at once;
    /// Send treats null as not connected.
    /// </summary>
    AdvancedPomeloClient client;
    /// <summary>
    /// Remembered by EnterGame so TryReconnect can enter the same server again; gameServerHost
    /// staying null means no game server was ever chosen.
    /// </summary>
    string gameServerHost;
    int gameServerPort;
    int gameServerId;
    /// <summary>
    /// Set while a TryReconnect entry is outstanding so further calls return at once; it is cleared
    /// only in that entry's callback.
    /// </summary>
    bool reconnecting = false;

    /// <summary>
    /// Results waiting for Update, filled from client callbacks and drained by Update, so every
    /// access takes a lock on it.
    /// </summary>
    readonly Queue<CallBackItem> callBackItems = new Queue<CallBackItem>();
    /// <summary>
    /// Keys of justOne requests sent but not yet delivered; only Send and Update touch it, without
    /// a lock.
    /// </summary>
    readonly HashSet<string> openRequests = new HashSet<string>();
    /// <summary>
    /// Items sent to the server whose reply has not arrived; a reply and OnLoseConnect both remove
    /// from it under its lock, and only the one that finds the item delivers it.
    /// </summary>
    readonly List<CallBackItem> pendingItems = new List<CallBackItem>();

    #region connection
    /// <summary>
    /// If the gate connection cannot be opened, callback receives a CODE_FAILED object; on success
    /// the address query runs on the new gate client without the waiting mask.
    /// </summary>
    public void QueryServerAddress(Action<JsonObject> callback) {
        Connect(GateHost(), GatePort(), delegate {
            Request("gate.gateHandler.queryServerAddress", Msg("deviceid", SystemInfo.deviceUniqueIdentifier, "channel", channel), callback, false);
        }, callback);
    }

    /// <summary>
    /// Sends on whatever client is current, so it expects the gate connection opened by
    /// QueryServerAddress; after EnterGame the same route would go to the game server's client
    /// instead.
    /// </summary>
    public void GetServerList(Action<JsonObject> callback) {
        Request("gate.gateHandler.getServerList", Msg("deviceid", SystemInfo.deviceUniqueIdentifier, "channel", channel), callback, false);
    }

    public void GetDataVersion(Action<JsonObject> callback) {
        Request("gate.gateHandler.getDataVersion", Msg(), callback, false);
    }

    public void idfa_deviceid_replace(Action<JsonObject> callback) {
        Request("gate.gateHandler.idfaDeviceidReplace", Msg("deviceid", SystemInfo.deviceUniqueIdentifier), callback, false);
    }

    // Statistics of the start (1 addresses, 2 hot data, 5 first tutorial dialog, 6 tutorial finished), to the web server.
    public void ActiveGame(int step) {
        // Without an account server address there is nowhere to report to, so the step is silently
        // dropped.
        if (string.IsNullOrEmpty(accountServerAddress)) {
            return;
        }
        // Device id and channel are escaped because they go into a query string; for step 2 the
        // query reads active?step=2&deviceid=...&channel=....
        string query = string.Format("active?step={0}&deviceid={1}&channel={2}", step,
            Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier), Uri.EscapeDataString(channel));
        // The WWW request starts as soon as the object is built; the object is not kept, so the
        // reply and any error are ignored.
        new WWW(string.Format(accountServerAddress, query));
    }

    // Connects to the chosen game server and enters the game; the reply holds the login data.
    public void EnterGame(string host, int port, int serverId, Action<JsonObject> callback) {
        // Saved before connecting, so even a failed attempt becomes the target of later
        // TryReconnect calls.
        gameServerHost = host;
        gameServerPort = port;
        gameServerId = serverId;
        // Connect closes the current client first, replacing the gate connection; a connect
        // failure passes the CODE_FAILED object straight to callback.
        Connect(host, port, delegate {
            // justOne makes the key route plus message text, so a second entry to the same server
            // with the same device and channel is refused while the first is open.
            Request("connector.entryHandler.entry",
                Msg("deviceid", SystemInfo.deviceUniqueIdentifier, "serverid", serverId, "channel", channel),
                delegate(JsonObject data) {
                    if (Convert.ToInt32(data["code"]) == CODE_OK) {
                        // Push handlers are bound to the client just created by Connect, so they
                        // are registered again after every entry; a failed entry leaves the new
                        // client with none.
                        ListenPushes();
                    }
                    // Runs for success and failure alike, from Update.
                    callback(data);
                }, true, true);
        }, callback);
    }

    // Enters the last game server again and refreshes the game with its data.
    public void TryReconnect() {
        // There is nothing to reconnect to before the first EnterGame, and a second call while one
        // is in flight would close the client the first is using.
        if (gameServerHost == null || reconnecting) {
            return;
        }
        reconnecting = true;
        EnterGame(gameServerHost, gameServerPort, gameServerId, delegate(JsonObject data) {
            // Cleared first, whatever the result, so a failure can be followed by another
            // TryReconnect.
            reconnecting = false;
            if (Convert.ToInt32(data["code"]) == CODE_OK) {
                GameSystem.RefreshReEnterGameData(data);
            } else {
                Debug.LogWarning("TryReconnect failed: " + data);
            }
        });
    }

    /// <summary>
    /// Disconnects and forgets the client; requests sent afterwards fail at once with "not
    /// connected" until Connect runs again.
    /// </summary>
    public void Close() {
        if (client != null) {
            client.disconnect();
            client = null;
        }
    }

    public static string GetChannelName() {
        return channel;
    }

    /// <summary>
    /// Every callback and push handler in this class runs inside this method, so it has to be
    /// called regularly.
    /// </summary>
    public void Update() {
        // Waits for neverEnterGame to be cleared, so a flag set before entry is kept and served
        // after it.
        if (needUpdateServerTime && !neverEnterGame) {
            needUpdateServerTime = false;
            Request("area.playerHandler.getServerTime", Msg(), UpdateServerTimeFinish, false);
        }

        // Only the items queued when this pass starts are handled; anything a callback queues, or
        // a reply that arrives meanwhile, waits for the next Update, and the lock is never held
        // while a callback runs.
        int count;
        lock (callBackItems) {
            count = callBackItems.Count;
        }
        for (int i = 0; i < count; i++) {
            CallBackItem item;
            lock (callBackItems) {
                item = callBackItems.Dequeue();
            }
            // The mask is hidden and the justOne key is released before the callback, so a
            // callback that sends the same request again is not refused as still open.
            if (item.needMask) {
                NetworkWaitingMask.ShowMask(false, item.requestKey);
            }
            if (item.justOne) {
                openRequests.Remove(item.requestKey);
            }
            // Items carry either a one-argument or a two-argument callback, and the two-argument
            // form also receives item.msg next to the reply; with neither set, the result is
            // dropped after the cleanup above.
            if (item.callback != null) {
                item.callback(item.data);
            } else if (item.callback2 != null) {
                item.callback2(item.data, item.msg);
            }
        }
    }

    /// <summary>
    /// Pairs the server's time with the local clock at the moment the reply is handled in Update; a
    /// failed reply leaves the previous pair untouched.
    /// </summary>
    void UpdateServerTimeFinish(JsonObject data) {
        if (Convert.ToInt32(data["code"]) == CODE_OK) {
            GameSystem.GameStartServerTime = Convert.ToInt64(data["serverTime"]);
            GameSystem.GameStartLocalTime = DateTime.Now;
        }
    }

    /// <summary>
    /// Replaces any existing client, so only one connection is live at a time; both outcomes are
    /// queued under the key "connect" without mask or justOne, so onConnected or onFailed runs
    /// later in Update and never inside this call.
    /// </summary>
    void Connect(string host, int port, Action onConnected, Action<JsonObject> onFailed) {
        Close();
        // OnUnableConnect and OnLoseConnect are bound to this client; Send and ListenPushes later
        // reach the client only through the field.
        client = new AdvancedPomeloClient(host, port, OnUnableConnect, OnLoseConnect);
        if (!client.connect(new JsonObject(), delegate(JsonObject handshake) {
            // The handshake reply is wrapped so that onConnected, which takes no arguments, can
            // ride the same queue as request results.
            Enqueue(new CallBackItem(delegate(JsonObject h) { onConnected(); }, handshake, "connect", null, false));
        })) {
            // A client that could not start is dropped, so Send reports "not connected" instead of
            // using it.
            client = null;
            Enqueue(new CallBackItem(onFailed, Failed("unable to connect to " + host + ":" + port), "connect", null, false));
        }
    }

    /// <summary>
    /// Only logs; callers learn of a failed start through Connect's false-return path.
    /// </summary>
    void OnUnableConnect(string error) {
        Debug.LogWarning("NetworkManager: unable to connect: " + error);
    }

    /// <summary>
    /// Fails every request still waiting for a reply, so that its callback runs, its mask is hidden
    /// and its justOne key is freed in Update.
    /// </summary>
    void OnLoseConnect(string error) {
        Debug.LogWarning("NetworkManager: connection lost: " + error);
        List<CallBackItem> lost;
        // The list is copied and cleared under the lock, and items are queued outside it; a reply
        // that arrives later for one of these items finds it gone from pendingItems and is
        // dropped.
        lock (pendingItems) {
            lost = new List<CallBackItem>(pendingItems);
            pendingItems.Clear();
        }
        for (int i = 0; i < lost.Count; i++) {
            CallBackItem item = lost[i];
            // The reply data is replaced, so callbacks see code 500 with a "connection lost:"
            // message.
            item.data = Failed("connection lost: " + error);
            Enqueue(item);
        }
    }

    /// <summary>
    /// Each push is queued like a reply and handled in Update, so the UI objects are only touched
    /// from Update's loop.
    /// </summary>
    void ListenPushes() {
        On("onBroadcast", delegate(JsonObject data) { UISystem.Instance.mainUI.AddNewBroadcast(data); });
        On("onJobProgress", delegate(JsonObject data) { UISystem.Instance.activityUI.PushRefreshTaskProgress(data); });
        On("onEatBread", delegate(JsonObject data) { UISystem.Instance.activityUI.PushRefreshChiBaoZi(data); });
        On("onNewTask", delegate(JsonObject data) { UISystem.Instance.taskUI.AddNewTask(data); });
        On("onFamilyTeamState", delegate(JsonObject data) { UISystem.Instance.familyUI.RefreshAfterServerPushedFamilyTeamState(); });
        On("onWorldChat", delegate(JsonObject data) { UISystem.Instance.worldChatUI.MarkAsNeedUpdateWroldChatData(); });
        On("onPrivateChat", delegate(JsonObject data) { UISystem.Instance.worldChatUI.ReceivePrivateChatData(data); });
        // A family chat push without a current family is ignored.
        On("onFamilyChat", delegate(JsonObject data) { if (Player.Family != null) Player.Family.ChatNeedUpdate = true; });
    }

    /// <summary>
    /// Uses the current client, so it only works after Connect has created one.
    /// </summary>
    void On(string route, Action<JsonObject> handler) {
        client.on(route, delegate(JsonObject data) {
            Enqueue(new CallBackItem(handler, data, route, null, false));
        });
    }

    /// <summary>
    /// An unset or empty variable gives 127.0.0.1.
    /// </summary>
    static string GateHost() {
        string host = Environment.GetEnvironmentVariable(GATE_HOST_SETTING);
        return string.IsNullOrEmpty(host) ? DEFAULT_GATE_HOST : host;
    }

    /// <summary>
    /// A missing or non-numeric value fails TryParse and gives 3014; any value that parses, such as
    /// "4000", is used as is.
    /// </summary>
    static int GatePort() {
        int port;
        return int.TryParse(Environment.GetEnvironmentVariable(GATE_PORT_SETTING), out port) ? port : DEFAULT_GATE_PORT;
    }
    #endregion

    #region request
    /// <summary>
    /// Although static, the call goes through Instance, creating it if needed. needMask defaults to
    /// true and justOne to false, so the calls that pass only a callback show the mask and may be
    /// sent while an identical one is open.
    /// </summary>
    static void Request(string route, JsonObject msg, Action<JsonObject> callback, bool needMask = true, bool justOne = false) {
        Instance.Send(route, msg, new CallBackItem(callback, null, RequestKey(route, msg, justOne), msg, needMask, justOne));
    }

    /// <summary>
    /// Same as above, for callers whose callback takes two JsonObjects.
    /// </summary>
    static void Request(string route, JsonObject msg, Action<JsonObject, JsonObject> callback, bool needMask = true, bool justOne = false) {
        Instance.Send(route, msg, new CallBackItem(callback, null, RequestKey(route, msg, justOne), msg, needMask, justOne));
    }

    /// <summary>
    /// Only justOne requests key on the message text. For example, area.heroHandler.upgrade with
    /// heroid 3 and with heroid 4 get different keys and both go out, while a repeat with heroid 3
    /// is refused until the first is delivered. Other requests key on the route alone, which is
    /// also the key given to the waiting mask.
    /// </summary>
    static string RequestKey(string route, JsonObject msg, bool justOne) {
        return justOne ? route + msg.ToString() : route;
    }

    /// <summary>
    /// Order matters: the justOne check comes first so a refused request never shows the mask, and
    /// the mask is shown before the connection check so the queued failure hides it again in
    /// Update.
    /// </summary>
    void Send(string route, JsonObject msg, CallBackItem item) {
        if (item.justOne) {
            if (openRequests.Contains(item.requestKey)) {
                Debug.LogWarning("NetworkManager: " + route + " is still open, not sent again");
                return;
            }
            // The key is held until Update delivers this item's result, whichever path produced
            // it.
            openRequests.Add(item.requestKey);
        }
        if (item.needMask) {
            NetworkWaitingMask.ShowMask(true, item.requestKey);
        }
        // Without a client, the failure is still queued rather than called at once, so the
        // caller's callback runs from Update.
        if (client == null) {
            item.data = Failed("not connected: " + route);
            Enqueue(item);
            return;
        }
        // Added before request is called, so a connection lost before the reply still fails this
        // item.
        lock (pendingItems) {
            pendingItems.Add(item);
        }
        client.request(route, msg, delegate(JsonObject data) {
            bool open;
            lock (pendingItems) {
                // Removal decides ownership: false means OnLoseConnect already failed the item,
                // and delivering it again would run the callback twice.
                open = pendingItems.Remove(item);
            }
            if (!open) {
                return;
            }
            item.data = data;
            Enqueue(item);
        });
    }

    /// <summary>
    /// Called from client callbacks as well as from Send and Connect, so the queue is only touched
    /// under its lock.
    /// </summary>
    void Enqueue(CallBackItem item) {
        lock (callBackItems) {
            callBackItems.Enqueue(item);
        }
    }

    /// <summary>
    /// Builds the same shape as a server reply, for example {code: 500, msg: "not connected:
    /// area.mailHandler.readMail"}, so callers need no separate error path.
    /// </summary>
    static JsonObject Failed(string message) {
        return Msg("code", CODE_FAILED, "msg", message);
    }

    /// <summary>
    /// Takes alternating key and value arguments: Msg("uid", 7) gives {uid: 7} and Msg() gives an
    /// empty object. A trailing key without a value is skipped because the loop needs i + 1 in
    /// range, and a key that is not a string throws InvalidCastException.
    /// </summary>
    static JsonObject Msg(params object[] fields) {
        JsonObject msg = new JsonObject();
        for (int i = 0; i + 1 < fields.Length; i += 2) {
            msg[(string)fields[i]] = fields[i + 1];
        }
        return msg;
    }

    /// <summary>
    /// Applies the projection to each element in enumeration order; an empty sequence gives an
    /// empty array.
    /// </summary>
    static JsonArray ToJsonArray<T>(IEnumerable<T> items, Func<T, object> item) {
        JsonArray array = new JsonArray();
        foreach (T t in items) {
            array.Add(item(t));
        }
        return array;
    }

    /// <summary>
    /// Sends only each hero's Id, as an int.
    /// </summary>
    static JsonArray HeroIds(IEnumerable<Hero> heros) {
        return ToJsonArray(heros, h => (object)(int)h.Id);
    }

    /// <summary>
    /// Each entry becomes an object with the soldier id under "sid" and the dictionary value under
    /// valueField; with "pos", key 3 and value 2 give {sid: 3, pos: 2}. SoldierDispatch passes
    /// "num", and the fight and formation calls pass "pos".
    /// </summary>
    static JsonArray Armys(Dictionary<SoldierId, int> soldiers, string valueField) {
        return ToJsonArray(soldiers, kv => (object)Msg("sid", (int)kv.Key, valueField, kv.Value));
    }
    #endregion

    #region player
    /// <summary>
    /// Runs without the mask; RestoreAP below shows the mask and is justOne, so a repeated tap
    /// while it is open is not sent.
    /// </summary>
    public static void RefreshAP(Action<JsonObject> callback) {
        Request("area.playerHandler.refreshAP", Msg(), callback, false);
    }

    public static void RestoreAP(Action<JsonObject> callback) {
        Request("area.playerHandler.restoreAP", Msg(), callback, true, true);
    }

    /// <summary>
    /// Rename and UseRenameCard are not justOne, so two identical renames can both be sent;
    /// UseRenameCard also sends the PropId as an int under "propID".
    /// </summary>
    public static void Rename(string nick, Action<JsonObject> callback) {
        Request("area.playerHandler.rename", Msg("nick", nick), callback);
    }

    public static void UseRenameCard(PropId propId, string nick, Action<JsonObject> callback) {
        Request("area.playerHandler.useRenameCard", Msg("propID", (int)propId, "nick", nick), callback);
    }

    public static void RandomName(Action<JsonObject> callback) {
        Request("area.playerHandler.randomName", Msg(), callback);
    }

    public static void ChangeMyHeadIcon(int headIconId, Action<JsonObject> callback) {
        Request("area.playerHandler.changeHeadIcon", Msg("headIcon", headIconId), callback);
    }

    public static void GetPlayerInfo(int uid, Action<JsonObject> callback) {
        Request("area.playerHandler.getPlayerInfo", Msg("uid", uid), callback);
    }

    public static void ViewFormation(int uid, Action<JsonObject> callback) {
        Request("area.playerHandler.viewFormation", Msg("uid", uid), callback);
    }

    /// <summary>
    /// Sent without the waiting mask; content is passed through as the caller built it.
    /// </summary>
    public static void UpdateTurtorialData(string content, Action<JsonObject> callback) {
        Request("area.playerHandler.updateTutorial", Msg("content", content), callback, false);
    }

    /// <summary>
    /// CDKeyExchange and the reward calls below are justOne, so the same message cannot be sent
    /// again until its result is delivered in Update.
    /// </summary>
    public static void CDKeyExchange(string cdkey, Action<JsonObject> callback) {
        Request("area.playerHandler.cdkeyExchange", Msg("cdkey", cdkey), callback, true, true);
    }

    public static void GainShareWXReward(Action<JsonObject> callback) {
        Request("area.playerHandler.gainShareWXReward", Msg(), callback, true, true);
    }

    public static void GainLevelUpReward(Action<JsonObject> callback) {
        Request("area.playerHandler.gainLevelUpReward", Msg(), callback, true, true);
    }

    public static void GainVipGift(int vip, Action<JsonObject> callback) {
        Request("area.playerHandler.gainVipGift", Msg("vip", vip), callback, true, true);
    }

    /// <summary>
    /// Keyed by route plus message text, so using 1 and then 5 of the same prop while the first is
    /// open sends both, but two identical uses send only one.
    /// </summary>
    public static void UseProp(PropId propId, int useNum, Action<JsonObject> callback) {
        Request("area.playerHandler.useProp", Msg("propID", (int)propId, "useNum", useNum), callback, true, true);
    }
    #endregion

    #region building, resource, worker, city
    /// <summary>
    /// Building ids are sent as their int values under "bid".
    /// </summary>
    public static void BuildingUpgrade(BuildingId bid, Action<JsonObject> callback) {
        Request("area.buildingHandler.upgrade", Msg("bid", (int)bid), callback, true, true);
    }

    /// <summary>
    /// instant is sent as 1 or 0; bool flags in the other messages are encoded the same way.
    /// </summary>
    public static void BuildingFinishCD(BuildingId bid, bool instant, Action<JsonObject> callback) {
        Request("area.buildingHandler.finishCD", Msg("bid", (int)bid, "instant", instant ? 1 : 0), callback, true, true);
    }

    // The workers changed on the population page go with their new numbers.
    public static void DispatchPeople(Action<JsonObject> callback) {
        // Sends one {wid, num} entry per changed worker, taking num from GameSystem.Workers at
        // call time; with no changed workers, people is an empty array.
        JsonArray people = ToJsonArray(UISystem.Instance.populationUI.changedWorkers.Keys,
            wid => (object)Msg("wid", (int)wid, "num", GameSystem.Workers[wid].PopulationCount));
        Request("area.buildingHandler.dispatchPeople", Msg("people", people), callback);
    }

    /// <summary>
    /// Sent without the mask.
    /// </summary>
    public static void ResourceSync(Action<JsonObject> callback) {
        Request("area.resourceHandler.sync", Msg(), callback, false);
    }

    /// <summary>
    /// rids and nums go as two separate arrays in the order given; crazy becomes 1 or 0.
    /// </summary>
    public static void ResourceCollect(int[] rids, int[] nums, bool crazy, Action<JsonObject> callback) {
        Request("area.resourceHandler.collect",
            Msg("rids", ToJsonArray(rids, r => (object)r), "nums", ToJsonArray(nums, n => (object)n), "crazy", crazy ? 1 : 0), callback, true, true);
    }

    /// <summary>
    /// Each dictionary entry becomes {rid, num}, in the dictionary's enumeration order.
    /// </summary>
    public static void MakeEquipment(Dictionary<ResourceId, int> equips, Action<JsonObject> callback) {
        Request("area.resourceHandler.makeEquipment",
            Msg("equips", ToJsonArray(equips, kv => (object)Msg("rid", (int)kv.Key, "num", kv.Value))), callback);
    }

    public static void CityLevelUp(Action<JsonObject> callback) {
        Request("area.cityHandler.levelUp", Msg(), callback, true, true);
    }

    public static void GetSubCityInfo(Action<JsonObject> callback) {
        Request("area.cityHandler.getSubCityInfo", Msg(), callback);
    }

    public static void BootOutSubCity(int uid, int tbid, Action<JsonObject> callback) {
        Request("area.cityHandler.bootOutSubCity", Msg("uid", uid, "tbid", tbid), callback);
    }

    public static void GetVassalData(Action<JsonObject> callback) {
        Request("area.cityHandler.getVassalData", Msg(), callback);
    }

    public static void TaxVassals(Action<JsonObject> callback) {
        Request("area.cityHandler.taxVassals", Msg(), callback, true, true);
    }

    public static void CollectTaxes(Action<JsonObject> callback) {
        Request("area.cityHandler.collectTaxes", Msg(), callback, true, true);
    }

    public static void KillVassalRebber(int tbid, Action<JsonObject> callback) {
        Request("area.cityHandler.killVassalRobber", Msg("tbid", tbid), callback);
    }

    /// <summary>
    /// Uses the two-argument callback form, which Update calls with item.msg as its second
    /// argument.
    /// </summary>
    public static void UseMigrationProp(PropId propId, int cityId, Action<JsonObject, JsonObject> callback) {
        Request("area.cityHandler.useMigrationProp", Msg("propID", (int)propId, "cityid", cityId), callback, true, true);
    }
    #endregion

    #region army
    /// <summary>
    /// The changed counts are sent under "num".
    /// </summary>
    public static void SoldierDispatch(Dictionary<SoldierId, int> changed, Action<JsonObject> callback) {
        Request("area.armyHandler.soldierDispatch", Msg("armys", Armys(changed, "num")), callback);
    }

    public static void AutoAddSoldier(SoldierId sid, int num, Action<JsonObject> callback) {
        Request("area.armyHandler.autoAddSoldier", Msg("sid", (int)sid, "num", num), callback);
    }

    public static void ArmyTrain(SoldierId sid, Action<JsonObject> callback) {
        Request("area.armyHandler.train", Msg("sid", (int)sid), callback, true, true);
    }

    public static void ArmyTrainFinishCD(SoldierId sid, bool instant, Action<JsonObject> callback) {
        Request("area.armyHandler.trainFinishCD", Msg("sid", (int)sid, "instant", instant ? 1 : 0), callback, true, true);
    }

    /// <summary>
    /// The dictionary values are sent as "pos", not as counts.
    /// </summary>
    public static void SetPkArmys(Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback) {
        Request("area.armyHandler.setPkArmys", Msg("armys", Armys(soldiers, "pos")), callback);
    }

    /// <summary>
    /// Not justOne, unlike ArmyFinishResearch, so repeated starts are all sent.
    /// </summary>
    public static void ArmyStartResearch(SoldierId sid, int type, int value, Action<JsonObject, JsonObject> callback) {
        Request("area.armyHandler.startResearch", Msg("sid", (int)sid, "type", type, "value", value), callback);
    }

    public static void ArmyFinishResearch(SoldierId sid, int type, int value, bool instant, Action<JsonObject, JsonObject> callback) {
        Request("area.armyHandler.finishResearch", Msg("sid", (int)sid, "type", type, "value", value, "instant", instant ? 1 : 0), callback, true, true);
    }
    #endregion

    #region hero
    public static void HeroUpgrade(HeroId heroId, Action<JsonObject> callback) {
        Request("area.heroHandler.upgrade", Msg("heroid", (int)heroId), callback, true, true);
    }

    public static void HeroEvolve(HeroId heroId, Action<JsonObject> callback) {
        Request("area.heroHandler.evolve", Msg("heroid", (int)heroId), callback, true, true);
    }

    /// <summary>
    /// property is sent unchanged under "prop", with times as given.
    /// </summary>
    public static void HeroTrain(HeroId heroId, string property, int times, Action<JsonObject> callback) {
        Request("area.heroHandler.train", Msg("heroid", (int)heroId, "prop", property, "times", times), callback, true, true);
    }

    /// <summary>
    /// Only the hero ids are sent, via HeroIds.
    /// </summary>
    public static void DispatchHeroToBuilding(List<Hero> heros, BuildingId bid, Action<JsonObject> callback) {
        Request("area.heroHandler.dispatchToBuilding", Msg("bid", (int)bid, "heros", HeroIds(heros)), callback);
    }

    public static void DispatchHeroToSoldier(List<Hero> heros, SoldierId sid, Action<JsonObject> callback) {
        Request("area.heroHandler.dispatchToSoldier", Msg("sid", (int)sid, "heros", HeroIds(heros)), callback);
    }

    public static void GetHeroGroupData(Action<JsonObject> callback) {
        Request("area.heroHandler.getHeroGroup", Msg(), callback);
    }

    /// <summary>
    /// data is nested as given under "data", beside the group index.
    /// </summary>
    public static void SetHeroGroupData(int index, JsonObject data, Action<JsonObject> callback) {
        Request("area.heroHandler.setHeroGroup", Msg("index", index, "data", data), callback);
    }

    /// <summary>
    /// isFree is part of the justOne key, so a free summon and a paid summon can be open at once.
    /// </summary>
    public static void AdvanceSummon(bool isFree, Action<JsonObject> callback) {
        Request("area.heroHandler.advanceSummon", Msg("isFree", isFree ? 1 : 0), callback, true, true);
    }

    public static void ExtremeSummon(Action<JsonObject> callback) {
        Request("area.heroHandler.extremeSummon", Msg(), callback, true, true);
    }

    public static void RandomEvent(Action<JsonObject> callback) {
        Request("area.heroHandler.randomEvent", Msg(), callback);
    }
    #endregion

    #region fight
    public static void InvadeFind(Action<JsonObject> callback) {
        Request("area.fightHandler.invadeFind", Msg(), callback);
    }

    /// <summary>
    /// Fight calls send the formation through Armys with "pos" and are justOne, so a second tap
    /// with the same formation is refused while the first fight is open.
    /// </summary>
    public static void InvadeFight(Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback) {
        Request("area.fightHandler.invadeFight", Msg("armys", Armys(soldiers, "pos")), callback, true, true);
    }

    public static void GetRobberInfo(Action<JsonObject> callback) {
        Request("area.fightHandler.getRobberInfo", Msg(), callback);
    }

    public static void RobberFight(int robberId, Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback) {
        Request("area.fightHandler.robberFight", Msg("robberid", robberId, "armys", Armys(soldiers, "pos")), callback, true, true);
    }

    public static void RobberSweep(int robberId, Action<JsonObject> callback) {
        Request("area.fightHandler.robberSweep", Msg("robberid", robberId), callback, true, true);
    }

    public static void TutorialFight(Action<JsonObject> callback) {
        Request("area.fightHandler.tutorialFight", Msg(), callback, true, true);
    }

    /// <summary>
    /// The key includes uid, so fights against two different players can be open together.
    /// </summary>
    public static void PVPFight(int uid, Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback) {
        Request("area.fightHandler.pvpFight", Msg("uid", uid, "armys", Armys(soldiers, "pos")), callback, true, true);
    }

    public static void PvpReplay(int pkLogId, int mailId, Action<JsonObject> callback) {
        Request("area.fightHandler.pvpReplay", Msg("pklogid", pkLogId, "mailid", mailId), callback);
    }

    public static void GetTournamentInfo(Action<JsonObject> callback) {
        Request("area.arenaHandler.getInfo", Msg(), callback);
    }

    public static void TournamentFight(int rivalId, Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback) {
        Request("area.arenaHandler.fight", Msg("rivalid", rivalId, "armys", Armys(soldiers, "pos")), callback, true, true);
    }

    public static void ResetTournament(Action<JsonObject> callback) {
        Request("area.arenaHandler.reset", Msg(), callback, true, true);
    }

    public static void GetTournamentReward(int boxId, Action<JsonObject> callback) {
        Request("area.arenaHandler.getReward", Msg("boxid", boxId), callback, true, true);
    }
    #endregion

    #region shop
    public static void ShopData(Action<JsonObject> callback) {
        Request("area.shopHandler.shopData", Msg(), callback);
    }

    public static void ShopRefresh(Action<JsonObject> callback) {
        Request("area.shopHandler.shopRefresh", Msg(), callback, true, true);
    }

    /// <summary>
    /// index, item id and num all form the justOne key, so buying a different quantity from the
    /// same slot is not refused.
    /// </summary>
    public static void ShopBuy(int index, int itemId, int num, Action<JsonObject> callback) {
        Request("area.shopHandler.shopBuy", Msg("index", index, "id", itemId, "num", num), callback, true, true);
    }

    public static void MedalShopData(Action<JsonObject> callback) {
        Request("area.shopHandler.medalShopData", Msg(), callback);
    }

    public static void MedalShopRefresh(Action<JsonObject> callback) {
        Request("area.shopHandler.medalShopRefresh", Msg(), callback, true, true);
    }

    public static void MedalShopBuy(int index, int itemId, int num, Action<JsonObject> callback) {
        Request("area.shopHandler.medalShopBuy", Msg("index", index, "id", itemId, "num", num), callback, true, true);
    }

    /// <summary>
    /// traderId is sent under the plain key "id".
    /// </summary>
    public static void BuyExclusiveShopItem(int traderId, Action<JsonObject> callback) {
        Request("area.shopHandler.buyTraderItem", Msg("id", traderId), callback, true, true);
    }

    public static void ResetTraderBuyCount(Action<JsonObject> callback) {
        Request("area.shopHandler.resetTraderBuyCount", Msg(), callback, true, true);
    }

    public static void BuySecretShopItem(int secretShopId, Action<JsonObject> callback) {
        Request("area.shopHandler.buyMysticItem", Msg("id", secretShopId), callback, true, true);
    }

    public static void ResetSecretShopBuyCount(Action<JsonObject> callback) {
        Request("area.shopHandler.resetMysticBuyCount", Msg(), callback, true, true);
    }
    #endregion

    #region mail, task, rank
    public static void RequestMailList(Action<JsonObject> callback) {
        Request("area.mailHandler.getMailList", Msg(), callback);
    }

    public static void ReadMail(int mailId, Action<JsonObject> callback) {
        Request("area.mailHandler.readMail", Msg("mailid", mailId), callback);
    }

    /// <summary>
    /// FinishTask is justOne per tid, while ReadTask below is not.
    /// </summary>
    public static void FinishTask(int tid, Action<JsonObject> callback) {
        Request("area.taskHandler.finishTask", Msg("tid", tid), callback, true, true);
    }

    public static void ReadTask(int tid, Action<JsonObject> callback) {
        Request("area.taskHandler.readTask", Msg("tid", tid), callback);
    }

    /// <summary>
    /// type is passed through as the caller's int.
    /// </summary>
    public static void GetRankingData(int type, Action<JsonObject> callback) {
        Request("area.rankHandler.getRanking", Msg("type", type), callback);
    }

    public static void GetRankingFamilyInfo(int familyId, Action<JsonObject> callback) {
        Request("area.rankHandler.getFamilyInfo", Msg("teamid", familyId), callback);
    }
    #endregion

    #region activity, pay
    public static void ActivityReward(int actId, Action<JsonObject> callback) {
        Request("area.activityHandler.reward", Msg("actid", actId), callback, true, true);
    }

    public static void JobReward(int jobId, Action<JsonObject> callback) {
        Request("area.activityHandler.jobReward", Msg("jobid", jobId), callback, true, true);
    }

    public static void JobBoxReward(Action<JsonObject> callback) {
        Request("area.activityHandler.jobBoxReward", Msg(), callback, true, true);
    }

    /// <summary>
    /// Sends an empty message, so its justOne key is the route followed by the empty object's text.
    /// </summary>
    public static void MonthCheckIn(Action<JsonObject> callback) {
        Request("area.activityHandler.monthCheckIn", Msg(), callback, true, true);
    }

    public static void OnlineReward(Action<JsonObject> callback) {
        Request("area.activityHandler.onlineReward", Msg(), callback, true, true);
    }

    public static void EatBaoZi(Action<JsonObject> callback) {
        Request("area.activityHandler.eatBread", Msg(), callback, true, true);
    }

    public static void BuyGrowFund(Action<JsonObject> callback) {
        Request("area.activityHandler.buyGrowFund", Msg(), callback, true, true);
    }

    public static void GetMonthCardGroupPurchaseData(Action<JsonObject> callback) {
        Request("area.activityHandler.monthCardGroupPurchase", Msg(), callback);
    }

    public static void HeroPayInfo(Action<JsonObject> callback) {
        Request("area.activityHandler.heroPayInfo", Msg(), callback);
    }

    public static void HeroPayReward(Action<JsonObject> callback) {
        Request("area.activityHandler.heroPayReward", Msg(), callback, true, true);
    }

    public static void OpTotalPayData(Action<JsonObject> callback) {
        Request("area.activityHandler.opTotalPay", Msg(), callback);
    }

    /// <summary>
    /// An instance method, unlike its neighbours, but Request still sends through Instance, so the
    /// singleton's client is used whichever object it is called on.
    /// </summary>
    public void PayStart(string price, int payId, Action<JsonObject> callback) {
        Request("area.payHandler.payStart", Msg("price", price, "payid", payId, "channel", channel), callback, true, true);
    }

    public static void PayGiftRecv(int payId, Action<JsonObject> callback) {
        Request("area.payHandler.payGiftRecv", Msg("payid", payId), callback, true, true);
    }

    public static void MonthCardRecv(Action<JsonObject> callback) {
        Request("area.payHandler.monthCardRecv", Msg(), callback, true, true);
    }

    public static void SuperMonthCardRecv(Action<JsonObject> callback) {
        Request("area.payHandler.superMonthCardRecv", Msg(), callback, true, true);
    }

    public static void GetNewRechargeDatas(Action<JsonObject> callback) {
        Request("area.payHandler.getRechargeList", Msg(), callback);
    }
    #endregion

    #region chat
    public static void SendWorldChatData(string words, Action<JsonObject> callback) {
        Request("chat.chatHandler.sendWorld", Msg("words", words), callback);
    }

    /// <summary>
    /// Sent without the mask; time is a long and goes as is.
    /// </summary>
    public static void GetWorldChatData(long time, Action<JsonObject> callback) {
        Request("chat.chatHandler.getWorld", Msg("time", time), callback, false);
    }

    /// <summary>
    /// Sends the sender's and the receiver's id, head icon, name and vip in one message.
    /// </summary>
    public static void SendPrivateChatData(int uid, string words, int headIconId, string playerName, int vip,
        int receivePlayerId, int receiveHeadIconId, string receivePlayerName, int receiveVip, Action<JsonObject> callback) {
        Request("chat.chatHandler.sendPrivate", Msg("uid", uid, "words", words, "headIconId", headIconId, "playerName", playerName, "vip", vip,
            "receivePlayerId", receivePlayerId, "receiveHeadIconId", receiveHeadIconId, "receivePlayerName", receivePlayerName, "receiveVip", receiveVip), callback);
    }

    public static void GetPrivateChatData(long time, Action<JsonObject> callback) {
        Request("chat.chatHandler.getPrivate", Msg("time", time), callback, false);
    }

    public static void GetChatBlacklist(Action<JsonObject> callback) {
        Request("chat.chatHandler.getBlacklist", Msg(), callback);
    }

    public static void AddPlayerToChatBlacklist(int uid, Action<JsonObject> callback) {
        Request("chat.chatHandler.addBlacklist", Msg("uid", uid), callback);
    }
    #endregion

    #region family
    /// <summary>
    /// Family ids go under "teamid" in these calls; CreateFamily is justOne, with icon and name in
    /// the key.
    /// </summary>
    public static void CreateFamily(int icon, string name, Action<JsonObject> callback) {
        Request("area.familyHandler.create", Msg("icon", icon, "name", name), callback, true, true);
    }

    public static void DismissFamily(Action<JsonObject> callback) {
        Request("area.familyHandler.dismiss", Msg(), callback);
    }

    public static void QuitFamily(Action<JsonObject> callback) {
        Request("area.familyHandler.quit", Msg(), callback);
    }

    public static void JoinFamily(int familyId, Action<JsonObject> callback) {
        Request("area.familyHandler.join", Msg("teamid", familyId), callback);
    }

    public static void SearchAllFamily(Action<JsonObject> callback) {
        Request("area.familyHandler.searchAll", Msg(), callback);
    }

    public static void SearchFamilyByID(int familyId, Action<JsonObject> callback) {
        Request("area.familyHandler.searchById", Msg("teamid", familyId), callback);
    }

    /// <summary>
    /// chatTime is a long, passed as given.
    /// </summary>
    public static void GetFamilyInfo(long chatTime, Action<JsonObject> callback) {
        Request("area.familyHandler.getInfo", Msg("chatTime", chatTime), callback);
    }

    public static void FamilyCheckIn(Action<JsonObject> callback) {
        Request("area.familyHandler.checkIn", Msg(), callback, true, true);
    }

    public static void FamilyUpgrade(Action<JsonObject> callback) {
        Request("area.familyHandler.upgrade", Msg(), callback, true, true);
    }

    public static void ChangeFamilyAnnouncement(string announcement, Action<JsonObject> callback) {
        Request("area.familyHandler.changeAnnouncement", Msg("announcement", announcement), callback);
    }

    public static void ChangeFamilySlogan(string slogan, int cityLevel, Action<JsonObject> callback) {
        Request("area.familyHandler.changeSlogan", Msg("slogan", slogan, "cityLevel", cityLevel), callback);
    }

    public static void ChangeFamilyName(string name, Action<JsonObject> callback) {
        Request("area.familyHandler.changeName", Msg("name", name), callback, true, true);
    }

    /// <summary>
    /// icon, outline and iconStr all go in one message.
    /// </summary>
    public static void ChangeFamilyIcon(int icon, int outline, string iconStr, Action<JsonObject> callback) {
        Request("area.familyHandler.changeIcon", Msg("icon", icon, "outline", outline, "iconStr", iconStr), callback);
    }

    public static void FamilyEmailAll(string title, string content, Action<JsonObject> callback) {
        Request("area.familyHandler.emailAll", Msg("title", title, "content", content), callback);
    }

    public static void FamilySpeak(string content, Action<JsonObject> callback) {
        Request("area.familyHandler.speak", Msg("content", content), callback);
    }

    public static void GetFamilyLog(Action<JsonObject> callback) {
        Request("area.familyHandler.getLog", Msg(), callback);
    }

    public static void GetFamilyEnemyLog(Action<JsonObject> callback) {
        Request("area.familyHandler.getEnemyLog", Msg(), callback);
    }

    /// <summary>
    /// The role enum is sent as its int value.
    /// </summary>
    public static void FamilyAppoint(int uid, FamilyRole role, Action<JsonObject> callback) {
        Request("area.familyHandler.appoint", Msg("uid", uid, "role", (int)role), callback);
    }

    public static void KickMember(int uid, Action<JsonObject> callback) {
        Request("area.familyHandler.kickMember", Msg("uid", uid), callback);
    }

    public static void GetFamilyShopData(Action<JsonObject> callback) {
        Request("area.familyHandler.getShopData", Msg(), callback);
    }

    public static void RefreshFamilyShopData(Action<JsonObject> callback) {
        Request("area.familyHandler.refreshShopData", Msg(), callback, true, true);
    }

    public static void BuyFamilyShopItem(int pos, int rid, int num, Action<JsonObject> callback) {
        Request("area.familyHandler.buyShopItem", Msg("pos", pos, "rid", rid, "num", num), callback, true, true);
    }

    public static void GetFamilyMoneyPacketList(Action<JsonObject> callback) {
        Request("area.familyHandler.getMoneyPacketList", Msg(), callback);
    }

    /// <summary>
    /// diamond and num go as separate fields, and the justOne key covers both.
    /// </summary>
    public static void SendFamilyMoneyPacket(int diamond, int num, Action<JsonObject> callback) {
        Request("area.familyHandler.sendMoneyPacket", Msg("diamond", diamond, "num", num), callback, true, true);
    }

    public static void ReceiveFamilyMoneyPacket(int packetId, Action<JsonObject> callback) {
        Request("area.familyHandler.receiveMoneyPacket", Msg("packetid", packetId), callback, true, true);
    }

    public static void GetFamilyMoneyPacketDetailInfo(int packetId, Action<JsonObject> callback) {
        Request("area.familyHandler.getMoneyPacketDetail", Msg("packetid", packetId), callback);
    }

    public static void GetFamilyTeamData(int familyId, Action<JsonObject> callback) {
        Request("area.familyHandler.getTeamData", Msg("teamid", familyId), callback);
    }

    /// <summary>
    /// groupId is a long, unlike the other ids here.
    /// </summary>
    public static void JoinFamilyTeam(int familyId, int heroId, long groupId, Action<JsonObject> callback) {
        Request("area.familyHandler.joinTeam", Msg("teamid", familyId, "heroid", heroId, "groupid", groupId), callback);
    }

    public static void QuitFamilyTeam(int familyId, int heroId, Action<JsonObject> callback) {
        Request("area.familyHandler.quitTeam", Msg("teamid", familyId, "heroid", heroId), callback);
    }

    public static void GainFamilyTeamReward(int familyId, Action<JsonObject> callback) {
        Request("area.familyHandler.gainTeamReward", Msg("teamid", familyId), callback, true, true);
    }
    #endregion

    #region attack city
    public static void GetAttackCityState(Action<JsonObject> callback) {
        Request("area.siegeHandler.getState", Msg(), callback);
    }

    public static void GetMyFamilyCityData(Action<JsonObject> callback) {
        Request("area.siegeHandler.getMyFamilyCityData", Msg(), callback);
    }

    /// <summary>
    /// Two-argument callback: Update also passes item.msg.
    /// </summary>
    public static void GetStateCityData(int state, Action<JsonObject, JsonObject> callback) {
        Request("area.siegeHandler.getStateCityData", Msg("state", state), callback);
    }

    // familyUsed 1: asked by the family page, which shows the summary itself; showRecall 0: leave the recall button as it is.
    public static void GetCitySummery(int cityId, bool isOwn, Action<JsonObject, JsonObject> callback, int familyUsed = 0, int showRecall = 1) {
        // isOwn becomes 1 or 0; familyUsed and showRecall are ints sent as given, with defaults of
        // 0 and 1.
        Request("area.siegeHandler.getCitySummary",
            Msg("cityid", cityId, "isOwn", isOwn ? 1 : 0, "familyUsed", familyUsed, "showRecall", showRecall), callback);
    }

    public static void AcDeclareWar(int cityId, bool isOwn, Action<JsonObject> callback) {
        Request("area.siegeHandler.declareWar", Msg("cityid", cityId, "isOwn", isOwn ? 1 : 0), callback, true, true);
    }

    /// <summary>
    /// Two-argument callback; gate, force and marchToken are passed through as ints, and all five
    /// values form the justOne key.
    /// </summary>
    public static void ACSendTroop(int cityId, int gate, bool isOwn, int force, int marchToken, Action<JsonObject, JsonObject> callback) {
        Request("area.siegeHandler.sendTroop",
            Msg("cityid", cityId, "gate", gate, "isOwn", isOwn ? 1 : 0, "force", force, "marchToken", marchToken), callback, true, true);
    }

    public static void AcRecallTroop(int cityId, Action<JsonObject> callback) {
        Request("area.siegeHandler.recallTroop", Msg("cityid", cityId), callback, true, true);
    }

    public static void RecallList(int cityId, Action<JsonObject> callback) {
        Request("area.siegeHandler.recallList", Msg("cityid", cityId), callback);
    }

    public static void ACTroopTransfer(int troopId, int gate, Action<JsonObject> callback) {
        Request("area.siegeHandler.troopTransfer", Msg("troopid", troopId, "gate", gate), callback, true, true);
    }

    public static void ACGetTroopDetail(int troopId, Action<JsonObject> callback) {
        Request("area.siegeHandler.getTroopDetail", Msg("troopid", troopId), callback);
    }

    public static void ACViewPklog(int pkLogId, Action<JsonObject> callback) {
        Request("area.siegeHandler.viewPklog", Msg("pklogid", pkLogId), callback);
    }

    public static void AcRankData(int cityId, Action<JsonObject> callback) {
        Request("area.siegeHandler.rankData", Msg("cityid", cityId), callback);
    }

    public static void AcRankReward(int cityId, Action<JsonObject> callback) {
        Request("area.siegeHandler.rankReward", Msg("cityid", cityId), callback, true, true);
    }

    public static void AcDailyReward(int cityId, Action<JsonObject> callback) {
        Request("area.siegeHandler.dailyReward", Msg("cityid", cityId), callback, true, true);
    }

    public static void GetCityGateInWarData(bool isOwn, int cityId, int gate, Action<JsonObject> callback) {
        Request("area.siegeHandler.getGateInWarData", Msg("isOwn", isOwn ? 1 : 0, "cityid", cityId, "gate", gate), callback);
    }

    public static void GetCityGatePreWarData(bool isOwn, int cityId, int gate, Action<JsonObject> callback) {
        Request("area.siegeHandler.getGatePreWarData", Msg("isOwn", isOwn ? 1 : 0, "cityid", cityId, "gate", gate), callback);
    }

    public static void GetAtkCityArmys(Action<JsonObject> callback) {
        Request("area.siegeHandler.getArmys", Msg(), callback);
    }

    /// <summary>
    /// Each troop becomes {sid, num, pos, heros}, taking sid, num and pos from the troop as they
    /// are and reducing heroes to their ids; an empty list sends an empty armys array.
    /// </summary>
    public static void SetAtkCityArmys(List<SetPreTroopData> troops, Action<JsonObject> callback) {
        Request("area.siegeHandler.setArmys",
            Msg("armys", ToJsonArray(troops, t => (object)Msg("sid", t.sid, "num", t.num, "pos", t.pos, "heros", HeroIds(t.heros)))), callback);
    }

    /// <summary>
    /// propId is already an int here and goes under "propID", like the PropId-based calls.
    /// </summary>
    public static void UseMarchOrder(int troopId, int propId, int useNum, Action<JsonObject, JsonObject> callback) {
        Request("area.siegeHandler.useMarchOrder", Msg("troopid", troopId, "propID", propId, "useNum", useNum), callback, true, true);
    }

    public static void AttackCityPreFight(int troopId, int defTroopId, int defUid, string defName, Action<JsonObject, JsonObject> callback) {
        Request("area.siegeHandler.preFight", Msg("troopid", troopId, "defTroopid", defTroopId, "defUid", defUid, "defName", defName), callback, true, true);
    }

    /// <summary>
    /// Not justOne; winner and force are sent as given.
    /// </summary>
    public static void UpdatePreFightWinnerForce(int winner, int force, Action<JsonObject> callback) {
        Request("area.siegeHandler.updatePreFightWinnerForce", Msg("winner", winner, "force", force), callback);
    }
    #endregion
}
