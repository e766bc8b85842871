/*
 * Runs the client's start-up sequence as a small state machine that Update ticks every frame. Init
 * requests the server address and moves straight on to Launch. Launch waits for the launch page
 * duration and for the packaged text data. Login loads the login scene, retries the address query,
 * requests the server list and starts hot data processing. Loading waits for merged scenes before
 * EnterGame connects to the game server. Network and asset callbacks never change state
 * themselves; they set flags such as serverInfoReceived and gameLaunched, which Update polls.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJson;
using GOLib.Tool;
using Debug = UnityEngine.Debug;
using SLGSanGuo.DataClass;


/// <summary>
/// Each phase has an explicit value, so reordering the members keeps every phase's integer
/// unchanged.
/// </summary>
public enum GamePhase
{
    launch = 0,
    login = 1,
    prepare = 2,
    running = 3,
    over = 4,
    GetServerAddress = 5,
    CheckLocalDataVersion = 6,
    CopyLocalData = 7,
    UnzipLocalData = 8,
    CheckSeverDataVersion = 9,
    DownloadServerData = 10,
    VerifyDownloadedData = 11,
    InitGameScene = 12,
}

public class GameManager : MonoBehaviour
{
    public static GamePhase Phase = GamePhase.launch;

    /// <summary>
    /// The start-up stages, listed in the order the sequence advances; None is the initial value of
    /// the state field, so the first ChangeState(Init) runs a full exit/enter pair.
    /// </summary>
    public enum State
    {
        None, 
        Init, 
        Launch, 
        Login, 
        Loading, 
        EnterGame, 
    }

    /// <summary>
    /// Minimum number of seconds spent in Launch. Update compares the accumulated timer against it,
    /// so with 1 the move to Login happens on the first frame after one second has passed, and only
    /// if gameLaunched is also set.
    /// </summary>
    float launchPageDuration = 1f;

    /// <summary>
    /// Raised by ChangeState after the state field is updated but before the new state's enter
    /// logic runs, so subscribers see the new state before its setup has happened.
    /// </summary>
    public Action<State> Event_StateChanged;

    /// <summary>
    /// Set from outside this class; the Login branch of Update polls it to start hot data
    /// processing once.
    /// </summary>
    public bool ServerListReceived
    {
        get{ return serverListReceived; }
        set{ serverListReceived = value; }
    }

    State state;
    float timer;
    /// <summary>
    /// Set when the packaged text data finishes loading; Launch cannot advance until it is true.
    /// </summary>
    bool gameLaunched = false;
    /// <summary>
    /// True from the moment the login scene is requested until the server list request is made.
    /// </summary>
    bool startLoadingScene = false;
    /// <summary>
    /// Guards AssetManager.ProcessHotData so it runs only once, even though Update sees
    /// ServerListReceived as true on every later frame.
    /// </summary>
    bool startUpdateHotData = false;
    /// <summary>
    /// Set when the address query succeeds, and on iPhone only after the device id request also
    /// succeeds.
    /// </summary>
    bool serverInfoReceived = false;
    bool serverListReceived = false;

    public GameLaunchUI gameLaunchUI;

    public EnterGameLoadUI gameLoadUI;


    private static GameManager instance;
    public static GameManager Instance
    {
    get{
            return instance;
        }
    }

    /// <summary>
    /// Reads instance directly, so it throws NullReferenceException if used before any
    /// GameManager's Awake has run.
    /// </summary>
    public static State GameState
    {
        get{
            return instance.state;
        }
    }


    /// <summary>
    /// Prepares AssetManager before Start uses it to load the text bundle; the splash activity is
    /// launched only on Android.
    /// </summary>
    void Awake(){
        AssetManager.Init();
        if( Application.platform == RuntimePlatform.Android){
            AndroidInterfaces.CallStartSplashActivity();
        }
        instance = this;
    }

    // Use this for initialization
    void Start () {
        EnterGameLoadUI.Instance.loadingPage.gameObject.SetActive(false);
        SceneManager.Instance.Event_ScenesMergeFinish += OnSceneMergeFinished;
        AssetManager.Event_ProcessHotDataFinish += OnHotDataFinished;

        // InitGame calls ChangeState(Launch) from inside this call, so by the time this line
        // returns the state is already Launch and the address coroutine has been started.
        ChangeState(State.Init);

        UISystem.InitStaticFontDict();
        UISystem.LoadReplacementFont();

        // Loads the text bundle shipped in the package; the last argument is true here and false
        // in OnHotDataFinished. The callback sets gameLaunched, which lets Launch advance.
        CoroutineTool.DoCoroutine(AssetManager.LoadPackedData("TextDatas.unity3d", "TextDatas", OnPackageTextDataLoadFinished, true), null);
    }

    // Update is called once per frame
    void Update () {
        switch(state)
        {
            case State.None:
                break;
            case State.Launch:
                // timer only grows while in Launch and is never reset, so it measures the time
                // since Launch was entered.
                timer += Time.deltaTime;
                if(timer > launchPageDuration && gameLaunched){
                    ChangeState(State.Login);
                }
                break;
            case State.Login:
                // Retry countdown for a failed address query. It uses RealTime.deltaTime and only
                // runs in Login, so a failure reported during Launch waits until Login to retry. A
                // timer of 2 counts down over about two seconds; the flag is cleared before the
                // new query so that another failure can arm the timer again.
                if(queryServerAddressFailed && queryServerAddressTimer > 0)
                {
                    queryServerAddressTimer -= RealTime.deltaTime;
                    if(queryServerAddressTimer <=0)
                    {
                        queryServerAddressFailed = false;
                        NetworkManager.Instance.QueryServerAddress(QueryServerAddressFinish);
                    }
                }
                // Needs both the login scene request and the server address; whichever arrives
                // last lets this run, and it runs only once because startLoadingScene is cleared.
                if(startLoadingScene && serverInfoReceived){
                    startLoadingScene = false;
                    InitialUI.Instance.GetServerList(true);
                }
                if(!startUpdateHotData && ServerListReceived){
                    startUpdateHotData = true;
                    AssetManager.ProcessHotData();
                }
                    
                break;
            case State.Loading:
                // Loading has no timeout; it stays in this state until SceneManager reports that
                // the scenes are merged.
                if(SceneManager.SceneMerged){
                    ChangeState(State.EnterGame);
                }
                break;
        }

        // The download and asset managers are ticked every frame, whatever the state.
        DownloadManager.Instance.Update();
        AssetManager.Update();
    }

    public State GetCurrentState()
    {
        return state;
    }

    void EnterState(State state)
    {
        switch(state)
        {
            case State.Init:
                InitGame();
                break;
            case State.Launch:
                LaunchGame();
                break;
            case State.Login:
                InitLoginPage();
                break;
            case State.Loading:
                StartGameLoading();
                break;
            case State.EnterGame:
                EnterGame();
                break;
        }
    }

    void ExitState(State state)
    {
        switch(state)
        {
            case State.None:
                break;
            case State.Launch:
                break;
            case State.Login:
                break;
            case State.Loading:
                break;
        }
    }

    /// <summary>
    /// Asking for the current state does nothing. Otherwise the order is: exit the old state,
    /// assign, notify, enter the new state. An enter handler may call ChangeState again, as
    /// InitGame does, which nests a complete transition inside this one.
    /// </summary>
    public void ChangeState(State state)
    {
        if(this.state != state)
        {
            ExitState(this.state);
            this.state = state;
            if(Event_StateChanged != null){
                Event_StateChanged(this.state);
            }
            EnterState(this.state);
        }
    }

    /// <summary>
    /// Starts the address request before moving to Launch, so the network round trip overlaps the
    /// launch page.
    /// </summary>
    void InitGame()
    {
        RequestServerInfo();
        ChangeState(State.Launch);
    }

    void LaunchGame()
    {
        Debug.Log("开始启动游戏");
        gameLaunchUI.pageObject.gameObject.SetActive(true);
    }

    /// <summary>
    /// Handles the text bundle reloaded after hot data. On success it replaces the text data,
    /// raises the loaded event and only then asks SceneManager to load scenes. On an error or a
    /// null object nothing advances.
    /// </summary>
    void OnTextDataLoadFinished(string error, UnityEngine.Object loadObject)
    {
        if(error!=null){
            Debug.LogError(error);
        }
        else
        {
            if(loadObject == null){
                Debug.LogError("加载本地化文本失败！");
            }
            else{
                DataManager.SetTextDatas(loadObject as TextDatas);
                DataManager.textDataLoaded = true;
                if(DataManager.Event_TextData_Loaded != null){
                    DataManager.Event_TextData_Loaded();        
                }
                SceneManager.Instance.LoadScenes();
            }
        }
    }
    
    /// <summary>
    /// Handles the packaged text bundle; on success it sets gameLaunched instead of loading scenes.
    /// </summary>
    void OnPackageTextDataLoadFinished(string error, UnityEngine.Object loadObject)
    {
        if(error!=null){
            Debug.LogError(error);
        }
        else
        {
            if(loadObject == null){
                Debug.LogError("加载包内本地化文本失败！");
            }
            else{
                DataManager.SetTextDatas(loadObject as TextDatas);
                DataManager.textDataLoaded = true;
                if(DataManager.Event_TextData_Loaded != null){
                    DataManager.Event_TextData_Loaded();        
                }
                gameLaunched = true;
            }
        }
    }

    void OnSceneMergeFinished()
    {
    }

    /// <summary>
    /// Runs when AssetManager finishes hot data processing. The catch only sees exceptions thrown
    /// while starting the coroutine, and ActiveGame(2) is sent whether or not it threw.
    /// </summary>
    void OnHotDataFinished()
    {
        
        
        try{
            Debug.Log("InitLoginPage(), Load TextDatas.unity3d ...");
            CoroutineTool.DoCoroutine(AssetManager.LoadPackedData("TextDatas.unity3d", "TextDatas", OnTextDataLoadFinished, false), null);
        }
        catch(Exception)
        {
            Debug.Log("InitLoginPage(), Load TextDatas.unity3d catch!");
            UISystem.ShowDialog("InitLoginPage(), Load TextDatas.unity3d Exception, game will restart"
                , string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, ExceptionConfirmCallback, null, "OK", string.Empty, true);    
        }
                
        NetworkManager.Instance.ActiveGame(2);
    }

    /// <summary>
    /// Ignores result and deletes every file under persistentDataPath, including those in
    /// subdirectories; the directories themselves are left in place.
    /// </summary>
    public static void ExceptionConfirmCallback(bool result)
    {
        foreach (var file in Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories)) {
            File.Delete(file);
        }
    }

    /// <summary>
    /// An iterator body runs only when stepped, so the mask and the query are issued on the second
    /// step, after the first yield.
    /// </summary>
    public IEnumerator GetServerAddress()
    {
        yield return 0;
        NetworkWaitingMask.ShowMask(true, "QueryServerAddress");
        NetworkManager.Instance.QueryServerAddress(QueryServerAddressFinish);
    }


    void QueryServerAddressFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            NetworkWaitingMask.ShowMask(false, "QueryServerAddress");

            NetworkManager.Instance.dataServerAddress = string.Format("http://{0}{1}", data["dataserver"].ToString(), "/data/{0}/{1}/{2}");
            NetworkManager.Instance.accountServerAddress = string.Format("http://{0}{1}", data["webserver"].ToString(), "/{0}");

            // On iPhone, serverInfoReceived waits for the device id request; on every other
            // platform it is set immediately.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                NetworkManager.Instance.idfa_deviceid_replace(idfa_deviceid_replaceFinish);
                NetworkWaitingMask.ShowMask(true, "idfa_deviceid_replace");
            }
            else
            {
                serverInfoReceived = true;
                NetworkManager.Instance.ActiveGame(1);
            }
        }
        else
        {
            // The waiting mask stays shown, and Update retries after 2 seconds once in Login.
            queryServerAddressFailed = true;
            queryServerAddressTimer = 2;
        }
    }

    bool queryServerAddressFailed = false;
    float queryServerAddressTimer = 0;

    /// <summary>
    /// On failure the device id mask is replaced by the address mask and the whole address query is
    /// retried, not just this request.
    /// </summary>
    void idfa_deviceid_replaceFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {

            NetworkWaitingMask.ShowMask(false, "idfa_deviceid_replace");


            serverInfoReceived = true;
            NetworkManager.Instance.ActiveGame(1);
        }
        else
        {
            NetworkWaitingMask.ShowMask(false, "idfa_deviceid_replace");
            NetworkWaitingMask.ShowMask(true, "QueryServerAddress");
            queryServerAddressFailed = true;
            queryServerAddressTimer = 2;
        }
    }

    void RequestServerInfo()
    {
        Debug.Log("开始请求服务器信息");
        CoroutineTool.DoCoroutine(GetServerAddress(), null);
    }

    /// <summary>
    /// Starts loading InitialUIScene additively without waiting for it; the flag lets Update delay
    /// GetServerList until the server address is also known.
    /// </summary>
    void InitLoginPage()
    {
        Application.LoadLevelAdditive("InitialUIScene");
        startLoadingScene = true;



    }

    /// <summary>
    /// Replaces the login page with the loading page; Update then moves to EnterGame once
    /// SceneManager.SceneMerged is true.
    /// </summary>
    void StartGameLoading()
    {
        Debug.Log("开始加载游戏");
        InitialUI.Instance.pageGameObject.SetActive(false);
        EnterGameLoadUI.Instance.loadingPage.gameObject.SetActive(true);
    }

    void EnterGame()
    {
        Debug.Log("开始拉取用户信息，准备进入游戏！");
        InitialUI.Instance.ConnectGameServer();
    }
}
