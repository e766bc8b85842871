/*
 * Models one building: its level and build state (stored through SecurityTool), its level data,
 * its worker limit, and the heroes stationed in it through IHeroStorage. Building or upgrading
 * runs in two steps. BuildStart checks the dependency and resources, then asks the server.
 * HandleBuildStartFinish starts an end-time timer driven by GameSystem's Event_Update, and when it
 * expires, BuildFinish asks the server again. HandleBuildFinishCDFinish applies the new level, or
 * restarts the timer with the server's remaining time. Production turns stocked input resources
 * into the building's resource per worker. Hero changes re-wire hero events so RenewHeroImpact
 * recomputes HeroImpact, which triggers a global produce-rate recompute.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using GOLib.Tool;
using GOLib.ExtendType;
using SLGSanGuo.DataClass;
using SimpleJson;

public class Building : IHeroStorage
{
    /// <summary>
    /// Default hero slot count; RenewHeroMaxCount replaces it from the city level once the city
    /// level changes.
    /// </summary>
    public const int HERO_UPPERLIMITS = 4;

    public const int BUILDING_EFFECT_INCREASE_STORAGE_MAX = 1;
    public const int BUILDING_EFFECT_INCREASE_POPULATION_MAX = 2;
    public const int BUILDING_EFFECT_INCREASE_DEFENSER_ATTACK = 3;
    public const int BUILDING_EFFECT_INCREASE_DEFENSER_DEFENCE = 4;
    public const int BUILDING_EFFECT_RECOVER_POPULATION = 5;
    public const int BUILDING_EFFECT_ACCERLATE_ARMY = 6;

    private BuildingId id;
    private int level = SecurityTool.EncryptInt(0);
    private SLGSanGuo.DataClass.BuildingData buildingData;
    private SLGSanGuo.DataClass.BuildingLevelData buildingLevelData;
    /// <summary>
    /// The field holds the encoded int cast to the enum, so its raw value is not a meaningful
    /// state; always read and write through BuildState.
    /// </summary>
    private BuildState buildState = (BuildState)SecurityTool.EncryptInt((int)BuildState.Built);
    private List<Worker> workers = new List<Worker>();
    private int workerLimit = SecurityTool.EncryptInt(0);
    private WorkerId workerId;
    private List<Resource> resources = new List<Resource>();
    private ResourceId resId;

    private string nameText;
    private string descriptionText;

    private int heroMaxCount = HERO_UPPERLIMITS;
    private List<Hero> heros = new List<Hero>();

    /// <summary>
    /// Sum of hero wisdom and scaled skill effects computed by RenewHeroImpact; written only
    /// through the HeroImpact property.
    /// </summary>
    private int heroImpact;

    /// <summary>
    /// Two level-change events exist: one passes the building, the other passes nothing. The Level
    /// setter raises both, in that order.
    /// </summary>
    public System.Action<Building> Event_LevelChanged;
    public System.Action Event_Level_Changed;
    public System.Action<Building> Event_WorkerLimitChanged;
    public System.Action<Building> Event_BuildStart;
    public System.Action<Building> Event_BuildFinish;
    public System.Action<Building> Event_NewBuilt;
    public System.Action<Building> Event_Destroy;
    public System.Action<Hero> Event_Heros_Changed;
    public System.Action Event_ProduceImpact_Changed;

    public Building(BuildingId _id, int _level)
    {
        Init(_id, _level);
    }

    #region Interface:IHeroStorage
    /// <summary>
    /// The explicit interface members forward to the public members, so storage-agnostic callers
    /// get the same checks and events; Id is the enum converted to int.
    /// </summary>
    int IHeroStorage.MaxHeroCount { get { return this.HeroMaxCount; } }
    IList<Hero> IHeroStorage.Heros { get { return this.Heros; } }
    HeroStorageType IHeroStorage.HeroStorageType{ get { return HeroStorageType.building; } }
    int IHeroStorage.Id { get { return Convert.ToInt32(this.Id); } }

    void IHeroStorage.AddHero(Hero whichHero)
    {
        this.AddHero(whichHero);
    }

    void IHeroStorage.RemoveHero(Hero whichHero)
    {
        this.RemoveHero(whichHero);
    }

    void IHeroStorage.SetHerosToList(List<Hero> whichList)
    {
        this.SetHerosToList(whichList);
    }

    int IHeroStorage.Sort(Hero a, Hero b)
    {
        return SortById(a, b);
    }
    #endregion

    #region Property

    public BuildingId Id
    {
        get { return this.id; }
        set { this.id = value; }
    }

    public int Level
    {
        get { return SecurityTool.DecryptInt(this.level); }
        set
        {
            this.level = SecurityTool.EncryptInt(value);
            // The level data is looked up by the decoded level in this building's table. The
            // dictionary indexer throws if that level (including 0) is missing, so Id must already
            // be set.
            this.buildingLevelData = DataManager.GetBuildingLevelDatas((int)this.Id).dict[this.Level];
            this.descriptionText = LocalizationTool.GetText(string.Format("building_description_{0}", (int)this.id));

            // A House takes its worker limit from EffectValue, truncated to int; every other
            // building uses the WorkerLimit column. Either assignment raises
            // Event_WorkerLimitChanged.
            if (this.Id == BuildingId.House)
                this.WorkerLimit = (int)this.buildingLevelData.EffectValue;
            else
                this.WorkerLimit = this.buildingLevelData.WorkerLimit;

            if (this.Event_LevelChanged != null)
                this.Event_LevelChanged(this);
            if (this.Event_Level_Changed != null)
                this.Event_Level_Changed();

            // A level of 0 or below raises Event_Destroy, after both level events.
            if (this.Level <= 0 && this.Event_Destroy != null)
                this.Event_Destroy(this);
        }
    }

    public int DisplayLevel { get { return this.Level; } }

    public bool Unlocked
    {
        get
        {
            // A building missing from the unlock table counts as locked; otherwise it is unlocked
            // once the city reaches its entry, e.g. entry 5 with city level 4 gives false.
            if (GameSystem.buildingUnlockTable.ContainsKey(this.id))
                return (GameSystem.buildingUnlockTable[this.id] <= City.CityLevel);
            return false;
        }
    }

    public int WorkerLimit
    {
        get { return SecurityTool.DecryptInt(this.workerLimit); }
        set
        {
            this.workerLimit = SecurityTool.EncryptInt(value);
            if (this.Event_WorkerLimitChanged != null)
                this.Event_WorkerLimitChanged(this);
        }
    }

    public BuildState BuildState
    {
        get { return (BuildState)SecurityTool.DecryptInt((int)this.buildState); }
        set { this.buildState = (BuildState)SecurityTool.EncryptInt((int)value); }
    }

    public SLGSanGuo.DataClass.BuildingData BuildingData { get { return this.buildingData; } }
    public SLGSanGuo.DataClass.BuildingLevelData BuildingLevelData { get { return this.buildingLevelData; } }

    public WorkerId WorkerId { get { return workerId; } set { this.workerId = value; } }
    public ResourceId ResId { get { return this.resId; } set { this.resId = value; } }
    public List<Worker> Workers { get { return this.workers; } set { this.workers = value; } }
    public List<Resource> Resources { get { return this.resources; } set { this.resources = value; } }

    private double mBuildEndTime;


    /// <summary>
    /// 建筑升级剩余时间
    /// </summary>
    public float BuildingRemainingTime
    {
        get
        {
            // Seconds until mBuildEndTime by server time, clamped at 0, so an idle building (end
            // time 0) reports 0.
            float result = Convert.ToSingle(mBuildEndTime - GameSystem.GetCurrentServerTime());
            return result > 0 ? result : 0;
        }
    }

    public float BuildingCompleteRate
    {
        get
        {
            if (this.BuildState == BuildState.Building)
            {
                // CD is in minutes, so a CD of 10 gives 600 s, and 150 s remaining gives 1 -
                // 150/600 = 0.75. The remaining time is not clamped here, so the value passes 1
                // once the end time is past.
                return 1 - Convert.ToSingle(mBuildEndTime - GameSystem.GetCurrentServerTime()) / (this.BuildingLevelData.CD * 60);
            }
            else
                return 1;
        }
    }

    /// <summary>
    /// 获得剩余时间点数要收取的金币
    /// </summary>
    public int SpeedUpDiamondCost
    {
        // Cost is derived from the clamped remaining time, so a finished or idle building prices
        // zero seconds.
        get { return Constant.TimeToDiamondCost(this.BuildingRemainingTime); }
    }

    /// <summary>
    /// Callers get a read-only view; every change has to go through AddHero, RemoveHero or
    /// SetHerosToList so the events and hero states stay in step.
    /// </summary>
    public IList<Hero> Heros { get { return this.heros.AsReadOnly(); } }
    public int HeroMaxCount
    {
        get { return this.heroMaxCount; }
        set
        {
            // Lowering the value leaves already stationed heroes in place; only later AddHero
            // calls see the new limit. The setter also refreshes the building UI's hero slots.
            this.heroMaxCount = value;
            UISystem.Instance.buildingUI.UpdateHeroSlot();
        }
    }

    public string NameText { get { return this.nameText; } }
    public string DescriptionText { get { return this.descriptionText; } }

    public int HeroImpact
    {
        get { return this.heroImpact; }
        set
        {
            // Raises the local event, then makes GameSystem recompute real produce rates.
            this.heroImpact = value;
            if (this.Event_ProduceImpact_Changed != null)
                this.Event_ProduceImpact_Changed();
            GameSystem.Instance.ComputeRealProduceRate();
        }
    }

    #endregion

    /// <summary>
    /// 初始化建筑对象
    /// </summary>
    /// <param name="_id"> 建筑物编号 </param>
    /// <param name="_level"> 建筑物等级 </param>
    public void Init(BuildingId _id, int _level)
    {
        // Id is set before Level because the Level setter looks up level data and description by
        // Id.
        Id = _id;
        Level = _level;
        // Static building data is loaded after Level, so the Level setter must not depend on
        // buildingData.
        this.buildingData = DataManager.GetBuildingData((int)Id);
        this.nameText = LocalizationTool.GetText(string.Format("building_name_{0}", (int)_id));

        // Only the first worker and the first resource mapped to this building are used; unmapped
        // buildings get None, which makes Produce a no-op.
        if (GameSystem.buildingToWorker.ContainsKey(this.Id))
            this.WorkerId = GameSystem.buildingToWorker[this.Id][0];
        else
            this.WorkerId = WorkerId.None;

        if (GameSystem.buildingToResource.ContainsKey(this.id))
            this.ResId = GameSystem.buildingToResource[this.id][0];
        else
            this.ResId = ResourceId.None;

        // Each Init call adds another subscription to the city's level event, so hero slots follow
        // the city level.
        City.Instance.Event_LevelChanged += RenewHeroMaxCount;

        if (this.id == BuildingId.HeroTrainHouse)
            Event_LevelChanged += Hero.UpdateHeroTrainData;
        // This subscription makes Event_Heros_Changed non-null, which RemoveHero and
        // SetHerosToList rely on because they invoke it without a null check. The call below runs
        // on the still empty hero list.
        this.Event_Heros_Changed += this.OnHeroChanged;
        OnHeroChanged(null);
    }

    public void Update()
    {

    }

    /// <summary>
    /// 开启建筑物计时功能
    /// </summary>
    /// <param name="pBuildEndTime"> 建筑物升级或建造的结束时间 </param>
    private void StartBuildingTimer(double pBuildEndTime)
    {
        mBuildEndTime = pBuildEndTime;
        // Removing before adding keeps exactly one subscription, however often the timer is
        // restarted.
        GameSystem.Instance.Event_Update -= UpdateBuildingTimer;
        GameSystem.Instance.Event_Update += UpdateBuildingTimer;
    }

    /// <summary>
    /// 时间轴回调方式更新建筑物建造或升级的时间
    /// </summary>
    private void UpdateBuildingTimer()
    {
        double remainTime = this.mBuildEndTime - GameSystem.GetCurrentServerTime();
        // Once the end time passes, the timer unsubscribes. A building still marked Building asks
        // the server to finish (not instantly); otherwise only Event_BuildFinish is raised.
        if (remainTime < 0)
        {
            GameSystem.Instance.Event_Update -= this.UpdateBuildingTimer;
            if (this.BuildState == BuildState.Building)
                FinishBuildingTimer();
            else if (this.Event_BuildFinish != null)
                Event_BuildFinish(this);
        }
    }

    private void FinishBuildingTimer()
    {
        BuildFinish(false);
    }

    public void ContinueTraining(double pBuildEndTime)
    {
        // Resumes a build whose end time is already known, marking it Building so that expiry
        // leads to BuildFinish.
        this.BuildState = BuildState.Building;
        StartBuildingTimer(pBuildEndTime);
        GameSystem.Instance.Event_Update -= UpdateBuildingTimer;
        GameSystem.Instance.Event_Update += UpdateBuildingTimer;
    }

    #region 建筑建造逻辑

    /// <summary>
    /// 开始建筑物的建造或升级
    /// </summary>
    public bool BuildStart()
    {
        // Returns true as soon as the request is sent, not on server success; the effects arrive
        // in HandleBuildStartFinish.
        if (CheckBuildRequire())
        {
            NetworkManager.BuildingUpgrade(this.Id, HandleBuildStartFinish);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 完成建筑的建造或升级
    /// </summary>
    /// <param name="instant"> 是否立即完成 true：立即 false：不是 </param>
    public void BuildFinish(bool instant)
    {
        // The instant flag is forwarded to the server; the result arrives in
        // HandleBuildFinishCDFinish.
        NetworkManager.BuildingFinishCD(this.Id, instant, HandleBuildFinishCDFinish);
    }

    private void HandleBuildStartFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HandleBuildingCreateFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
			JsonObject buildingJson = data["building"] as JsonObject;
			// A reply for a different building id is ignored entirely.
			if (Convert.ToInt32(buildingJson["bid"]) == (int)Id)
			{
				long tBegin = Convert.ToInt64(buildingJson["tBegin"]);
				int dCD = Convert.ToInt32(buildingJson["CD"]);
				// tBegin is in milliseconds and CD in minutes, e.g. tBegin 5000 and CD 2 give an
				// end time of 5 + 120 = 125 seconds.
				StartBuildingTimer(Convert.ToDouble(tBegin) / 1000d + dCD * 60);
				
				JsonObject res = data["res"] as JsonObject;
				SimpleJson.JsonArray rids = res["rids"] as SimpleJson.JsonArray;
				SimpleJson.JsonArray nums = res["nums"] as SimpleJson.JsonArray;
				// rids and nums are parallel arrays read by the same index; the counts are set as
				// absolute values, not as deltas.
				for(int i=0;i<rids.Count;i++)
				{
					GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(rids[i]), Convert.ToInt32(nums[i]));
				}
				
				//建造时，改变玩家剩余资源
				for (int i = 0; i < this.buildingLevelData.ConsumeResourceList.Count; i++)
				{
					Resource resource = GameSystem.Resources[(ResourceId)this.buildingLevelData.ConsumeResourceList[i].d1];
					UISystem.DisplayResourceChanged(resource,-this.buildingLevelData.ConsumeResourceList[i].d2);
				}
				
				SoundSystem.Instance.PlayUISFX(SLGSanGuo.DataClass.sfxClipName.sfx_building);
				
				// The state changes after the timer starts; listeners of Event_BuildStart see
				// Building.
				this.BuildState = BuildState.Building;
				if (Event_BuildStart != null)
					Event_BuildStart(this);
				
				if (this.Id == BuildingId.Field && TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildFarm)
				{
					TutorialManager.NextStep();
				}
				else if(this.Id == BuildingId.Mill && TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildMill)
				{
					TutorialManager.NextStep();
				}
				else if (this.Id == BuildingId.WoodField && TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildWoodField)
				{
					TutorialManager.NextStep();
				}
				else if (this.Id == BuildingId.RockField && TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildRockField)
				{
					TutorialManager.NextStep();
				}

			}
        }
    }

    public void HandleBuildFinishCDFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HandleBuildFinishCDFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // A reply with noCDTime present changes nothing.
            if (data.ContainsKey("noCDTime"))
                return;

            // A leftTime of 0 or below means the build is done; otherwise the timer restarts with
            // the server's remaining time.
            if (Convert.ToInt32(data["leftTime"]) <= 0)
            {
                var building = data["building"] as JsonObject;
                if (Convert.ToInt32(building["bid"]) == (int)Id)
                {
                    if (this.Id == BuildingId.House)
                    {
                        Worker student = GameSystem.Workers[WorkerId.Civilian];
                        // For a House, the civilian population is replaced with the server's value
                        // before the level changes.
                        student.PopulationCount = Convert.ToInt32(data["civilian"]);
                    }

                    SoundSystem.Instance.PlayUISFX(SLGSanGuo.DataClass.sfxClipName.sfx_building);

                    // Built is set before Level, so the Level setter's events already see a
                    // finished state. The end time is then zeroed and the timer is unsubscribed.
                    this.BuildState = BuildState.Built;
                    Level = Convert.ToInt32(building["Level"]);
                    this.mBuildEndTime = 0;
                    GameSystem.Instance.Event_Update -= UpdateBuildingTimer;

                    if (this.Id == BuildingId.House)                    
                        WorkerLimit = (int)this.BuildingLevelData.EffectValue;                    
                    else
                        WorkerLimit = this.buildingLevelData.WorkerLimit;

                    // newWorker is expected as an object; a worker is unlocked only when it
                    // contains a wid.
                    JsonObject newWorker = data["newWorker"] as JsonObject;
                    object outObj;
                    if (newWorker.TryGetValue("wid", out outObj))
                    {
                        GameSystem.Workers[(WorkerId)Convert.ToInt32(newWorker["wid"])].Unlocked = true;
                    }

                    // 如果是新建建筑
                    if (Level == 1 && Event_NewBuilt != null)
                        Event_NewBuilt(this);

                    if (Event_BuildFinish != null)
                        Event_BuildFinish(this);
					
					if (this.Id == BuildingId.Field && TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildFarm)
					{
						TutorialManager.NextStep();
					}
					else if (this.Id == BuildingId.Mill && TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildMill)
					{						
                        TutorialManager.NextStep();
						UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.WoodField]);                        
                    }
					else if (this.Id == BuildingId.WoodField && TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildWoodField)
					{						
						TutorialManager.NextStep();
						UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.RockField]);
					}
					else if (this.Id == BuildingId.RockField && TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildRockField)
					{
						TutorialManager.NextStep();
					}

                }
                // This sits outside the building-id check, so the diamond balance is replaced for
                // any instant finish reply with a zero leftTime.
                if(Convert.ToInt32(data["isInstant"]) == 1)
                    Player.YuanBao = Convert.ToInt32(data["diamond"]);
            }
            else
            {
                // One extra second is added, e.g. leftTime 30 at server time 100 ends at 131, so
                // the next check falls after the server's end.
                StartBuildingTimer(GameSystem.GetCurrentServerTime() + Convert.ToInt32(data["leftTime"]) + 1);
            }
        }
    }

    /// <summary>
    /// 检查升级或建造的依赖关系
    /// </summary>
    /// <returns></returns>
    public bool CheckBuildRequire(bool showDialog = true)
    {
        // The dependency check is skipped while building or when NeedBuilding is 0. Otherwise the
        // required building must exist and reach its level, e.g. needing level 3 with level 2
        // fails.
        if (this.BuildState != BuildState.Building && this.buildingLevelData.NeedBuilding != 0)
        {
            Building building = GameSystem.Buildings[(BuildingId)this.buildingLevelData.NeedBuilding];
            if (building.Level == 0 || building.Level < this.buildingLevelData.NeedBuildingLevel)
            {
                if (showDialog)
                {
                    // The dialog offers a jump only if the required building appears in the
                    // building UI list; otherwise it shows a generic unlock message.
                    bool buildingJumpable = false;
                    for (int i = 0; i < UISystem.Instance.buildingUI.BuildingItemList.Count; i++)
                    {
                        if (UISystem.Instance.buildingUI.BuildingItemList[i].Building == building)
                        {
                            buildingJumpable = true;
                            break;
                        }
                    }

                    string showContent, showLabel;
                    if (buildingJumpable)
                    {
                        showContent = string.Format("{0}{1}{2}{3}",
                                                    LocalizationTool.GetText("need"),
                                                    this.buildingLevelData.NeedBuildingLevel,
                                                    LocalizationTool.GetText("level"),
                                                    LocalizationTool.GetText("building_name_"+this.buildingLevelData.NeedBuilding));

                        showLabel = LocalizationTool.GetText("jump_to");
                    }
                    else
                    {
                        showContent = LocalizationTool.GetText("building_dependent_building_unlock");
                        showLabel = LocalizationTool.GetText("confirm");
                    }


                    // Both dialog variants confirm into ConfirmJumpToReqiredBuilding, which
                    // centres the UI on the required building.
                    UISystem.ShowDialog(showContent, null,
                         ConfirmStyle.Yes, XiaoChanStyle.normal, ConfirmJumpToReqiredBuilding, null,
                         showLabel, string.Empty, true);
                }
                return false;
            }
        }

        // Resources are checked only after the dependency passes, and with the same dialog
        // setting.
        return CheckUpgradeRequire(showDialog);
    }

    private void ConfirmJumpToReqiredBuilding(bool result)
    {
        Building reqiredBuilding = GameSystem.Buildings[(BuildingId)this.buildingLevelData.NeedBuilding];
        UISystem.Instance.buildingUI.CenterOnBuildingItem(reqiredBuilding);
    }

    /// <summary>
    /// 检查建造条件
    /// </summary>
    public bool CheckCanBuild()
    {
        // True only for an unbuilt building (level 0) whose dependency and resources pass; no
        // dialog is shown.
        return (Level == 0 && CheckBuildRequire(false));
    }

    /// <summary>
    /// 检查升级所需
    /// </summary>
    public bool CheckUpgradeRequire(bool showDialog = true)
    {
        for (int i = 0; i < this.buildingLevelData.ConsumeResourceList.Count; i++)
        {
            // The first short resource returns false, and the dialog names only that resource; the
            // market jump is offered only once the tutorial is finished.
            if (GameSystem.GetResourceCount((ResourceId)this.buildingLevelData.ConsumeResourceList[i].d1) < this.buildingLevelData.ConsumeResourceList[i].d2)
            {
                if (showDialog)
                {
                    Resource resource = GameSystem.Resources[(ResourceId)this.buildingLevelData.ConsumeResourceList[i].d1];
                    // 弹出资源不足提示
                    string showContent = string.Format(LocalizationTool.GetText("resource_not_enough"), resource.NameText);
                    if (TutorialManager.TutorialFinish)
                    {
                        UISystem.ShowDialog(showContent, null,
                            ConfirmStyle.Yes, XiaoChanStyle.normal, MarketUI.JumpToMarket, null,
                            LocalizationTool.GetText("jump_to"),string.Empty,true);
                    }
                    else
                    {
                        UISystem.ShowDialog(showContent, string.Empty,
                            ConfirmStyle.Yes, XiaoChanStyle.normal, null, null,
                            string.Empty,string.Empty,true);
                    }
                    
                }
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 使用绑定立即建造或升级操作
    /// </summary>
    public void UpgradeImmediately()
    {
        // Asks the server to finish at once; any diamond change comes back in the finish reply.
        BuildFinish(true);
    }

    #endregion

    #region 建筑生产逻辑

    /// <summary>
    /// 生产操作接口
    /// </summary>
    public virtual void Produce(int workerCount)
    {
        // Buildings with no mapped resource produce nothing.
        if (this.ResId != ResourceId.None)
        {
            ConsumeResourceAndProduce(workerCount);
        }
    }

    /// <summary>
    /// 消费消耗品且生产
    /// </summary>
    /// <param name="workerCount"></param>
    /// <returns></returns>
    public virtual int ConsumeResourceAndProduce(int workerCount)
    {
        // 判断上限
        if (GameSystem.GetResourceCount(this.ResId) >= GameSystem.GetResourceLimit(this.ResId))
            return 0;

        // 检查消耗品
        int minProduceCount = int.MaxValue;
        // Production stops early once the stock has reached its limit. For each input, the stock
        // divided by the per-unit cost gives the units it affords; the minimum across inputs
        // limits output.
        Pair<int, int> consumePair;
        int resourceCount;

        // Example: inputs costing 2 wood (9 held, so 4) and 3 stone (7 held, so 2) give 2. With no
        // inputs, the minimum stays int.MaxValue and workerCount decides.
        foreach (Pair<int, int> pair in GameSystem.resourceDatas.dict[(int)this.ResId].ConsumeResourceList)
        {
            consumePair = pair;
            resourceCount = GameSystem.GetResourceCount((ResourceId)consumePair.d1);
            int produceCount = resourceCount / consumePair.d2;
            if (produceCount < minProduceCount)
                minProduceCount = produceCount;
        }

        int producedWorkerCount = 0;
        // Takes the smaller of affordable units and workers, e.g. 2 affordable with 5 workers
        // gives 2.
        if (minProduceCount < workerCount)
            producedWorkerCount = minProduceCount;
        else
            producedWorkerCount = workerCount;

        if (producedWorkerCount > 0)
        {
            foreach (Pair<int, int> pair in GameSystem.resourceDatas.dict[(int)this.ResId].ConsumeResourceList)
            {
                consumePair = pair;
                GameSystem.ChangeResourceCount((ResourceId)consumePair.d1, -consumePair.d2 * producedWorkerCount);
            }

            // Output is units times ProduceSpeed. The limit is checked only before producing, so
            // one call can carry the count past it.
            GameSystem.ChangeResourceCount(this.ResId, producedWorkerCount * this.BuildingLevelData.ProduceSpeed);
            return producedWorkerCount;
        }

        return 0;
    }


    #endregion

    #region 英雄设置逻辑

    /// <summary>
    /// 设置英雄驻守 By Id
    /// </summary>
    /// <param name="whichId"></param>
    public void AddHero(HeroId whichId)
    {
        this.AddHero(GameSystem.Heros[whichId]);
    }

    /// <summary>
    /// 设置英雄驻守 By Hero
    /// </summary>
    /// <param name="whichHero"></param>
    public void AddHero(Hero whichHero)
    {
        // A full building or a null hero is ignored silently.
        if (this.heros.Count < this.heroMaxCount   //没超过最大上容量
            && whichHero != null                    //存在
             )
        {
            // The hero is added before leaving its previous storage. If that storage is this
            // building, the Remove call drops one of the two entries and the lines below restore
            // the storage and state, so the hero stays listed once.
            this.heros.Add(whichHero);

            // 后加入的这件事一经决定无法变更，移除先前登记
            if (whichHero.IHeroStorage != null)
                whichHero.IHeroStorage.RemoveHero(whichHero);

            whichHero.IHeroStorage = this;            
            whichHero.State = HeroState.InBuilding;

            // Heroes are kept sorted by id after every change.
            this.heros.Sort(SortById);
            //更新英雄效果
            if (this.Event_Heros_Changed != null)
                this.Event_Heros_Changed(whichHero);
        }
    }

    /// <summary>
    /// 设置英雄离开 By Id
    /// </summary>
    /// <param name="whichId"></param>
    public void RemoveHero(HeroId whichId)
    {
        this.RemoveHero(GameSystem.Heros[whichId]);
    }

    /// <summary>
    /// 设置英雄离开 By Hero
    /// </summary>
    /// <param name="whichHero"></param>
    public void RemoveHero(Hero whichHero)
    {
        // Nothing happens if the hero is not stationed here.
        if (this.heros.Remove(whichHero))
        {
            whichHero.IHeroStorage = null;
            whichHero.State = HeroState.Free;

            this.heros.Sort(SortById);
            Event_Heros_Changed(whichHero);
        }
    }

    /// <summary>
    /// 设置在此驻守的英雄群(多少按HeroMaxCount来)
    /// </summary>
    /// <param name="whichHero"></param>
    public void SetHerosToList(List<Hero> whichList)
    {
        // A list over capacity is logged and rejected without changing anything.
        if (whichList.Count > this.HeroMaxCount)
        {
            Debug.Log("SetHerosToList : The current count of ‘whichList’ Exceeded ((‵□′)) "); 
            return;
        }

        List<Hero> herosTemp = new List<Hero>();
        // A snapshot of the previous heroes, so they can be set Free after the new list is in
        // place.
        herosTemp.AddRange(this.heros);

        List<Hero> whichListTemp = new List<Hero>();
		if(whichList != null
    		&& whichList.Count > 0
        	)
		{
			whichListTemp.AddRange(whichList);
		}
        
        // The previous heroes are detached directly instead of through RemoveHero, so no per-hero
        // event fires.
        foreach (Hero _hero in this.heros)
        {
            if (_hero.IHeroStorage != null)            
                _hero.IHeroStorage = null;            
        }
        this.heros.Clear();

        foreach (Hero hero in whichList)
        {
            // Each incoming hero leaves its previous storage first. Heroes already here were
            // detached above, so they skip this.
            if (hero.IHeroStorage != null)
            {
                hero.IHeroStorage.RemoveHero(hero);
                hero.IHeroStorage = null;
            }
             
            this.heros.Add(hero);
            hero.IHeroStorage = this;
        }
        this.heros.Sort(SortById);

        // Old heroes are set Free before new ones are set InBuilding, so a hero in both lists ends
        // up InBuilding.
        for (int i = 0; i < herosTemp.Count; i++)
        {
            herosTemp[i].State = HeroState.Free;
        }

        for (int i = 0; i < whichListTemp.Count; i++)
        {
            whichListTemp[i].State = HeroState.InBuilding;
        }

        herosTemp.Clear();
        whichListTemp.Clear();

        herosTemp = null;
        whichListTemp = null;

        // A single event fires for the whole change, carrying the last hero by id, or null when
        // the building is left empty.
        if (this.heros.Count > 0)
        {
            Event_Heros_Changed(this.heros[this.heros.Count - 1]);
        }
        else
        {
            Event_Heros_Changed(null);
        }
    }

    /// <summary>
    /// 根据城等级更新最大上限
    /// </summary>
    public void RenewHeroMaxCount()
    {
        // Called through the city's level event; the setter also refreshes the UI hero slots.
        this.HeroMaxCount = Constant.CityLevelToHeroMaxCount(City.CityLevel);
    }

    private void RenewHeroImpact(Hero whichHero)
    {
        int impactSum = 0;
        // For buildings of Type 1, each hero's FinalWisdom is added. For heroes listing this
        // building as impacted, each unlocked skill whose restriction array contains this id adds
        // EffectValue1 × 1000 once, e.g. 0.15 gives 150.
        for (int i = 0; i < this.Heros.Count; i++)
        {
            //计算内政
            if (this.BuildingData.Type == 1)                                                    //政务府
                impactSum += Heros[i].FinalWisdom;

            if (Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(this.Id)))        //影响建筑
            {
                //计算技能
                for (int j = 0; j < Heros[i].ValidHeroSkillList.Count; j++)
                {
                    if (Heros[i].ValidHeroSkillList[j].IsLocked)
                        continue;

                    for (int k = 0; k < Heros[i].ValidHeroSkillList[j].skillData.BuildingRestrictionArray.Length; k++)
                    {
                        if (Heros[i].ValidHeroSkillList[j].skillData.BuildingRestrictionArray[k] == Convert.ToInt32(id))
                        {
                            impactSum += Convert.ToInt32(Heros[i].ValidHeroSkillList[j].skillData.EffectValue1 * 1000f);//当前技能转成int
                            break;
                        }
                    }
                }
            }
        }
        // Going through the property raises the impact event and a produce-rate recompute, even
        // when the sum is unchanged.
        this.HeroImpact = impactSum;
    }

    // 建筑影响英雄计算
    private List<Hero> heroListForImpactChangedEvent = new List<Hero>();
    /// <summary>
    /// First unsubscribes from every hero tracked last time, then subscribes to the current heroes.
    /// Each stationed hero ends with one subscription per event, and departed heroes with none.
    /// </summary>
    private void OnHeroChanged(Hero whichHero)
    {
        for (int i = 0; i < this.heroListForImpactChangedEvent.Count; i++)
        {
            this.heroListForImpactChangedEvent[i].Event_FinalPropertyChanged -= RenewHeroImpact;
            this.heroListForImpactChangedEvent[i].Event_LevelChanged -= RenewHeroImpact;
            this.heroListForImpactChangedEvent[i].Event_ELevelChanged -= RenewHeroImpact;
        }

        this.heroListForImpactChangedEvent.Clear();

        for (int i = 0; i < this.Heros.Count; i++)
        {
            this.Heros[i].Event_FinalPropertyChanged += RenewHeroImpact;
            this.Heros[i].Event_LevelChanged += RenewHeroImpact;
            this.Heros[i].Event_ELevelChanged += RenewHeroImpact;

            this.heroListForImpactChangedEvent.Add(this.Heros[i]);
        }
    }

    private static int SortById(Hero a, Hero b)
    {
        // Ascending by numeric id; a negative result puts a first.
        return Convert.ToInt32(a.Id) - Convert.ToInt32(b.Id);
    }
    #endregion
}
