/*
 * Drives the world map page, which shows a layer of state nodes and, after a state is picked, a
 * layer of that state's city nodes placed from a coordinate table. Init groups static city data by
 * state. A state click requests that state's city data from the network, and the reply fills the
 * city layer and then sets each city's flags. Entering from the state map recomputes the state
 * flags and asks the server for family and siege data, whose reply updates the Player data and the
 * siege state before recomputing those flags. Showing the page requests a dynamic atlas, and the
 * base page is only made visible once that atlas has loaded.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using SLGSanGuo.DataClass;

public class WorldMapUI : BaseUI, IDynamicUIRes
{
    private static WorldMapUI instance;
    public UISprite[]       mapAtlasSprites;     // 当前图集的精灵
    public UILabel          titleLabel;          // 标题
    public GameObject       statesObj;           // 各个州的节点
    public GameObject       citiesObj;           // 州的主城节点
    public StateItem[]      stateItems;          // 12个州节点
    public StateCityItem[]  stateCityItems;      // 9个主城节点
    public UILabel          attackCityStatePromptLabel;
    public UITexture        worldMapTexture;
    public UITexture        stateMapTexture;

    private AssetBundle     assetBundle;
    private bool            propUsingMode;
    public  bool            PropUsingMode  
    {
        get { return propUsingMode; }
        set { propUsingMode = value; }
    }  // 道具可以使用的模式

    private int                     chosenStateId;
    /// <summary>
    /// Keyed by state id, each list holds that state's NPC cities. Init appends to these lists
    /// without clearing them, so a second Init would list every city twice.
    /// </summary>
    private Dictionary<int, List<NPCCityData>> stateCityDict = new Dictionary<int, List<NPCCityData>>(12);
    public AssetBundle AssetBundle { get { return assetBundle; } set { assetBundle = value; } }
    private PropId  migrationPropId;
    public PropId MigrationPropId
    {
        get
        {
            return migrationPropId;
        }
        set
        {
            migrationPropId = value;
        }
    }
    private int currentStateId;
    public int CurrentStateId
    {
        get { return currentStateId; }
        set { currentStateId = value; }
    }

    /// <summary>
    /// Start can write into pixelCoordinate because its field initializer has already run when the
    /// component was constructed.
    /// </summary>
    void Start()
    {
        if (UISystem.Instance != null)
        {
            UISystem.Instance.worldMapUI = this;
        }
        instance = this;
        {
            // The first index is stateId - 1 and the second is Location - 1, matching the lookup
            // in ShowStateContent. Pairs not written here keep Vector3.zero, so such a city would
            // sit at the local origin.
            pixelCoordinate[9, 4] = new Vector3(-20f, -10f, 0f);
            pixelCoordinate[9, 2] = new Vector3(225f, 141f, 0f);
            pixelCoordinate[9, 8] = new Vector3(98f, -225f, 0f);
            pixelCoordinate[1, 0] = new Vector3(194f, -36f, 0f);
            pixelCoordinate[1, 1] = new Vector3(-157f, -35f, 0f);
            pixelCoordinate[1, 2] = new Vector3(-65f, 170f, 0f);
            pixelCoordinate[1, 3] = new Vector3(-67f, -196f, 0f);
            pixelCoordinate[0, 0] = new Vector3(-140f, 144f, 0f);
            pixelCoordinate[0, 1] = new Vector3(-100f, -47f, 0f);
            pixelCoordinate[0, 2] = new Vector3(103f, -158f, 0f);
            pixelCoordinate[0, 3] = new Vector3(207f, 10f, 0f);
            pixelCoordinate[4, 3] = new Vector3(161f, 162f, 0f);
            pixelCoordinate[4, 4] = new Vector3(-104f, -221f, 0f);
            pixelCoordinate[4, 5] = new Vector3(-157f, 107f, 0f);
            pixelCoordinate[6, 1] = new Vector3(163f, 224f, 0f);
            pixelCoordinate[6, 2] = new Vector3(-89f, -257f, 0f);
            pixelCoordinate[6, 3] = new Vector3(219f, -58f, 0f);
            pixelCoordinate[6, 4] = new Vector3(-59f, 108f, 0f);
            pixelCoordinate[8, 1] = new Vector3(192f, 65f, 0f);
            pixelCoordinate[8, 2] = new Vector3(-215f, 180f, 0f);
            pixelCoordinate[8, 3] = new Vector3(3f, -45f, 0f);
            pixelCoordinate[8, 4] = new Vector3(-249f, -161f, 0f);
            pixelCoordinate[5, 0] = new Vector3(145f, 21f, 0f);
            pixelCoordinate[5, 6] = new Vector3(-88f, 117f, 0f);
            pixelCoordinate[5, 7] = new Vector3(-205f, -228f, 0f);
            pixelCoordinate[5, 8] = new Vector3(195f, -141f, 0f);
            pixelCoordinate[10, 8] = new Vector3(-33f, 6f, 0f);
            pixelCoordinate[10, 0] = new Vector3(17f, 208f, 0f);
            pixelCoordinate[10, 2] = new Vector3(-142f, -205f, 0f);
            pixelCoordinate[10, 3] = new Vector3(190f, 41f, 0f);
            pixelCoordinate[11, 4] = new Vector3(171f, 174f, 0f);
            pixelCoordinate[11, 5] = new Vector3(-168f, 76f, 0f);
            pixelCoordinate[11, 6] = new Vector3(-159f, -164f, 0f);
            pixelCoordinate[11, 8] = new Vector3(158f, -148f, 0f);
            pixelCoordinate[2, 0] = new Vector3(-214f, 202f, 0f);
            pixelCoordinate[2, 1] = new Vector3(73f, -247f, 0f);
            pixelCoordinate[2, 2] = new Vector3(-221f, -81f, 0f);
            pixelCoordinate[2, 3] = new Vector3(87f, 116f, 0f);
            pixelCoordinate[7, 5] = new Vector3(130f, 71f, 0f);
            pixelCoordinate[7, 6] = new Vector3(41f, 200f, 0f);
            pixelCoordinate[7, 7] = new Vector3(-73f, -63f, 0f);
            pixelCoordinate[7, 8] = new Vector3(188f, -200f, 0f);
            pixelCoordinate[3, 0] = new Vector3(92f, -75f, 0f);
            pixelCoordinate[3, 1] = new Vector3(-20f, 195f, 0f);
            pixelCoordinate[3, 2] = new Vector3(-212f, 37f, 0f);
            pixelCoordinate[3, 3] = new Vector3(-192f, -195f, 0f);
        }
        // The page is only hidden in play mode, so it stays visible for editing in the editor.
        if (Application.isPlaying)
        {
            pageGameObject.SetActive(false);
        }
        // Leaving the page unloads the atlas bundle through HandleThisQuitQueue.
        Event_QuitQueue += HandleThisQuitQueue;
        attackCityStatePromptLabel.text = String.Empty;
    }

    #region  初始化地图中的城市信息
    private Vector3[,] pixelCoordinate = new Vector3[12, 9];

    /// <summary>
    /// Needs DataManager's city list to be loaded. Each call also adds two more quit handlers,
    /// which leave prop-using mode and cancel the atlas request.
    /// </summary>
    public void Init()
    {
        foreach (NPCCityData data in DataManager.GetNPCCityDatas().list)
        {
            if (!stateCityDict.ContainsKey(data.State))
            {
                stateCityDict.Add(data.State, new List<NPCCityData>(9));
            }
            stateCityDict[data.State].Add(data);
        }
        ShowState();

        Event_QuitQueue += (BaseUI page) => { PropUsingMode = false; };
        Event_QuitQueue += (BaseUI page) => {
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.WorldMap, pageGameObject);
        };
    }
    #endregion

    /// <summary>
    /// 进入地图面板,
    /// 如果从州地图中进入，需要检测州标志信息
    /// </summary>
    /// <param name="fromStateMap"></param>
    public void EnterFromStateMap(bool fromStateMap)
    {
        // Flags are first computed from the Player data already held, and
        // GetMyFamilyCityDataFinish computes them again once the server replies.
        if (fromStateMap)
        {
            CheckStateFlags();
            RefreshWorldMapInfo();
        }
        SetPageVisible(true);
    } 

    /// <summary>
    /// 攻打城市状态更新界面入口
    /// </summary>
    public void EnterFromAttackCity()
    {
        // Reuses the state id stored by the last state click. The reply switches to the city layer
        // of the state named in the request message.
        NetworkManager.GetStateCityData(currentStateId, new Action<JsonObject, JsonObject>(GetStateCityDataFinish));
        SetPageVisible(true);
    }

    /// <summary>
    /// 更新世界地图里有关攻打城市的信息
    /// 从主界面点击，或者从州地图界面点击返回时刷新，因为网络返回数据不包括地图，因此不单独放到AttackCityUI中
    /// </summary>

    public void RefreshWorldMapInfo()
    {
        NetworkManager.GetMyFamilyCityData(new Action<JsonObject>(GetMyFamilyCityDataFinish));
    }

    /// <summary>
    /// 各类信息都已经获取需要设定是否显示地图界面，以及动态加载城市图片
    /// </summary>
    /// <param name="visible"></param>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {

        // The flag is stored before anything else so that OnAtlasLoaded, which may run later,
        // knows whether the page is still wanted. Hiding the page before the atlas arrives
        // therefore cancels the show.
        mPageVisible = visible;
        if (visible)
        {
            // The visible branch never calls base.SetPageVisible itself; OnAtlasLoaded does that
            // once the sprites have an atlas.
            DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.WorldMap, pageGameObject, Sprites, OnAtlasLoaded);
						
			// Siege music plays only outside prop-using mode and while the siege state is anything
			// other than Idle.
			if(!PropUsingMode  && UISystem.Instance.attackCityUI.AttackCityState != AttackCityState.Idle)
			{
				SoundSystem.Instance.PlayBgmAttackCityWar();	
			}
			
        }
		else
		{
            ArtResManager.UnloadAllMap();
            base.SetPageVisible(visible);
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.WorldMap, pageGameObject);
        }
    }

    /// <summary>
    /// Read by OnAtlasLoaded to decide whether to finish showing the page.
    /// </summary>
    private bool mPageVisible = false;

    #region 地图上的标志

    /// <summary>
    /// 检测州地图上需要标记的信息
    /// </summary>
    public void CheckStateFlags()
    {
        
        // Builds four lookups, then sets the flags on every state node: the states holding
        // family-owned cities, the state of the player's own city, the states with cities open to
        // siege, and the state of the declared-war city.
        int myCityId = Player.CityNo;
        int myLocationState = DataManager.GetNPCCityData(myCityId).State;
        List<int> ownCityState = new List<int>(12);
        int state = 0;
        if (Player.Family != null)
        {
            foreach (int cityId in Player.Family.OwnCityList)
            {
                state = DataManager.GetNPCCityData(cityId).State;
                // Contains keeps each state once, even when the family holds several cities in it.
                if (!ownCityState.Contains(state))
                {
                    ownCityState.Add(state);
                }
            }
        }
        List<int> openStates = new List<int>(12);
        state = 0;
        foreach (int cityId in Player.OpendACCityId)
        {
            NPCCityData data = DataManager.GetNPCCityData(cityId);
            if (data != null)
            {
                state = data.State;
                if (!openStates.Contains(state))
                {
                    openStates.Add(state);
                }
            }
        }
        // Stays 0 when there is no family or no declared city.
        int declareWarState = 0;
        if (Player.Family != null && Player.Family.DeclareWarCityId != 0)
        {
            declareWarState = DataManager.GetNPCCityData(Player.Family.DeclareWarCityId).State;
        }
        // 基本
        foreach (StateItem stateItem in stateItems)
        {
            stateItem.IsMyFamilyCityState = false;
            stateItem.IsMyLocateState = false;
            stateItem.IsOpenState = false;
            stateItem.IsMyDeclareState = false;
        }
        // 设置
        foreach (StateItem stateItem in stateItems)
        {
            if (Player.Family!=null && ownCityState.Contains(stateItem.stateId))
            {
                stateItem.IsMyFamilyCityState = true;
            }
            if (stateItem.stateId == myLocationState)
            {
                stateItem.IsMyLocateState = true;
            }
            if (openStates.Contains(stateItem.stateId))
            {
                stateItem.IsOpenState = true;
            }

            // The declare mark is hidden once the siege has reached its Result phase.
            if (stateItem.stateId == declareWarState && UISystem.Instance.attackCityUI.AttackCityState!=AttackCityState.Result)
            {
                stateItem.IsMyDeclareState = true;
            }
        }
    }

    /// <summary>
    /// 每次刷新界面里的标志之前都要执行此操作，以免将已经失去的标志状态无法更改
    /// </summary>
    public void CheckCityFlags()
    {
        // Uses chosenStateId, which is set by GetStateCityDataFinish. The dictionary indexer
        // throws if that state has no entry in stateCityDict, so this must run after a successful
        // state reply.
        int declareWarCityId = 0;
        if (Player.Family != null)
        {
            declareWarCityId = Player.Family.DeclareWarCityId;
        }
        // 基本
        foreach (NPCCityData data in stateCityDict[chosenStateId])
        {
            // City nodes are indexed by Location - 1, so Location 1 maps to slot 0.
            StateCityItem cityItem = stateCityItems[data.Location-1];
            if (cityItem != null)
            {
                cityItem.gameObject.SetActive(true);
                cityItem.IsOpenCity = false;
                cityItem.IsMyDeclareCity = false;
                cityItem.IsMyFamilyCityFlag = false;
            }
        }

        // 在开放城市列表查找
        foreach (NPCCityData data in stateCityDict[chosenStateId])
        {
            StateCityItem cityItem = stateCityItems[data.Location - 1];
            if (cityItem != null)
            {
                // With no family, declareWarCityId is 0, so only a city numbered 0 could match.
                if (cityItem.cityNo == declareWarCityId && UISystem.Instance.attackCityUI.AttackCityState != AttackCityState.Result)
                {
                    cityItem.IsMyDeclareCity = true;
                }
                if (Player.OpendACCityId.Contains(cityItem.cityNo))
                {
                    cityItem.IsOpenCity = true;
                }
                if (Player.Family != null)
                {
                    if (Player.Family.OwnCityList.Contains(cityItem.cityNo))
                    {
                        cityItem.IsMyFamilyCityFlag = true;
                    }
                    else
                    {
                        cityItem.IsMyFamilyCityFlag = false;
                    }
                }
            }
        }
    }
    #endregion

    #region 网络响应
    /// <summary>
    /// (net)获取家族控制的城池的IDS
    /// </summary>
    /// <param name="data"></param>
    public void GetMyFamilyCityDataFinish(JsonObject data)
    {
        // Nothing changes unless the code equals CODE_OK.
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetMyFamilyCityDataFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            object tmp;
            if (data.TryGetValue("myCityIDs", out tmp) && Player.Family != null)
            {
                // The owned list is replaced rather than merged, and only when the reply carries
                // myCityIDs and a family exists.
                Player.Family.OwnCityList.Clear();
                JsonArray ownCityIdsFromNet = data["myCityIDs"] as JsonArray;
                for (int i = 0; i < ownCityIdsFromNet.Count; i++)
                {
                    Player.Family.OwnCityList.Add(Convert.ToInt32(ownCityIdsFromNet[i]));
                }
            }

            //            攻城信息更新
            UISystem.Instance.attackCityUI.AttackCityState = (AttackCityState)Convert.ToInt32(  data["phase"]);

            //因tSendEnd、tSiegeStart字段返回时间已经是客户端正确时间,需要设置,不用带入系统处理
            UISystem.Instance.attackCityUI.SendArmyTimeEnd = Convert.ToInt64(data["tSendEnd"]) / 1000.0;
            // Each timestamp is divided by 1000.0 into a double, so 1500 becomes 1.5, while the
            // raw value goes unchanged to the DateTime setters.
            UISystem.Instance.attackCityUI.AcStartTime = Convert.ToInt64(data["tSiegeStart"]) / 1000.0;
            UISystem.Instance.attackCityUI.SetSendArmyEndTimeDateTime(Convert.ToInt64(data["tSendEnd"]));
            UISystem.Instance.attackCityUI.SetACStartTimeDateTime(Convert.ToInt64(data["tSiegeStart"]));


            //                宣战城池id
            if (Player.Family != null)
                Player.Family.DeclareWarCityId = Convert.ToInt32(data["pkCityID"]);
            //攻城开放的城池数组
            JsonArray openACCityArray = data["openCityIDs"] as JsonArray;
            // Cleared and refilled, so cities missing from the reply stop counting as open.
            Player.OpendACCityId.Clear();
            for (int i = 0; i < openACCityArray.Count; i++)
            {
                Player.OpendACCityId.Add(Convert.ToInt32(openACCityArray[i]));
            }
            // Runs last so the flags use the owned, open and declared values just stored.
            CheckStateFlags();
        }
    }

    /// <summary>
    /// (net)点击一个州的节点的响应
    /// </summary>
    /// <param name="obj"></param>
    public void StateItemOnClick(GameObject obj)
    {
        // The texture is swapped at once, and GetStateCityDataFinish loads it again for the state
        // echoed in the reply.
        currentStateId = obj.GetComponent<StateItem>().stateId;
        RefreshStateTexture(currentStateId);
        NetworkManager.GetStateCityData(currentStateId, new Action<JsonObject, JsonObject>(GetStateCityDataFinish));
    }

    /// <summary>
    /// (client)根据当前州更改地图州纹理
    /// </summary>
    /// <param name="stateId"></param>
    public void RefreshStateTexture(int stateId)
    {
        ArtResManager.LoadMapTexture(stateId, stateMapTexture);
    }

    /// <summary>
    /// 州中的市的联网响应
    /// </summary>
    /// <param name="data"></param>
    /// <param name="msg"></param>
    public void GetStateCityDataFinish(JsonObject data, JsonObject msg)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetStateCityDataFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The state comes from the request message's "state" entry, not from currentStateId.
            chosenStateId = Convert.ToInt32(msg["state"]);
            JsonArray stateCityData = data["data"] as JsonArray;
            ShowStateContent(chosenStateId, stateCityData);
            RefreshStateTexture(chosenStateId);
        }
    }

    #endregion

    #region 界面交互
    public void CloseButtonOnClick()
    {
        // In prop-using mode, closing returns to the workshop's prop stock tab and leaves that
        // mode, and this path does not hide the map.
        if (PropUsingMode)
        {
            UISystem.Instance.mainUI.ButtonWorkshopOnClick();
            UISystem.Instance.workshopUI.SwitchTab(ItemTab.Stock_Prop);
            PropUsingMode = false;
            return;
        }
        // Closing from the city layer only steps back to the state layer. Closing from the state
        // layer hides the page and picks the music based on whether the army group UI is visible.
        if (citiesObj.activeSelf)
        {
            ShowState();
        }
        else
        {
            SetPageVisible(false);
			if(UISystem.Instance.armyGroupUI.IsVisible)
			{
				SoundSystem.Instance.PlayBgmPrebattle(false);	
			}
			else
			{
				SoundSystem.Instance.PlayBgmMain();
			}
        }
    }

    public void ShowState()
    {
        statesObj.SetActive(true);
        citiesObj.SetActive(false);
        titleLabel.text = LocalizationTool.GetText("world_map_title");
    }
    #endregion

    /// <summary>
    /// Runs in three passes. First it hides every city node. Next it shows, initialises, places and
    /// labels this state's cities from static data, so a city with Location 4 in state 5 uses
    /// stateCityItems[3] and pixelCoordinate[4, 3]. Then it overlays the server's ownership, and
    /// finally it calls CheckCityFlags.
    /// </summary>
    private void ShowStateContent(int stateId, JsonArray stateCityData)
    {
        citiesObj.SetActive(true);
        statesObj.SetActive(false);        
        string stateName = LocalizationTool.GetText(string.Format("state_{0}", stateId));        
        titleLabel.text = string.Format(LocalizationTool.GetText("state_map_title"), stateName);
        foreach (StateCityItem stateCityItem in stateCityItems)
        {
            if (stateCityItem != null)
            {
                stateCityItem.gameObject.SetActive(false);
            }
        }

        foreach (NPCCityData data in stateCityDict[stateId])
        {
            StateCityItem cityItem = stateCityItems[data.Location - 1];            
            if (cityItem != null)
            {
                cityItem.gameObject.SetActive(true);
                cityItem.Init(data);
                cityItem.transform.localPosition = pixelCoordinate[stateId - 1, data.Location - 1];
                cityItem.cityNo = data.ID;
                cityItem.cityNameLabel.text = LocalizationTool.GetText(String.Format("npc_city_name_{0}", data.ID));
                // The default lord label shows the city's satrap hero name in angle brackets.
                cityItem.cityLordLabel.text = "<" + LocalizationTool.GetText(String.Format("hero_name_{0}", data.Satrap)) + ">";
            }
        }

        // Each server entry must have cityid, teamid and teamName. Cities it lists show the owning
        // team's name instead of the satrap, and the others keep the satrap label.
        foreach (JsonObject oneCityData in stateCityData)
        {
            int cityId = Convert.ToInt32(oneCityData["cityid"]);
            int ownerFamilyId = Convert.ToInt32(oneCityData["teamid"]);
            string cityOwnerName = oneCityData["teamName"].ToString();

            NPCCityData npcCityData = DataManager.GetNPCCityData(cityId);
            stateCityItems[npcCityData.Location - 1].ownerFamilyId = ownerFamilyId;

            stateCityItems[npcCityData.Location - 1].cityLordLabel.gameObject.SetActive(true);
            stateCityItems[npcCityData.Location - 1].cityLordLabel.text = "<" + cityOwnerName + ">";
        }
        
        CheckCityFlags();
    }

    /// <summary>
    /// Only switches layers and rewrites numbers and labels. It does not hide other nodes, place
    /// them, call Init or apply server ownership.
    /// </summary>
    private void ShowStateContentForMigiration(int stateId)
    {
        citiesObj.SetActive(true);
        statesObj.SetActive(false);
        string stateName = LocalizationTool.GetText(string.Format("state_{0}", stateId));        
        titleLabel.text = string.Format(LocalizationTool.GetText("state_map_title"), stateName);
        foreach (NPCCityData data in stateCityDict[stateId])
        {
            StateCityItem cityItem = stateCityItems[data.Location - 1];
            if (cityItem != null)
            {
                cityItem.cityNo = data.ID;
                cityItem.cityNameLabel.text = LocalizationTool.GetText(String.Format("npc_city_name_{0}", data.ID));
                cityItem.cityLordLabel.text = "<" + LocalizationTool.GetText(String.Format("hero_name_{0}", data.Satrap)) + ">";
            }
        }
    }

    /// <summary>
    /// 刷新攻城状况显示
    /// </summary>
    public void RefreshACState()
    {
        string t;
        t = UISystem.Instance.attackCityUI.GetACStateStr();
        // An empty state string clears the prompt instead of formatting an empty value into the
        // template.
        if (t != string.Empty)
        {
            attackCityStatePromptLabel.text = string.Format(TextManager.GetText("ac_state_update"), t);
        }
        else
        {
            attackCityStatePromptLabel.text = string.Empty;
        }
    }

    private void HandleThisQuitQueue(BaseUI cityUI)
    {
        UnLoadAtlas();
    }

    public void LoadAtlas(bool justLoad = false)
    {
        // The request is skipped when a bundle is already held, and the result arrives in
        // BundleRequestFinished.
        if (AssetBundle == null)
        {
            ArtResManager.LoadAtlasRes(ArtResManager.World_Map_Res_Path, BundleRequestFinished);
        }
    }

    private void OnAtlasLoaded()
    {
        // If the page was hidden while the atlas loaded, it stays hidden. Otherwise the world
        // texture is loaded before the base page is shown.
        if (mPageVisible)
        {
            ArtResManager.LoadMapTexture(0, worldMapTexture);
            base.SetPageVisible(mPageVisible);
        }
    }

    private void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
        AssetBundle = recieveBundle;
        // Loads the "WorldMap" prefab from the bundle and takes its UIAtlas for every map sprite.
        UIAtlas localAtlas = (assetBundle.Load("WorldMap", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();

        SetSpriteAtlas(localAtlas);
    }

    public void UnLoadAtlas()
    {
        // Sprites are detached from the atlas before its bundle is unloaded.
        SetSpriteAtlas(null);
        if (AssetBundle != null)
        {
            ArtResManager.UnloadAtlasRes(ArtResManager.World_Map_Res_Path, AssetBundle, true);
        }
    }

    #region Implementation of IDynamicUIRes
    public UISprite[] Sprites
    {
        get { return mapAtlasSprites; }
    }

    /// <summary>
    /// Passing null detaches every sprite, and null entries in the array are skipped.
    /// </summary>
    public void SetSpriteAtlas(UIAtlas cityAtlas)
    {
        foreach (UISprite mapAtlasSprite in Sprites)
        {
            if (mapAtlasSprite != null)
            {
                mapAtlasSprite.atlas = cityAtlas;
            }
        }
    }
    #endregion
}
