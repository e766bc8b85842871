/*
 * Runs the screen shown before a battle in two modes: searching for a player city to invade, and
 * choosing a robber band to attack or sweep. Button handlers send requests through NetworkManager,
 * and the callbacks turn the JSON replies into Soldier and Hero objects kept here, which other
 * code reads back through getters that pick a source by BattleType. Enemy army rows and robber
 * pages are pooled: unused items are parked under the recycle transform in queues and reused
 * before any new prefab is instantiated. Init loads the prefabs those builders need, hooks city,
 * AP and sweep card events, and pulls the robber list. Update runs a 3 second search cooldown and
 * a delayed refresh of the shown robber's army.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GOLib.ExtendType;

public class PreBattleUI : BaseUI 
{
	#region event
	/// <summary>
	/// Raised after a robber list reply has been applied and after a sweep marks a robber defeated;
	/// it has no arguments, so listeners re-read GameSystem state themselves.
	/// </summary>
	public System.Action Event_RobberCountChanged;
	#endregion

	#region UI objects
	public GameObject invadePage;
	public GameObject robberPage;
	public GameObject rewardRegion;
	public GameObject armyRegion;
	public UIScrollView enemyInfoScrollView;
	public SpringPanel enemyInfoSpring;
	public GameObject invadeBG;
	
	public GameObject buttonSearch;
	public GameObject buttonAttack;
	public GameObject buttonSweep;
	public UILabel consumeApLabel;
	public UILabel consumeSweepCardLabel;

	public HeadIconForScaleItem headIconItem;

	public UILabel enemyNameLabel;
	public UILabel familyLabel;
	public UILabel fightingForceLabel;
	public UILabel towerValueLabel;
	public UILabel wallValueLabel;

	public UISprite rewardVassalClassSprite;
	public UILabel rewardVassalNameLabel;

	/// <summary>
	/// Reward slots filled in order by SearchEnd; slots past the number of rewards in the reply are
	/// hidden, and the reply is expected to hold no more entries than there are slots.
	/// </summary>
	public List<RequiredResourceItem> rewardResources;
	
	public UISprite taxResourceSprite;
	public UISlider taxSlider;
	public UILabel taxSliderValueLabel;
	
	public UITable enemyArmyTable;
	
	public GameObject showArmyInfoButton;
	public GameObject showRewardInfoButton;

	/// <summary>
	/// Parking parent for pooled rows, hero items and robber pages taken out of view; items stay
	/// alive here until an Add method reuses them.
	/// </summary>
	public Transform recycle;

	public UIGrid robberDetailList;
	public UIScrollView robberDetailScrollView;
	public ArrowIndicatorItem arrowIndicatorItem;
	public ParticleSystem particle;
	public TweenScale searchedTween;
	public TweenScale searchingTween;
	public Animation searchButtonAnimation;

	#region 按钮动效控制
	public TweenAlpha invadePanelTween;
	public TweenAlpha invadeListPanelTween;
	public TweenAlpha magnifierTween;
	public UISprite searchingBackGround;
	public UISprite searchedBackGround;
	#endregion

	#region 帮助按钮
	public Transform invadeHelpTransform;
	public Transform robberHelpTransform;
	#endregion

	#endregion

	#region prefabs
	/// <summary>
	/// Loaded from Resources in Init only while still null, so repeated Init calls reuse the same
	/// prefab references.
	/// </summary>
	private GameObject enemyArmyItemPrefab;
	private GameObject enemyArmySubItemPrefab;
	private GameObject robberSummaryPrefab;
	private GameObject robberArmyItemPrefab;
	private GameObject robberDetailItemPrefab;
	#endregion

	#region price

	/// <summary>
	/// Opponent identity handed to the battle UI; SearchEnd sets it from the invade reply,
	/// ButtonAttackOnClick sets -1 for a robber and CallFight sets 0 for a robber.
	/// </summary>
	private int peerUid;

	public int PeerUid {
		get {
			return peerUid;
		}
		set {
			peerUid = value;
		}
	}

	private string peerName;

	public string PeerName {
		get {
			return peerName;
		}
		set {
			peerName = value;
		}
	}


	private int peerHeadIconId;

	
	public int PeerHeadIconId {
		get {
			return peerHeadIconId;
		}
		set {
			peerHeadIconId = value;
		}
	}
	
	#endregion

	#region members
	
	private Dictionary<HeroId, Hero> myBattleHero = new Dictionary<HeroId, Hero>(20);
	public Dictionary<HeroId, Hero> MyBattleHero{
		get{
			return myBattleHero;
		}
	}
	
	private Dictionary<HeroId, Hero> enemyBattleHero = new Dictionary<HeroId, Hero>(20);
	public Dictionary<HeroId, Hero> EnemyBattleHero{
		get{
			return enemyBattleHero;
		}
	}
	
	public List<Soldier> CurrentMyArmys{
		get{
			return mySoldiers;
		}
	}

	public List<Soldier> CurrentOriginMyArmys{
		get{
			return originMySoldiers;
		}
	}
	
	/// <summary>
	/// Picks the enemy army by battle type: the invade list for Invade, PK, PreAttackCity and the
	/// default enum value, the selected robber page's soldiers for AttackRobber, and null for any
	/// other type. In AttackRobber mode a robber page must be selected.
	/// </summary>
	public List<Soldier> CurrentEnemyArmys{
		get{
			if(BattleType==BattleType.Invade
			   ||BattleType==BattleType.PK
			   ||BattleType==default(BattleType)
			   || BattleType==BattleType.PreAttackCity){
				return EnemySoldiers;
			}else if(BattleType==BattleType.AttackRobber){
				return currentRobberItem.Robber.soldiers;
			}else{
				return null;
			}
		}
	}

	/// <summary>
	/// Same selection as CurrentEnemyArmys but returns starting troop counts; unlike that getter it
	/// returns null when no robber page is selected.
	/// </summary>
	public List<Soldier> CurrentOriginEnemyArmys{
		get{
			if(BattleType==BattleType.Invade
			   ||BattleType==BattleType.PK
			   ||BattleType==default(BattleType)
			    || BattleType==BattleType.PreAttackCity){
				return OriginEnemySoldiers;
			}else if(BattleType==BattleType.AttackRobber){
				if(currentRobberItem==null){
					return null;
				}
				return currentRobberItem.Robber.originSoldiers;
			}else{
				return null;
			}
		}
	}
	
	/// <summary>
	/// Positions parallel to the enemy army list: entry i is the pos field of soldier i, because
	/// both lists are filled together and armies with pos of 0 or less are skipped in both.
	/// </summary>
	public List<int> EnemySoldierPos{
		get{
			if(BattleType==BattleType.Invade
			   ||BattleType==BattleType.PK
			   ||BattleType==default(BattleType)
			   || BattleType==BattleType.PreAttackCity){
				return enemySoldierPos;
			}else if(BattleType==BattleType.AttackRobber){
				return currentRobberItem.Robber.armyPos;
			}else{
				return null;
			}
		}
	}
	
	public List<int> MySoldierPos{
		get{
			return mySoldierPos;
		}
	}

	public GameObject RobberArmyItemPrefab {
		get {
			return robberArmyItemPrefab;
		}
	}

	/// <summary>
	/// Player-side lists handed out through CurrentMyArmys, CurrentOriginMyArmys and MySoldierPos;
	/// this class only exposes them.
	/// </summary>
	private List<Soldier> mySoldiers = new List<Soldier>(5);
	private List<Soldier> originMySoldiers = new List<Soldier>(5);
	private List<int> mySoldierPos  = new List<int>(5);

	/// <summary>
	/// Invade opponent's troops, rebuilt by AddEnemyHeroAndArmys for each search reply; the army
	/// table rows are bound to these same Soldier objects.
	/// </summary>
	private List<Soldier> enemySoldiers = new List<Soldier>(5);
	public List<Soldier> EnemySoldiers {
		get {
			return enemySoldiers;
		}
	}

	/// <summary>
	/// Starting troop counts taken from the begin field; when no army in the reply has begin, this
	/// list holds the same Soldier objects as enemySoldiers.
	/// </summary>
	private List<Soldier> originEnemySoldiers = new List<Soldier>(5);
	public List<Soldier> OriginEnemySoldiers {
		get {
			return originEnemySoldiers;
		}
	}

	private List<int> enemySoldierPos = new List<int>(5);

	/// <summary>
	/// Rows currently in the enemy army table and hero items inside them; the queues below hold the
	/// parked ones ready for reuse.
	/// </summary>
	private List<ArmySimpleInfoItem> soldierDetailItemList = new List<ArmySimpleInfoItem>(5);
	
	private List<ArmySimpleInfoItem> heroDetailItemList = new List<ArmySimpleInfoItem>(5);

	private Queue<ArmySimpleInfoItem> recycledSoldierItemQueue = new Queue<ArmySimpleInfoItem>(5);
	
	private Queue<ArmySimpleInfoItem> recycledHeroItemQueue = new Queue<ArmySimpleInfoItem>(10);

	/// <summary>
	/// False from SearchAnimationStart until SearchEnd runs or CheckDelayTime passes 5 seconds;
	/// while false, search clicks send nothing and the invade attack click does nothing.
	/// </summary>
	private bool isInvadeButtonValid = true;

	private Queue<RobberDetailItem> recycledRobberItemQueue = new Queue<RobberDetailItem>(6);
	
	/// <summary>
	/// Robber pages in carousel order: page index i in the drag handlers is robberItemList[i].
	/// </summary>
	private List<RobberDetailItem> robberItemList = new List<RobberDetailItem>(6);
	
	/// <summary>
	/// Starts true and is set again by CityLevelChanged; while true the robber search button
	/// fetches from the server instead of using cached data. Only a fetch that finds a live robber
	/// clears it.
	/// </summary>
	private bool robberDataDirty = true;

	public bool RobberDataDirty {
		get {
			return robberDataDirty;
		}
		set {
			robberDataDirty = value;
		}
	}
	
	/// <summary>
	/// True for the fetch started in Init; that reply neither opens the page nor shows the
	/// no-robber dialog.
	/// </summary>
	private bool isFirstTimePullRobberData = true;
	
	private BattleType battleType;
	public BattleType BattleType{
		get{
			return battleType;
		}
		set{
			battleType = value;
		}
	}

	private PKType pkType;
	public PKType PkType{
		get{
			return pkType;
		}
		set{
			pkType = value;
		}
	}

	private string preAttackCityTarget;
	public string PreAttackCityTarget{
		get{
			return preAttackCityTarget;
		}
		set{
			preAttackCityTarget = value;
		}
	}
	
	/// <summary>
	/// Hero items queued by AddHeroItem and rows queued by AddSoldierItem; the reposition
	/// coroutines lay out the first list, then the second, then the whole table, one step per
	/// frame.
	/// </summary>
	private List<ArmySimpleInfoItem> needRepositionItemPrior1 = new List<ArmySimpleInfoItem>(5);
	
	private List<ArmySimpleInfoItem> needRepositionItemPrior2 = new List<ArmySimpleInfoItem>(5);
	#endregion

	#region panel about

	public UIPanel buttonPanel;
	public UIPanel particleEffectPanel;

	/// <summary>
	/// Robber page currently in view, shared as a static. Drag snapping and ResetRobberPosition set
	/// it; sweep, attack, fight and the robber army getters read it.
	/// </summary>
	public static RobberDetailItem currentRobberItem;

	#endregion

	#region unity methods
	
	/// <summary>
	/// Registers this instance with UISystem and hides the page until SetPageVisible shows it.
	/// </summary>
	void Awake(){
		UISystem.Instance.preBattleUI = this;
		pageGameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
		// These drag hooks snap the robber carousel to whole pages.
		robberDetailScrollView.onDragStarted += HandleOnDragStarted;
		robberDetailScrollView.onDragFinished += HandleOnDragFinished;
	}

	/// <summary>
	/// Drag state: page index and clip offset at drag start and the page chosen on release. The
	/// counter lets Update refresh the shown robber's army two visible frames after a reload.
	/// </summary>
	private int dragStartPageIndex;
	private Vector2 dragStartPos;
	private int targetPageIndex;
	private int refreshRobberArmyListCount;
	
	void HandleOnDragStarted ()
	{
		// Page index comes from the clip offset with pages 720 units apart; an offset of 1400
		// gives 1.94, which rounds to page 2.
		dragStartPageIndex = Mathf.RoundToInt(robberDetailScrollView.panel.clipOffset.x/720);
		dragStartPos = robberDetailScrollView.panel.clipOffset;
	}

	void HandleOnDragFinished ()
	{
		// Only a touch that moved more than 100 on x in total can change the page; shorter touches
		// snap back to the start page.
		if(Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 100){
			var dragDistance = (robberDetailScrollView.panel.clipOffset - dragStartPos).sqrMagnitude;
			// A panel move of sqrMagnitude 10 or less also stays put; otherwise the target is
			// exactly one page in the drag direction however far the drag went. Start page 1 with
			// the offset now at 1.3 pages gives a difference of 0.3, above 0.01, so the target is
			// page 2.
			if(dragDistance > 10){
				var currentPoxIndex = robberDetailScrollView.panel.clipOffset.x/720;
				var subtraction = currentPoxIndex - dragStartPageIndex;
				if(subtraction > 0.01f){
					targetPageIndex = dragStartPageIndex + 1;
				}else{
					targetPageIndex = dragStartPageIndex - 1;
				}

				// The clamp keeps a swipe on the first or last page from moving past the ends of
				// the list.
				targetPageIndex = Mathf.Clamp(targetPageIndex, 0, robberItemList.Count - 1);
			}else{
				targetPageIndex = dragStartPageIndex;
			}

			// The selection changes only on this path; a short touch keeps currentRobberItem as it
			// was.
			currentRobberItem = robberItemList[targetPageIndex];
		}else{
			targetPageIndex = dragStartPageIndex;
		}
		
		// The spring target is the scroll view position shifted by the gap between the current
		// offset and the target page's offset: offset 1000 with target page 1 gives 1000 - 720 =
		// 280.
		var deltaValue = robberDetailScrollView.panel.clipOffset.x - targetPageIndex*720;
		var targetX = robberDetailScrollView.transform.localPosition;
		targetX.x += deltaValue;
		SpringPanel.Begin(robberDetailScrollView.gameObject, targetX, 10);
		// Arrows hide at the first and last page, so with a single robber both are off.
		bool arrowLeft = true;
		bool arrowRight = true;
		if(targetPageIndex == 0)
		{
			arrowLeft = false;
		}
		if(targetPageIndex == robberItemList.Count - 1)
		{
			arrowRight = false;
		}
		arrowIndicatorItem.UpdateArrow(arrowLeft,arrowRight);
	}
	
	// Update is called once per frame
	void Update () {

		// UpdateFunc carries CheckDelayTime while an invade search waits for its reply.
		if(UpdateFunc!=null){
			UpdateFunc();
		}

		// The counter is reset to 0 after a robber reload or sweep and only counts while the page
		// is visible; on reaching 2 it refreshes the selected robber's army list once, and later
		// frames skip this until the next reset.
		if(IsVisible&&refreshRobberArmyListCount<2){
			refreshRobberArmyListCount++;
			if(refreshRobberArmyListCount>=2 && currentRobberItem!=null){
				currentRobberItem.RefreshArmyList();
			}
		}
		// Advances the 3 second search cooldown started by ButtonSearchOnClick; the return value
		// is not used here.
		TimeCountDown(3);
	}
	#endregion

	#region  methods
	/// <summary>
	/// Handlers are attached with +=, so each call adds another subscription to the city level, AP
	/// and sweep card events.
	/// </summary>
	public void Init(){


		if(enemyArmyItemPrefab==null){
			enemyArmyItemPrefab = Resources.Load("Prefab/EnemyArmyItem") as GameObject;
		}
		if(enemyArmySubItemPrefab==null){
			enemyArmySubItemPrefab = Resources.Load("Prefab/EnemyArmySubItem") as GameObject;
		}
		if(robberSummaryPrefab==null){
			robberSummaryPrefab = Resources.Load("Prefab/RobberSummaryItem") as GameObject;
		}
		if(robberArmyItemPrefab==null){
			robberArmyItemPrefab = Resources.Load("Prefab/RobberArmyItem") as GameObject;
		}
		if(robberDetailItemPrefab==null){
			robberDetailItemPrefab = Resources.Load("Prefab/RobberDetailItem") as GameObject;
		}
		
		City.Instance.Event_LevelChanged += CityLevelChanged;
		Player.Instance.Event_APChanged += PlayerAPChanged;
		
		// The flag makes this first reply fill GameSystem.robberDataList and the pages without
		// opening the screen or showing the no-robber dialog.
		isFirstTimePullRobberData = true;
		NetworkManager.GetRobberInfo(GetRobberInfoFinish);
		GameSystem.Resources[ResourceId.SweepCard].Event_CountChanged += RefreshSweepCardCostLabel;
	}

	/// <summary>
	/// Showing the page reconfigures it for the current BattleType, so BattleType must be set
	/// before this is called with true; hiding only calls the base.
	/// </summary>
	public override void SetPageVisible (bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{	
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		if(visible){
			SwitchBattleUI();
			SoundSystem.Instance.PlayBgmPrebattle(false);
		}
	}

	public void ButtonRetreatOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		ButtonCloseOnClick();
	}
	
	/// <summary>
	/// Checks run in order: a page selected, not a boss, at least one sweep card, enough AP. The
	/// first failed check shows its dialog and no request is sent; with no page selected nothing
	/// happens.
	/// </summary>
	public void ButtonSweepOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if(currentRobberItem!=null){
			if(currentRobberItem.Robber.isBoss == false){
				if(GameSystem.Resources[ResourceId.SweepCard].ResourceCount>=1){
					if(Player.AP >= Constant.AP_COST_OF_ROBBER){
						NetworkManager.RobberSweep(currentRobberItem.Robber.id, RobberSweepFinish);
					}else{
						// The remaining purchases shown are the VIP level's ApBuyPlus minus
						// purchases already made; confirming goes to ConfirmBuyAPResult.
						UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap")+"\n"
						                               +string.Format(LocalizationTool.GetText("remaining_ap_times_"),DataManager.GetVipData(Player.Vip).ApBuyPlus-Player.APBuyTimes),
						                               null, 
						                               Player.BuyAPYuanBaoCost(), 
						                               ConfirmStyle.Yes, 
						                               ConfirmBuyAPResult,
						                               null, 
						                               string.Empty, 
						                               string.Empty);
					}
				}else{
					UISystem.ShowDialog(TextManager.GetText("no_enough_sweep_card"),string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
				}
			}else{
				UISystem.ShowDialog(TextManager.GetText("can_not_sweep_robber_boss"),string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
			}
		}
	}
	
	/// <summary>
	/// On an OK code it adds every ress and reward entry to the player's resources, updates AP, win
	/// count and sweep cards, marks the robber defeated and removes its page. Any other code
	/// changes nothing.
	/// </summary>
	public void RobberSweepFinish(SimpleJson.JsonObject data){
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RobberSweepFinish --------------- with code:{0} data:{1}",code,data));
		if(code == NetworkManager.CODE_OK){
			object value;
			// Each entry is (1, (resource id, amount)); ress entries go in too, so the dialog
			// lists both sets, but it is shown only when the reply has reward.
			List<Pair<int,Pair<int,int>>> rewardDatas = new List<Pair<int, Pair<int, int>>>();
			if(data.TryGetValue("ress", out value)){
				SimpleJson.JsonArray resAwardArr = data["ress"] as SimpleJson.JsonArray;
				foreach(SimpleJson.JsonObject resAward in resAwardArr){
					GameSystem.ChangeResourceCount((ResourceId)Convert.ToInt32(resAward["rid"]), Convert.ToInt32(resAward["num"]));
					rewardDatas.Add(new Pair<int, Pair<int, int>>(1,new Pair<int, int>(Convert.ToInt32(resAward["rid"]), Convert.ToInt32(resAward["num"]))));
				}
			}
			if(data.TryGetValue("reward", out value)){
				SimpleJson.JsonArray rewardResources = data["reward"] as SimpleJson.JsonArray;
				foreach(SimpleJson.JsonObject rewardResource in rewardResources){
					ResourceId id = (ResourceId)Convert.ToInt32(rewardResource["id"]);
					int count = Convert.ToInt32(rewardResource["num"]);
					GameSystem.ChangeResourceCount(id, count);
					rewardDatas.Add(new Pair<int, Pair<int, int>>(1,new Pair<int, int>((int)id, count)));
				}
				UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"),
					                      LocalizationTool.GetText("confirm"),
					                      ItemHelper.ConvertPairDataToRewardData(rewardDatas),
                                          false,
					                      string.Empty,
                                          () =>
											{
                                               SweepConfirmFinish();
											}, 
                                          null);
				
			}
			// AP from the reply is applied only when neither the mail screen nor the attack city
			// screen is showing its PK log.
			if(UISystem.Instance.mailUI.showPkLog == false&&UISystem.Instance.attackCityUI.ShowPKLog==false && data.TryGetValue("newAPValue", out value)){
				Player.APFloat = Convert.ToSingle(data["newAPValue"]);
			}
            
            if(data.TryGetValue("nRobberWin", out value)){
				Player.RobberWinTimes = Convert.ToInt32(data["nRobberWin"]);
			}
			
			// leftSweepNum is read without a TryGetValue check, so an OK reply must carry it; the
			// count is set, not added.
			GameSystem.SetResourceCount(ResourceId.SweepCard, Convert.ToInt32(data["leftSweepNum"]));	
			// With defeated set, a later RefreshRobberListInfo also skips this robber even before
			// a new fetch.
			currentRobberItem.Robber.defeated = true;
			if(Event_RobberCountChanged!=null){
				Event_RobberCountChanged();
			}
			if(GameSystem.HasRobberAlive()){
				UISystem.Instance.mainUI.CheckHomeButtonShake();
			}
			UISystem.Instance.armyGroupUI.CheckButtonShakeNotify();
			// RemoveDefeatedRobber returns the carousel to the first page, and the counter reset
			// makes Update refresh that page's army two visible frames later.
			RemoveDefeatedRobber();
			refreshRobberArmyListCount = 0;
		}
	}

    /// <summary>
    /// Runs when the sweep reward dialog closes; if the city screen has a robber boss to show and
    /// popping back to the main screen succeeds, the city screen is opened.
    /// </summary>
    public void SweepConfirmFinish()
    {
        if (UISystem.Instance.cityUI.NeedShowRobberBoss && UISystem.PopPageStopAt(UISystem.Instance.mainUI))
        {
            UISystem.Instance.cityUI.SetPageVisible(true);
        }
    }
	
	//发起战斗前的准备界面
	public void ButtonSearchOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		switch(BattleType){
		case BattleType.AttackCity:
            
            break;
		case BattleType.Invade:
				// Clicking after the cooldown has ended starts a new one even when
				// isInvadeButtonValid blocks the request; clicks during a cooldown leave its timer
				// running.
				if(cdEnd){
					// The first invade search shows the help tip and records it, so later searches
					// skip it.
					if(!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.invade)){
						OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.invade, true);
						UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_invade"), LocalizationTool.GetText("once_help_title_invade"), invadeHelpTransform);
					}
					if(isInvadeButtonValid)
					{
						SearchAnimationStart();
						NetworkManager.InvadeFind(InvadeFindFinish);
					}
				}
				cdEnd = false;
            
			break;
		case BattleType.AttackRobber:
			// Stale data is fetched again and GetRobberInfoFinish decides what to show; fresh data
			// opens the page when a live robber exists, otherwise a dialog offers a jump to the
			// city screen.
			if(robberDataDirty){
				NetworkManager.GetRobberInfo(GetRobberInfoFinish);
			}else if(GameSystem.HasRobberAlive()){
				if(IsVisible == false)
                    SetPageVisible(true);
			}else{
				UISystem.ShowDialog(LocalizationTool.GetText("has_no_robber"), null, 
				                    ConfirmStyle.Yes, XiaoChanStyle.naughty, 
				                    (bool result) => {
                                    // The jump pops pages down to the main screen and opens the
                                    // city screen only if that pop succeeded.
                                    if(UISystem.PopPageStopAt(UISystem.Instance.mainUI)){
                                        UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
                                    }
                                    }, 
				                    null, LocalizationTool.GetText("jump_to"));
			}
			break;
		}
	}
	
	//发起战斗
	public void ButtonAttackOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_battle1_1);
		switch(BattleType){
		case BattleType.AttackCity:
			
			break;
		case BattleType.Invade:
			if(isInvadeButtonValid)
			{
				// An invade attack needs a finished search and enough AP; it hides this page and
				// hands the peer data filled by SearchEnd to the battle UI.
				if(Player.AP >= Constant.AP_COST_OF_INVADE){
                    if(IsVisible)
						SetPageVisible(false);
					UISystem.Instance.battleUI.BattleFieldPrepare(PeerUid,Player.HeadIconId,PeerHeadIconId,Player.PlayerName,PeerName);
				}else{
					UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap")+"\n"
					                               +string.Format(LocalizationTool.GetText("remaining_ap_times_"),DataManager.GetVipData(Player.Vip).ApBuyPlus-Player.APBuyTimes),
					                               null, 
					                               Player.BuyAPYuanBaoCost(), 
					                               ConfirmStyle.Yes, 
					                               ConfirmBuyAPResult,
					                               null, 
					                               string.Empty, 
					                               string.Empty);
				}
				break;
			}
			
			break;
		case BattleType.AttackRobber:
			if(currentRobberItem!=null){
				if(Player.AP >= Constant.AP_COST_OF_ROBBER){
					if(IsVisible)
						SetPageVisible(false);
					PeerUid = -1;
					// The robber head icon id is the leader hero id with a 2 put in front as text:
					// leaderHeroId 15 gives 215.
					PeerHeadIconId = Convert.ToInt32(string.Format("2{0}",currentRobberItem.Robber.leaderHeroId));
					UISystem.Instance.battleUI.BattleFieldPrepare(PeerUid,Player.HeadIconId,PeerHeadIconId,Player.PlayerName,currentRobberItem.Robber.name);

					// Attacking a robber also moves the tutorial on when it is waiting at the
					// attack robber step.
					if(TutorialManager.CurrentIndex == TutorialManager.Index_AttackRobber){
						TutorialManager.NextStep();
					}
				}else{
					UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap"), 
					                               null, 
					                               Player.BuyAPYuanBaoCost(), 
					                               ConfirmStyle.Yes,
					                               ConfirmBuyAPResult, 
					                               null, 
					                               string.Empty, 
					                               string.Empty);                               
				}
			}
			
			break;
		}
	}
		
	/// <summary>
	/// Sends the fight request for the current battle type, falling back to
	/// GameSystem.normalPkSoldiers when battleSoldiers is null, and routes each reply through
	/// FightCallback. AttackCity sends nothing, and AttackRobber sends nothing without a selected
	/// page.
	/// </summary>
	public void CallFight(Dictionary<SoldierId,int> battleSoldiers){
		switch(BattleType){
		case BattleType.Tutorial:
            NetworkManager.TutorialFight(FightCallback);
			break;
		case BattleType.AttackCity:
            break;
		case BattleType.Invade:
		case BattleType.PreAttackCity:
            BattleManager.iAmAttacker = true;
			if(battleSoldiers!=null){
				NetworkManager.InvadeFight(battleSoldiers,FightCallback);
			}else{
				NetworkManager.InvadeFight(GameSystem.normalPkSoldiers,FightCallback);
			}
			
			break;
		case BattleType.AttackRobber:
			if(currentRobberItem!=null){
                BattleManager.iAmAttacker = true;
				// PeerUid is 0 here, while ButtonAttackOnClick sets -1 for the same robber case.
				PeerUid = 0;
				PeerHeadIconId = Convert.ToInt32(string.Format("2{0}",currentRobberItem.Robber.leaderHeroId));
				if(battleSoldiers!=null){
					NetworkManager.RobberFight(currentRobberItem.Robber.id, battleSoldiers,FightCallback);
				}else{
					NetworkManager.RobberFight(currentRobberItem.Robber.id, GameSystem.normalPkSoldiers,FightCallback);
				}
				
			}			
			
			break;
		}
	}
	
	/// <summary>
	/// Checks in order: enough diamonds for the AP price, then purchases left for the VIP level;
	/// each failure offers a jump to recharge, and only when both pass is the purchase sent. Cancel
	/// does nothing.
	/// </summary>
	public void ConfirmBuyAPResult(bool confirm){
		if(confirm){
			if(Player.BuyAPYuanBaoCost()>GameSystem.Resources[ResourceId.Diamond].ResourceCount){
				UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, 
				                    ConfirmStyle.Yes, XiaoChanStyle.naughty, 
					 				RechargeUI.JumpToRechargeUI, 
				                    null, LocalizationTool.GetText("jump_to"));
			}else if(Player.APBuyTimes >= DataManager.GetVipData(Player.Vip).ApBuyPlus){
				UISystem.ShowDialog(LocalizationTool.GetText("no_ap_buy_count"), null, 
				                    ConfirmStyle.Yes, XiaoChanStyle.naughty,
					 				RechargeUI.JumpToRechargeUI, 
				                    null, LocalizationTool.GetText("jump_to"));
			}else{
				Player.BuyAP(null);
			}
		}
	}
	
	/// <summary>
	/// Only Invade and AttackRobber hide the page; PreAttackCity and other types leave it open.
	/// </summary>
	public void ButtonCloseOnClick(){
		switch(BattleType){
		case BattleType.AttackCity:
			break;
		case BattleType.Invade:
			SetPageVisible(false);
		
			break;
		case BattleType.AttackRobber:
			SetPageVisible(false);

			break;
		}
	}
	
	public void ButtonEnemyCityInfoOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		MoveToRewardRegion();
	}
	
	/// <summary>
	/// Reward and army info are two stops of one scroll view, at y -5 and y 315, and each move
	/// shows the button for the other stop.
	/// </summary>
	private void MoveToRewardRegion(){
		showArmyInfoButton.SetActive(true);
		showRewardInfoButton.SetActive(false);
		SpringPanel.Begin(enemyInfoScrollView.gameObject, new Vector3(0f,-5f,0), 13f);
	}
	
	public void ButtonEnemyArmyInfoOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		MoveToArmyRegion();
	}

    public void RobberHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_robber"), LocalizationTool.GetText("help_title_robber"));
    }

	public void InvadeHelpOnClick(){
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_invade"), LocalizationTool.GetText("help_title_invade"));
    }
	
	private void MoveToArmyRegion(){
		showArmyInfoButton.SetActive(false);
		showRewardInfoButton.SetActive(true);
		SpringPanel.Begin(enemyInfoScrollView.gameObject, new Vector3(0f,315,0), 13f);
	}
	
	/// <summary>
	/// Passes battleType on so the battle UI handles the reply for the mode that started the fight.
	/// </summary>
	public void FightCallback(SimpleJson.JsonObject data){
		UISystem.Instance.battleUI.FightCallback(data,battleType);
	}
	
	/// <summary>
	/// On success it opens the page if hidden and starts SearchEnd, which waits out the search
	/// animation before filling the page. A failed code leaves the buttons locked until
	/// CheckDelayTime frees them after 5 seconds.
	/// </summary>
	public void InvadeFindFinish(SimpleJson.JsonObject invadeData){
		int code = Convert.ToInt32(invadeData["code"]);
		Debug.Log(string.Format("InvadeFindFinish --------------- with code:{0} data:{1}",code,invadeData));
		if(NetworkManager.CODE_OK == code){

          //处理显示

            if (!IsVisible)
            {
                SetPageVisible(true);
                particle.Play();
            }
            StartCoroutine(SearchEnd(invadeData));
		}
	}
	
	/// <summary>
	/// Picks a hero entry at an index from RandomTool.Int(0, heroDatas.Count) and returns the ID
	/// from that hero's data row.
	/// </summary>
	public static int NPCRandomHeadIconId(SimpleJson.JsonArray heroDatas){
		int heroIndex = GOLib.Tool.RandomTool.Int(0,heroDatas.Count);
		int heroId = Convert.ToInt32(((SimpleJson.JsonObject)heroDatas[heroIndex])["heroid"]);
		SLGSanGuo.DataClass.HeroData heroData = DataManager.GetHeroData(heroId);
		return heroData.ID;
	}
	
	/// <summary>
	/// Rebuilds the invade enemy from the reply: soldiers with positions and optional starting
	/// counts, then heroes attached to soldiers by armyid, then the army table rows.
	/// </summary>
	public void AddEnemyHeroAndArmys(SimpleJson.JsonArray heroDatas, SimpleJson.JsonArray armyDatas){
		enemySoldiers.Clear();
		originEnemySoldiers.Clear();
		enemySoldierPos.Clear();
		
		// Existing rows and hero items go back to the pools before any are drawn again, so the
		// table holds only this reply's armies.
		foreach(var item in heroDetailItemList){
			recycledHeroItemQueue.Enqueue(item);
			item.transform.parent = recycle;
		}

		foreach(var item in soldierDetailItemList){
			recycledSoldierItemQueue.Enqueue(item);
			item.subItemTable.Reposition();
			item.transform.parent = recycle;
		}
		
		soldierDetailItemList.Clear();
		heroDetailItemList.Clear();
		
		int soldierCount = 0;
		bool fineOriginalArmyers = false;
		
		foreach(SimpleJson.JsonObject armyJsonObj in armyDatas){
			// A pos of 0 or less leaves the army out of both the soldier and the position lists.
			if(Convert.ToInt32(armyJsonObj["pos"])<=0)
				continue;
			SoldierId sid = (SoldierId)Convert.ToInt32(armyJsonObj["sid"]);
			Soldier soldier = new Soldier(sid,true);
			soldier.PopulationCount = Convert.ToInt32(armyJsonObj["num"]);
			soldierCount+=soldier.PopulationCount;
			enemySoldiers.Add(soldier);
			enemySoldierPos.Add(Convert.ToInt32(armyJsonObj["pos"]));
			
			soldier.Level = Convert.ToInt32(armyJsonObj["trainLv"]);
			if(armyJsonObj.ContainsKey("elv")){
				soldier.ELevel = Convert.ToInt32(armyJsonObj["elv"]);
			}
			
			if(armyJsonObj.ContainsKey("skills")){
				soldier.SetOwnedSkill(Convert.ToString(armyJsonObj["skills"]));
            }

			object originSoldierCountObj;
			// begin holds the starting count; when present a second Soldier is built with that
			// count and the same level, elevel and skills. If any army has begin,
			// originEnemySoldiers holds only the armies that do.
			if(armyJsonObj.TryGetValue("begin",out originSoldierCountObj)){
				fineOriginalArmyers = true;
				SoldierId originsid = (SoldierId)Convert.ToInt32(armyJsonObj["sid"]);
				Soldier originSoldier = new Soldier(originsid,true);
				originSoldier.PopulationCount = Convert.ToInt32(armyJsonObj["begin"]);
				originEnemySoldiers.Add(originSoldier);
				originSoldier.Level = Convert.ToInt32(armyJsonObj["trainLv"]);
				if(armyJsonObj.ContainsKey("elv")){
					originSoldier.ELevel = Convert.ToInt32(armyJsonObj["elv"]);
				}
				
				if(armyJsonObj.ContainsKey("skills")){
					originSoldier.SetOwnedSkill(Convert.ToString(armyJsonObj["skills"]));
				}
			}

		}
		
		soldierCount = 0;
		
		foreach(SimpleJson.JsonObject heroJsonObj in heroDatas){
			HeroId heroId = (HeroId)Convert.ToInt32(heroJsonObj["heroid"]);
			int heroLevel = Convert.ToInt32(heroJsonObj["herolv"]);
			SoldierId sid = (SoldierId)Convert.ToInt32(heroJsonObj["armyid"]);
			Hero hero = new Hero(heroId,heroLevel,true);
			
			
			int sWisdom = 0;
			int sLeader = 0;
			int sForce = 0;
			// A bonus stat is added to its base only when its key is present, so BaseForce 100
			// with sForce 20 gives FinalForce 120, while a missing key leaves the Final value as
			// Hero set it.
			if(heroJsonObj.ContainsKey("sWisdom")){
				sWisdom = Convert.ToInt32(heroJsonObj["sWisdom"]);
				hero.FinalWisdom = hero.BaseWisdom + sWisdom;
			}
			if(heroJsonObj.ContainsKey("sLeader")){
				sLeader = Convert.ToInt32(heroJsonObj["sLeader"]);
				hero.FinalLeadership = hero.BaseLeadership + sLeader;
			}
			if(heroJsonObj.ContainsKey("sForce")){
				sForce = Convert.ToInt32(heroJsonObj["sForce"]);
				hero.FinalForce = hero.BaseForce + sForce;
			}
			
			
			if (heroJsonObj.ContainsKey ("star")) {
				hero.ELevel = Convert.ToInt32 (heroJsonObj ["star"]);	
			}
			
			soldierCount++;
			
			// A hero joins the first soldier with a matching id in each list and is dropped when
			// none matches. Without begin fields originEnemySoldiers is still empty here, and the
			// AddRange below shares the same objects, which already carry the heroes.
			foreach(Soldier sd in enemySoldiers){
				if(sd.Id == sid){
					sd.InvadeSoldierStorage.AddHero(hero);
					break;
				}
			}

			foreach(Soldier sd in originEnemySoldiers){
				if(sd.Id == sid){
					sd.InvadeSoldierStorage.AddHero(hero);
					break;
				}
			}
			
			
		}
		
		if(!fineOriginalArmyers ){
			originEnemySoldiers.Clear();
			originEnemySoldiers.AddRange(enemySoldiers);
		}
		
		//初始化战斗明细
		//find item
		foreach(Soldier item in enemySoldiers){
			// Rows are made only for soldiers with troops or at least one hero; empty armies keep
			// their list entry but get no row.
			if(item.PopulationCount>0||item.InvadeSoldierStorage.Heros.Count>0){
				AddSoldierItem(item);
			}
		}
		
	    StartCoroutine(RepositionItemPrior1());
	}
	
	/// <summary>
	/// WaitForSeconds(0) defers each step to a later frame; hero items are laid out first, then
	/// rows, then the whole table and its scroll view, each step starting the next.
	/// </summary>
	IEnumerator RepositionItemPrior1(){
		yield return new WaitForSeconds(0);
		foreach(ArmySimpleInfoItem item in needRepositionItemPrior1){
			item.RepositionChild();
		}
		
		needRepositionItemPrior1.Clear();
		
		StartCoroutine(RepositionItemPrior2());
	}
	
	IEnumerator RepositionItemPrior2(){
		yield return new WaitForSeconds(0);
		foreach(ArmySimpleInfoItem item in needRepositionItemPrior2){
			// Reused rows only get a new parent in AddSoldierItem, so their scale and local
			// position are reset here before layout.
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			
			item.RepositionChild();
		}
		
		needRepositionItemPrior2.Clear();
		
		StartCoroutine(RepositionItemPrior3());
	}
	
	IEnumerator RepositionItemPrior3(){
		yield return new WaitForSeconds(0);
		
		enemyArmyTable.Reposition();
		// The table's parent must carry a UIScrollView; it is reset after the table is laid out.
		UIScrollView scrollview = enemyArmyTable.transform.parent.GetComponent<UIScrollView>();
		scrollview.ResetPosition();
		
	}
	
	/// <summary>
	/// Takes a parked row or creates one under enemyArmyTable, binds the soldier, adds a hero item
	/// for each of its heroes into the row's subItemTable, and queues the row for the second layout
	/// pass.
	/// </summary>
	public void AddSoldierItem(Soldier soldier){
		ArmySimpleInfoItem item = null;
		if(recycledSoldierItemQueue.Count > 0)
		{
			item = recycledSoldierItemQueue.Dequeue();
			item.transform.parent = enemyArmyTable.transform;
		}else{
			var obj = NGUITools.AddChild(enemyArmyTable.gameObject,enemyArmyItemPrefab);
			item = obj.GetComponent<ArmySimpleInfoItem>();
		}
		soldierDetailItemList.Add(item);
		item.DataObject = soldier;
		
		foreach(Hero hero in soldier.InvadeSoldierStorage.Heros){
			AddHeroItem(hero, item.subItemTable);
		}
		
		needRepositionItemPrior2.Add(item);
	}
	
	/// <summary>
	/// Matches by reference and parks only the first matching row; the loop breaks right after
	/// Remove, so enumeration stops as the list changes.
	/// </summary>
	public void RemoveSoldier(Soldier soldier){
		foreach(var item in soldierDetailItemList){
			if(item.DataObject == soldier){
				recycledSoldierItemQueue.Enqueue(item);
				item.subItemTable.Reposition();
				soldierDetailItemList.Remove(item);
				item.transform.parent = recycle;
				break;
			}
		}
	}
	
	/// <summary>
	/// Hero items are named by hero id, so hero 12 gives 12.HeroDetailItemList; reused items get
	/// scale and position reset because they arrive from the recycle parent.
	/// </summary>
	public void AddHeroItem(Hero hero, UITable parentObj){
		ArmySimpleInfoItem item = null;
		if(recycledHeroItemQueue.Count > 0)
		{
			item = recycledHeroItemQueue.Dequeue();
			item.transform.parent = parentObj.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
		}else{
			var obj = NGUITools.AddChild(parentObj.gameObject,enemyArmySubItemPrefab);
			item = obj.GetComponent<ArmySimpleInfoItem>();
		}
		item.name = string.Format("{0}.HeroDetailItemList",(int)hero.Id);
		heroDetailItemList.Add(item);
		item.DataObject = hero;
		needRepositionItemPrior1.Add(item);
	}
	
	public void RemoveHero(Hero hero){
		foreach(var item in heroDetailItemList){
			if(item.DataObject == hero){
				recycledHeroItemQueue.Enqueue(item);
				item.subItemTable.Reposition();
				heroDetailItemList.Remove(item);
				item.transform.parent = recycle;
				break;
			}
		}
	}
	
	/// <summary>
	/// Shows the widgets for the battle type: Invade and PreAttackCity share the invade page with
	/// the search button and reward view, AttackRobber shows the robber page with the sweep button
	/// and card cost, AttackCity hides both pages, and other types change nothing.
	/// </summary>
	public void SwitchBattleUI (){
		switch(BattleType){
		case BattleType.AttackCity:
			invadePage.SetActive(false);
			robberPage.SetActive(false);
			break;
		case BattleType.Invade:
		case BattleType.PreAttackCity:
			invadePage.SetActive(true);
			robberPage.SetActive(false);
			buttonSearch.SetActive(true);
			invadeBG.SetActive(true);
			buttonSweep.SetActive(false);
			MoveToRewardRegion();

			//设置体力消耗
			RefreshApCostLabel(Constant.AP_COST_OF_INVADE);
			break;
		case BattleType.AttackRobber:
			invadePage.SetActive(false);
			robberPage.SetActive(true);
			buttonSearch.SetActive(false);
			invadeBG.SetActive(false);
			buttonSweep.SetActive(true);

			//设置体力消耗
			RefreshApCostLabel(Constant.AP_COST_OF_ROBBER);
			
			RefreshSweepCardCostLabel(null);

			// The robber help tip shows once, and only after the tutorial has finished.
			if(TutorialManager.TutorialFinish && !OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.robber)){
				OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.robber, true);
				UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_robber"), LocalizationTool.GetText("once_help_title_robber"), robberHelpTransform);
			}
			break;
		}
	}
	
	/// <summary>
	/// Shows the cost in white with an outline when current AP covers it and in plain red
	/// otherwise; a cost of 6 with 5 AP shows red.
	/// </summary>
	private void RefreshApCostLabel(int cost){
		
		consumeApLabel.text = cost.ToString();
		
		if(Player.AP >= cost){
			consumeApLabel.effectStyle = UILabel.Effect.Outline8;
			consumeApLabel.color = Color.white;
		}else{
			consumeApLabel.effectStyle = UILabel.Effect.None;
			consumeApLabel.color = Color.red;
		}
	}

	/// <summary>
	/// A sweep always costs one card; the Resource parameter only matches the count changed event,
	/// and the count is read from GameSystem.
	/// </summary>
	private void RefreshSweepCardCostLabel(Resource r){
		consumeSweepCardLabel.text = "1";
		
		if(GameSystem.Resources[ResourceId.SweepCard].ResourceCount>=1){
			consumeSweepCardLabel.effectStyle = UILabel.Effect.Outline8;
			consumeSweepCardLabel.color = Color.white;
		}else{
			consumeSweepCardLabel.effectStyle = UILabel.Effect.None;
			consumeSweepCardLabel.color = Color.red;
		}
	}
	
	/// <summary>
	/// On an OK code it replaces GameSystem.robberDataList with the reply's robbers, each with
	/// soldiers, heroes, rewards, resources, a leader and a fighting force, then rebuilds the pages
	/// when a robber is alive.
	/// </summary>
	public void GetRobberInfoFinish(SimpleJson.JsonObject data){
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetRobberInfoFinish --------------- with code:{0} data:{1}",code,data));
		
		if(NetworkManager.CODE_OK == code){

			SimpleJson.JsonArray robbersDataArr = data["info"] as SimpleJson.JsonArray;
			GameSystem.robberDataList.Clear();
			foreach(var item in robbersDataArr){
				SimpleJson.JsonObject robberData = item as SimpleJson.JsonObject;
				// isBoss and isWin count as true only when equal to 1.
				var robber = new Robber(Convert.ToInt32(robberData["isBoss"]) == 1, Convert.ToInt32(robberData["isWin"]) == 1);
				GameSystem.robberDataList.Add(robber);
				robber.id = Convert.ToInt32(robberData["robberID"]);
				robber.quality = Convert.ToInt32(robberData["Quality"]);
				SimpleJson.JsonArray rewardList = robberData["reward"] as SimpleJson.JsonArray;
				int rewardIndex = 0;
				foreach(var _reward in rewardList){
					SimpleJson.JsonObject reward = _reward as SimpleJson.JsonObject;
					// Only two reward slots exist: the first entry fills slot 1 and every later
					// entry writes slot 2, so with three rewards slot 2 holds the third.
					if(rewardIndex==0){
						robber.rewardId1 = (ResourceId)Convert.ToInt32(reward["id"]);
						robber.rewardCount1 = Convert.ToInt32(reward["num"]);
					}else{
						robber.rewardId2 = (ResourceId)Convert.ToInt32(reward["id"]);
						robber.rewardCount2 = Convert.ToInt32(reward["num"]);
					}
					rewardIndex++;
				}
					
				SimpleJson.JsonArray heroDatas = robberData["heros"] as SimpleJson.JsonArray;
				SimpleJson.JsonArray armyDatas = robberData["armys"] as SimpleJson.JsonArray;
					
				SimpleJson.JsonArray resourceList = robberData["ress"] as SimpleJson.JsonArray;
					
				robber.soldiers.Clear();
				robber.ress.Clear();
				robber.armyPos.Clear();
				robber.totalSoldierCount = 0;
				foreach(SimpleJson.JsonObject armyJsonObj in armyDatas){
					if(Convert.ToInt32(armyJsonObj["pos"])<=0)
						continue;
					SoldierId sid = (SoldierId)Convert.ToInt32(armyJsonObj["sid"]);
					Soldier soldier = new Soldier(sid,true);
					soldier.PopulationCount = Convert.ToInt32(armyJsonObj["num"]);
					robber.totalSoldierCount+=soldier.PopulationCount;
					robber.soldiers.Add(soldier);
					robber.armyPos.Add(Convert.ToInt32(armyJsonObj["pos"]));
						
					soldier.Level = Convert.ToInt32(armyJsonObj["trainLv"]);
					if(armyJsonObj.ContainsKey("elv")){
						soldier.ELevel = Convert.ToInt32(armyJsonObj["elv"]);
					}
						
					if(armyJsonObj.ContainsKey("skills")){
						soldier.SetOwnedSkill(Convert.ToString(armyJsonObj["skills"]));
					}
				}

				// originSoldiers shares the same Soldier objects as soldiers, so heroes added
				// below appear in both.
				robber.originSoldiers.Clear();
				robber.originSoldiers.AddRange(robber.soldiers);
					
				bool isFirstHero=false;
				foreach(SimpleJson.JsonObject heroJsonObj in heroDatas){
					HeroId heroId = (HeroId)Convert.ToInt32(heroJsonObj["heroid"]);
					int heroLevel = Convert.ToInt32(heroJsonObj["herolv"]);
					SoldierId sid = (SoldierId)Convert.ToInt32(heroJsonObj["armyid"]);
					Hero hero = new Hero(heroId,heroLevel,true);
						
					int sWisdom = 0;
					int sLeader = 0;
					int sForce = 0;
					if(heroJsonObj.ContainsKey("sWisdom")){
						sWisdom = Convert.ToInt32(heroJsonObj["sWisdom"]);
						hero.FinalWisdom = hero.BaseWisdom + sWisdom;
					}
					if(heroJsonObj.ContainsKey("sLeader")){
						sLeader = Convert.ToInt32(heroJsonObj["sLeader"]);
						hero.FinalLeadership = hero.BaseLeadership + sLeader;
					}
					if(heroJsonObj.ContainsKey("sForce")){
						sForce = Convert.ToInt32(heroJsonObj["sForce"]);
						hero.FinalForce = hero.BaseForce + sForce;
					}
						
					if(heroJsonObj.ContainsKey("star"))
					{
						hero.ELevel = Convert.ToInt32(heroJsonObj["star"]);
					}
						
						
					// The first hero in the array names the robber and sets leaderHeroId, which
					// the attack and fight calls turn into a head icon id.
					if(!isFirstHero){
						isFirstHero = true;
						if(robber.isBoss){
							robber.name = hero.NameText;
						}else{
							robber.name = hero.NameText;
						}
						robber.leaderHeroId = hero.HeroData.ID;
					}
						
					foreach(Soldier soldier in robber.soldiers){
						if(soldier.Id == sid){
							// HeroMaxCount counts the heroes attached to this soldier; heroes
							// whose armyid matches no soldier are skipped.
							soldier.HeroMaxCount++;
							soldier.InvadeSoldierStorage.AddHero(hero);
							break;
						}
					}
				}
				
				//计算战力
				robber.totalForce = GameSystem.CalculateArmyFightingForce(robber.soldiers,1);

					foreach(var resource in resourceList){
						SimpleJson.JsonObject rs = resource as SimpleJson.JsonObject;
						ResourceId id = (ResourceId)Convert.ToInt32(rs["rid"]);
						Resource res = new Resource(id);
						res.SetCount(Convert.ToInt32(rs["num"]));
						robber.ress.Add(res);
					}
			}
			
			//显示
			if(GameSystem.HasRobberAlive()){
				if(isFirstTimePullRobberData == false&&!IsVisible&&UISystem.CurrentPage==UISystem.Instance.armyGroupUI){//剿匪从武将页跳入战斗界面
					SetPageVisible(true);
				}
				
				RefreshRobberListInfo();
				robberDataDirty = false;
			}else if(isFirstTimePullRobberData == false){
				UISystem.ShowDialog(LocalizationTool.GetText("has_no_robber"), null, 
				                    ConfirmStyle.Yes, XiaoChanStyle.naughty, 
                                    (bool result) =>
                                    {
                                        if (UISystem.PopPageStopAt(UISystem.Instance.mainUI))
                                        {
                                            UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
                                        }
                                    }, 
				                    null, LocalizationTool.GetText("jump_to"));
			}
			if(Event_RobberCountChanged!=null){
				Event_RobberCountChanged();
			}
			isFirstTimePullRobberData = false;
			// The counter reset makes Update refresh the selected robber's army two visible frames
			// later.
			refreshRobberArmyListCount = 0;
		}
	}
	
	/// <summary>
	/// Page order is the first undefeated boss when Robber.hasBoss is set, then every other
	/// undefeated robber in list order; defeated robbers get no page. Afterwards the carousel
	/// returns to page 0.
	/// </summary>
	public void RefreshRobberListInfo(){
		RemoveAllRobberItem();
		Robber boss = null;
		if(Robber.hasBoss)
		{
			foreach(var robber in GameSystem.robberDataList){
				if(robber.isBoss && !robber.defeated){
					boss = robber;
					break;
				}
			}
		}
		if(boss != null){
			AddRobber(boss);
		}
		
		foreach(var robber in GameSystem.robberDataList){
			// This test skips only the boss already added; with no boss it passes every robber.
			if(boss == null || boss != robber)
			{
				if(robber.defeated == false){
					AddRobber(robber);	
				}		
			}
		}
		
		
		
		robberDetailList.Reposition();
		ResetRobberPosition();
	}
	
	public void AddRobber(Robber robber){
		RobberDetailItem item = null;
		if(recycledRobberItemQueue.Count > 0)
		{
			item = recycledRobberItemQueue.Dequeue();
			item.transform.parent = robberDetailList.transform;
		}else{
			var obj = NGUITools.AddChild(robberDetailList.gameObject,robberDetailItemPrefab);
			item = obj.GetComponent<RobberDetailItem>();
		}
		if(robber.isBoss){
			// Names use the id padded to three digits, so id 7 gives 007.RobberDetailItem, while
			// the boss is always 000.
			item.name = string.Format("{0:d3}.RobberDetailItem", 0);
		}else{
			item.name = string.Format("{0:d3}.RobberDetailItem",robber.id);			
		}
		item.Robber = robber;
		robberItemList.Add(item);
	}
	
	/// <summary>
	/// Matches by robber id, not by reference. Removing the boss clears Robber.hasBoss, hides the
	/// city screen's boss button and shows its attack robber button only if the city still counts
	/// robbers.
	/// </summary>
	public void RemoveRobber(Robber robber){
		foreach(var item in robberItemList){
			if(item.Robber.id == robber.id){
				recycledRobberItemQueue.Enqueue(item);
				robberItemList.Remove(item);
				item.transform.parent = recycle;
				if(robber.isBoss){//boss disappear
					Robber.hasBoss = false;
					//刷新city界面按钮
					UISystem.Instance.cityUI.RobberBossButtonVisible = false;
					//如果城里还有流寇
					UISystem.Instance.cityUI.AttackRobberButtonVisible = UISystem.Instance.cityUI.RobberCount>0;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Parks every page and empties the list; the recycled queue then holds them for AddRobber.
	/// </summary>
	public void RemoveAllRobberItem(){
		foreach(var item in robberItemList){
			recycledRobberItemQueue.Enqueue(item);
			item.transform.parent = recycle;
		}
		
		robberItemList.Clear();
	}
	
	/// <summary>
	/// Removes the selected page, lays the grid out again and returns to page 0, which becomes the
	/// new selection.
	/// </summary>
	public void RemoveDefeatedRobber(){
		if(currentRobberItem != null){
			this.RemoveRobber(currentRobberItem.Robber);			
		}
		robberDetailList.Reposition();
		ResetRobberPosition();
	}
	
	/// <summary>
	/// Stops any running spring so it cannot keep moving the view, zeroes the clip offset and the
	/// scroll view x, then selects page 0; the right arrow shows only with more than one page.
	/// </summary>
	public void ResetRobberPosition(){
		if(robberDetailScrollView!=null&&robberDetailScrollView.GetComponent<UIPanel>()!=null){
			SpringPanel springPanel = robberDetailScrollView.GetComponent<SpringPanel>();
			if(springPanel!=null){
				springPanel.enabled = false;
			}
			var clipPos = robberDetailScrollView.GetComponent<UIPanel>().clipOffset;
			clipPos.x = 0;
			robberDetailScrollView.GetComponent<UIPanel>().clipOffset = clipPos;
			
			var parentPos = robberDetailScrollView.transform.localPosition;
			parentPos.x = 0;
			robberDetailScrollView.transform.localPosition = parentPos;
			
			robberDetailList.Reposition();
		}
		if(robberItemList.Count>0){
			currentRobberItem = robberItemList[0];
			arrowIndicatorItem.UpdateArrow(false,robberItemList.Count>1);
		}else{
			currentRobberItem = null;
			arrowIndicatorItem.UpdateArrow(false,false);
		}
			
	}
	
	/// <summary>
	/// Recomputes the selected robber's force from its current soldiers and redraws its page; a
	/// page must be selected.
	/// </summary>
	public void RefreshRobberItem(){
		currentRobberItem.Robber.totalForce = GameSystem.CalculateArmyFightingForce(currentRobberItem.Robber.soldiers,1);
		currentRobberItem.RefreshRobberDetailInfo();
	}
	
	/// <summary>
	/// Marks robber data stale so the next robber search fetches again, and sets
	/// GameSystem.HasRobber to true.
	/// </summary>
	private void CityLevelChanged(){
		GameSystem.HasRobber = true;
		robberDataDirty = true;
	}
	
	/// <summary>
	/// Recolors the AP cost label for the current mode's cost whenever AP changes.
	/// </summary>
	private void PlayerAPChanged(){
		switch(BattleType){
		case BattleType.AttackCity:
			break;
		case BattleType.Invade:
		case BattleType.PreAttackCity:
			RefreshApCostLabel(Constant.AP_COST_OF_INVADE);
			break;
		case BattleType.AttackRobber:
			RefreshApCostLabel(Constant.AP_COST_OF_ROBBER);
			break;
		}
	}

	public void MeetRobberInRandomEvent(){
		CityLevelChanged();
	}
	
	/// <summary>
	/// SearchAnimationStart plays this pair in reverse and SearchEnd plays it forward.
	/// </summary>
	private void SetPageFadeIn(){
		invadePanelTween.PlayForward();
		invadeListPanelTween.PlayForward();
	}
	
	private void SetPageFadeOut(){
		invadePanelTween.PlayReverse();
		invadeListPanelTween.PlayReverse();
	}
	
	private void InvadeButtonLabelFadeOut(){
		searchedTween.PlayForward();
		searchingTween.PlayForward();
	}
	
	private void InvadeButtonLabelFadeIn(){
		searchedTween.PlayReverse();
		searchingTween.PlayReverse();
	}

	/// <summary>
	/// Locks the invade buttons and starts the search visuals, then restarts the delay timer;
	/// removing CheckDelayTime before adding it keeps a single subscription when a search is
	/// already running.
	/// </summary>
	private void SearchAnimationStart(){

		isInvadeButtonValid = false;
		searchingBackGround.gameObject.SetActive(true);
		searchedBackGround.gameObject.SetActive(false);
		SetPageFadeOut();
		particle.Play();
		searchButtonAnimation.Play();
		InvadeButtonLabelFadeOut();
		magnifierTween.enabled = true;
		magnifierTween.PlayForward();

		UpdateFunc -= CheckDelayTime;
		delayTime = 0;
		UpdateFunc += CheckDelayTime;
	}


    /// <summary>
    /// Keeps the search animation on screen at least 2.2 seconds from its start: a reply after 0.8
    /// seconds waits 1.4 more, and one after 3 seconds waits none. It then unlocks the buttons and
    /// fills the page from the reply.
    /// </summary>
    IEnumerator SearchEnd(SimpleJson.JsonObject invadeData)
    {

        //延时逻辑
		UpdateFunc -= CheckDelayTime;
        float waitTime = 2.2f - delayTime;
        if (waitTime<0)
        {
            waitTime = 0;
        }
		yield return new WaitForSeconds(waitTime);
		searchButtonAnimation.CrossFade("CircleBackAnimation");
		isInvadeButtonValid = true;
		searchingBackGround.gameObject.SetActive(false);
		searchedBackGround.gameObject.SetActive(true);

        //处理显示内容
		SimpleJson.JsonArray resDatas = invadeData["ress"] as SimpleJson.JsonArray;
		SimpleJson.JsonObject enemyCityData = invadeData["sub"] as SimpleJson.JsonObject;
		SimpleJson.JsonArray defHeroDatas = invadeData["heros"] as SimpleJson.JsonArray;
		SimpleJson.JsonArray defArmyDatas = invadeData["armys"] as SimpleJson.JsonArray;
		SimpleJson.JsonArray buildingArray = invadeData["buildings"] as SimpleJson.JsonArray;
		AddEnemyHeroAndArmys(defHeroDatas, defArmyDatas);
		
		// The shown force is computed from the enemySoldiers just rebuilt.
		int force = GameSystem.CalculateArmyFightingForce(enemySoldiers,1);
		
		fightingForceLabel.text = force.ToString();

		int index = 0;
		foreach(var item in resDatas){
            SimpleJson.JsonObject resData = item as SimpleJson.JsonObject;
			ResourceId resId = (ResourceId)Convert.ToInt32(resData["rid"]);
			int number = Convert.ToInt32(resData["num"]);
			rewardResources[index].Resource = GameSystem.Resources[resId];
			rewardResources[index].RequiredAmount = number;
			rewardResources[index].gameObject.SetActive(true);
			index++;
		}
		
		while(index < rewardResources.Count){
			rewardResources[index].gameObject.SetActive(false);
			index++;
		}
		
	
		
		string subCityName = enemyCityData["subNick"].ToString();
		int subCityLevel = Convert.ToInt32(enemyCityData["subLevel"]);
		
		int taxLevel = Convert.ToInt32(enemyCityData["taxlv"]);
		long taxTime = Convert.ToInt64(enemyCityData["taxTime"]);
		ResourceId taxResourceId = (ResourceId)Convert.ToInt32(enemyCityData["taxResID"]);
		
		SimpleJson.JsonObject playerData = invadeData["player"] as SimpleJson.JsonObject;
		
		PeerName = Convert.ToString(playerData["nick"]);
		PeerUid = Convert.ToInt32(playerData["peerUid"]);

		// Uids below 10000 take a head icon looked up from the peer name; others use the reply's
		// headIcon field.
		if(peerUid < 10000){
			PeerHeadIconId = HeadIconChoosingUI.TranslateNPCNameToHeadiconId(PeerName);
		}else{
			PeerHeadIconId = Convert.ToInt32(playerData["headIcon"]);			
		}
		
		string familyName = string.Empty;
		object familyNameObj = null;
		// teamName is optional; a missing or empty value shows the no family text.
		if(playerData.TryGetValue("teamName", out familyNameObj)){
			familyName = familyNameObj.ToString();
		}
		
		headIconItem.HeadIconId = PeerHeadIconId;
		
		if(string.IsNullOrEmpty(familyName)){
			familyLabel.text = LocalizationTool.GetText("no_family");			
		}else{
			familyLabel.text = string.Format(LocalizationTool.GetText("family_name_"),familyName);			
		}
		
		RefreshVassalSlider(taxTime,taxLevel,taxResourceId);
		
		SLGSanGuo.DataClass.CityLevelData citylevelData = DataManager.GetCityLevelData(subCityLevel);
		string subCityClassName = City.GetCityClassText(citylevelData.Class);
		
		taxResourceSprite.spriteName = GameSystem.Resources[taxResourceId].SpriteNameText;
		taxResourceSprite.MakePixelPerfect();
		
		enemyNameLabel.text = PeerName;
		rewardVassalClassSprite.spriteName = string.Format("icon_city_class_{0}",citylevelData.Class);
		rewardVassalClassSprite.MakePixelPerfect();
		rewardVassalNameLabel.text = string.Format("{0}{1}({2})",subCityName,subCityClassName,City.GetCityLevelNameText(subCityLevel));
		
		// Tower and wall start at 0% and are overwritten by matching building entries; the value
		// is that level's EffectValue times 100 rounded to an int, so 0.15 gives 15%. Each level
		// must exist in the building's level table.
		int tmpLevel = 0;
		towerValueLabel.text = LocalizationTool.GetText("defender_attack") + "0%";
		wallValueLabel.text = LocalizationTool.GetText("defender_defence") + "0%";
		for (int i = 0; i < buildingArray.Count; ++i)
		{
            SimpleJson.JsonObject tmpObj = buildingArray[i] as SimpleJson.JsonObject;
			switch ((BuildingId)Convert.ToInt32(tmpObj["bid"]))
			{
				case BuildingId.Tower:
                    tmpLevel = Convert.ToInt32(tmpObj["Level"]);
                    towerValueLabel.text = LocalizationTool.GetText("defender_attack") + 
                        Convert.ToInt32(DataManager.GetBuildingLevelDatas(Convert.ToInt32(BuildingId.Tower)).dict[tmpLevel].EffectValue* 100f).ToString() + "%";
					break;
				case BuildingId.Wall:
					tmpLevel = Convert.ToInt32(tmpObj["Level"]);
					wallValueLabel.text = LocalizationTool.GetText("defender_defence") + 
                        Convert.ToInt32(DataManager.GetBuildingLevelDatas(Convert.ToInt32(BuildingId.Wall)).dict[tmpLevel].EffectValue * 100f).ToString() + "%";
					break;
			}
		}
		
		SetPageFadeIn();
		InvadeButtonLabelFadeIn();
		magnifierTween.PlayReverse();
	}
	
	/// <summary>
	/// Adds real frame time since the search started; past 5 seconds without SearchEnd it stops the
	/// button animation, unhooks itself and unlocks the buttons.
	/// </summary>
	void CheckDelayTime(){
		delayTime += RealTime.deltaTime;
		if(delayTime>5.0f){
			searchButtonAnimation.Stop();
			UpdateFunc -= CheckDelayTime;
			isInvadeButtonValid = true;
		}
	}
	
	/// <summary>
	/// Builds a temporary Vassal from the reply's tax data to read the current and maximum tax; 300
	/// of 1200 sets the slider to 0.25 and the label to 300/1200.
	/// </summary>
	void RefreshVassalSlider(long taxStartTime, int vassalTaxLevel, ResourceId resourceId){
		Vassal vassal = new Vassal();
		vassal.taxStartTime = taxStartTime;
		vassal.taxLevel = vassalTaxLevel;
		vassal.vassalResourceId = resourceId;
		int currTaxCount = vassal.CurrentTaxCount;
		int max = vassal.MaxResourceCount;
		taxSlider.value = (float)(Convert.ToSingle(currTaxCount) / max);
		taxSliderValueLabel.text = currTaxCount.ToString() + "/" + max.ToString();
	}
	#endregion

	#region state machine

	/// <summary>
	/// Seconds since the last search started, advanced by CheckDelayTime and read by SearchEnd.
	/// </summary>
	float delayTime;
	/// <summary>
	/// Per-frame hook run by Update; it holds CheckDelayTime while a search waits.
	/// </summary>
	Action UpdateFunc;
	
	/// <summary>
	/// Search cooldown flag: false from a search click until TimeCountDown has counted past 3
	/// seconds.
	/// </summary>
	bool cdEnd = true;
	
	float timer;
	
	/// <summary>
	/// While the cooldown runs it adds Time.deltaTime and ends it once timer exceeds CDTime,
	/// resetting timer to 0; returns whether the cooldown is over. Being scaled time, a time scale
	/// of 0 pauses it, unlike CheckDelayTime.
	/// </summary>
	public bool TimeCountDown(float CDTime)
	{
		if(cdEnd == false)
		{
			timer += Time.deltaTime;
			if(timer > CDTime)
			{
				cdEnd = true;
				timer = 0;
			}
		}
		
		return cdEnd;
	}
	#endregion
}
