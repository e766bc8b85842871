/*
 * Holds the game's central state (buildings, workers, resources, soldiers, heroes, hero souls and
 * props) in dictionaries on one MonoBehaviour, whose Awake stores itself in a static instance
 * behind the static API. Init must run before other use: MatchIds builds the id-mapping tables
 * from DataManager data, then one object is created per data row, with population, build and hero
 * events wired back into the totals kept here. Server payloads arrive through the InitSync*
 * methods, which RefreshReEnterGameData calls in a fixed order before setting the server clock
 * baseline. Each frame, Update ticks the buildings and, after 60 seconds of accumulated time,
 * requests a resource sync whose reply is compared against a snapshot taken after each local
 * resource change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using GOLib.ExtendType;
using GOLib.FSM;

using SLGSanGuo.DataClass;

using GroupType = System.Int32;
using Hashtable = System.Collections.Generic.Dictionary<object, object>;
using GOLib.Tool;

public class GameSystem : MonoBehaviour {

	
	public static bool ENTER_FROM_LOAD = false;

	/// <summary>
	/// Assigned in Awake. Most static properties and methods dereference it, so calling them before
	/// Awake throws a NullReferenceException.
	/// </summary>
	private static GameSystem instance;
	public static GameSystem Instance {
		get {return instance;}
	}

	/// <summary>
	/// Seconds counted toward the next resource sync. UpdateBuilding adds frame time and fires a
	/// sync once it passes 60. The LastResourceSyncTime setter and ResetCircleTimer also move it.
	/// </summary>
	private float gameCircleTimer = 0;
	public static float GameCircleTimer{ get { return Instance.gameCircleTimer;}}
	
	public System.Action Event_ResourceOutputChanged = null;
	/// <summary>
	/// Starts as an empty delegate because HandleResourceSyncFinish invokes it without a null
	/// check. The other events start null and are checked before each call.
	/// </summary>
	public System.Action<List<ResourceId>> Event_ResourceSyncFinished = delegate{};
	public System.Action Event_TotalBuildingChanged = null;
	public System.Action Event_TotalPopulationChanged = null; //总人口
	public System.Action Event_TotalWorkerChanged = null; //工作人口
	public System.Action Event_TotalSoldierChanged = null; //士兵总量
	public System.Action Event_OwnedHeroCountChanged = null; //目前武将数量
	public System.Action Event_TotalOwnedBuildingLevelChanged = null;
	public System.Action<bool> Event_TroopModeChanged = null;

	public Camera mainCamera = null; //GameSystem应该被作为入口而挂载在场景中。
	
	public System.Action Event_ReenterGame_Finished;

	/// <summary>
	/// The setter aligns the sync countdown with the server's sync moment. Example: server time
	/// 1000.5 s and lastSync 990000 ms give 1000.5 − 990 = 10.5, so about 49.5 s remain before the
	/// next sync. The millisecond value is divided as a long, so sub-second parts are dropped
	/// first.
	/// </summary>
	public static long LastResourceSyncTime{
		get{return instance.lastResourceSyncTime ; }
		set{
			instance.lastResourceSyncTime = value;
			instance.gameCircleTimer = (float)(GetCurrentServerTime () - instance.lastResourceSyncTime / 1000) % 60;
		}
	}
	
	public static double LastTaxesTime {
		get{return instance.lastTaxesTime;}
		set{instance.lastTaxesTime = value;}
	}
	
	private long gameStartServerTime; //启动游戏时从服务器中获取的服务器时间。
	private DateTime gameStartLocalTime; //启动游戏时本地的时间。
	
	//获取服务器时间的那一刻当时的本地时间
	private float realTimeWhenGetServerTime = 0;
	
	/// <summary>
	/// 游戏中数据结构。
	/// </summary>
	private Dictionary<BuildingId, Building> buildings; //建筑。
	private Dictionary<WorkerId, Worker> workers; //工人
	private Dictionary<ResourceId, Resource> resources; //资源
	private Dictionary<HeroId, Hero> heros;//武将.
	
	private Dictionary<HeroId, HeroSoul> heroSouls;//魂魄
	
	private Dictionary<PropId, Prop> props;//道具
	
	private Dictionary<SoldierId, Soldier> soldiers;//士兵

	/// <summary>
	/// Maps soldier id to the "pos" value from the server. InitSyncArmyData refills it on every
	/// sync. It is initialized to capacity PK_ARMY_MAX_COUNT, and the same count caps how many
	/// entries InitSyncArmyData adds.
	/// </summary>
	public static Dictionary<SoldierId,int> normalPkSoldiers = new Dictionary<SoldierId, int>(Constant.PK_ARMY_MAX_COUNT);

	public static Dictionary<SoldierId,int> attackCityPkSoldiers = new Dictionary<SoldierId, int>(Constant.PK_ARMY_MAX_COUNT);
	
	/// <summary>
	/// This pair, with newAttackCityPkSoldiers, is reached through NewPkSoldiers according to
	/// attackCityMode. InitSyncArmyData copies the server layout from normalPkSoldiers into the
	/// normal one.
	/// </summary>
	public static Dictionary<SoldierId,int> newNormalPkSoldiers = new Dictionary<SoldierId, int>(Constant.PK_ARMY_MAX_COUNT);

	public static Dictionary<SoldierId,int> newAttackCityPkSoldiers = new Dictionary<SoldierId, int>(Constant.PK_ARMY_MAX_COUNT);
	
	public static int normalArmyBattlePos = 0;
	public static int attackCityArmyBattlePos = 0;

	public static List< Robber > robberDataList = new List<Robber>(6);
	/// <summary>
	/// Read by NewPkSoldiers and ArmyBattlePos to choose between the normal and attack-city copies.
	/// Change it through AttackCityMode so Event_TroopModeChanged fires.
	/// </summary>
	private static bool attackCityMode = false;
	
	private FamilyTeamStorage myFamilyTeamStorage = new FamilyTeamStorage();
	private AttackCityStorage myAttackCityStorage = new AttackCityStorage();
	
	// 目前拥有的武将数 不包含主公 不包含被开启在线战报的武将 不包含被武将招募过自己的人才
	private Dictionary<HeroId, bool> ownedHeroDict = new Dictionary<HeroId, bool> (12);
	
	



	//******************************
	//
	//   目前拥有的建筑, 目前在建造的, Key为id, Value为建筑对象
	//   只包括已经具有的建筑, 不包括未拥有的建筑.
	//   这点与城市详情中的建筑详情不同. 注意
	//
	//*****************************  
	public static Dictionary<BuildingId, Building> Buildings { 
		get { return instance.buildings; }
	}
	
	private int totalBuildingCount = 0;
	/// <summary>
	/// The setter stores the value through SecurityTool.EncryptInt and the getter reads it back
	/// with DecryptInt. Always use the property rather than the backing field. Every set raises
	/// Event_TotalBuildingChanged, including sets to the same value.
	/// </summary>
	public static int TotalBuildingCount {
		get { return SecurityTool.DecryptInt(instance.totalBuildingCount);}
		set {instance.totalBuildingCount = SecurityTool.EncryptInt(value); if(instance.Event_TotalBuildingChanged!=null)instance.Event_TotalBuildingChanged();}
	}

	private int totalOwnedBuildingLevel = 0;
	public static int TotalOwnedBuildingLevel {
		get { return instance.totalOwnedBuildingLevel;}
	}
	
	/// <summary>
	/// Z 注意这个PK部队, Get方法 和 Set方法, 
	/// 里面的内容指代的数据结构不同
	/// </summary>
	/// <value>The new pk soldiers.</value>
	public static Dictionary<SoldierId, int> NewPkSoldiers{
		// The getter and setter follow the current AttackCityMode. Toggling the mode between a get
		// and a later set can leave them on different dictionaries.
		get {
			return attackCityMode ? newAttackCityPkSoldiers : newNormalPkSoldiers;
		}
		set{
			if (attackCityMode)
				newAttackCityPkSoldiers = value;
			else
				newNormalPkSoldiers = value;
		}
	}
	
	public static int ArmyBattlePos{
		get {
			return attackCityMode ? attackCityArmyBattlePos : normalArmyBattlePos;
		}
		set{
			if (attackCityMode)
				attackCityArmyBattlePos = value;
			else
				normalArmyBattlePos = value;
		}
	}

	//******************************
	//
	//   当前总人口
	//   
	//*****************************  
	private int totalPopulation = 0;
	public static int TotalPopulation {
		get {return SecurityTool.DecryptInt(instance.totalPopulation);}
		set {instance.totalPopulation = SecurityTool.EncryptInt(value); if(instance.Event_TotalPopulationChanged!=null)instance.Event_TotalPopulationChanged();}
	}
	
	//******************************
	//
	//   总人口上限
	//   
	//*****************************  
	public static int TotalPopulationLimit {
		// Throws KeyNotFoundException if the House building has not been created, so it needs
		// CreateBuildingWorkerResourceHeroSoldierProp to have run.
		get {return Buildings[BuildingId.House].WorkerLimit;}
	}

	
	//******************************
	//
	//   当前 工人/村民 总数  不包括士兵和闲人.
	//   
	//*****************************  
	private int totalWorkerCount = 0;
	public static int TotalWorkerCount {
		get {return SecurityTool.DecryptInt(instance.totalWorkerCount);}
		set {instance.totalWorkerCount = SecurityTool.EncryptInt(value); if(instance.Event_TotalWorkerChanged!=null)instance.Event_TotalWorkerChanged();}
	}
	
	//******************************
	//
	//   当前 士兵 总数 
	//   
	//*****************************  
	private int totalSoldierCount = 0;
	public static int TotalSoldierCount {
		get {return SecurityTool.DecryptInt(instance.totalSoldierCount);}
		set {instance.totalSoldierCount = SecurityTool.EncryptInt(value);if(instance.Event_TotalSoldierChanged!=null)instance.Event_TotalSoldierChanged();}
	}
		
	//******************************
	//
	//   当前武将总数
	//   
	//*****************************  
	private int totalHeroCount =0;
	public static int CurrentOwnedHeroCount {
		get { return instance.ownedHeroDict.Count;}
		
	}
	
	
	//******************************
	//
	//   当前 本功能过滤掉了已经有的武将和未开放的武将, 剩余的可招武将
	//   
	//*****************************  
	private int totalAvailableHeroCount = 0;
	public static int TotalAvailableHeroCount {
		get { return instance.totalAvailableHeroCount;}
	}
	
	
	//******************************
	//
	//   启动游戏 或者 重新进入游戏时从服务器获取服务器时间.
	//   
	//*****************************  
	public static long GameStartServerTime {
		get{return instance.gameStartServerTime;}
		// Besides storing the millisecond timestamp, the setter converts it to a local DateTime
		// from the Unix epoch and pushes the month and day into Player. Setting it refreshes the
		// player's "today".
		set{
			instance.gameStartServerTime = value;
			
			// A DateTime with unspecified kind is treated as UTC by ToLocalTime, so the epoch
			// becomes local time and the added milliseconds land on the local calendar date.
			DateTime dt = new DateTime(1970, 1, 1).ToLocalTime();
			DateTime systemTime = dt.AddMilliseconds(instance.gameStartServerTime);
			
			Player.TodayMonthId = systemTime.Month;
			Player.TodayDayId = systemTime.Day;
		}
	}
	
	
	//******************************
	//
	//   启动游戏 或者 重新进入游戏时本地的时间.
	//   
	//*****************************  
	public static DateTime GameStartLocalTime {
		get{return instance.gameStartLocalTime;}
		set{instance.gameStartLocalTime = value;}
	}
	
	
	//******************************
	//
	//   获取服务器时间的那一刻当时的本地时间.
	//   
	//*****************************  
	public static float RealTimeWhenGetServerTime {
		get{return instance.realTimeWhenGetServerTime;}
		set{instance.realTimeWhenGetServerTime =  value;}
	}

	//******************************
	//
	//   外部通过Worker命名空间访问
	//
	//*****************************  
	public static Dictionary<WorkerId, Worker> Workers {
		get {return instance.workers;}
	}
	
	//******************************
	//
	//   外部通过Soldier命名空间访问
	//   
	//*****************************  
	public static Dictionary<SoldierId, Soldier> Soldiers {
		get {return instance.soldiers;}
	}
	
	
	//******************************
	//
	//   外部通过Hero命名空间访问
	//   
	//*****************************  
	public static Dictionary<HeroId, Hero> Heros {
		get {return instance.heros;}
	}
	
	//******************************
	//
	//   外部通过HeroSoul命名空间访问
	//   
	//*****************************  
	public static Dictionary<HeroId, HeroSoul> HeroSouls {
		get {return instance.heroSouls;}
	}

	private GameState gameState;
	public static GameState GameState { get {return instance.gameState;} }

	/// <summary>
	/// Counts only soldier types whose Unlocked flag is set, whatever their population.
	/// </summary>
	public static int GetUnlockedArmyCount() {
		int count = 0;
		foreach(Soldier s in Soldiers.Values) { if (s.Unlocked) count++; }
		return count;
	}

	public System.Action Event_Update = null;

	private bool hasRobber = false;
	public static bool HasRobber {
		get {
			return instance.hasRobber;
		}

		set {
			instance.hasRobber = value;
		}
	}
	
	private bool isFistTimeEnterGame = true;
	public static bool IsFistTimeEnterGame {
		get {
			return instance.isFistTimeEnterGame;
		}
		set {
			instance.isFistTimeEnterGame = value;
		}
	}
		
	//******************************
	//
	//   游戏数据Get和Set 方法 
	//   
	//*****************************  
	public static int GetWorkerLimit() {
		return instance.buildings[BuildingId.House].WorkerLimit;
	}
	public static int GetStoreHouseLimit(){
		// Applies the building's hero bonus in thousandths. Example: EffectValue 10000 and
		// HeroImpact 250 give 10000 × 1.25 = 12500. IsResourceFull uses the same formula, while
		// GetResourceLimit returns the bare EffectValue.
		return (int)(instance.buildings[BuildingId.StoreHouse].BuildingLevelData.EffectValue * (1.0f + (instance.buildings[BuildingId.StoreHouse].HeroImpact / 1000.0f)));
	}
	
	/// <summary>
	/// Moves civilians into a worker job (positive count) or back out of it (negative count).
	/// Requests for WorkerId.Civilian itself do nothing. Produce rates are recomputed after any
	/// move.
	/// </summary>
	public static void DispatchWorker(WorkerId workerId, int count) {
		if (workerId != WorkerId.Civilian) {
			int civilianCount = GetWorkerCount(WorkerId.Civilian);
			
			// A positive request cannot take more civilians than exist. A negative count passes
			// this check unchanged.
			if (count > civilianCount) {
				count = civilianCount;
			}
			
			// workerToBuilding is filled in MatchIds. A worker id with no producing building
			// throws KeyNotFoundException here.
			BuildingId buildingId = workerToBuilding[workerId];
			int workerLimit = instance.buildings[buildingId].WorkerLimit;
			int requestCount = GetWorkerCount(workerId) + count;
			
			
			if (requestCount <= workerLimit) {					
				// Releasing more workers than are employed is clamped. Example: 8 employed and
				// count −10 give request −2, which becomes 0 with count −8, so exactly 8 civilians
				// come back.
				if (requestCount < 0) {
					requestCount = 0;
					count = - GetWorkerCount (workerId);
				}
				
				SetWorkerCount(workerId, requestCount);
				
				SetWorkerCount(WorkerId.Civilian, civilianCount - count);
				SetResourceCount(ResourceId.Civilian, civilianCount - count);
				
				
			} else {
				// Over the limit, only the free slots are filled. Example: 50 civilians, 8
				// employed, limit 20 and count 30: 12 move, the job reaches 20 and civilians drop
				// to 38.
				int validMoveCount = workerLimit - GetWorkerCount(workerId);
				SetWorkerCount(workerId, workerLimit);
				
				SetWorkerCount(WorkerId.Civilian, civilianCount - validMoveCount);
				SetResourceCount(ResourceId.Civilian, civilianCount - validMoveCount);
			}
			
			instance.ComputeRealProduceRate();
		}
	}	

	public static int GetSoldierLimit(SoldierId soldierId) {
		// Returns the same fixed 999 for any soldier id.
		return 999;
	}

	//******************************
	//
	//   外部通过Resource命名空间访问 
	//   
	//*****************************  
	public static Dictionary<ResourceId, Resource> Resources {
		get {return instance.resources;}
	}
	
	//******************************
	//
	//   外部通过道具命名空间访问 
	//   
	//*****************************  
	public static Dictionary<PropId, Prop> Props {
		get {return instance.props;}
	}
	
	
	//******************************
	//
	//   士兵数据操作方法 
	//   
	//*****************************  
	public static Soldier GetSoldier(SoldierId soldierID) {
		// Returns null for an unknown id. GetSoldierCount and SetSoldierCount index directly and
		// throw instead.
		if( instance.soldiers.ContainsKey(soldierID) ) {
			return instance.soldiers[soldierID];
		}
		return null;
	}
	
	public static int GetSoldierCount(SoldierId sId) {
		return instance.soldiers[sId].PopulationCount;
	}
	
	public static int SetSoldierCount(SoldierId sId, int count) {
		// Returns the value of the assignment expression, which is the count passed in, not a
		// re-read of PopulationCount.
		return instance.soldiers[sId].PopulationCount = count;
	}
	

	//******************************
	//
	//   建筑数据操作方法 
	//   
	//*****************************  
	public static Building GetBuilding(BuildingId buildingID) {
		if( instance.buildings.ContainsKey(buildingID) ) { return instance.buildings[buildingID]; }
		return null;
	}
	
	
	//******************************
	//
	//   武将数据方法
	//   
	//*****************************  

	
	public static int GetHeroCount() {
		return instance.heros.Count;
	}

	

	
	//******************************
	//
	//   工人数据操作方法 
	//   
	//*****************************  
	public static int GetWorkerCount(WorkerId wId) {
		return instance.workers[wId].PopulationCount;
	}

	public static int GetValidWorkerCount(WorkerId wId) {
		return instance.workers[wId].ValidCount;
	}
	
	public static FamilyTeamStorage MyFamilyTeamStorage {
		get {
			return instance.myFamilyTeamStorage;
		}
	}
	
	public static AttackCityStorage MyAttackCityStorage {
		get {
			return instance.myAttackCityStorage;
		}
	}
	
	public static void SetWorkerCount(WorkerId wId, int count) {
		instance.workers[wId].PopulationCount = count;
	}
	
	public static void IncreaseWorker(WorkerId wId, int count) {
		instance.workers[wId].PopulationCount = instance.workers[wId].PopulationCount + count;
	}
	
	
	//******************************
	//
	//   资源数据操作方法 
	//   
	//*****************************  
	public static int GetResourceLimit(ResourceId resId) {		
		if (resId == ResourceId.Civilian) {
			// Civilians are capped by the House worker limit. Other resources use the storehouse's
			// EffectValue without the HeroImpact bonus.
			return instance.buildings[BuildingId.House].WorkerLimit;
		} else {
			return (int)instance.buildings[BuildingId.StoreHouse].BuildingLevelData.EffectValue;
		}
	}
	
	public static int GetResourceCount(ResourceId resId) {
		// The civilian amount is read from the Civilian worker's population, not from its Resource
		// entry.
		if (resId == ResourceId.Civilian) {
			return GetWorkerCount(WorkerId.Civilian);
		} else {
			return instance.resources[resId].ResourceCount;
		}
	
	}
	
	public static bool IsResourceFull(ResourceId resId) {
		if (resId == ResourceId.Civilian) {
			return GetWorkerCount(WorkerId.Civilian) >= instance.buildings[BuildingId.House].WorkerLimit;
		} else {
			return instance.resources[resId].ResourceCount >= (int)(instance.buildings[BuildingId.StoreHouse].BuildingLevelData.EffectValue * (1.0f + (instance.buildings[BuildingId.StoreHouse].HeroImpact / 1000.0f)));
		}
	}

	//修改数量后会判断是否超出上下限
	public static void SetResourceCount(ResourceId resId, int count) {
		// The civilian count is written to both the Civilian worker and its Resource entry.
		// Afterwards the snapshot is retaken, so the next sync's difference shows only server-side
		// change and not this local edit.
		if (resId == ResourceId.Civilian) { SetWorkerCount(WorkerId.Civilian, count); }
		instance.resources[resId].SetCount(count);
		UpdateLastResourceCountBeforeSync();
	}
	
	public static void ChangeResourceCount(ResourceId resId, int count) {
		if (resId == ResourceId.Civilian) {
			// Adds a signed delta and clamps at zero. Example: 30 plus −50 gives 0. The civilian
			// branch adjusts only the Civilian worker's population.
			var now = GetWorkerCount (WorkerId.Civilian) + count;
			if( now < 0 ) 
				SetWorkerCount(WorkerId.Civilian, 0);
			else 
				SetWorkerCount(WorkerId.Civilian, now);
		
		} else {
			int resourceCount = GetResourceCount (resId) + count;
			
			if (resourceCount < 0) {
				SetResourceCount(resId, 0);
			} else {
				SetResourceCount(resId, resourceCount);
			}
		}
		UpdateLastResourceCountBeforeSync();
	}

	//从服务器返回的资源中
	private long lastResourceSyncTime;
	//记录同步前的资源.
	private static Dictionary<Resource, int> lastResourceCountBeforeSync = null;
	
	
	//从服务器返回的塞钱中
	private double lastTaxesTime;
	
	
	/// <summary>
	/// Server seconds now = (server milliseconds at login + local milliseconds elapsed since login)
	/// / 1000. Example: 1,000,000 ms at login and 2.5 s elapsed give 1002.5. It needs
	/// GameStartServerTime and GameStartLocalTime to be set together.
	/// </summary>
	public static double GetCurrentServerTime() {		
		TimeSpan timeSpanNow = DateTime.Now - GameStartLocalTime;
		return (GameStartServerTime + timeSpanNow.TotalMilliseconds) / 1000.0;
	}
	
	public static long GetCurrentServerTimeLong() {		
		TimeSpan timeSpanNow = DateTime.Now - GameStartLocalTime;
		return  (long)(GameStartServerTime + timeSpanNow.TotalMilliseconds);
	}
	
	
	
	//******************************
	//
	//   首次进入游戏时, 使用通过登陆协议获取到的数据初始化server端的数据(即我们称之为的初始化服务器端的数据)
	//   
	//	保存在SyncBuildingData, 相当于是服务器中目前的资源列表中的数据的替身
	//	程序会首先使用SyncBuildingData初始化游戏内的数据.
	//*****************************  
	public static void InitSyncBuildingData(SimpleJson.JsonArray buildingArray) {
		// Counts entries with Level above 0. The running count is written to TotalBuildingCount on
		// every iteration, so Event_TotalBuildingChanged fires once per entry and the final value
		// covers the whole array.
		int totalBuildingCount = 0;		
		foreach (SimpleJson.JsonObject building in buildingArray) {
			// An unknown "bid" throws KeyNotFoundException from the Buildings indexer.
			Building targetBuilding = Buildings[(BuildingId)System.Convert.ToInt32(building["bid"])];

			targetBuilding.Level = System.Convert.ToInt32(building["Level"]);
			targetBuilding.HeroImpact = System.Convert.ToInt32(building["exSpeed"]);

			int CD = System.Convert.ToInt32(building["CD"]);
			
			if (targetBuilding.Level > 0) {
				++ totalBuildingCount;
			}

			TotalBuildingCount = totalBuildingCount;

			long tBegin = System.Convert.ToInt64(building["tBegin"]);
			
			
			
			// A positive tBegin (milliseconds) resumes the countdown with a finish time in seconds
			// equal to start plus the level's CD in minutes. Example: tBegin 1,000,000 and CD 5
			// give 1000 + 300 = 1300.
			if (tBegin > 0) {
				//建造
				targetBuilding.ContinueTraining(System.Convert.ToInt64(tBegin)/1000.0 + (targetBuilding.BuildingLevelData.CD * 60)); 
			} else { //正常状态
				// With no construction start, a CD of 0 or less means built. A positive CD marks
				// the building for FinishExceptionCDBuilding. That field holds one building, so
				// only the last such entry in the array is kept.
				if (CD <= 0) {					
					targetBuilding.BuildState = BuildState.Built;
				} else {
					//重新计算时间
					needFinishCDBuilding = targetBuilding;
				} 
			}
		}

		// The static flag makes the level-changed handlers attach only once, so repeated re-entry
		// syncs do not stack duplicate handlers on the same Building objects.
		if ( isFirstSyncBuildingData ){
			// 监听所有的building, 如果升级就出发事件.
			foreach ( KeyValuePair<BuildingId ,Building > kv in Buildings ){
				kv.Value.Event_LevelChanged += (Building obj) =>{
					instance.RenewCurrentTotalBuildingLevel();
				};
			}
			isFirstSyncBuildingData = false;
		}

		// Recomputed after the loop as well, because the handlers do not fire for levels assigned
		// before they were attached on the first sync.
		instance.RenewCurrentTotalBuildingLevel();
		FinishExceptionCDBuilding();
	}
	private static bool isFirstSyncBuildingData = true;

	//设置为有异常CD的建筑
	private static Building needFinishCDBuilding = null;
	//立即完成建筑建造或者升级
	public static void FinishExceptionCDBuilding () {
		// Sends one BuildingFinishCD request (second argument true) with the building's own
		// completion handler, then clears the field so a later call does not resend it.
		if (needFinishCDBuilding != null) {
			NetworkManager.BuildingFinishCD(needFinishCDBuilding.Id, true, 									
									needFinishCDBuilding.HandleBuildFinishCDFinish);
			
			needFinishCDBuilding = null;
		}
	}
	
	
	//******************************
	//
	//   首次进入游戏时, 使用通过登陆协议获取到的数据初始化server端的数据(即我们称之为的初始化服务器端的数据)
	//   
	//	保存在SyncWorkerData, 相当于是服务器中目前的资源列表中的数据的替身
	//	程序会首先使用SyncWorkerData初始化游戏内的数据.
	//*****************************  
	public static void InitSyncWorkerData(SimpleJson.JsonArray workerArray) {
		// Unlocks each listed worker and sums every listed population. Unlike ComputeTotalWorker,
		// the sum has no Civilian skip, so a Civilian entry is included.
		int totalWorkerCount = 0;		
		foreach (SimpleJson.JsonObject worker in workerArray) {
			Worker targetWorker = Workers[(WorkerId)System.Convert.ToInt32(worker["wid"])];
			targetWorker.Unlocked = true;
			targetWorker.PopulationCount = System.Convert.ToInt32 (worker["num"]);
				
			totalWorkerCount += targetWorker.PopulationCount;
		}
		
		TotalWorkerCount = totalWorkerCount;
	}
	
	//******************************
	//
	//   首次进入游戏时, 使用通过登陆协议获取到的数据初始化server端的数据(即我们称之为的初始化服务器端的数据)
	//   
	//	保存在SyncResourceData, 相当于是服务器中目前的资源列表中的数据的替身
	//	程序会首先使用SyncResourceData初始化游戏内的数据.
	//*****************************  
	public static void InitSyncResourceData(SimpleJson.JsonArray resourceArray) {
		foreach (SimpleJson.JsonObject resource in resourceArray) {
			Resource targetResource = null;
			// Unknown resource ids are logged and skipped. Known ones also update the sync
			// snapshot, so the first resource sync compares against these server values.
			instance.resources.TryGetValue((ResourceId)System.Convert.ToInt32(resource["rid"]), out targetResource);
			if (targetResource != null) {
				targetResource.SetCount(System.Convert.ToInt32(resource["num"]));
				lastResourceCountBeforeSync [targetResource] = targetResource.ResourceCount;
			} else {
				Debug.LogWarning("InitSyncResourceData : invalid resourceId : " + resource["rid"]);
			}
		}
		
		// Makes the Civilian worker match the Civilian resource. This throws if the Civilian
		// resource is missing.
		instance.workers[WorkerId.Civilian].PopulationCount =  instance.resources[ResourceId.Civilian].ResourceCount;
	}
	
	//******************************
	//
	//   首次进入游戏时, 使用通过登陆协议获取到的数据初始化server端的数据(即我们称之为的初始化服务器端的数据)
	//   
	//	保存在SyncArmyData, 相当于是服务器中目前的资源列表中的数据的替身
	//	程序会首先使用SyncArmyData初始化游戏内的数据.
	//*****************************  
	public static void InitSyncArmyData(SimpleJson.JsonArray armyArray) {
		int totalSoldierCount = 0;
		// Cleared first so soldiers no longer positioned on the server drop out of the normal
		// layout.
		normalPkSoldiers.Clear();
		foreach (SimpleJson.JsonObject soldier in armyArray) {
			Soldier targetSoldier = Soldiers[(SoldierId)System.Convert.ToInt32(soldier["sid"])];

			targetSoldier.PopulationCount = System.Convert.ToInt32(soldier["num"]);
			targetSoldier.Unlocked = true;
				
			
			// Any positive pos marks the soldier's invade storage as selected, even when the
			// layout is already at PK_ARMY_MAX_COUNT and the entry is not added.
			if( System.Convert.ToInt32(soldier["pos"]) > 0 ) {
				if( normalPkSoldiers.Count < Constant.PK_ARMY_MAX_COUNT )
					normalPkSoldiers.Add(targetSoldier.Id, System.Convert.ToInt32(soldier["pos"]));
				targetSoldier.InvadeSoldierStorage.IsSelected = true;
			}
			
			totalSoldierCount += targetSoldier.PopulationCount;
			
			
			targetSoldier.Level = System.Convert.ToInt32(soldier["trainLv"]);
				
			object tTrainEnd;
			// Training timers are resumed only while NetworkManager reports neverEnterGame and the
			// entry has tTrainEnd. The value is treated as milliseconds: a positive value resumes
			// training until that second, and zero or below stops it.
			if( NetworkManager.Instance.neverEnterGame && soldier.TryGetValue("tTrainEnd", out tTrainEnd) ) {				
				long leftTimeInSeconds = System.Convert.ToInt64(soldier["tTrainEnd"]);
				
				double finishedTimeInSeconds = System.Convert.ToDouble(leftTimeInSeconds) / 1000.0;
				
				if(leftTimeInSeconds > 0) {
					targetSoldier.ContinueTraining(finishedTimeInSeconds);	
				} else {					
					targetSoldier.StopTraining();
				}
			}
		}
		
		TotalSoldierCount = totalSoldierCount;


		// The mode is forced to normal so NewPkSoldiers resolves to newNormalPkSoldiers for the
		// copy, then restored. Each set raises Event_TroopModeChanged, so listeners see two
		// notifications.
		bool attackCityModeBackup = attackCityMode;
		GameSystem.AttackCityMode = false;
		NewPkSoldiers.Clear();
		foreach(KeyValuePair<SoldierId, int> kv in normalPkSoldiers)
			NewPkSoldiers.Add(kv.Key, kv.Value);
		UISystem.Instance.armyGroupUI.RefreshArmyBattlePos();
		GameSystem.AttackCityMode = attackCityModeBackup;


	}
	
	//******************************
	//
	//   首次进入游戏时, 使用通过登陆协议获取到的数据初始化server端的数据(即我们称之为的初始化服务器端的数据)
	//   
	//	保存在SyncHeroData, 相当于是服务器中目前的武将列表中的数据的替身
	//	程序会首先使用SyncHeroData初始化游戏内的数据.
	//*****************************  
	public static void InitSyncHeroData(SimpleJson.JsonArray heroArray) {
		foreach (SimpleJson.JsonObject hero in heroArray) {
			HeroId targetHeroId =(HeroId)System.Convert.ToInt32(hero["heroid"]);
			Hero targetHero = Heros[targetHeroId];
			int heroLevel = System.Convert.ToInt32(hero["herolv"]);
			
			object starLevelObject = null;
			if(hero.TryGetValue("star", out starLevelObject)) {
				targetHero.ELevel = System.Convert.ToInt32(starLevelObject);
			}
			
			SoldierId armyId = (SoldierId)System.Convert.ToInt32(hero["armyid"]);
			BuildingId buildingId = (BuildingId)System.Convert.ToInt32(hero["bid"]);
						
			// Gain is called with the server level. The level is then assigned again if it does
			// not match.
			targetHero.Gain(heroLevel, true);
			
			if (targetHero.Level != heroLevel) { targetHero.Level = heroLevel; }
			
			// Final stats are the hero's base stats plus the server-sent bonuses "sForce",
			// "sLeader" and "sWisdom".
			targetHero.FinalForce = targetHero.BaseForce + System.Convert.ToInt32(hero["sForce"]);
			targetHero.FinalLeadership = targetHero.BaseLeadership + System.Convert.ToInt32(hero["sLeader"]);
			targetHero.FinalWisdom = targetHero.BaseWisdom + System.Convert.ToInt32(hero["sWisdom"]);

			// When "busy" is 0 and the hero has both an army and a building, it is removed from
			// whatever storage holds it before being placed again below.
			if(System.Convert.ToInt32(hero["busy"]) == 0 && armyId != SoldierId.None && buildingId != BuildingId.None &&  targetHero.IHeroStorage != null) {
				targetHero.IHeroStorage.RemoveHero(targetHero);
			}
			
			
			// An army assignment takes precedence. The hero goes to the building only when no army
			// is set.
			if (armyId != SoldierId.None) { Soldiers[armyId].InvadeSoldierStorage.AddHero(targetHero);
			} else if (buildingId != BuildingId.None) { Buildings[buildingId].AddHero(targetHero);}
			
			// Busy values 3 and 4 place the hero into the family-team and attack-city storages,
			// and 3 also flags the family UI to fetch team data. Value 6 only flags the
			// attack-city UI to fetch army info.
			if(System.Convert.ToInt32(hero["busy"]) == 3) {
				MyFamilyTeamStorage.AddHero(targetHero);
				UISystem.Instance.familyUI.NeedGetFamilyTeamData = true;
			} else if(System.Convert.ToInt32(hero["busy"]) == 4) {
				MyAttackCityStorage.AddHero(targetHero);
			} else if(System.Convert.ToInt32(hero["busy"]) == 6) {
				UISystem.Instance.attackCityUI.NeedGetArmyInfo = true;
			}

		}
		// The fetch runs once after all heroes are processed, and only if the attack-city UI is
		// initialized. Otherwise the flag stays set.
		if (UISystem.Instance.attackCityUI.IsInited && UISystem.Instance.attackCityUI.NeedGetArmyInfo) {
			UISystem.Instance.attackCityUI.GetAtkCityArmysInfo();
		}
	}
	
	
	//******************************
	//
	//   首次进入游戏时, 使用通过登陆协议获取到的数据初始化server端的数据(即我们称之为的初始化服务器端的数据)
	//   
	//	保存在SyncSoldierEvolutionData, 相当于是服务器中兵种列表中的兵种突破状态和技能学习状态的的数据的 替身
	//	程序会首先使用SyncSoldierEvolutionData初始化游戏内的兵种突破状态和技能学习状态的数据.
	//*****************************  
	public static void InitSyncSoldierEvolutionData(SimpleJson.JsonArray soldierEvolutionArray) {
		foreach (SimpleJson.JsonObject soldierEvolution in soldierEvolutionArray) {
			Soldier targetSoldier;
			// Unknown soldier ids are skipped without a warning. A nonzero "cdend" resumes
			// research with that timestamp and the cdtype and cdskill values.
			if(instance.soldiers.TryGetValue((SoldierId)System.Convert.ToInt32(soldierEvolution["sid"]), out targetSoldier)) {
				targetSoldier.ELevel = System.Convert.ToInt32(soldierEvolution["elv"]);
				
				targetSoldier.SetOwnedSkill(System.Convert.ToString(soldierEvolution["skills"]));
				
				long resTs = System.Convert.ToInt64(soldierEvolution["cdend"]);
				if(resTs != 0) {
					targetSoldier.ContinueResearch(System.Convert.ToInt32(soldierEvolution["cdtype"]), System.Convert.ToInt32(soldierEvolution["cdskill"]), resTs);					
				}
			}
		}
	}
	
	

	//******************************
	//
	//   首次进入游戏时, 使用通过登陆协议获取到的数据初始化server端的数据(即我们称之为的初始化服务器端的数据)
	//   
	//	保存在SyncHeroSoulData, 相当于是服务器中武将魂魄列表中的数据的替身
	//	程序会首先使用SyncHeroSoulData初始化游戏内的数据.
	//*****************************  
	public static void InitSyncHeroSoulData(SimpleJson.JsonArray heroSoulArray) {
		foreach (SimpleJson.JsonObject heroSoul in heroSoulArray) {
			HeroId targetHeroId =(HeroId)System.Convert.ToInt32(heroSoul["sid"]);
			
			int count = System.Convert.ToInt32(heroSoul["num"]);
			
			// Soul entries share objects with the heroes, because HeroSouls is filled from each
			// hero's HeroSoul. An unknown id throws KeyNotFoundException.
			HeroSoul targetHeroSoul = HeroSouls[targetHeroId];
			targetHeroSoul.Count = count;
		}
	}
	
	//******************************
	//
	//   首次进入游戏时, 完成所有任务的数据读取, 完成以后再生成任务列表.
	//*****************************  
	public static void InitSyncTaskData(SimpleJson.JsonArray taskArray) {
		UISystem.Instance.taskUI.InitTaskData(taskArray);
	}
	
	
	//******************************
	//
	//   首次进入游戏时, 使用通过登陆协议获取到的数据初始化server端的数据(即我们称之为的初始化服务器端的数据)
	//   
	//	保存在SyncPropData, 相当于是服务器中道具列表中的数据的替身
	//	程序会首先使用SyncPropData初始化游戏内的数据.
	//*****************************  
	public static void InitSyncPropData(SimpleJson.JsonArray propArray) {
		foreach (SimpleJson.JsonObject prop in propArray) {
			Prop targetProp = null;
			// Unknown prop ids are logged and skipped.
			if( instance.props.TryGetValue((PropId)System.Convert.ToInt32(prop["pid"]), out targetProp) ) {
				targetProp.PropCount = System.Convert.ToInt32(prop["num"]);
			} else {
				Debug.LogWarning("InitSyncPropData : invalid propId : " + prop["pid"]);
			}
		}
	}
	
	
	//计算总的工人在 WorkerToTalCount 变量中 用于UI上的显示
	public static void ComputeTotalWorker() {
		int tempWorkerTotalCount = 0;
		foreach (var kv in Workers) {
			// Civilians are left out, so this total counts only workers in jobs.
			// ComputeTotalPopulation adds civilians separately.
			if (kv.Key == WorkerId.Civilian) { continue; }
			tempWorkerTotalCount += kv.Value.PopulationCount;
		}
		TotalWorkerCount= tempWorkerTotalCount;
	}
	
	//计算总的士兵在 SoldierToTalCount 变量中 用于UI上的显示
	public static void ComputeTotalSoldier() {		
		int tempSoldierTotalCount = 0;
		foreach (var kv in Soldiers) {
			tempSoldierTotalCount += kv.Value.PopulationCount;
		}
		
		TotalSoldierCount = tempSoldierTotalCount;
	}
	
	public static void ChangeState(GameState newState) {
		instance.gameState = newState;
	}

	//总人口 = 工人 + 士兵 + 百姓
	public static void ComputeTotalPopulation() {
		// Example: 30 workers, 20 soldiers and 50 civilians give 100. Run ComputeTotalWorker and
		// ComputeTotalSoldier first, because this reads their stored totals.
		TotalPopulation = TotalWorkerCount + TotalSoldierCount + Workers[WorkerId.Civilian].PopulationCount;
	}

	//记录当前所有资源的数量, 用于同步后计算变化量
	public static void UpdateLastResourceCountBeforeSync() {
		// The snapshot covers every entry in Resources, including the prop resources added at
		// creation.
		foreach (Resource resource in Resources.Values) {
			lastResourceCountBeforeSync[resource] = resource.ResourceCount;
		}
	}

	public static int ValidPkSoldierCount() {
		int count = 0;
		// Counts entries in normalPkSoldiers whose invade storage is not empty. It always uses the
		// normal layout, whatever AttackCityMode is.
		foreach (SoldierId soldierId in normalPkSoldiers.Keys) {
			if (!Soldiers[soldierId].InvadeSoldierStorage.IsEmpty) {
				count++;
			}
		}
		return count;
	}
	
	//Building to Worker, 与非 - 都是一对一的匹配.
	public static Dictionary<BuildingId, List<WorkerId>> buildingToWorker = new Dictionary<BuildingId, List<WorkerId>>();
	public static Dictionary<BuildingId, List<ResourceId>> buildingToResource = new Dictionary<BuildingId, List<ResourceId>>();
	public static Dictionary<WorkerId, BuildingId> workerToBuilding = new Dictionary<WorkerId, BuildingId>();
	public static Dictionary<WorkerId, ResourceId> workerToResource = new Dictionary<WorkerId, ResourceId>();
	public static Dictionary<ResourceId, BuildingId> resourceToBuilding = new Dictionary<ResourceId, BuildingId>();
	public static Dictionary<ResourceId, WorkerId> resourceToWorker = new Dictionary<ResourceId, WorkerId>();

	/// <summary>
	/// Map each resource, soldier or building id to the city level that unlocks it, as filled from
	/// the city level data in MatchIds.
	/// </summary>
	public static Dictionary<ResourceId, Int32> equipUnlockTable = new Dictionary<ResourceId, Int32>();
	public static Dictionary<SoldierId, Int32> soldierUnlockTable = new Dictionary<SoldierId, Int32>();
	public static Dictionary<BuildingId, Int32> buildingUnlockTable = new Dictionary<BuildingId, Int32>();

	//统一数据表
	public static BuildingDatas buildingDatas;
	public static WorkerDatas workerDatas;
	public static ResourceDatas resourceDatas;
	public static PropDatas propDatas;

	void Awake() {
		// Saves the launch date that OnApplicationPause later compares against. It is saved only
		// here, so the comparison is always with this launch, not with the last resume.
		instance = this;
		PlayerProfile.SaveEnterGameDate(DateTime.Now);
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	public void Init() {		
		Debug.Log("开始初始化GameSystem");
		NotificationManager.CleanNotification();
		Constant.Initialize();

		//统一把实例化建立数据结构放置在这个起来

		//游戏中的主状态数据结构.
		buildings = new Dictionary<BuildingId, Building>();
		workers = new Dictionary<WorkerId, Worker>();
		resources = new Dictionary<ResourceId, Resource>();
		soldiers = new Dictionary<SoldierId, Soldier>();
		heros = new Dictionary<HeroId, Hero>();
		heroSouls = new Dictionary<HeroId, HeroSoul>();
		props = new Dictionary<PropId, Prop>();
		
		equipUnlockTable = new Dictionary<ResourceId, Int32>();
		soldierUnlockTable = new Dictionary<SoldierId, Int32>();
		buildingUnlockTable = new Dictionary<BuildingId, Int32>();
		buildingToWorker= new Dictionary<BuildingId, List<WorkerId>>();
		buildingToResource = new Dictionary<BuildingId, List<ResourceId>>();
		workerToBuilding = new Dictionary<WorkerId, BuildingId>();			
		workerToResource = new Dictionary<WorkerId, ResourceId>();			
		resourceToBuilding = new Dictionary<ResourceId, BuildingId>();			
		resourceToWorker = new Dictionary<ResourceId, WorkerId>();		
		
		//建立通知关系
		//            ********************** 本初始化方法必须在 GameSystem 被初始化完毕以后执行 *************************
		//==============>  Resource <-> Worker <-> Building关系的
		this.MatchIds ();
		
		//默认的人口数.
		TotalPopulation = 0;
		TotalWorkerCount = 0;										
		TotalSoldierCount = 0;
		
		TotalBuildingCount = 0;		

		//创建相关的数据结构
		CreateBuildingWorkerResourceHeroSoldierProp ();
		// Update calls Event_Update without a null check and relies on this assignment. The
		// assignment replaces any handlers subscribed before Init.
		Event_Update = delegate() { };


	}
	/// <summary>
	/// "==============>  Resource <-> Worker <-> Building关系的
	/// </summary>
	public void MatchIds () {
		
		//==============>  Resource <-> Worker 关系的
		workerDatas = DataManager.GetWorkerDatas();
		// Add throws if two worker rows produce the same resource, so each resource has exactly
		// one producing worker.
		foreach (WorkerData workerData in workerDatas.list ) {
			resourceToWorker.Add((ResourceId)workerData.ProduceResource, (WorkerId)workerData.ID);
			workerToResource.Add((WorkerId)workerData.ID, (ResourceId)workerData.ProduceResource);			
		}
		
		
		//==============>  Worker <-> Building 关系的
		buildingDatas = DataManager.GetBuildingDatas();
		foreach (BuildingData buildingData in buildingDatas.list ) {			
			BuildingLevelDatas buildingLevelDatas =  DataManager.GetBuildingLevelDatas(buildingData.ID);
			foreach ( var buildingLevelData in buildingLevelDatas.list ) {
				// Rows with no worker are skipped. Workers already mapped are skipped too, so each
				// worker belongs to the first building, in data order, whose level data names it.
				if (buildingLevelData.Worker == 0) { continue; }
				if (workerToBuilding.ContainsKey((WorkerId)buildingLevelData.Worker)) { continue; }
				
				workerToBuilding.Add((WorkerId)buildingLevelData.Worker, (BuildingId)buildingData.ID);
				
				
				if ( !buildingToWorker.ContainsKey((BuildingId)buildingData.ID)) {
					buildingToWorker.Add((BuildingId)buildingData.ID, new List<WorkerId>());
				} 
				buildingToWorker[(BuildingId)buildingData.ID].Add((WorkerId)buildingLevelData.Worker);
				
				
				// Uses workerToResource from the loop above. A level row naming a worker absent
				// from the worker data throws here.
				resourceToBuilding.Add((ResourceId)workerToResource[(WorkerId)buildingLevelData.Worker], (BuildingId)buildingData.ID);
				
				
				if ( !buildingToResource.ContainsKey((BuildingId)buildingData.ID)) {
					buildingToResource.Add((BuildingId)buildingData.ID, new List<ResourceId>());
				} 
				// For building id 1001, ResourceId.Civilian is listed in place of the worker's
				// produced resource.
				if (buildingData.ID == 1001) {
					buildingToResource[((BuildingId)buildingData.ID)].Add((ResourceId)ResourceId.Civilian);
				} else {
					buildingToResource[((BuildingId)buildingData.ID)].Add((ResourceId)workerToResource[(WorkerId)buildingLevelData.Worker]);	
				}
			}
		}
		//Worker <-> Building 关系的
		//==============>  
		
		//==============>  Unlock data .
		CityLevelDatas cityLevelDatas = DataManager.GetCityLevelDatas();
		foreach (CityLevelData cityLevelData in cityLevelDatas.list) {
			foreach (Int32 resourceId in cityLevelData.UnlockResourceArray) {
				// Zero entries mean an empty slot. A repeated id across city levels makes Add
				// throw.
				if (resourceId != 0) { equipUnlockTable.Add((ResourceId)resourceId, cityLevelData.Level); }
			}
			
			foreach (Int32 soldierId in cityLevelData.UnlockSoldierArray) {
				if (soldierId != 0) { soldierUnlockTable.Add((SoldierId)soldierId, cityLevelData.Level); }
			}
			
			foreach (Int32 buildingId in cityLevelData.UnlockBuildingArray) {
				if (buildingId != 0) { buildingUnlockTable.Add((BuildingId)buildingId, cityLevelData.Level); }
			}
		}
		//Unlock data .
		//==============>
	}
	
	public void CreateBuildingWorkerResourceHeroSoldierProp() {
		
		Debug.Log("初始化游戏数据结构");
		
		//==============>  Resource Data
		Debug.Log("=>Resource Data");
		resourceDatas = DataManager.GetResourceDatas();
		foreach (ResourceData resourceData in resourceDatas.list ) {
			Resource resource = new Resource((ResourceId)resourceData.ID);
			Resources.Add(resource.Id, resource); 
		}
		//Store resource requirement.
		foreach (KeyValuePair<ResourceId, Resource> kv in resources ) {
			// Each consumed input d1 (nonzero, and never for RESOURCE_ACT resources) is recorded
			// on the consumer with amount d2. The consumer is listed on the input with amount 1.
			// Example: if B consumes 2 of A, then B.from = [A] with [2] and A.to = [B] with [1].
			for (int i = 0;i < kv.Value.ResourceData.ConsumeResourceList.Count; ++i ) {
				if (kv.Value.ResourceData.ResourceType == (Int32)ResourceType.RESOURCE_ACT || kv.Value.ResourceData.ConsumeResourceList[i].d1 == 0) {
					continue;	
				}
				
				kv.Value.fromResourceIdList.Add((ResourceId)kv.Value.ResourceData.ConsumeResourceList[i].d1);
				kv.Value.fromResourceAmountList.Add(kv.Value.ResourceData.ConsumeResourceList[i].d2);
				resources[(ResourceId)kv.Value.ResourceData.ConsumeResourceList[i].d1].toResourceIdList.Add(kv.Key);
				resources[(ResourceId)kv.Value.ResourceData.ConsumeResourceList[i].d1].toResourceAmountList.Add(1);
			}
		}
		//Resource Data
		//==============>
		
		//用于记录同步前的数据.
		lastResourceCountBeforeSync = new Dictionary<Resource, int>(Resources.Count);
		//==============>  Worker Data		
		Debug.Log("=>Worker Data");
		foreach (WorkerData workerData in workerDatas.list) {
			Worker worker = new Worker((WorkerId)workerData.ID);
			// Every worker population change recomputes the worker and population totals through
			// PopulationCountChanged.
			worker.Event_PopulationCountChanged += new System.Action<Population>(PopulationCountChanged);
			Workers.Add(worker.Id, worker);
		}
		//Worker Data
		//==============>  
		
		//==============>  Building Data
		Debug.Log("=>Building Data");
		foreach (BuildingData buildingData in buildingDatas.list) {
				
			//0的意思是在城市内的未解锁状态	
			Building newBuilding =  new Building((BuildingId)buildingData.ID, (int)BuildingState.Locked); 
						
			Buildings.Add(newBuilding.Id, newBuilding);
			newBuilding.Event_NewBuilt += new Action<Building>(BuildingBuilt);  //和NEW BUILD 消息建立关系 
			if (buildingToWorker.ContainsKey(newBuilding.Id)) {
				foreach (WorkerId wId in buildingToWorker[newBuilding.Id]) {
					Worker worker = Workers[wId];
					
					newBuilding.Workers.Add(worker);
					worker.Building = newBuilding;
					
					
					// The Civilian worker is attached to its building but gets no Resource link.
					// Civilian amounts are read through the worker instead.
					if (wId != WorkerId.Civilian) {
						Resource resource =  Resources[workerToResource[wId]];					
						newBuilding.Resources.Add(resource);
						
						worker.Resource = resource;
						
						resource.Building = newBuilding;
						resource.Worker = worker;
					}
				}
			}			
		}
		//Building Data
		//==============>  

		//==============>  Soldier Data
		Debug.Log("=>Soldier Data");
		SoldierDatas soldierDatas = DataManager.GetSoldierDatas();
		foreach (SoldierData soldierData in soldierDatas.list) {
			Soldier soldier = new Soldier((SoldierId)soldierData.ID, false);
			Soldiers.Add(soldier.Id, soldier);
			soldier.Event_PopulationCountChanged += new System.Action<Population>(PopulationCountChanged);
		}
		//Soldier Data
		//==============> 
		
		Hero.InitHeroTrainDatas ();
		Hero.InitHeroSpriteNameToHeroDataDict ();
		
		
		//==============>  Hero Data
		Debug.Log("=>Hero Data");
		HeroDatas heroDatas = DataManager.GetHeroDatas();
		foreach (HeroData heroData in heroDatas.list) {
			Hero hero =  new Hero((HeroId)heroData.ID, 0, false);
			
			hero.Event_Gain += new System.Action<Hero>(GainHero);
			hero.Event_Lose += new System.Action<Hero>(LoseHero);
			
			heros.Add(hero.Id, hero);
			
			// The soul dictionary holds the same HeroSoul object that each hero holds, so updating
			// either one shows in both.
			heroSouls.Add(hero.Id, hero.HeroSoul);
		}
		
		totalAvailableHeroCount = 0;
		foreach (KeyValuePair<HeroId, Hero> kv in heros) {
			// Counts heroes whose HeroData.Type is 1 or 3. The value is computed once here.
			if (kv.Value.HeroData.Type == 1 || kv.Value.HeroData.Type == 3) { totalAvailableHeroCount++; }
		}
		//Hero Data
		//==============> 		

		//==============>  Prop Data
		Debug.Log("=>Prop Data");
		propDatas = DataManager.GetPropDatas();
		foreach (PropData propData in propDatas.list) {
			Prop prop = new Prop((PropId)propData.ID);			
			Props.Add(prop.Id, prop);
			
			//因为道具和资源是共用一个方法来读写的，所以要将道具内部表示的资源也加入到资源总表中
			resources.Add(prop.Resource.Id, prop.Resource);
		}
		//Prop Data
		//==============>  
		
		Debug.Log("数据结构构建完成");		
	}
	
	public void Update() {
		
		// The network layer is ticked every frame, even in PreLogin. Building, player and task
		// updates run only after that state.
		NetworkManager.Instance.Update ();
		
		if (gameState != GameState.PreLogin) {
			
			UpdateBuilding();
			Event_Update();

		
			Player.Update();
			
			Task_Old.Update();

		}
	}
	
	public static void ResetCircleTimer () {
		// Sets the countdown back to zero, so the next automatic sync happens a full 60 seconds
		// later.
		instance.gameCircleTimer = 0;
	} 
	
	public void UpdateBuilding() {
		
		foreach ( Building building in buildings.Values  ) {
			building.Update();
		}
		
		// RealTime.deltaTime is added each frame. Past 60 the timer resets, and a sync is
		// requested only when there are workers, so with no workers the minute passes without one.
		gameCircleTimer += RealTime.deltaTime;
		if (gameCircleTimer > 60) {
			gameCircleTimer = 0;
			if (TotalWorkerCount > 0) {
				//每隔一段时间进行一次资源同步
		
				NetworkManager.ResourceSync(HandleResourceSyncFinish);
				UISystem.Instance.cityUI.cityContent.SyncManualCollectedResource();
			}
		}
	}
	
	public void BuildingProduce () {
		// Produces in rank order from 1 to the value of RESOURCE_RICH, so every rank-1 resource is
		// produced before any rank-2 building runs, and so on.
		for (int rank = 1; rank <= (int)ResourceType.RESOURCE_RICH; ++rank) {
			foreach (var kv in buildings) {
				// Built buildings qualify, and so do buildings that are preparing but already have
				// a level. The House produces with a worker count of 1. Other buildings use their
				// valid worker count.
				if (kv.Value.BuildState == BuildState.Built || (kv.Value.BuildState == BuildState.Preparing && kv.Value.Level > 0)) {
					if (kv.Value.ResId != ResourceId.None && rank == resourceDatas.dict[(int)kv.Value.ResId].ResourceRank) {
						int tempWCount;
						if (kv.Value.Id == BuildingId.House) {
							tempWCount = 1;
						} else {
							tempWCount = GetValidWorkerCount(kv.Value.WorkerId);
						}
						kv.Value.Produce (tempWCount);
					}
				} 								
			}
		}
	}
	
	public void HandleResourceSyncFinish (SimpleJson.JsonObject data) {
	
		int code = System.Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("HandleResourceSyncFinish --------------- with code:{0} data:{1}", code, data));
		
	  	// Only a CODE_OK reply is applied, and nothing is processed without "lastSync".
	  	// Event_ResourceSyncFinished still fires on an OK reply, with an empty list if nothing was
	  	// synced.
	  	if (NetworkManager.CODE_OK == code) {
			//更新资源信息
			
			//更改为使用新版本下的数据结构.
			
			List<ResourceId> syncedResourceIdList = new List<ResourceId>();
			
			object objectPlaceHolder;
			if (data.TryGetValue("lastSync", out objectPlaceHolder)) {
				// This also realigns gameCircleTimer to the server's sync moment, through the
				// property setter.
				LastResourceSyncTime = System.Convert.ToInt64(data["lastSync"]);
				
				if (data.TryGetValue("res", out objectPlaceHolder)) {
					SimpleJson.JsonArray resourceList = data["res"] as SimpleJson.JsonArray;
					foreach (SimpleJson.JsonObject resource in resourceList) {
						Resource targetResource = Resources[(ResourceId)System.Convert.ToInt32(resource["rid"])];
						
						syncedResourceIdList.Add((ResourceId)System.Convert.ToInt32(resource["rid"]));
						
						targetResource.SetCount(System.Convert.ToInt32(resource["num"]));
						// The displayed change is measured against the last local snapshot, which
						// is then advanced. Example: snapshot 500 and server 530 show +30, and the
						// next sync measures from 530.
						int previousCount = lastResourceCountBeforeSync [targetResource];
						int resChange =  targetResource.ResourceCount - previousCount;
						lastResourceCountBeforeSync [targetResource] = targetResource.ResourceCount;		
						
						//资源的真正增量只会在生产减去消耗以后出现.
						if (resChange != 0) {
							UISystem.DisplayResourceChanged(targetResource, resChange);						
						}
	
					}				
				}
				
				if (data.TryGetValue("worker", out objectPlaceHolder)) {
					SimpleJson.JsonArray workerList = data["worker"] as SimpleJson.JsonArray;
					foreach (SimpleJson.JsonObject worker in workerList) {
						//新版本中, 工人数量不变, 期望变量内会记录本次期望了的工人的个数
						//挨饿的工人数量
						//也不管这个工人是一开始期望了动用1000个工人 还是 期望了动用5.0 个士兵
						Workers[(WorkerId)System.Convert.ToInt32(worker["wid"])].HungeryPopulationCount = System.Convert.ToInt32(worker["hungry"]);
					}
				}
	
			}
			
			Event_ResourceSyncFinished(syncedResourceIdList);
		}
	}

	//自动计算资源的产率
	public void ComputeRealProduceRate() {
		// Two separate passes are needed: the first resets passive rates to gross production, the
		// second subtracts the inputs each one consumes. In one pass, a later reset would erase
		// consumption already subtracted from an earlier resource.
		foreach (KeyValuePair<ResourceId, Resource> kv in Resources) {			
			if (kv.Value.ResourceData.ResourceType == (int)ResourceType.RESOURCE_PASSIVE) {
				kv.Value.ProduceRate = ResProducePerMinute(kv.Key);
			}
		}
		foreach (KeyValuePair<ResourceId, Resource> kv in Resources) {			
			if (kv.Value.ResourceData.ResourceType == (int)ResourceType.RESOURCE_PASSIVE) {
				ResConsumePerMinute(kv.Key);
			}
		}
		//百姓和士兵每秒收到消耗,消除百姓产粮中收入和消耗的差异
		//工人食物消耗
		foreach (KeyValuePair<WorkerId, Worker> kv in Workers){
			// Food is then reduced by every worker's and soldier's upkeep. Example: production
			// 600, 40 workers at 2 and 10 soldiers at 3 leave 600 − 80 − 30 = 490.
			Resources [ResourceId.Food].ProduceRate -= (kv.Value.ConsumeFoodSingleCount * kv.Value.PopulationCount);
		}
		//士兵食物消耗
		foreach (KeyValuePair<SoldierId, Soldier> kv in Soldiers){
			Resources [ResourceId.Food].ProduceRate -= (kv.Value.ConsumeFoodSingleCount * kv.Value.PopulationCount);
		}
	}
	/// <summary>
	/// Returns 0 when no building produces the resource. Normal-type buildings add HeroImpact in
	/// thousandths to ProduceSpeed. Example: speed 5 and HeroImpact 500 give 5.5, times 10 workers
	/// is 55. Civilians skip the worker multiply, and the cast to int truncates.
	/// </summary>
	public int ResProducePerMinute(ResourceId id) {
		if(resourceToBuilding.ContainsKey(id)) {
			Building building = buildings[resourceToBuilding[id]];

			float baseCalc = building.BuildingLevelData.ProduceSpeed;

			if (building.BuildingData.Type == (int)BuildingType.Normal) { 
				baseCalc += (building.HeroImpact * 0.001f);
			}

			if(id == ResourceId.Civilian) {
				return (int)(baseCalc);
			}

			return (int)(baseCalc * GetWorkerCount(resourceToWorker[id]));
		}
		return 0;
	}
	/// <summary>
	/// Each consumed input loses production × amount. Example: production 55 and an entry consuming
	/// 2 of A take 110 from A's rate.
	/// </summary>
	public void ResConsumePerMinute(ResourceId id) {
		int produce = ResProducePerMinute(id);
		foreach(Pair<int, int> pair in Resources[id].ResourceData.ConsumeResourceList){
			Resource res = Resources[(ResourceId)pair.d1];
			res.ProduceRate -= (produce * pair.d2);
		}
	}

	//更改所有和城市等级相关的解锁状态
	public static int ResourceUnlockState(int cityLevel) {
		// Sets each resource's Unlocked flag from its unlock level, relocking resources above the
		// city level. Returns how many flipped from locked to unlocked. Example: at city level 3,
		// a locked resource needing level 2 counts, while one needing level 4 is relocked.
		int unlockCount = 0;
		foreach (KeyValuePair<ResourceId, Int32> kv in equipUnlockTable) {
			if (kv.Value <= cityLevel) {
				if (!Resources[kv.Key].Unlocked) { unlockCount++; }					
				Resources[kv.Key].Unlocked = true;
				
			} else {
				Resources[kv.Key].Unlocked = false;
			}
		}
		
		return unlockCount;
	}
	
	//更改所有和城市等级相关的解锁状态
	public static int SoldierUnlockState(int cityLevel) {
		int unlockCount = 0;
		
		// Same rule as ResourceUnlockState, applied to soldiers through soldierUnlockTable.
		foreach (KeyValuePair<SoldierId, Int32> kv in soldierUnlockTable) {
			if (kv.Value <= cityLevel) { 
				if (!Soldiers[kv.Key].Unlocked) { unlockCount++; }
				
				Soldiers[kv.Key].Unlocked = true;
			} else {
				Soldiers[kv.Key].Unlocked = false;
			}
		} 
		
		return unlockCount;
	}
	
	public bool WorkerIsUnlock(WorkerId id) {
		// The indexer throws for a worker with no building mapping. Otherwise the worker counts as
		// unlocked once its building's level is above 0.
		if (workerToBuilding[id] != BuildingId.None) {
			return buildings[workerToBuilding[id]].Level > 0;
		} else {
			return false;
		}
	}
	
	public static List<Soldier> ConstructSolderList(SimpleJson.JsonArray armyDatas, int storageType) {
		// Builds new Soldier and Hero objects from an army payload. These are separate from the
		// Soldiers and Heros dictionaries, so they can show another army's data without touching
		// the player's state.
		List<Soldier> solderList = new List<Soldier>(5);
		foreach (SimpleJson.JsonObject soldier in armyDatas) {
			Soldier newSoldier = null;
			
			
			// Only entries with a positive pos produce a soldier. Entries that do must carry a
			// "heros" array, or the loop over it fails.
			if(System.Convert.ToInt32(soldier["pos"]) > 0) {
				
				SoldierId soldierId = (SoldierId)System.Convert.ToInt32(soldier["sid"]);
				newSoldier = new Soldier(soldierId,true);

				newSoldier.PopulationCount = System.Convert.ToInt32(soldier["num"]);
				solderList.Add(newSoldier);
				
				newSoldier.Level = System.Convert.ToInt32(soldier["trainLv"]);
				
				if(soldier.ContainsKey("elv")) {
					newSoldier.ELevel = System.Convert.ToInt32(soldier["elv"]);
				}
				
				if (soldier.ContainsKey("skills")) {
					newSoldier.SetOwnedSkill(System.Convert.ToString(soldier["skills"]));
				}
				
			}

			if(newSoldier != null) {
				SimpleJson.JsonArray heroArray = soldier["heros"] as SimpleJson.JsonArray;
				foreach(SimpleJson.JsonObject hero in heroArray) {
					HeroId heroId = (HeroId)System.Convert.ToInt32(hero["hid"]);
					int heroLevel = System.Convert.ToInt32(hero["hlv"]);
					
					Hero newHero = new Hero(heroId, heroLevel, true);
					
					int wisdom = 0, leader = 0, force = 0;
					
					// Each bonus is applied only when its key is present. Otherwise the final stat
					// is left as the new Hero set it.
					if(hero.ContainsKey("sWisdom")) {
						wisdom = System.Convert.ToInt32(hero["sWisdom"]);
						newHero.FinalWisdom = newHero.BaseWisdom + wisdom;
					}
					
					if(hero.ContainsKey("sLeader")) {
						leader = System.Convert.ToInt32(hero["sLeader"]);
						newHero.FinalLeadership = newHero.BaseLeadership + leader;
					}
					
					if(hero.ContainsKey("sForce")) {
						force = System.Convert.ToInt32(hero["sForce"]);
						newHero.FinalForce = newHero.BaseForce + force;
					}
					
					if(hero.ContainsKey("star")) {
						newHero.ELevel = System.Convert.ToInt32(hero["star"]);
					}
					
					// storageType 1 selects the invade storage. Any other value selects the
					// attack-city storage, the same convention as CalculateArmyFightingForce.
					if (storageType == 1) {
						newSoldier.InvadeSoldierStorage.AddHero(newHero);
					} else {
						newSoldier.AttackCityPreparedSoldierStorage.AddHero(newHero);
					}
				}
			}				
		}
		
		return solderList;
	}
	
	
	public static int CalculateArmyFightingForce(List<Soldier> soldiers, int storageType) {
		// A null list gives 0. Each storage's power is renewed before it is read, so the sum
		// reflects its current heroes.
		if (soldiers == null ) { return 0; }
		
		int fightingForce = 0;
		
		if (storageType == 1) {
			foreach (Soldier soldier in soldiers) {
				soldier.InvadeSoldierStorage.RenewFightingPower();			
				fightingForce += soldier.InvadeSoldierStorage.FightingPower;
			}
		} else {				
			foreach (Soldier soldier in soldiers) {
				soldier.AttackCityPreparedSoldierStorage.RenewFightingPower();			
				fightingForce += soldier.AttackCityPreparedSoldierStorage.FightingPower;			
			}	
		}
		return fightingForce;
	}
	
	//******************************
	//
	//   石头人相关方法
	//   
	//*****************************  
	public static bool HasRobberAlive() {		
		// An empty list falls back to the cached HasRobber flag. Otherwise the flag is set to
		// whether any robber is not yet defeated.
		if (robberDataList.Count <= 0) { 
			return HasRobber;
		}
		
		foreach (Robber robberData in robberDataList) {
			if (!robberData.defeated) { 
				HasRobber = true;
				return true; 
			}
		}

		HasRobber = false;
		return false;
	}
	
	//******************************
	//
	//   是否是持久作战的压入士兵数量  .
	//   
	//*****************************  
	public bool CheckHasArmy(bool attackCity = false) {
		bool hasSoldier = false;
		
		
		// Looks for a soldier whose chosen storage is both selected and not empty. Failing that,
		// it shows the "has_no_army" dialog before returning false.
		if (attackCity) {
			//判断是否为空
			foreach(Soldier soldier in Soldiers.Values) {
				if(soldier.AttackCityPreparedSoldierStorage.IsSelected && !soldier.AttackCityPreparedSoldierStorage.IsEmpty) {
					hasSoldier = true;
					break;
				}
			}			
		} else {
			//判断是否为空
			foreach(Soldier soldier in Soldiers.Values) {
				if(soldier.InvadeSoldierStorage.IsSelected && !soldier.InvadeSoldierStorage.IsEmpty) {
					hasSoldier = true;
					break;
				}
			} 			
		}
		
		
		if(!hasSoldier) {
			UISystem.ShowDialog(LocalizationTool.GetText("has_no_army"));
		}
		
		return hasSoldier;
	}
	
	//******************************
	//
	//   获取普通战斗 和 征服诸城 的模式.
	//   
	//*****************************  
	public static bool AttackCityMode {
		get {
			return attackCityMode;
		}
		// Raises Event_TroopModeChanged on every set, even when the value does not change.
		set {
			attackCityMode = value;
			if (instance.Event_TroopModeChanged!=null) {
				instance.Event_TroopModeChanged(attackCityMode);
			}
		}
	}
	
	public static void RefreshReEnterGameData(SimpleJson.JsonObject data) {
		// Each section is read with an "as" cast. A missing or wrongly typed section yields null
		// and fails inside the matching InitSync method.
		SimpleJson.JsonObject playerData = data["player"] as SimpleJson.JsonObject;
		Player.APFloat = System.Convert.ToSingle(playerData["apValue"]);
		
		SimpleJson.JsonObject drawData = data["draw"] as SimpleJson.JsonObject;
		Player.InitDiamondDrawData(drawData);
		
		if(playerData.ContainsKey("outPkTime")) {
			Player.SetOutPKTime(System.Convert.ToInt64(playerData["outPkTime"]));
		}
		
		
		//充能乡勇
		SimpleJson.JsonObject dailyData = data["daily"] as SimpleJson.JsonObject;
		Player.InitSyncDailyData(dailyData);
		
		UISystem.Instance.activityUI.RefreshChiBaoZi();
		
		
		// Buildings go first and the building UI is refreshed before workers, army, heroes and
		// evolutions are applied.
		SimpleJson.JsonArray buildingData = data["building"] as SimpleJson.JsonArray;
		GameSystem.InitSyncBuildingData(buildingData);
		
		
		UISystem.Instance.buildingUI.UpdateAllBottomInfo();
			
		
		SimpleJson.JsonArray workerData = data["worker"] as SimpleJson.JsonArray;
		GameSystem.InitSyncWorkerData(workerData);
		
		
		SimpleJson.JsonArray armyData = data["army"] as SimpleJson.JsonArray;
		GameSystem.InitSyncArmyData(armyData);
		
		SimpleJson.JsonArray heroData = data["heros"] as SimpleJson.JsonArray;
		GameSystem.InitSyncHeroData(heroData);
		
		SimpleJson.JsonArray soldierEvolveData = data["soldierEvolve"] as SimpleJson.JsonArray;
		GameSystem.InitSyncSoldierEvolutionData(soldierEvolveData);
		
		// Resources come after workers, so InitSyncResourceData's final step makes the Civilian
		// worker match the Civilian resource whatever the worker entry said.
		SimpleJson.JsonArray resourceData = data["resource"] as SimpleJson.JsonArray;
		GameSystem.InitSyncResourceData(resourceData);
			
		// The server time and local time are set together, so GetCurrentServerTime measures
		// elapsed time from this moment.
		GameSystem.GameStartServerTime = System.Convert.ToInt64(data["serverTime"]);
		GameSystem.GameStartLocalTime = DateTime.Now;

		// Totals and rates are recomputed only after all counts are in place.
		GameSystem.ComputeTotalPopulation();
		Instance.ComputeRealProduceRate();

		UISystem.Instance.marketUI.RefreshRandomShopItemsFreely();					

		if(instance.Event_ReenterGame_Finished!=null) 
			instance.Event_ReenterGame_Finished();
	}
	
	public void LoadScenes() {
		// Each UI scene is loaded additively, so objects already loaded, including this one, stay
		// alive.
		Application.LoadLevelAdditive("ActivityUIScene");
		Application.LoadLevelAdditive("ArmyGroupUIScene");
		Application.LoadLevelAdditive("ArmyInfoUIScene");
		Application.LoadLevelAdditive("ArmyTrainingUIScene");
		Application.LoadLevelAdditive("ArmyTrainChoosingUIScene");
		Application.LoadLevelAdditive("ArmyAcademyUIScene");
		Application.LoadLevelAdditive("AttackCityUIScene");
		Application.LoadLevelAdditive("BattleUIScene");
		Application.LoadLevelAdditive("BuildingUIScene");
		Application.LoadLevelAdditive("CityDetailUIScene");
		Application.LoadLevelAdditive("CityLevelUpUIScene");
		Application.LoadLevelAdditive("CityUIScene");
		Application.LoadLevelAdditive("ExclusiveShopUIScene");
		Application.LoadLevelAdditive("GiftBagUIScene");
		Application.LoadLevelAdditive("TaskUIScene");
		Application.LoadLevelAdditive("HeroChoosingUIScene");
		Application.LoadLevelAdditive("HeroDetailUIScene");
		Application.LoadLevelAdditive("HeroUIScene");
		Application.LoadLevelAdditive("HeadIconChoosingUIScene");
		Application.LoadLevelAdditive("HeroTrainingUIScene");
		Application.LoadLevelAdditive("HeroGroupUIScene");
		Application.LoadLevelAdditive("MailUIScene");
		Application.LoadLevelAdditive("MainUIScene");
		Application.LoadLevelAdditive("MarketUIScene");
		Application.LoadLevelAdditive("PlayerInfoUIScene");
		Application.LoadLevelAdditive("PopulationUIScene");
        Application.LoadLevelAdditive("PortralUIScene");
        Application.LoadLevelAdditive("PreBattleScene"); 
		Application.LoadLevelAdditive("RankingUIScene");
        Application.LoadLevelAdditive("RechargeActivityUIScene"); 
        Application.LoadLevelAdditive("RechargeActivity2UIScene");
		Application.LoadLevelAdditive("RechargeUIScene");
		Application.LoadLevelAdditive("SecretShopUIScene");
		Application.LoadLevelAdditive("TournamentUIScene");
		Application.LoadLevelAdditive("VassalsUIScene");
		Application.LoadLevelAdditive("VipUIScene");
		Application.LoadLevelAdditive("WorkshopUIScene");
		Application.LoadLevelAdditive("WorldChatUIScene");

	}
	
	//总建筑数.
	private void BuildingBuilt(Building building) {
		// Increments through the property, so the value is decoded, incremented, re-encoded and
		// reported through Event_TotalBuildingChanged.
		TotalBuildingCount++;		
	}
	
	//士兵发生变化时通知.
	void PopulationCountChanged(Population population) {
		// Only the total for the changed kind is recomputed before the population total.
		if (population is Worker) {
			ComputeTotalWorker();
		} else if (population is Soldier) {
			ComputeTotalSoldier();
		}
		ComputeTotalPopulation();
	}
	
	void GainHero(Hero hero) {
		// Repeated gains of the same hero are ignored by the dictionary check, but the
		// count-changed event still fires each time.
		if (!ownedHeroDict.ContainsKey(hero.Id)) {
			ownedHeroDict.Add(hero.Id, true);
		}
		
		if (Event_OwnedHeroCountChanged != null) { Event_OwnedHeroCountChanged(); }
	}
	
	void LoseHero(Hero hero) {
		// Removing a hero that is not owned does nothing, yet the event still fires.
		ownedHeroDict.Remove(hero.Id);
		
		if (Event_OwnedHeroCountChanged != null) { Event_OwnedHeroCountChanged(); }
	}

	void RenewCurrentTotalBuildingLevel () {
		int curAll = 0;
		// Sums every building's level, so buildings at level 0 add nothing.
		foreach ( KeyValuePair<BuildingId ,Building > kv in GameSystem.Buildings ) {
			curAll += kv.Value.Level;
		}

		totalOwnedBuildingLevel = curAll;
		if ( Event_TotalOwnedBuildingLevelChanged != null ) {
			Event_TotalOwnedBuildingLevelChanged();
		}
	}
	
	//检测重新登录，如果隔天了，关闭游戏让玩家重新登录
	private void OnApplicationPause(bool paused)
	{
		Debug.Log("OnApplicationPause:" + paused.ToString());

		// On resume, the game is kept only when the launch and now fall on the same calendar day
		// and on the same side of 5:00. Example: launch at 04:00 and resume at 06:00 the same day
		// would quit.
		if (!paused) {
			//当重新启动时，检测距离上次关闭该游戏是否已经是次日，是的话就强制退出该游戏，打开手机的时候，判断时间是否为凌晨的5点
			DateTime lastEnter = PlayerProfile.LoadEnterGameDate();
			DateTime now = System.DateTime.Now;

			bool forceQuit = true;
			if (lastEnter.Year == now.Year && 
			    lastEnter.Month == now.Month &&
			    lastEnter.Day == now.Day) {

				if (lastEnter.Hour >= 5 && now.Hour >= 5) {
					forceQuit = false;
				} else if (lastEnter.Hour < 5 && now.Hour < 5) {
					forceQuit = false;
				}
			}

			//增加下限制条件,退出时间要5点以后
			if (forceQuit && now.Hour >= 5) {
				Debug.Log("Force quit game ,do it!");
				Application.Quit();
			} else {
				NotificationManager.CleanNotification();
				// A resume that does not quit clears notifications and flags the network layer to
				// refresh the server time.
				NetworkManager.needUpdateServerTime = true;
			} 

			// Unity's −1 (SleepTimeout.NeverSleep) keeps the screen awake at 30 fps while active.
			// When paused, −2 (SleepTimeout.SystemSetting) returns sleep to the system, the frame
			// rate drops to 1, and notifications are started.
			Screen.sleepTimeout = -1;
			Application.targetFrameRate = 30;
		} else {
			NotificationManager.StartNotification();
			Screen.sleepTimeout = -2;
			Application.targetFrameRate = 1;
		}


	}
	
	private void OnCustomApplicationPause(string paused){
		Debug.Log("OnCustomApplicationPause:" + paused.ToString());
		// Only the exact string "pause" counts as paused. Any other string is handled as a resume.
		OnApplicationPause(paused.Equals("pause"));
	}
	private void OnCustomApplicationResume(string paused){
		Debug.Log("OnCustomApplicationResume:" + paused.ToString());
		// Routes the same way as OnCustomApplicationPause: the string decides pause or resume, not
		// which method received it.
		OnApplicationPause(paused.Equals("pause"));
	}
}
