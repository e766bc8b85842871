/*
 * Runs the main screen of the NGUI interface: the home buttons that switch pages, the pull-down
 * storehouse resource grid, the scrolling server broadcast bar, and several sprite fly-to
 * animations. Start registers the instance with UISystem. Init must run once game data is loaded;
 * it builds the resource grid, wires the city-level, building, hero-gain and page-queue events,
 * and greys locked buttons. Update only advances the broadcast queue, which AddNewBroadcast fills
 * from server JSON and BroadcastText renders into the label. SetPageVisible can defer showing the
 * page until every UI is initialised, then opens whichever page the current tutorial step expects,
 * while a city level change rebuilds the static resource maps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;

using GOLib.Tool;
using SLGSanGuo.DataClass;

public class MainUI : BaseUI 
{
	/// <summary>
	/// Grid layout in NGUI local units: columns sit 220 apart and rows 35 apart, with a 17 vertical
	/// offset. RESOURCE_BG_EXPAND_OFFSET is subtracted from the background height;
	/// CreateResourceItems shows worked numbers.
	/// </summary>
	public const int RESOURCE_POS_SPACING_X 	 = 220;
	public const int RESOURCE_POS_SPACING_Y 	 = 35;
	public const int RESOURCE_POS_OFFSET_Y 	 	 = 17;
	public const int RESOURCE_BG_EXPAND_OFFSET 	 = 6;
	/// <summary>
	/// Compared against the absolute vertical drag distance in DragResourcePanelEnd.
	/// </summary>
	public const float RESOURCE_AUTO_EXPAND_THRESHOLD = 0;
	public const float SCENE_MOVE_SPEED = -7;
	/// <summary>
	/// Scroll speed of the broadcast label in local units per second. Update multiplies it by
	/// RealTime.deltaTime, so the scroll runs on unscaled time.
	/// </summary>
	public const float BROADCAST_MOVE_SPEED = 84;
	/// <summary>
	/// NGUI colour-markup templates used as format strings by ColorStr: {0} receives the text and
	/// [-] closes the colour.
	/// </summary>
	public static string Nick_Color = "[00FF00]{0}[-]";
	public static string S_Hero_Color = "[E66E19]{0}[-]";
	public static string A_Hero_Color = "[E600FF]{0}[-]";
	public static string Common_Color = "[FF0000]{0}[-]";
	
	/// <summary>
	/// Loaded lazily by the first CreateResourceItems call and reused by every later rebuild.
	/// </summary>
	private GameObject resItemPrefab;	// Load from resource
	public UIShake cityButtonShake;
	public UIShake buildingButtonShake;
	public UIShake heroButtonShake;
	public UIShake armyButtonShake;
	/// <summary>
	/// Index i here is the index checked against TutorialManager.GetUnlockHomeButtonIndex and the
	/// index that UnlockHomeButton receives.
	/// </summary>
	public GameObject[] homeButtons;
	public GameObject[] homeButtonChoosed;
	/// <summary>
	/// Highlight sprites indexed like homeButtonUIArray; HomeButtonUIShow activates only the sprite
	/// at the entering page's index.
	/// </summary>
	public UISprite[] homeButtonBGSpr;
	public GameObject topBar;
	/// <summary>
	/// Toggle state read by ExpandResourceItems. It starts true, and ExpandResourceItemsAuto passes
	/// it back in so that each call flips it.
	/// </summary>
	private bool resNeedExpand = true;
	public GameObject expand;
	public UISprite resourceBG;
	public UISprite arrowSprite;
	public UIScrollView clouds;
	public UIScrollView farHills;
	public UIScrollView nearHills;
	public UIScrollView plants;
	public UIScrollView land;
	/// <summary>
	/// Inactive fly-in sprites kept for reuse. PlayResourceFlyInAnimation takes from the end of the
	/// list and FlyInResFinish appends back.
	/// </summary>
	public List<UISprite> flyInResPool;				// A pool for recycle
	public GameObject flyInResContainer;
	/// <summary>
	/// Fly-in targets chosen by flyToPosIndex; each target's localPosition is used directly as the
	/// tween destination for a sprite parented under flyInResContainer.
	/// </summary>
	public Transform[] flyToPosArray;
	public IconSliderItem buildingSliderItem;
	public GameObject disableButtonObject;
	public GameObject sceneObject;
	public UISprite resourceToStoreHouseSprite;
	public UISprite resourceToWorkshopSprite;
	public UISprite propToWorkshopSprite;
	public UISprite heroSoulToWorkshopSprite;
	public UITexture heroToHeroButtonTexture;
	public UISprite heroToHeroButtonSprite;
	public UISprite taskToTaskButtonSprite;
	public Transform heroButtonTransform;
	public Transform workshopButtonTransform;
	
	private List<UISprite> recycledFlyInRes;	// A list for recycle
	private GameObject flyInResPrefab;
	/// <summary>
	/// Set by SetResidentResource after it swaps items out of grid order. ResetResourceItemsPos
	/// repositions items only while this is true.
	/// </summary>
	private bool resItemPosNeedReset = false;
	private Vector3 mousePosition;
	private float expandPosYDragStart;			// Expand Panle Pos Y in the start of drag
	/// <summary>
	/// Vertical limits of the expand panel, computed in CreateResourceItems. DragResourcePanel
	/// clamps to them, and every open, close and snap tween targets one of them.
	/// </summary>
	private float expandPosYMax;
	private float expandPosYMin;
	/// <summary>
	/// The most recently launched fly-in sprite; FlyInResFinish fires resourceFlyFinishCallback
	/// only when this sprite's tween ends.
	/// </summary>
	private UISprite lastFlyResource;
	private Action resourceFlyFinishCallback;
	/// <summary>
	/// Exposed through SceneAnimSpeedFactor; each home-button handler that opens a page resets it
	/// to 1.
	/// </summary>
	private float sceneAnimSpeedFactor = 1;
	/// <summary>
	/// Pages tied to home buttons, filled in Init; HomeButtonUIShow maps its index order onto
	/// homeButtonBGSpr.
	/// </summary>
	private BaseUI[] homeButtonUIArray;
	public float SceneAnimSpeedFactor
	{
		get
		{
			return sceneAnimSpeedFactor;
		}
		set
		{
			sceneAnimSpeedFactor = value;
		}
	}
	// Index Of ResourceItem -> ResourceId
	public static Dictionary<int, ResourceId> resourcePosOrder = new Dictionary<int, ResourceId>();
	/// <summary>
	/// Holds the storehouse item of each unlocked resource and is static like resourcePosOrder.
	/// CreateResourceItems destroys and re-adds every entry, and ResourceFlyToStoreHouse only
	/// animates resources found here.
	/// </summary>
	public static Dictionary<ResourceId, StoreHouseResourceItem> resourceItems 
					= new Dictionary<ResourceId, StoreHouseResourceItem>();
	
	private GameObject broadcastBar;
	private UILabel broadcastLabel;
	/// <summary>
	/// Static queue of pending broadcasts. The head entry is the one counting down its delay or
	/// scrolling, and it is removed once it has scrolled past the left limit.
	/// </summary>
	private static List<BroadcastMsg> broadcastMsg = new List<BroadcastMsg>();
	/// <summary>
	/// Position of the current message in broadcastMsg; it is reset to 0 whenever the queue runs
	/// out.
	/// </summary>
	private static int broadcastIndex = 0;
	private Vector3 broadcastPos = new Vector3();
	/// <summary>
	/// True while no message is scrolling, and Update then counts down the head message's delay. It
	/// is false while the label moves.
	/// </summary>
	private bool broadcastReady = true;
    /// <summary>
    /// mVisible, mPopStackCount and mChangeVisibleCount hold the arguments SetPageVisible received
    /// before the UIs were initialised; OpenCurrentTutorialPageDelay replays them.
    /// </summary>
    private bool mVisible;
    private int mPopStackCount;
    private int mChangeVisibleCount;
    
	/// <summary>
	/// Registers this instance as UISystem.Instance.mainUI, keeps the page hidden until
	/// SetPageVisible runs, caches the shared broadcast bar and label and hides the bar, and
	/// removes the input blocker through EnableButtons(true).
	/// </summary>
	void Start()
	{
		UISystem.Instance.mainUI = this;
		pageGameObject.SetActive(false);
		
		broadcastBar = UISystem.Instance.broadcastBar;
		broadcastLabel = UISystem.Instance.broadcastLabel;
		broadcastBar.SetActive(false);
		EnableButtons(true);
	}
	
	/// <summary>
	/// Reads City.CityLevel and iterates GameSystem.Buildings and Heros, so game data must be
	/// loaded first. The building and hero handlers are anonymous lambdas that cannot be removed,
	/// so each call adds another set. Every building level change and hero gain re-evaluates which
	/// home button shakes.
	/// </summary>
	public void Init()
	{
		iOSInterfaces.CallGameFullyLoaded();
		CreateResourceItems(UnlockResCount());
		// resNeedExpand starts true, so passing false matches no branch and the panel stays at the
		// expandPosYMax position CreateResourceItems just set.
		ExpandResourceItems(false);
		CheckHomeButtonShake();
		City.Instance.Event_LevelChanged += CityLevelChanged;
		
		foreach (Building building in GameSystem.Buildings.Values)
		{
			building.Event_LevelChanged += (item=>
			{
				CheckHomeButtonShake();
			});
		}
		foreach (Hero hero in GameSystem.Heros.Values)
		{
			hero.Event_Gain += (item=>
			{
				CheckHomeButtonShake();
			});
		}
		flyInResPrefab = Resources.Load("Prefab/FlyInResource") as GameObject;
		// The order here is the index HomeButtonUIShow uses in homeButtonBGSpr: city 0, hero 1,
		// building 2, population 3, workshop 4, army group 5.
		homeButtonUIArray = new BaseUI[]
		{
			UISystem.Instance.cityUI, 
			UISystem.Instance.heroUI, 
			UISystem.Instance.buildingUI, 
			UISystem.Instance.populationUI,
			UISystem.Instance.workshopUI,
			UISystem.Instance.armyGroupUI
		};
		foreach (var homeButtonUI in homeButtonUIArray)
		{
			// Whenever one of these pages enters the UI queue, its home button background is
			// highlighted and the others are hidden.
			homeButtonUI.Event_EnterQueue += HomeButtonUIShow;
		}
		CheckHomeButtonUnlock();
		
		// Leaving the city page hides the blocker object again, so the home buttons respond.
		UISystem.Instance.cityUI.Event_QuitQueue += 
			(BaseUI a) => 
			{ 
				EnableButtonsAfterCityPagePoped();
			};
	}
	
	/// <summary>
	/// Maps city level to the number of storehouse slots. Levels 0 and 1 give 6, level 2 gives 9,
	/// levels 3 to 5 give 12, levels 6 to 8 give 15, and levels 9 and 10 give 18. Any other value,
	/// negatives included, gives 21.
	/// </summary>
	private int UnlockResCount()
	{
		int unlockQty = 0;
		switch (City.CityLevel)
		{
			case 0:		// No City
			case 1:
				unlockQty = 6;
				break;
			case 2:
				unlockQty = 9;
				break;
			case 3:
			case 4:
			case 5:
				unlockQty = 12;
				break;
			case 6:
			case 7:
			case 8:
				unlockQty = 15;
				break;
			case 9:
			case 10:
				unlockQty = 18;
				break;
			default:
				unlockQty = 21;
				break;
		}
		return unlockQty;
	}
	
	// Show homeButton according to UI
	private void HomeButtonUIShow(BaseUI baseUI)
	{
		// IndexOf returns -1 for a page not in homeButtonUIArray, and then every background sprite
		// is deactivated.
		int FormId = Array.IndexOf<BaseUI>(homeButtonUIArray, baseUI);
		for (int i = 0; i < homeButtonBGSpr.Length; i++)
		{
			if (i == FormId)
			{
				homeButtonBGSpr[i].gameObject.SetActive(true);
			}
			else
			{
				homeButtonBGSpr[i].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Each frame handles at most the head broadcast. While broadcastReady, the frame counts the
	/// head's delay down and shows the message once the delay is zero or less; otherwise it scrolls
	/// the label left. Example: a 500-wide label starts at x 360 and is dropped once x + 500 &lt;
	/// -380, which is after about 1240 units, roughly 14.8 seconds at 84 units per second.
	/// </summary>
	public void Update()
	{
		float moveOffset = BROADCAST_MOVE_SPEED * RealTime.deltaTime;
        if (broadcastIndex < broadcastMsg.Count)
        {
            if (broadcastReady)
			{
				if (broadcastMsg[broadcastIndex].delay <= 0)
				{
					NewMessageShow();
					broadcastReady = false;
				}
				else
				{
					// The delay counts down with scaled Time.deltaTime while the scroll uses
					// RealTime. With a time scale of 0, queued messages therefore wait, but the
					// one already moving keeps going.
					broadcastMsg[broadcastIndex].delay -= Time.deltaTime;
				}
            }
            else
            {
				broadcastPos = broadcastLabel.transform.localPosition;
		        broadcastPos.x -= moveOffset;
		        broadcastLabel.transform.localPosition = broadcastPos;
		        if (broadcastPos.x + broadcastLabel.width < -380)
		        {
		            // Removing the shown entry moves the next message into broadcastIndex, and
		            // broadcastReady makes the next frame start that message's delay countdown.
		            broadcastMsg.RemoveAt(broadcastIndex);
		            broadcastReady = true;
		            broadcastBar.SetActive(false);

		            // Once the queue is exhausted, the index and list are reset so that a later
		            // AddNewBroadcast starts from an empty queue at index 0.
		            if (broadcastIndex >= broadcastMsg.Count)
		            {
		                broadcastIndex = 0;
		                broadcastMsg.Clear();
                    }
		            
		        }
            }
        }
	}
	
	/// <summary>
	/// Builds a message from the nick, type, value1 and value2 keys, with type and value2 read
	/// through Convert.ToInt32. Recruit messages wait 5 seconds and conquer messages 30 before
	/// showing. Every other type keeps the delay BroadcastMsg starts with.
	/// </summary>
	public void AddNewBroadcast(JsonObject data)
	{
		BroadcastMsg msgData = new BroadcastMsg();
		msgData.nick = data["nick"].ToString();
        msgData.type = Convert.ToInt32(data["type"]);
        if (msgData.type == Constant.SERVER_BROADCAST_RECRUIT_HERO)
        {
            msgData.delay = 5f;
        }
        else if (msgData.type == Constant.SERVER_BROADCAST_CONQUER)
        {
            msgData.delay = 30f;
        }
        msgData.value1 = data["value1"].ToString();
        msgData.value2 = Convert.ToInt32(data["value2"]);
        // A system message goes to position 1, right behind the head entry that is pending or
        // scrolling. It therefore jumps ahead of older queued messages without interrupting the
        // current one. On an empty queue it becomes the head.
        if (msgData.type == Constant.SERVER_BROADCAST_SYSTEM)
        {
            if (broadcastMsg.Count <= 0)
            {
                broadcastMsg.Add(msgData);
            }
            else
            {
                broadcastMsg.Insert(1, msgData);
            }
        }
        else
        {
            broadcastMsg.Add(msgData);
        }
	}
	
	/// <summary>
	/// Fills the label from the head message, shows the bar, and places the label at x 360, the
	/// point that Update scrolls left from.
	/// </summary>
	public void NewMessageShow()
	{
		BroadcastText(broadcastMsg[broadcastIndex]);
		broadcastBar.SetActive(true);
		broadcastPos = broadcastLabel.transform.localPosition;
		broadcastPos.x = 360;
		broadcastLabel.transform.localPosition = broadcastPos;
	}
    
	/// <summary>
	/// color is used as the format string, so ColorStr("abc", Nick_Color) returns "[00FF00]abc[-]".
	/// </summary>
	public string ColorStr(string str, string color)
	{
        return string.Format(color, str);
	}
	
	/// <summary>
	/// Each case fetches a localised template whose key ends in a variant chosen by
	/// RandomTool.IntRange(1, 2). It fills {0} with the coloured nick and later slots with coloured
	/// details, while system messages show value1 alone. value1 holds an id for the NPC-city, city,
	/// building and hero cases and plain text for the conquer, system and family cases. A type not
	/// listed leaves the label's previous text in place.
	/// </summary>
	public void BroadcastText(BroadcastMsg msg)
	{
		string nick = ColorStr(msg.nick, Nick_Color);
		string txt = string.Empty;
        switch (msg.type)
        {
            case Constant.SERVER_BROADCAST_NEW_PLAYER:
                // value1 is an NPC city id. The template receives the city's state name and the
                // city's own name, both looked up through localisation keys built from numbers.
                int npcCityId = Convert.ToInt32(msg.value1);
                NPCCityData npcCity = DataManager.GetNPCCityData(npcCityId);
				txt = LocalizationTool.GetText("broadcast_new_player_" + RandomTool.IntRange(1, 2));
				broadcastLabel.text = string.Format(txt, 
													nick, 
													ColorStr(LocalizationTool.GetText(string.Format("state_{0}", npcCity.State)), Common_Color), 
													ColorStr(LocalizationTool.GetText(string.Format("npc_city_name_{0}", npcCityId)), Common_Color));
                break;
                
            case Constant.SERVER_BROADCAST_CITY_UPGRADE:
				txt = LocalizationTool.GetText("broadcast_city_upgrade_" + RandomTool.IntRange(1, 2));
				broadcastLabel.text = string.Format(txt,
													nick, 
													ColorStr(City.GetCityLevelNameText(Convert.ToInt32(msg.value1)), Common_Color));
                break;
            case Constant.SERVER_BROADCAST_BUILDING_UPGRADE:
				txt = LocalizationTool.GetText("broadcast_building_upgrade_" + RandomTool.IntRange(1, 2));
				// value1 is cast to BuildingId to find the building name, and value2 is printed as
				// a plain coloured number.
				broadcastLabel.text = string.Format(txt,
													nick, 
													ColorStr(GameSystem.Buildings[(BuildingId)Convert.ToInt32(msg.value1)].NameText, Common_Color),
													ColorStr(string.Format("{0}",msg.value2), Common_Color));
                break;
            case Constant.SERVER_BROADCAST_RECRUIT_HERO:
				HeroId heroId = (HeroId)Convert.ToInt32(msg.value1);
				string heroName;
				// Quality 4 heroes get S_Hero_Color and every other quality gets A_Hero_Color.
				if (GameSystem.Heros[heroId].HeroData.Quality == 4)
				{
					heroName = ColorStr(GameSystem.Heros[heroId].NameText, S_Hero_Color);
				}
				else
				{
					heroName = ColorStr(GameSystem.Heros[heroId].NameText, A_Hero_Color);
				}
				txt = LocalizationTool.GetText("broadcast_get_hero" + RandomTool.IntRange(1, 2));
				broadcastLabel.text = string.Format(txt, nick, heroName);
                break;
            case Constant.SERVER_BROADCAST_CLEAR_FOG:
				txt = LocalizationTool.GetText("broadcast_clear" + RandomTool.IntRange(1, 2));;
				broadcastLabel.text = string.Format(txt, nick);
                break;
            case Constant.SERVER_BROADCAST_CONQUER:
				txt = LocalizationTool.GetText("broadcast_subsidiary_territory" + RandomTool.IntRange(1, 2));
                broadcastLabel.text = string.Format(txt, nick, ColorStr(msg.value1, Common_Color));
                break;
			case Constant.SERVER_BROADCAST_SYSTEM:
				broadcastLabel.text = ColorStr(msg.value1, Common_Color);
                break;
            case Constant.SERVER_BROADCAST_HERO_UP:
				txt = LocalizationTool.GetText("broadcast_hero_level_up" + RandomTool.IntRange(1, 2));
                broadcastLabel.text = string.Format(txt,
													nick,
													ColorStr(GameSystem.Heros[(HeroId)Convert.ToInt32(msg.value1)].NameText, Common_Color),
													ColorStr(string.Format("{0}",msg.value2), Common_Color));
                break;
            case Constant.SERVER_BROADCAST_FAMILY:
				txt = LocalizationTool.GetText("broadcast_family" + RandomTool.IntRange(1, 2));
				broadcastLabel.text = string.Format(txt,
													nick, 
													ColorStr(msg.value1, Common_Color));
				break;
        }
	}

	/// <summary>
	/// When UISystem reports that all UIs are initialised, the base call runs at once. Before that,
	/// the arguments are stored and a coroutine waits for initialisation, replays
	/// base.SetPageVisible with them, and then opens the page the tutorial step needs.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		if (UISystem.Instance.AllUIInited)
		{
		    
			base.SetPageVisible(visible, popStackCount, changeVisibleCount);
			OpenCurrentTutorialPageDelay();
		} else {
		    mVisible = visible;
            mPopStackCount = popStackCount;
            mChangeVisibleCount = changeVisibleCount;
            
		    CoroutineTool.DoCoroutine(OpenCurrentTutorialPageDelay(), null);
		}
	}
	
	/// <summary>
	/// Yields one frame at a time until all UIs are initialised, then shows this page with the
	/// saved arguments. Building steps centre the building page on Field, Mill, WoodField or
	/// RockField. Army steps rebuild the army group, army info and hero-choosing chain step by
	/// step. Steps strictly between GotoHeroDetail and GotoWorkshop open a gained hero's detail,
	/// and every unmatched step goes to the city page.
	/// </summary>
	private IEnumerator OpenCurrentTutorialPageDelay()
	{
		while (UISystem.Instance.AllUIInited == false)
		{
			yield return 0;
		}
		base.SetPageVisible(mVisible, mPopStackCount, mChangeVisibleCount);
		if (TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildFarm 
			|| TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildFarm)
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.Field]);
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildMill 
			|| TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildMill)
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.Mill]);
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildWoodField 
			|| TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildWoodField)
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.WoodField]);
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_StartBuildRockField 
			|| TutorialManager.CurrentIndex == TutorialManager.Index_SpeedUpBuildRockField)
		{
			UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.RockField]);
		
		}
		else if (TutorialManager.CurrentIndex >= TutorialManager.Index_DispatchFarmer 
			&& TutorialManager.CurrentIndex <= TutorialManager.Index_IntroStoreHouse)
		{
			// Inclusive range from Index_DispatchFarmer to Index_IntroStoreHouse. It is checked
			// only after the building equality tests above have failed.
			UISystem.Instance.populationUI.SetPageVisible(true, 0, 0);
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_ProduceBrick)
		{
			UISystem.Instance.workshopUI.SetPageVisible(true, 0, 0);
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoZhuanJia ||
				 TutorialManager.CurrentIndex == TutorialManager.Index_EnterAttackRobber)
		{
			UISystem.Instance.armyGroupUI.ShowPage(true);
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterChooseHero ||
				TutorialManager.CurrentIndex == TutorialManager.Index_AddZhuanJia)
		{
			UISystem.Instance.armyGroupUI.ShowPage(true);
			UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(GameSystem.Soldiers[SoldierId.ZhuanJia].InvadeSoldierStorage.ArmyGroupItem, 1);
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_ChooseHero)
		{
			UISystem.Instance.armyGroupUI.ShowPage(true);
			UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(GameSystem.Soldiers[SoldierId.ZhuanJia].InvadeSoldierStorage.ArmyGroupItem, 1);
			UISystem.Instance.heroChoosingUI.EnterMeWithStorage(GameSystem.Soldiers[SoldierId.ZhuanJia].InvadeSoldierStorage);
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_AttackRobber)
		{
			UISystem.Instance.armyGroupUI.ShowPage(true);
			UISystem.Instance.armyGroupUI.ButtonAttackRobberOnClick();
		}
		else if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail)
		{
			UISystem.Instance.heroUI.SetPageVisible(true, 0, 0);
		}
		else if (TutorialManager.Index_GotoHeroDetail < TutorialManager.CurrentIndex 
				&& TutorialManager.CurrentIndex < TutorialManager.Index_GotoWorkshop)
		{
			UISystem.Instance.heroUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.heroDetailUI.SetPageVisible(true, 0, 0);
			// Uses the first hero with Gained set in GameSystem.Heros enumeration order. If no
			// hero is gained, the detail page stays open without new content.
			foreach (Hero hero in GameSystem.Heros.Values)
			{
				if (hero.Gained)
				{
					UISystem.Instance.heroDetailUI.SetContent(
						new List<Hero>{hero},
						hero);
					break;
				}
			}
		}
		else
		{
			ButtonCityOnClick();
		}
		// The flag is cleared before CheckTutorial runs, so this check happens only on the first
		// entry.
		if (GameSystem.IsFistTimeEnterGame)
		{
			GameSystem.IsFistTimeEnterGame = false;
			TutorialManager.CheckTutorial();
		}
		// Waits one more frame after the target page opens before hiding initialUI.
		yield return 0;
		UISystem.Instance.initialUI.SetPageVisible(false, 0, 0);
		if (TutorialManager.TutorialFinish)
		{
			// Only after the tutorial is finished: shows a welcome text picked by
			// RandomTool.IntRange(1, Constant.LOC_WELCOME_MAX_NUMBER) and plays an NPC sound.
			int index = RandomTool.IntRange(1, Constant.LOC_WELCOME_MAX_NUMBER);
			string welcomeString = LocalizationTool.GetText(string.Format("welcome_content_{0}", index));
			UISystem.ShowDialog(welcomeString);
			SoundSystem.Instance.PlayNPCSound(npcClipName.sound_npc_xiaochan_10);
		}
	}
	
	// Create resourceItem according to playerLevel
	private void CreateResourceItems(int unlockCount)
	{
		// Collects resources whose StoreHouseIndex is nonzero and no greater than unlockCount,
		// then destroys the previous items after detaching their events and creates one item per
		// slot under expand. Indices must be unique, because Dictionary.Add throws on a duplicate
		// key. They must also run from 1 with no gaps, because the loop below looks up every index
		// from 1 to Count.
		resourcePosOrder.Clear();
		if (resItemPrefab == null)
		{
			resItemPrefab = Resources.Load("Prefab/StoreHouseResourceItem") as GameObject;
		}
		foreach (ResourceData data in GameSystem.resourceDatas.list)
		{
			if (data.StoreHouseIndex != 0 && data.StoreHouseIndex <= unlockCount)
				resourcePosOrder.Add(data.StoreHouseIndex, (ResourceId)data.ID);
		}
		
		foreach (StoreHouseResourceItem item in resourceItems.Values)
		{
			item.RemoveEvent();
			Destroy(item.gameObject);
		}
		resourceItems.Clear();
		
		// curRow is Count / 3 + 1. Twelve items give 5 and a background height of 5 * 35 - 6 + 80
		// = 249; six items give 3 and a height of 179.
		int curRow = resourcePosOrder.Count / 3 + 1;
		resourceBG.height = curRow * RESOURCE_POS_SPACING_Y - RESOURCE_BG_EXPAND_OFFSET + 80;
		for (int i = 1; i <= resourcePosOrder.Count; i++)
		{
			// Three columns at x -220, 0 and 220, with y rising by 35 for each later row of three
			// and shifted down by (row - 1) * 35. With row 5, index 1 lands at (-220, -123) and
			// index 5 at (0, -88).
			GOLib.ExtendType.Point pos = ComputeResourceItemPos(i, curRow);
			GameObject resItem = NGUITools.AddChild(expand, resItemPrefab);
			resItem.transform.localPosition = new Vector3(pos.x, pos.y, resItem.transform.localPosition.z);
			StoreHouseResourceItem resItemScript = resItem.GetComponent<StoreHouseResourceItem>();
			resItemScript.Resource = GameSystem.Resources[resourcePosOrder[i]];
			// A click opens the resource description dialog only after the tutorial has finished.
			EventDelegate.Add(resItemScript.eventTrigger.onClick,
							  () => 
							  {
								  if (TutorialManager.TutorialFinish == false)
								  {
									return;
								  }
								  UISystem.ShowResourceDescDialog(resItemScript.Resource);
							  });
			resourceItems.Add(resourcePosOrder[i], resItemScript);
		}
		
		// expandPosYMax = 646 + (curRow - 2) * 35 - 5, so 5 rows give 746 and 3 rows give 676.
		// Each rebuild places the panel at that maximum.
		expandPosYMin  = 646f;
		expandPosYMax = 646 + (curRow - 2) * RESOURCE_POS_SPACING_Y - 5;
		
		Vector3 expandLocalPos = expand.transform.localPosition;
		expandLocalPos.y = expandPosYMax;
		expand.transform.localPosition = expandLocalPos;
	}
	
	// index of ResourceItem start from 1
	private GOLib.ExtendType.Point ComputeResourceItemPos(int index, int row)
	{
		// Left to Right, Up to Down
		return new GOLib.ExtendType.Point
		{
			x = -RESOURCE_POS_SPACING_X + (index - 1) % 3 * RESOURCE_POS_SPACING_X,
			y = (index - 1) / 3 * RESOURCE_POS_SPACING_Y - (row - 1) * RESOURCE_POS_SPACING_Y + RESOURCE_POS_OFFSET_Y
		};
	}
	
	/// <summary>
	/// Puts every item back into its grid slot, using the same curRow formula as
	/// CreateResourceItems. It does this only while resItemPosNeedReset is set, then clears the
	/// flag.
	/// </summary>
	public void ResetResourceItemsPos()
	{
		// Reset Res Item Pos
		if (resItemPosNeedReset)
		{
			int curRow = resourcePosOrder.Count  / 3 + 1;
			for (int i = 1; i <= resourcePosOrder.Count; i++)
			{
				GOLib.ExtendType.Point pos = ComputeResourceItemPos(i, curRow);
				GameObject resItem = resourceItems[resourcePosOrder[i]].gameObject;
				resItem.transform.localPosition = new Vector3(pos.x, pos.y, resItem.transform.localPosition.z);
			}
			resItemPosNeedReset = false;
		}
	}
	
	/// <summary>
	/// Acts only when isOpen equals resNeedExpand. true with the flag true tweens to expandPosYMin
	/// and clears the flag. false with the flag false tweens to expandPosYMax and sets the flag.
	/// Any other combination does nothing.
	/// </summary>
	public void ExpandResourceItems(bool isOpen)
	{
		if (isOpen)
		{
			if (isOpen == resNeedExpand)
			{
				CloseExpand();
                resNeedExpand = false;
			}
		}
		else
		{
			if (isOpen == resNeedExpand)
			{
				OpenExpand();
                resNeedExpand = true;
			}
		}
	}
	
	/// <summary>
	/// Passing the current flag always matches one branch, so each call toggles the panel between
	/// its two positions.
	/// </summary>
	public void ExpandResourceItemsAuto()
	{
		ExpandResourceItems(resNeedExpand);
	}
	
	/// <summary>
	/// Tweens expand to expandPosYMax over 0.15 seconds and sets the arrow to its unflipped state.
	/// </summary>
	private void OpenExpand()
	{
        TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMax, expand.transform.localPosition.z));
        UpdateArrow(false);
    }
	
	/// <summary>
	/// Tweens expand to expandPosYMin over 0.15 seconds and flips the arrow.
	/// </summary>
	private void CloseExpand()
	{
        TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMin, expand.transform.localPosition.z));
        UpdateArrow(true);
    }
	
	/// <summary>
	/// When up is true the arrow is mirrored vertically with a -1 y scale and moved to y -12;
	/// otherwise it has normal scale at y 12.
	/// </summary>
	private void UpdateArrow(bool up)
	{
		if (up)
		{
			arrowSprite.transform.localScale = new Vector3(1, -1, 1);
			arrowSprite.transform.localPosition = new Vector3(0, -12, 0);
		}
		else
		{
			arrowSprite.transform.localScale = new Vector3(1, 1, 1);
			arrowSprite.transform.localPosition = new Vector3(0, 12, 0);
		}
	}
	
	public void ButtonExpandOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		ExpandResourceItemsAuto();
	}
	
	/// <summary>
	/// Moves the shared broadcast bar to local y 420 and keeps its x and z.
	/// </summary>
	public void SetBroadcastBarPos(bool high = true)
	{
		Vector3 broadcastPos = UISystem.Instance.broadcastBar.transform.localPosition;
		broadcastPos.y = 420;
		UISystem.Instance.broadcastBar.transform.localPosition = broadcastPos;
	}
	
	/// <summary>
	/// Acts only when the building page is not already current and UISystem.PopPageStopAt(this)
	/// succeeds. Music is pre-battle before tutorial step GotoBuildingAgain and main from then on.
	/// At GotoBuilding or GotoBuildingAgain the page centres on Field or Mill and the tutorial
	/// advances.
	/// </summary>
	public void ButtonBuildingOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos();

		if (UISystem.CurrentPage != UISystem.Instance.buildingUI && UISystem.PopPageStopAt(this))
		{
			UISystem.Instance.buildingUI.SetPageVisible(true);
			sceneAnimSpeedFactor = 1;

			// Short-circuit: CenterOnFirstBuildableBuilding runs only when nothing is under
			// construction to centre on.
			if (UISystem.Instance.buildingUI.CenterOnConstructionBuilding() == false 
			    && UISystem.Instance.buildingUI.CenterOnFirstBuildableBuilding() == false)
			{
			}
			if (TutorialManager.CurrentIndex < TutorialManager.Index_GotoBuildingAgain)
			{
				SoundSystem.Instance.PlayBgmPrebattle(false);
			}
			else
			{
				SoundSystem.Instance.PlayBgmMain();
			}
			if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoBuilding)
			{
				UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.Field]);
				TutorialManager.NextStep();
			}
			else if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoBuildingAgain)
			{
				UISystem.Instance.buildingUI.CenterOnBuildingItem(GameSystem.Buildings[BuildingId.Mill]);
				TutorialManager.NextStep();
			}
		}
	}
	
	/// <summary>
	/// Follows the same pattern as the building button: pop back to this page, show population,
	/// reset the scene speed factor, play the main music, and advance the tutorial at
	/// GotoPopulation.
	/// </summary>
	public void ButtonPopulationOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos();

		if (UISystem.CurrentPage != UISystem.Instance.populationUI && UISystem.PopPageStopAt(this))
		{
			UISystem.Instance.populationUI.SetPageVisible(true);
			sceneAnimSpeedFactor = 1;
			SoundSystem.Instance.PlayBgmMain();
			if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoPopulation)
			{
				TutorialManager.NextStep();
			}
		}
	}
	
	/// <summary>
	/// Whenever the city page is not current, this closes every dialog and the world chat, even if
	/// PopPageStopAt then refuses. At GotoMyCity or GotoMyCityAgain the tutorial advances before
	/// the music choice, so the GotoBuildingAgain comparison sees the updated step.
	/// </summary>
	public void ButtonCityOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos(false);

		if (UISystem.CurrentPage != UISystem.Instance.cityUI)
		{
			UISystem.CloseDialog();
			UISystem.CloseSaveDialog();
			UISystem.CloseRewardDialog();
			UISystem.CloseSaveDialog5Btn();
			UISystem.Instance.heroDescDialog.CloseOnClick();
			UISystem.Instance.worldChatUI.ButtonCloseOnClick();
			if (UISystem.PopPageStopAt(this))
			{
				UISystem.Instance.cityUI.SetPageVisible(true);
				sceneAnimSpeedFactor = 1;
				if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoMyCity 
					|| TutorialManager.CurrentIndex == TutorialManager.Index_GotoMyCityAgain)
				{
					TutorialManager.NextStep();
				}
				if (TutorialManager.CurrentIndex < TutorialManager.Index_GotoBuildingAgain)
				{
					SoundSystem.Instance.PlayBgmPrebattle(false);
				}
				else
				{
					SoundSystem.Instance.PlayBgmMain();
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the army group page through ShowPage and always plays the pre-battle music.
	/// </summary>
	public void ButtonArmyOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos();

		if (UISystem.CurrentPage != UISystem.Instance.armyGroupUI && UISystem.PopPageStopAt(this))
		{
			UISystem.Instance.armyGroupUI.ShowPage(true);
			sceneAnimSpeedFactor = 1;
			SoundSystem.Instance.PlayBgmPrebattle(false);
			if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoArmy)
			{
				TutorialManager.NextStep();
			}
		}
	}
	
	/// <summary>
	/// Pops back to this page, shows the workshop, plays the main music and advances the tutorial
	/// at GotoWorkshop.
	/// </summary>
	public void ButtonWorkshopOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos();

		if (UISystem.CurrentPage != UISystem.Instance.workshopUI && UISystem.PopPageStopAt(this))
		{
			UISystem.Instance.workshopUI.SetPageVisible(true);
			sceneAnimSpeedFactor = 1;
			SoundSystem.Instance.PlayBgmMain();
			if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoWorkshop)
			{
				TutorialManager.NextStep();
			}
		}
	}
	
	/// <summary>
	/// Advances the tutorial at GotoHero before showing the hero page; the other home buttons
	/// advance after showing theirs.
	/// </summary>
	public void ButtonHeroOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetBroadcastBarPos();

		if (UISystem.CurrentPage != UISystem.Instance.heroUI && UISystem.PopPageStopAt(this))
		{
			if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoHero)
			{
				TutorialManager.NextStep();
			}
			UISystem.Instance.heroUI.SetPageVisible(true);
			sceneAnimSpeedFactor = 1;
			SoundSystem.Instance.PlayBgmMain();
		}
	}

	/// <summary>
	/// Opens the market in Normal mode without popping pages or checking the current page.
	/// </summary>
	public void ButtonShopOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		UISystem.Instance.marketUI.EnterMeFromMarket(MarketType.Normal);
	}

	// Test Method: Call when(UnlockResQty == 3  && StoreHouseIndex = 2);
	public void SetResidentResource(ResourceId resourceId1, ResourceId resourceId2, ResourceId resourceId3)
	{
		// Resets the grid, then swaps each given resource's item with the item at slots 1, 2 and 3
		// in turn, and each swap sees the positions left by the previous one. All three ids and
		// slots 1 to 3 must exist. The flag is set again so that the next ResetResourceItemsPos
		// restores the grid.
		resItemPosNeedReset = true;
		ResetResourceItemsPos();
		Vector3 tempPos = resourceItems[resourceId1].gameObject.transform.localPosition;
		resourceItems[resourceId1].gameObject.transform.localPosition = resourceItems[resourcePosOrder[1]].gameObject.transform.localPosition;
		resourceItems[resourcePosOrder[1]].gameObject.transform.localPosition = tempPos;
		
		tempPos = resourceItems[resourceId2].gameObject.transform.localPosition;
		resourceItems[resourceId2].gameObject.transform.localPosition = resourceItems[resourcePosOrder[2]].gameObject.transform.localPosition;
		resourceItems[resourcePosOrder[2]].gameObject.transform.localPosition = tempPos;
		
		tempPos = resourceItems[resourceId3].gameObject.transform.localPosition;
		resourceItems[resourceId3].gameObject.transform.localPosition = resourceItems[resourcePosOrder[3]].gameObject.transform.localPosition;
		resourceItems[resourcePosOrder[3]].gameObject.transform.localPosition = tempPos;
		
		resItemPosNeedReset = true;
	}
	
	/// <summary>
	/// Shows or hides the whole top bar that holds the resource panel.
	/// </summary>
	public void ShowTopResourceList(bool show)
	{
		topBar.SetActive(show);
	}
	
	/// <summary>
	/// Records the pointer position in a 720x1280 centre-based space and the panel's starting y.
	/// DragResourcePanel and DragResourcePanelEnd both depend on these values, so this must run
	/// first.
	/// </summary>
	public void DragResourcePanelStart()
	{
		mousePosition = UnityTool.ConvertMousePositionToCenterBased(Input.mousePosition, 720, 1280);
		expandPosYDragStart = expand.transform.localPosition.y;
	}
	
	
	/// <summary>
	/// Snaps the panel once a drag ends. An upward move tweens to expandPosYMax, and a downward
	/// move or no move tweens to expandPosYMin, with the arrow updated to match. Example: a start y
	/// of 700 and an end y of 720 give offset 20, which snaps to the maximum.
	/// </summary>
	public void DragResourcePanelEnd()
	{	
		Vector3 pos = expand.transform.localPosition;
		float offset = pos.y - expandPosYDragStart;
		const float THRES = RESOURCE_AUTO_EXPAND_THRESHOLD;
		if (Mathf.Abs(offset) >= THRES)
		{
			if (offset > 0)
			{ 
				TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMax, expand.transform.localPosition.z));
				UpdateArrow(false);
			}
			else
			{
				TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMin, expand.transform.localPosition.z));
				UpdateArrow(true);
			}
		}
		else
		{
			if (offset > 0)
			{ 
				TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMin, expand.transform.localPosition.z));
				UpdateArrow(true);
			}
			else
			{
				TweenPosition.Begin(expand, 0.15f, new Vector3(expand.transform.localPosition.x, expandPosYMax, expand.transform.localPosition.z));
				UpdateArrow(false);
			}
		}
	}
	
	/// <summary>
	/// Moves the panel by the vertical pointer change since the last call, clamped to the range
	/// from expandPosYMin to expandPosYMax. mousePosition is updated each time so that deltas do
	/// not add up twice.
	/// </summary>
	public void DragResourcePanel()
	{
		Vector3 tempPos = UnityTool.ConvertMousePositionToCenterBased(Input.mousePosition, 720, 1280);
		Vector3 offset = tempPos - mousePosition;
		offset.x = 0;
		offset.z = 0;
		mousePosition = tempPos;
		
		Vector3 expandPos = expand.transform.localPosition + offset;
		expandPos.y = Mathf.Clamp(expandPos.y, expandPosYMin, expandPosYMax);
		expand.transform.localPosition = expandPos;
	}
	
	/// <summary>
	/// A new city level can change the unlocked slot count, so the whole grid is rebuilt.
	/// </summary>
	public void CityLevelChanged()
	{
		CheckHomeButtonShake();
		CreateResourceItems(UnlockResCount());
	}
	
	/// <summary>
	/// Stops all four shakes, then starts at most one, checking city, hero, building and army in
	/// that priority and skipping any button whose page is current. The building scan stops at the
	/// first building under construction and then reports nothing buildable. Any construction in
	/// progress therefore suppresses the building shake.
	/// </summary>
	public void CheckHomeButtonShake()
	{
		cityButtonShake.StopShake();
		buildingButtonShake.StopShake();
		heroButtonShake.StopShake();
		armyButtonShake.StopShake();
		
		// City
		if (UISystem.CurrentPage != UISystem.Instance.cityUI && City.CheckUpgrade())
		{
			cityButtonShake.StartShake();
			return;
		}
		// Hero
		bool hasHeroReward = false;
		foreach (Hero hero in GameSystem.Heros.Values)
		{
			if (hero.HasNofity)
			{
				hasHeroReward = true;
				break;
			}
		}
		if (UISystem.CurrentPage != UISystem.Instance.heroUI && hasHeroReward)
		{
			heroButtonShake.StartShake();
			return;
		}
		// Building
		bool hasBuildingCanBuildOrUpgrade = false;
		foreach (Building building in GameSystem.Buildings.Values)
		{
			if (building.BuildState == BuildState.Building)
			{
				hasBuildingCanBuildOrUpgrade = false;
				break;
			}
			
			if (building.Unlocked && building.CheckCanBuild())
			{
				hasBuildingCanBuildOrUpgrade = true;
			}
		}
		if (UISystem.CurrentPage != UISystem.Instance.buildingUI && hasBuildingCanBuildOrUpgrade )
		{
			buildingButtonShake.StartShake();
			return;
		}

		// Army
		if (UISystem.CurrentPage != UISystem.Instance.armyGroupUI 
			    && GameSystem.HasRobberAlive())
		{
			armyButtonShake.StartShake();
			return;
		}
	}
	
	/// <summary>
	/// Reuses a pooled sprite or creates one under flyInResContainer when the pool is empty, then
	/// sets its resource icon and start scale. It places the sprite at startFrom, converted from
	/// world space into the container's local space, and tweens position and scale over time
	/// seconds. The scale tween's one-shot finish passes the sprite to FlyInResFinish.
	/// </summary>
	public void PlayResourceFlyInAnimation(ResourceId resourceId, Transform startFrom, int flyToPosIndex, float time, Vector3 startScale, Vector3 endScale)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_resource_collect);
		// Pooling policy
		UISprite flyInRes = null;
		if (flyInResPool.Count > 0)
		{
			flyInRes = flyInResPool[flyInResPool.Count - 1];
			flyInResPool.RemoveAt(flyInResPool.Count - 1);
		}
		else
		{
			GameObject flyInResGame = NGUITools.AddChild(flyInResContainer, flyInResPrefab);
			flyInRes = flyInResGame.GetComponent<UISprite>();
		}
		flyInRes.gameObject.SetActive(true);
		flyInRes.spriteName = GameSystem.Resources[resourceId].SpriteNameText;
		flyInRes.MakePixelPerfect(); 
		flyInRes.transform.localScale = startScale;
		Vector3 startFromWorldPosition = startFrom.TransformPoint(Vector3.zero);
		Vector3 startFromLocalPosition = flyInResContainer.transform.InverseTransformPoint(startFromWorldPosition);
		flyInRes.transform.localPosition = startFromLocalPosition;  
		TweenPosition.Begin(flyInRes.gameObject, time, flyToPosArray[flyToPosIndex].localPosition);
		TweenScale ts = TweenScale.Begin(flyInRes.gameObject, time, endScale);
		EventDelegate.Add(ts.onFinished, FlyInResFinish, true);
		// Each call overwrites this, so when several flights overlap only the last one started
		// triggers the finish callback.
		lastFlyResource = flyInRes;
	}
	
	/// <summary>
	/// Holds a single callback: a new registration replaces the old one, and the callback is not
	/// cleared after it fires.
	/// </summary>
	public void RegisterResourceFlyFinishCallback(Action callback)
	{
		resourceFlyFinishCallback = callback;
	}
	// Animation Callback
	private void FlyInResFinish()
	{
		// Pooling policy Recycle
		UISprite currentFlyInRes = UITweener.current.GetComponent<UISprite>();
		// UITweener.current is the tweener whose onFinished is running, which is the scale tween
		// added in PlayResourceFlyInAnimation. Its sprite is returned to the pool and deactivated
		// for reuse.
		flyInResPool.Add(currentFlyInRes);
		
		UITweener.current.gameObject.SetActive(false);
		// Last one, try to invoke a callback
		if (currentFlyInRes == lastFlyResource 
			&& resourceFlyFinishCallback != null)
		{
			// Runs only when the finished sprite is lastFlyResource and a callback has been
			// registered.
			resourceFlyFinishCallback();
		}
	}
	
	/// <summary>
	/// Home button i is tinted white when i appears in the tutorial's unlocked index array and grey
	/// otherwise; i follows the order of homeButtons.
	/// </summary>
	public void CheckHomeButtonUnlock()
	{
		int[] unlockIndexArray = TutorialManager.GetUnlockHomeButtonIndex();
		int i = 0;
		foreach (var homeButton in homeButtons)
		{
			if (CollectionTool.Contains(unlockIndexArray, i))
			{
				homeButton.SetColorRecursively(Color.white);
			}
			else
			{
				homeButton.SetColorRecursively(Color.grey);
			}
			i++;
		}
	}
	
	/// <summary>
	/// Only activates the GameObject; tinting is left to CheckHomeButtonUnlock.
	/// </summary>
	public void UnlockHomeButton(int index)
	{
		homeButtons[index].SetActive(true);
	}
	
	/// <summary>
	/// flag true hides disableButtonObject and false shows it, which blocks the home buttons.
	/// </summary>
	public void EnableButtons(bool flag)
	{
		disableButtonObject.gameObject.SetActive(!flag);
	}

	private void EnableButtonsAfterCityPagePoped()
	{
		EnableButtons(true);
	}
	
	public void CloseAutoTigerMachine()
	{
		UISystem.Instance.cityUI.CloseAutoTigerMachineOnClick();
	}
	
	/// <summary>
	/// Only a resource that also has a storehouse item can fly, because the tween targets that
	/// item's icon. The shared sprite starts at fromTransform with scale 2 and eases to 0.73 while
	/// moving. Both endpoints are converted into the sprite's parent space, since TweenPosition
	/// moves localPosition. A call made during a flight restarts the same sprite.
	/// </summary>
	public void ResourceFlyToStoreHouse(ResourceId whichId, Transform fromTransform)
	{
		if (GameSystem.Resources.ContainsKey(whichId) && resourceItems.ContainsKey(whichId))
		{
			resourceToStoreHouseSprite.gameObject.SetActive(true);
			resourceToStoreHouseSprite.spriteName = GameSystem.Resources[whichId].SpriteNameText;
			resourceToStoreHouseSprite.transform.position = fromTransform.position;
			resourceToStoreHouseSprite.transform.localScale = Vector3.one * 2;
			TweenScale ts = resourceToStoreHouseSprite.GetComponent<TweenScale>();
			ts.from = Vector3.one * 2;
			ts.to = Vector3.one * 0.73f;
			ts.method = UITweener.Method.EaseOut;
			ts.ResetToBeginning();
			ts.PlayForward();
			TweenPosition tp = resourceToStoreHouseSprite.GetComponent<TweenPosition>();
			tp.from = resourceToStoreHouseSprite.transform.parent.InverseTransformPoint(fromTransform.position);
			tp.to = resourceToStoreHouseSprite.transform.parent.InverseTransformPoint(resourceItems[whichId].icon.transform.position);
			tp.ResetToBeginning();
			tp.PlayForward();
			// Added as one-shot, so each flight registers exactly one finish handler, which hides
			// the sprite.
			EventDelegate.Add(tp.onFinished, OnResourceFlyToStoreHouseFinished, true);
			
		}
	}
	
	private void OnResourceFlyToStoreHouseFinished()
	{
		resourceToStoreHouseSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Skipped while the workshop button is inactive in the hierarchy. Otherwise the shared sprite
	/// flies from fromTransform to the workshop button while easing from scale 2 to 1.
	/// </summary>
	public void ResourceFlyToWorkshop(ResourceId whichId, Transform fromTransform)
	{
		if (workshopButtonTransform.gameObject.activeInHierarchy
			&& GameSystem.Resources.ContainsKey(whichId))
		{
			resourceToWorkshopSprite.gameObject.SetActive(true);
			resourceToWorkshopSprite.spriteName = GameSystem.Resources[whichId].SpriteNameText;
			resourceToWorkshopSprite.transform.position = fromTransform.position;
			resourceToWorkshopSprite.transform.localScale = Vector3.one * 2;
			TweenScale ts = resourceToWorkshopSprite.GetComponent<TweenScale>();
			ts.from = Vector3.one * 2;
			ts.to = Vector3.one;
			ts.method = UITweener.Method.EaseOut;
			ts.ResetToBeginning();
			ts.PlayForward();
			TweenPosition tp = resourceToWorkshopSprite.GetComponent<TweenPosition>();
			tp.from = resourceToWorkshopSprite.transform.parent.InverseTransformPoint(fromTransform.position);
			tp.to = resourceToWorkshopSprite.transform.parent.InverseTransformPoint(workshopButtonTransform.position);
			tp.ResetToBeginning();
			tp.PlayForward();
			EventDelegate.Add(tp.onFinished, OnResourceFlyToWorkshopFinished, true);
		}
	}
	
	private void OnResourceFlyToWorkshopFinished()
	{
		resourceToWorkshopSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same flight as ResourceFlyToWorkshop, but the icon comes from GameSystem.Props and the id
	/// must exist there.
	/// </summary>
	public void PropFlyToWorkshop(PropId whichId, Transform fromTransform)
	{
		if (workshopButtonTransform.gameObject.activeInHierarchy
			&& GameSystem.Props.ContainsKey(whichId))
		{
			propToWorkshopSprite.gameObject.SetActive(true);
			propToWorkshopSprite.spriteName = GameSystem.Props[whichId].SpriteNameText;
			propToWorkshopSprite.transform.position = fromTransform.position;
			propToWorkshopSprite.transform.localScale = Vector3.one * 2;
			TweenScale ts = propToWorkshopSprite.GetComponent<TweenScale>();
			ts.from = Vector3.one * 2;
			ts.to = Vector3.one;
			ts.method = UITweener.Method.EaseOut;
			ts.ResetToBeginning();
			ts.PlayForward();
			TweenPosition tp = propToWorkshopSprite.GetComponent<TweenPosition>();
			tp.from = propToWorkshopSprite.transform.parent.InverseTransformPoint(fromTransform.position);
			tp.to = propToWorkshopSprite.transform.parent.InverseTransformPoint(workshopButtonTransform.position);
			tp.ResetToBeginning();
			tp.PlayForward();
			EventDelegate.Add(tp.onFinished, OnPropFlyToWorkshopFinished, true);
		}
	}
	
	private void OnPropFlyToWorkshopFinished()
	{
		propToWorkshopSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same flight as ResourceFlyToWorkshop, using the sprite name of the hero soul's resource; the
	/// id must exist in GameSystem.HeroSouls.
	/// </summary>
	public void HeroSoulFlyToWorkshop(HeroId whichId, Transform fromTransform)
	{
		if (workshopButtonTransform.gameObject.activeInHierarchy
			&& GameSystem.HeroSouls.ContainsKey(whichId))
		{
			heroSoulToWorkshopSprite.gameObject.SetActive(true);
			heroSoulToWorkshopSprite.spriteName = GameSystem.HeroSouls[whichId].Resource.SpriteNameText;
			heroSoulToWorkshopSprite.transform.position = fromTransform.position;
			heroSoulToWorkshopSprite.transform.localScale = Vector3.one * 2;
			TweenScale ts = heroSoulToWorkshopSprite.GetComponent<TweenScale>();
			ts.from = Vector3.one * 2;
			ts.to = Vector3.one;
			ts.method = UITweener.Method.EaseOut;
			ts.ResetToBeginning();
			ts.PlayForward();
			TweenPosition tp = heroSoulToWorkshopSprite.GetComponent<TweenPosition>();
			tp.from = heroSoulToWorkshopSprite.transform.parent.InverseTransformPoint(fromTransform.position);
			tp.to = heroSoulToWorkshopSprite.transform.parent.InverseTransformPoint(workshopButtonTransform.position);
			tp.ResetToBeginning();
			tp.PlayForward();
			EventDelegate.Add(tp.onFinished, OnHeroSoulFlyToWorkshopFinished, true);
		}
	}
	
	private void OnHeroSoulFlyToWorkshopFinished()
	{
		heroSoulToWorkshopSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Requires the hero to exist and heroButtonShake's own GameObject to be active (activeSelf).
	/// The sprite shrinks from scale 2 to 0.9 on its way to heroButtonTransform.
	/// </summary>
	public void HeroFlyToHeroButton(HeroId whichId, Transform fromTransform)
	{
		if (GameSystem.Heros.ContainsKey(whichId)
			&& heroButtonShake.gameObject.activeSelf)
		{
			heroToHeroButtonSprite.gameObject.SetActive(true);
			heroToHeroButtonSprite.transform.position = fromTransform.position;
			heroToHeroButtonSprite.transform.localScale = Vector3.one * 2;
			TweenScale ts = heroToHeroButtonSprite.GetComponent<TweenScale>();
			ts.from = Vector3.one * 2;
			ts.to = Vector3.one * 0.9f;
			ts.method = UITweener.Method.EaseOut;
			ts.ResetToBeginning();
			ts.PlayForward();
			TweenPosition tp = heroToHeroButtonSprite.GetComponent<TweenPosition>();
			tp.from = heroToHeroButtonSprite.transform.parent.InverseTransformPoint(fromTransform.position);
			tp.to = heroToHeroButtonSprite.transform.parent.InverseTransformPoint(heroButtonTransform.position);
			tp.ResetToBeginning();
			tp.PlayForward();
			EventDelegate.Add(tp.onFinished, OnHeroFlyToHeroButtonFinished, true);
		}
	}
	
	private void OnHeroFlyToHeroButtonFinished()
	{
		heroToHeroButtonSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Has no guard and sets no easing method, so the TweenScale keeps whatever method it already
	/// has; the target is the toTransform the caller supplies.
	/// </summary>
	public void TaskFlyToTaskButton(Transform fromTransform, Transform toTransform)
	{
		taskToTaskButtonSprite.gameObject.SetActive(true);
		taskToTaskButtonSprite.transform.position = fromTransform.position;
		taskToTaskButtonSprite.transform.localScale = Vector3.one * 2;
		TweenScale ts = taskToTaskButtonSprite.GetComponent<TweenScale>();
		ts.from = Vector3.one * 2;
		ts.to = Vector3.one;
		ts.ResetToBeginning();
		ts.PlayForward();
		TweenPosition tp = taskToTaskButtonSprite.GetComponent<TweenPosition>();
		tp.from = taskToTaskButtonSprite.transform.parent.InverseTransformPoint(fromTransform.position);
		tp.to = taskToTaskButtonSprite.transform.parent.InverseTransformPoint(toTransform.position);
		tp.ResetToBeginning();
		tp.PlayForward();
		EventDelegate.Add(tp.onFinished, OnTaskFlyToTaskButtonFinished, true);
	}
	
	private void OnTaskFlyToTaskButtonFinished()
	{
		taskToTaskButtonSprite.gameObject.SetActive(false);
	}
}
