/*
 * Acts as the scene-wide UI hub: one MonoBehaviour, registered as a static singleton in Awake,
 * holds inspector references to every page and dialog and exposes static helpers that fill in and
 * show those dialogs. Pages are tracked on a static list used as a stack, where push and pop
 * toggle the page object and fire its queue events, and multi-page pops first ask each affected
 * page for permission. Init binds localized labels and loads static atlases, then a coroutine
 * spreads page initialisation across frames before hooking player and hero events and releasing
 * loading textures. Update handles the Escape key and drains queued resource-change popups at a
 * fixed interval, while the remaining code loads replacement atlases and fonts from asset bundles
 * and caches a share icon on disk.
 */
using System;
using System.IO;
using System.Security;
using System.Collections;
using System.Collections.Generic;
using GOLib.Tool;
using GOLib.Procedure;
using GOLib.ExtendType;
using UnityEngine;

/// <summary>
/// Every static helper below dereferences the singleton instance, so none may be called before
/// Awake has run on the scene object.
/// </summary>
public class UISystem : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; read through Instance and used directly by the static helpers.
	/// </summary>
	private static UISystem instance;
	
	/// <summary>
	/// Resource changes that arrive while the popup interval timer is still running; Update
	/// dequeues one per frame once the timer reaches zero. The 10 is only an initial capacity, not
	/// a limit.
	/// </summary>
	private Queue<Pair<Resource, int>> cachedChangedResource = new Queue<Pair<Resource, int>>(10);
	/// <summary>
	/// Page stack kept as a list: the last element is the top page, index 0 the bottom, and a page
	/// appears at most once because PushPage removes an existing entry first.
	/// </summary>
	private static List<BaseUI> PAGE_STACK = new List<BaseUI>(20);
	/// <summary>
	/// Atlases loaded from Resources, keyed by enum; LoadReplacementAtlas later sets each one's
	/// replacement to the matching atlas from an asset bundle.
	/// </summary>
	public static Dictionary<StaticAtlasEnum, UIAtlas> staticAtlasDict = new Dictionary<StaticAtlasEnum, UIAtlas>();
	/// <summary>
	/// Bundle path for each atlas key; must hold an entry for every key in staticAtlasDict or the
	/// lookup in LoadReplacementAtlas throws.
	/// </summary>
	public static Dictionary<StaticAtlasEnum, string> staticAtlasToPathDict = new Dictionary<StaticAtlasEnum, string>();
	/// <summary>
	/// Fonts loaded from Resources by InitStaticFontDict; LoadReplacementFont swaps in bundle
	/// versions through their replacement field.
	/// </summary>
	public static Dictionary<StaticFontEnum, UIFont> staticFontDict = new Dictionary<StaticFontEnum, UIFont>();
	/// <summary>
	/// Bundle path for each font key; LoadReplacementFont also derives the in-bundle asset name
	/// from this path.
	/// </summary>
	public static Dictionary<StaticFontEnum, string> staticFontToPathDict = new Dictionary<StaticFontEnum, string>();
	
	/// <summary>
	/// Root searched, including inactive children, for UILabelLocalization components during Init.
	/// </summary>
	public GameObject uiRoot;
	/// <summary>
	/// Collider whose enabled flag is exposed as BlockFullScreen; Init turns it off.
	/// </summary>
	public BoxCollider2D fullScreenBlock;
	//label in the right bottom of the screen.
	public GameObject broadcastBar;
	/// <summary>
	/// Text shown on the broadcast bar.
	/// </summary>
	public UILabel broadcastLabel;
	//reference to pages. the UI prefab load in init phase and managed by NGUI panel
	public ArmyInfoUI armyInfoUI;
	
	public ArmyGroupUI armyGroupUI;
	public ArmyTrainingUI armyTrainingUI;
	public ArmyTrainChoosingUI armyTrainChoosingUI;
	public ArmyAcademyUI armyAcademyUI;
	
	public BattleUI battleUI;
	
	public BuildingUI buildingUI;

	public CityDetailUI cityDetailUI;
	
	
	public CityLevelUpUI cityLevelUpUI;
	
	public CityUI cityUI;
	
	public ExclusiveShopUI exclusiveShopUI;
	public FamilyUI familyUI;
	public HeroChoosingUI heroChoosingUI;
	public HeroUI heroUI;
	public HeroDetailUI heroDetailUI;
	public HeroGroupUI heroGroupUI;
	public HeadIconChoosingUI headIconChoosingUI;
	public HeroTrainingUI heroTrainingUI;
	


	public InitialUI initialUI;
	
	public InputNameUI inputNameUI;
	public InputFamilyIconStringUI inputFamilyIconStringUI;
	public MainUI mainUI;

	public PopulationUI populationUI;
	public PortralUI portralUI;
	public PreBattleUI preBattleUI;
	public MarketUI marketUI;

	public TutorialUI tutorialUI;
	public VassalsUI vassalsUI;
	public VipUI vipUI;
	public WorkShopUI workshopUI;
	public WorldMapUI worldMapUI;
	public RankingUI rankingUI;
	public PlayerInfoUI playerInfoUI;
	public MailUI mailUI;
	public RechargeUI rechargeUI;
	public GiftBagUI giftBagUI;
	public TaskUI taskUI;
	public ActivityUI activityUI;
	public TournamentUI tournamentUI;
	public AttackCityUI attackCityUI;

	public WorldChatUI worldChatUI;
	public SecretShopUI secretShopUI;
	public NoticeUI noticeUI;
	public RechargeActivityUI rechargeActivityUI;
	public RechargeActivity2UI rechargeActivity2UI;

	/// <summary>
	/// 普通的确认弹出框
	/// </summary>
	public AutoDialog commonDlg;
	
    /// <summary>
	/// 提交关键状态 AutoDialog
	/// </summary>
	public SaveDialog saveDialog;
	

	
	/// <summary>
	/// 提交关键状态 SaveDialog5Btn
	/// </summary>
	public SaveDialog5Btn saveDialog5Btn;
	
	/// <summary>
	/// Separate dialog instances let a timeout or update prompt appear without overwriting the
	/// content of commonDlg.
	/// </summary>
	public AutoDialog networkTimeOutDialog;
	public AutoDialog versionUpdateDialog;
	/// <summary>
	/// Two cost dialogs of the same type, one for diamonds and one for gold, each filled by its own
	/// Show helper.
	/// </summary>
	public ResourceCostDialog diamondCostDialog;
	public ResourceCostDialog goldCostDialog;
	public ProtectDialog protectDialog;
	public NewbProtectDialog newbProtectDialog;
	/// <summary>
	/// Shared by ShowResourceDescDialog and ShowPropDialog, so the later call decides its content,
	/// button style and callbacks.
	/// </summary>
	public DescDialog resourceDialog;
	/// <summary>
	/// Shared by both ShowWorkerDescDialog overloads.
	/// </summary>
	public DescDialog workerDialog;
	public SoldierDescDialog soldierDescDialog;
	public HeroDescDialog heroDescDialog;
	public HeroEvolutionDialog heroEvolutionDialog;
	
	public HelpTipDialog helpTipDialog;
	public HelpTipOnceDialog helpTipOnceDialog;
	
	/// <summary>
	/// Filled and toggled by Update when Escape leads to the in-game quit prompt.
	/// </summary>
	public AutoDialog quitDialog;
	
	public DescDialog buildingDescDialog;
	public PropDialog propDialog;
	public SimplePlayerInfoDialog playerInfoDialog;
	public RewardDialog rewardDlg;
	public RewardHeroSoulDialog rewardHeroSoulDialog;
	public ProvicyDialog provicyDialog;
	/// <summary>
	/// Pool of popup items for resource changes; ResourceChange reuses inactive ones and appends
	/// new ones, and it needs at least one entry because new items are parented under the first
	/// item's parent.
	/// </summary>
	public List<ResourceChangeItem> resourceChangeItemList;
	/// <summary>
	/// Seconds left before the next resource popup may show; ResourceChange sets it to 0.4 and
	/// Update counts it down.
	/// </summary>
	private float resourceChangedIntervalTimer;
	/// <summary>
	/// Loaded lazily from Resources the first time the pool has no inactive item.
	/// </summary>
	private UnityEngine.GameObject resourceChangeItemPrefab;
	
	/// <summary>
	/// Icon downloaded by GetWXIconTexture; its PNG-encoded bytes go into wxIconBytes.
	/// </summary>
	private Texture2D wxIconTexture;
	/// <summary>
	/// Icon bytes read from the disk cache or encoded from the downloaded texture; null until one
	/// of those succeeds.
	/// </summary>
	private byte[] wxIconBytes;
	/// <summary>
	/// Base64 of the cached icon bytes, or an empty string while none are available.
	/// </summary>
	public string WXIconBytes{
		get{
			string result = string.Empty;
			if (this.wxIconBytes != null) {
				result = Convert.ToBase64String (this.wxIconBytes);
			}
			return result;
		}
	}

	/// <summary>
	/// Becomes true in Init once every enabled UILabelLocalization under uiRoot has bound its text.
	/// </summary>
	private bool mIsLocalizationInited = false;
	public bool IsLocalLizationInited
	{
		get { return mIsLocalizationInited; }
	}
	
	/// <summary>
	/// Becomes true near the end of InitUIDelay, after rewardDlg.Init, several frames after Init
	/// returns.
	/// </summary>
	private bool mAllUIInited = false;
	public bool AllUIInited
	{
		get { return mAllUIInited; }
	}
	
	public static UISystem Instance
	{
		get { return instance; }
	}
	
	/// <summary>
	/// Turning this on enables the full-screen collider, which presumably catches touches above the
	/// layers beneath it.
	/// </summary>
	public static bool BlockFullScreen
	{
		get { return instance.fullScreenBlock.enabled; }
		set { instance.fullScreenBlock.enabled = value; }
	}
	
	#region PAGE STACK
	/// <summary>
	/// Null when the stack is empty, otherwise the last list element.
	/// </summary>
	public static BaseUI CurrentPage
	{
		get { return (PAGE_STACK.Count > 0 ? PAGE_STACK[PAGE_STACK.Count - 1] : null); }
	}
	
	public static int PageCount
	{
		get { return PAGE_STACK.Count; }
	}
	
	/// <summary>
	/// Pushing a page that is already on the stack moves it to the top instead of adding a second
	/// entry, then activates its object and fires BeActive followed by EnterQueue.
	/// </summary>
	public static void PushPage(BaseUI newPage)
	{
		if (PAGE_STACK.Contains(newPage))
		{
			PAGE_STACK.Remove(newPage);
		}
		
		PAGE_STACK.Add(newPage);
		
		newPage.pageGameObject.SetActive(true);
		newPage.FireEvent(newPage.Event_BeActive);
		newPage.FireEvent(newPage.Event_EnterQueue);
	}
	
	/// <summary>
	/// Removes the top entry before deactivating it, so handlers of BeActive and QuitQueue already
	/// see the next page as CurrentPage. On an empty stack it only logs a warning and returns null.
	/// </summary>
	public static BaseUI PopTopPage()
	{
		if (PAGE_STACK.Count > 0)
		{
			BaseUI page = PAGE_STACK[PAGE_STACK.Count - 1];
				PAGE_STACK.RemoveAt(PAGE_STACK.Count - 1);
				
				page.pageGameObject.SetActive(false);
				page.FireEvent(page.Event_BeActive);
				page.FireEvent(page.Event_QuitQueue);
				
				return page;
		}
		else
		{
			Debug.LogWarning("Nothing to Pop in UI page stack!");
		}
		
		return null;
	}
	
	/// <summary>
	/// Removes a page from any position. A page that is not on the stack is still deactivated but
	/// gets no events; with an empty stack nothing happens and null is returned.
	/// </summary>
	public static BaseUI PopPage(BaseUI popPage)
	{
		if (PAGE_STACK.Count > 0)
		{
				if (PAGE_STACK.Contains(popPage))
				{
					PAGE_STACK.Remove(popPage);
					
					popPage.pageGameObject.SetActive(false);
					popPage.FireEvent(popPage.Event_BeActive);
					popPage.FireEvent(popPage.Event_QuitQueue);
				}
				else
				{
					popPage.pageGameObject.SetActive(false);
				}
				
				return popPage;
		}
		
		return null;
	}
	
	/// <summary>
	/// Pop all ui util meeting stopPage, if stopPage wasn't in 
	/// page stack, all ui will be popped. 
	/// </summary>
	/// <param name="stopPage">
	/// Page to stop at.
	/// </param>
	public static bool PopPageStopAt(BaseUI stopPage)
	{
		// Veto pass: walk down from the top and AND together each page's CanQuitQueue answer until
		// stopPage or the bottom is reached; any false leaves the stack untouched.
		bool result = true;
		int index = 0;
		int topPageIndex = PageCount - index - 1;
		BaseUI popPage = GetPageAt(topPageIndex);
		
		// If stopPage is absent, GetPageAt eventually returns null for index -1, ending the walk
		// after every page was asked.
		while (PAGE_STACK.Count > 0 && popPage != null && popPage != stopPage)
		{
			result &= popPage.FireCanEvent(popPage.Event_CanQuitQueue);
			
			topPageIndex = PageCount - index - 1;
			popPage = GetPageAt(topPageIndex);
			++index;
		}
		
		if (result)
		{
			// Pop pass runs only when no page refused; pops from the top until stopPage is current
			// or the stack is empty.
			while (PAGE_STACK.Count > 0 && CurrentPage != stopPage)
			{
				PopTopPage();
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Pop page until there is only certain numbers page left.
	///
	/// e.g 
	/// UISystem.PopPage(1); means that if there is 3 page on stack, stack[3], stack[2] will be popped, stack[1] will be left.
	/// UISystem.PopPage(2); means that if there is 3 page on stack, stack[3] will be popped, stack[1], stack[2] will be left.
	/// </summary>
	/// <param name="leftCount">Left count.</param>
	public static bool PopPage(int leftCount)
	{
		// Same two-pass scheme as PopPageStopAt, but bounded by a count. Example with 3 pages and
		// leftCount 1: the first loop asks stack[2] and then stack[1], stops when 3 - 2 is no
		// longer above 1, and if both agree the second loop pops two pages. A leftCount of 0 asks
		// and pops every page.
		bool result = true;
		int index = 0;
		int topPageIndex = PageCount - index - 1;
		BaseUI popPage = GetPageAt(topPageIndex);
		
		while (PAGE_STACK.Count > 0 && PageCount - index > leftCount)
		{
			result &= popPage.FireCanEvent(popPage.Event_CanQuitQueue);
			
			++index;
			topPageIndex = PageCount - index - 1;
			popPage = GetPageAt(topPageIndex);
		}
		
		if (result)
		{
			while (PAGE_STACK.Count > leftCount && PAGE_STACK.Count > 0)
			{
				PopTopPage();
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Bounds-checked access: returns null for negative or too-large indexes instead of throwing,
	/// which the pop loops rely on to stop.
	/// </summary>
	public static BaseUI GetPageAt(int index)
	{
		if (index >= 0 && index < PageCount)
		{
			return PAGE_STACK[index];
		}
		else
		{
			return null;
		}
	}
	#endregion
	
	//==========================================================================================
	//												Dialogs
	//==========================================================================================
	public static void ShowUnknowDialog(int code, string errorMessage) {
		instance.commonDlg.SetContent(code.ToString(), errorMessage,ConfirmStyle.NoButton);
		instance.commonDlg.Show(true);
	}
    
	/// <summary>
	/// 弹出框
	/// </summary>
	/// <param name="content">内容</param>
	/// <param name="title">标题</param>
	/// <param name="confirmStyle">弹出框样式</param>
	/// <param name="style">小蝉类型</param>
	/// <param name="confirmCallback">确认回调</param>
	/// <param name="closeCallback">关闭回调</param>
	/// <param name="yesText">yes文本</param>
	/// <param name="noText">no文本</param>
	/// <param name="anyTouchClose">触摸会关闭吗</param>
	public static AutoDialog ShowDialog(string content, string title = "",ConfirmStyle confirmStyle = ConfirmStyle.Yes,XiaoChanStyle style = XiaoChanStyle.normal, Action<bool> confirmCallback = null, Action closeCallback = null,string yesText = "", string noText = "", bool anyTouchClose = true)
	{
		// All generic text dialogs go through ShowAutoDialog so content, callbacks, button texts
		// and touch-close are set the same way.
		return ShowAutoDialog(instance.commonDlg,content,title,confirmStyle,style,confirmCallback,closeCallback,yesText,noText,anyTouchClose);
	}

	/// <summary>
	/// 关闭弹出框
	/// </summary>
    public static void CloseDialog()
    {
        // Closes the dialog through its close-button handler, so whatever that handler triggers
        // runs here too.
        instance.commonDlg.CloseButtonOnClick();
    }
    
   /// <summary>
	/// 显示网络连接超时对话框
	/// </summary>
	/// <param name="content">内容</param>
	/// <param name="title">标题</param>
	/// <param name="confirmStyle">弹出框样式</param>
	/// <param name="style">小蝉类型</param>
	/// <param name="confirmCallback">确认回调</param>
	/// <param name="closeCallback">关闭回调</param>
	/// <param name="yesText">yes文本</param>
	/// <param name="noText">no文本</param>
	/// <param name="anyTouchClose">触摸会关闭吗</param>
	public static AutoDialog ShowNetworkTimeOutDlg(string content, string title = "",ConfirmStyle confirmStyle = ConfirmStyle.Yes,XiaoChanStyle style = XiaoChanStyle.normal, Action<bool> confirmCallback = null, Action closeCallback = null,string yesText = "", string noText = "", bool anyTouchClose = true)
	{
		return ShowAutoDialog(instance.networkTimeOutDialog,content,title,confirmStyle,style,confirmCallback,closeCallback,yesText,noText,anyTouchClose);
	}
	
	/// <summary>
	/// 关闭网络连接超时对话框
	/// </summary>
    public static void CloseNetworkTimeOutDialog()
    {
        instance.networkTimeOutDialog.CloseButtonOnClick();
    }
    
    /// <summary>
	/// 显示版本更新确认对话框
	/// </summary>
	/// <param name="content">内容</param>
	/// <param name="title">标题</param>
	/// <param name="confirmStyle">弹出框样式</param>
	/// <param name="style">小蝉类型</param>
	/// <param name="confirmCallback">确认回调</param>
	/// <param name="closeCallback">关闭回调</param>
	/// <param name="yesText">yes文本</param>
	/// <param name="noText">no文本</param>
	/// <param name="anyTouchClose">触摸会关闭吗</param>
	public static AutoDialog ShowVersionUpdateDlg(string content, string title = "",ConfirmStyle confirmStyle = ConfirmStyle.Yes,XiaoChanStyle style = XiaoChanStyle.normal, Action<bool> confirmCallback = null, Action closeCallback = null,string yesText = "", string noText = "", bool anyTouchClose = true)
	{
		return ShowAutoDialog(instance.versionUpdateDialog,content,title,confirmStyle,style,confirmCallback,closeCallback,yesText,noText,anyTouchClose);
	}
	
	/// <summary>
	/// 关闭版本更新确认对话框
	/// </summary>
    public static void CloseVersionUpdateDialog()
    {
        instance.versionUpdateDialog.CloseButtonOnClick();
    }
	
	/// <summary>
	/// 显示弹出框
	/// </summary>
	/// <param name="autoDialog">目标弹出框</param>
	/// <param name="content">内容</param>
	/// <param name="title">标题</param>
	/// <param name="confirmStyle">弹出框样式</param>
	/// <param name="style">小蝉类型</param>
	/// <param name="confirmCallback">确认回调</param>
	/// <param name="closeCallback">关闭回调</param>
	/// <param name="yesText">yes文本</param>
	/// <param name="noText">no文本</param>
	/// <param name="anyTouchClose">触摸会关闭吗</param>
	private static AutoDialog ShowAutoDialog(AutoDialog autoDialog,string content, string title = "",ConfirmStyle confirmStyle = ConfirmStyle.Yes,XiaoChanStyle style = XiaoChanStyle.normal, Action<bool> confirmCallback = null, Action closeCallback = null,string yesText = "", string noText = "", bool anyTouchClose = true)
	{
		// Callbacks are replaced on every call, so a previous caller's callbacks are dropped even
		// if the dialog was still open.
		autoDialog.SetContent(title, content, confirmStyle);
		autoDialog.SetConfirmCallback(confirmCallback);
		autoDialog.SetCloseCallback(closeCallback);
		autoDialog.SetSpeakerStyle(style);
		// Empty yes/no texts leave the dialog's current button labels in place rather than
		// clearing them.
		if(!string.IsNullOrEmpty(yesText)) {
			autoDialog.SetYesButtonText(yesText);
		}
		if(!string.IsNullOrEmpty(noText)) {
			autoDialog.SetNoButtonText(noText);
		}
		autoDialog.anyTouchClose = anyTouchClose;
		autoDialog.Show(true);
		return autoDialog;
	}
	
	/// <summary>
	/// 显示钻石资源消耗框
	/// </summary>
	/// <param name="content">内容</param>
	/// <param name="title">标题</param>
	/// <param name="cost">资源的消耗</param>
	/// <param name="confirmStyle">弹出框样式</param>
	/// <param name="confirmCallback">确认回调</param>
	/// <param name="closeCallback">关闭回调</param>
	/// <param name="yesText">yes文本</param>
	/// <param name="noText">no文本</param>
	/// <returns>返回弹出框</returns>
	public static AutoDialog ShowDiamondCostDialog(string content, string title = "", int cost =0 ,ConfirmStyle confirmStyle = ConfirmStyle.Yes, Action<bool> confirmCallback = null, Action closeCallback = null,string yesText = "", string noText = "")
	{
		// Unlike ShowAutoDialog this passes the cost to SetContent and leaves speaker style and
		// anyTouchClose untouched.
		instance.diamondCostDialog.SetContent(title, content, cost, confirmStyle);
		instance.diamondCostDialog.SetConfirmCallback(confirmCallback);
		instance.diamondCostDialog.SetCloseCallback(closeCallback);
		if(!string.IsNullOrEmpty(yesText)) {
			instance.diamondCostDialog.SetYesButtonText(yesText);
		}
		if(!string.IsNullOrEmpty(noText)) {
			instance.diamondCostDialog.SetNoButtonText(noText);
		}
		instance.diamondCostDialog.Show(true);
		return instance.diamondCostDialog;
	}

	/// <summary>
	/// 显示金币资源消耗框
	/// </summary>
	/// <param name="content">内容</param>
	/// <param name="title">标题</param>
	/// <param name="cost">资源的消耗</param>
	/// <param name="confirmStyle">弹出框样式</param>
	/// <param name="confirmCallback">确认回调</param>
	/// <param name="closeCallback">关闭回调</param>
	/// <param name="yesText">yes文本</param>
	/// <param name="noText">no文本</param>
	/// <returns>返回弹出框</returns>
	public static AutoDialog ShowGoldCostDialog(string content, string title = "", int cost = 0,ConfirmStyle confirmStyle = ConfirmStyle.Yes, Action<bool> confirmCallback = null, Action closeCallback = null,string yesText = "", string noText = "")
	{
		instance.goldCostDialog.SetContent(title, content, cost, confirmStyle);
		instance.goldCostDialog.SetConfirmCallback(confirmCallback);
		instance.goldCostDialog.SetCloseCallback(closeCallback);
		if(!string.IsNullOrEmpty(yesText)) {
			instance.goldCostDialog.SetYesButtonText(yesText);
		}
		if(!string.IsNullOrEmpty(noText)) {
			instance.goldCostDialog.SetNoButtonText(noText);
		}
		instance.goldCostDialog.Show(true);
		return instance.goldCostDialog;
	}

	/// <summary>
	/// 显示保存弹出框
	/// </summary>
	/// <param name="confirmCallback">确认回调</param>
	/// <returns>返回弹出框</returns>
	public static SaveDialog ShowSaveDialog(Action<bool> confirmCallback)
	{
		// Texts are set only when the dialog is hidden, so a call while it is already open keeps
		// the shown text but still replaces the confirm callback.
		if (!instance.saveDialog.IsVisible) {
			instance.saveDialog.SetContent(LocalizationTool.GetText("please_order"), null);
			instance.saveDialog.SetYesButtonText(LocalizationTool.GetText("order"));
			instance.saveDialog.SetNoButtonText(LocalizationTool.GetText("cancel"));
		}
		instance.saveDialog.SetConfirmCallback(confirmCallback);
		instance.saveDialog.Show(true);

		return instance.saveDialog;
	}
	
	/// <summary>
	/// 关闭关键状态提交弹出框
	/// </summary>
	public static void CloseSaveDialog()
	{
		// Closing goes through the No button handler, so the dialog reacts as if the player
		// declined.
		if (instance.saveDialog.IsVisible) {
			instance.saveDialog.NoButtonOnClick();
		}
	}



	/// <summary>
	/// 关闭奖励弹出框
	/// </summary>
    public static void CloseRewardDialog()
    {
        if (instance.rewardDlg.IsVisible)
        {
            instance.rewardDlg.CloseButtonOnClick();
        }
    }

	/// <summary>
	/// 显示保存弹出框
	/// </summary>
	/// <param name="content">内容</param>
	/// <param name="button1Text">第一个按钮的文本</param>
	/// <param name="button2Text">第二个按钮的文本</param>
	/// <param name="button3Text">第三个按钮的文本</param>
	/// <param name="button4Text">第四个按钮的文本</param>
	/// <param name="button5Text">第五个按钮的文本</param>
	/// <param name="buttonCallback">按钮回调</param>
	/// <param name="disableButtonIndex">不可用按钮索引</param>
	/// <returns>返回弹出框</returns>
	public static SaveDialog5Btn ShowSaveDialog5Btn(string content, string button1Text,string button2Text,string button3Text,string button4Text,string button5Text, Action<int> buttonCallback, int disableButtonIndex = 0)
	{        
		// Everything, including the callback, is set only when the dialog is hidden; a second call
		// while it is open returns the open dialog unchanged.
		if (!instance.saveDialog5Btn.IsVisible) {
			instance.saveDialog5Btn.SetContent(content, null);
			instance.saveDialog5Btn.SetButtonCallback(buttonCallback);
			instance.saveDialog5Btn.SetButton1Text(button1Text);
			instance.saveDialog5Btn.SetButton2Text(button2Text);
			instance.saveDialog5Btn.SetButton3Text(button3Text);
			instance.saveDialog5Btn.SetButton4Text(button4Text);
			instance.saveDialog5Btn.SetButton5Text(button5Text);
			// An index of 0 (the default) or below disables no button.
			if(disableButtonIndex>0){
				instance.saveDialog5Btn.DisableButton(disableButtonIndex);
			}
			instance.saveDialog5Btn.Show(true);
		}
		return instance.saveDialog5Btn;
	}
	/// <summary>
	/// 关闭保存状态提交弹出框
	/// </summary>
	public static void CloseSaveDialog5Btn()
	{
		if (instance.saveDialog5Btn.IsVisible) {
			instance.saveDialog5Btn.NoButtonOnClick();
		}
	}
	/// <summary>
	/// 显示重命名窗口
	/// 
	/// 用处：名字随机功能和改名功能的按钮处理
	/// </summary>
	/// <param name="type">RenameType类型</param>
	/// <param name="propId">Property identifier.</param>
	public static InputNameUI ShowRenameDialog( RenameType type, PropId propId = PropId.RenamingProp)
	{
		// The rename page is made visible before its type is set; for RenameRandom it then
		// triggers the random-name button immediately.
		instance.inputNameUI.SetPageVisible (true, 0, 0);
		instance.inputNameUI.RenameType = type;
		instance.inputNameUI.PropId = propId;
		if (type == RenameType.RenameRandom) {
			instance.inputNameUI.ButtonRandomNameOnClick ();
		}
		return instance.inputNameUI;
	}

   /// <summary>
	/// 显示被保护弹出框
	/// </summary>
	/// <returns>返回弹出框</returns>
	public static ProtectDialog ShowProtectDescDialog()
	{
		// Minutes are truncated to an int before splitting: 125.7 minutes becomes 125, giving 2
		// hours and 5 minutes for the format string.
		TimeSpan leftTime = Player.GetLeftOutPKTime();
		int hourCount = (int)leftTime.TotalMinutes / 60;
		int minuteCount = (int)leftTime.TotalMinutes % 60;
		string leftTimeString = string.Format(LocalizationTool.GetText("you_are_protected"), hourCount, minuteCount);
		instance.protectDialog.SetContent(leftTimeString, ConfirmStyle.NoButton);
		instance.protectDialog.Show(true);
		
		return instance.protectDialog;
	}

	/// <summary>
	/// 显示新手被保护弹出框
	/// </summary>
	/// <returns>返回弹出框</returns>
	public static NewbProtectDialog ShowNewbProtectDescDialog()
	{
		// The newb protection time is in milliseconds: 5,430,000 ms gives 5,430,000 / 3,600,000 =
		// 1 hour and (5,430,000 / 60,000) % 60 = 90 % 60 = 30 minutes.
		long leftTime = Player.GetLeftNewbProtectedTime();
		long hourCount = leftTime / (3600 * 1000);
		long minuteCount = (leftTime / (60 * 1000)) % 60;
		string leftTimeString = string.Format(LocalizationTool.GetText("you_are_protected_newb"), hourCount, minuteCount);
		instance.newbProtectDialog.SetContent(leftTimeString, ConfirmStyle.NoButton);
		instance.newbProtectDialog.Show(true);
		
		return instance.newbProtectDialog;
	}

	/// <summary>
	/// 显示资源详细弹出框
	/// </summary>
	/// <param name="resource">资源</param>
	/// <returns>返回弹出框</returns>
	public static DescDialog ShowResourceDescDialog(Resource resource)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Uses the resource's sprite, name and description with no buttons.
		instance.resourceDialog.SetContent(resource, resource.SpriteNameText, resource.NameText, resource.DescriptionText, ConfirmStyle.NoButton);
		instance.resourceDialog.Show(true);
		return instance.resourceDialog;
	}
    
    /// <summary>
    /// 显示物品详细弹出框
    /// </summary>
    public static DescDialog ShowPropDialog(Resource resource, Action<bool> confirmCallback = null, Action closeCallback = null, bool anyTouchClose = true)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Reuses resourceDialog but with a Yes style and localized "use" and "cancel" button
        // labels, turning the description view into a use-item prompt.
        instance.resourceDialog.SetContent(resource, resource.SpriteNameText, resource.NameText, resource.DescriptionText, ConfirmStyle.Yes);
        instance.resourceDialog.SetConfirmCallback(confirmCallback);
        instance.resourceDialog.SetCloseCallback(closeCallback);
		instance.resourceDialog.SetYesButtonText(LocalizationTool.GetText("use_prop"));
		instance.resourceDialog.SetNoButtonText(LocalizationTool.GetText("cancel"));
		instance.resourceDialog.anyTouchClose = anyTouchClose;
        instance.resourceDialog.Show(true);
        return instance.resourceDialog;
    }

	/// <summary>
	/// 显示建筑工人详细弹出框
	/// </summary>
	/// <param name="worker">建筑工人</param>
	/// <returns>返回弹出框</returns>
	public static DescDialog ShowWorkerDescDialog(Worker worker)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Both overloads read sprite, name and description the same way, one from a Worker and one
		// from a Resource.
		instance.workerDialog.SetContent( worker.SpriteNameText, worker.NameText, worker.DescriptionText, ConfirmStyle.NoButton);
		instance.workerDialog.Show(true);
		return instance.workerDialog;
	}
    
    /// <summary>
	/// 显示建筑工人详细弹出框
	/// </summary>
	/// <param name="worker">建筑工人</param>
	/// <returns>返回弹出框</returns>
	public static DescDialog ShowWorkerDescDialog(Resource worker)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		instance.workerDialog.SetContent( worker.SpriteNameText, worker.NameText, worker.DescriptionText, ConfirmStyle.NoButton);
		instance.workerDialog.Show(true);
		return instance.workerDialog;
	}

	/// <summary>
	/// 显示建筑详细弹出框
	/// </summary>
	/// <param name="building">建筑</param>
	/// <returns>返回弹出框</returns>
	public static DescDialog ShowBuildingDescDialog(Building building)
	{
		// Fills the description's {0} and {1} placeholders with empty strings so the format
		// markers do not appear in the dialog text.
		string resStr = string.Format(building.DescriptionText,string.Empty,string.Empty);

		instance.buildingDescDialog.SetContent(building.BuildingData.Image, building.NameText, resStr, ConfirmStyle.NoButton);
		instance.buildingDescDialog.Show(true);
		return instance.buildingDescDialog;
	}
    
    /// <summary>
	/// 显示军队详细弹出框
	/// </summary>
	/// <param name="soldier">军队</param>
	/// <returns>返回弹出框</returns>
	public static DescDialog ShowSoldierDescDialog(Soldier soldier)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		// The title is the simple name, the display level and the localized level word joined with
		// no separators.
		instance.soldierDescDialog.SetContent(soldier.SpriteNameText,soldier.FinalHP, soldier.FinalAttack,soldier.FinalDefence,soldier.SoldierData.Speed, string.Format("{0}{1}{2}", soldier.SimpleNameText, soldier.DisplayLevel.ToString(), TextManager.GetText("level")), soldier.DescriptionText, ConfirmStyle.NoButton);
		instance.soldierDescDialog.Show(true);
		return instance.soldierDescDialog;
	}
	
	public static SimplePlayerInfoDialog ShowPlayerInfoDialog(PlayerInfo playerinfo)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		instance.playerInfoDialog.SetContent(playerinfo);
		instance.playerInfoDialog.Show(true);
		return instance.playerInfoDialog;
	}
	
   /// <summary>
	/// 显示英雄详细弹出框
	/// </summary>
	/// <param name="whichHero">英雄</param>
	/// <param name="enterPosition">位置(0,1,2)</param>
	public static void ShowHeroDescDialog(Hero whichHero, int enterPosition = 0)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Positioning and display are left to the hero dialog's own method.
        instance.heroDescDialog.ShowHeroDescDialog(whichHero, enterPosition);
    }    
    
   /// <summary>
	/// 显示英雄进化弹出框
	/// </summary>
	/// <param name="whichHero">英雄</param>
	public static void ShowHeroEvolutionDialog(Hero whichHero)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Only passes the hero to the dialog's SetContent.
		instance.heroEvolutionDialog.SetContent(whichHero);
    }
    
   /// <summary>
	/// 显示帮助弹出框
	/// </summary>
	/// <param name="content">帮助提示</param>
	/// <param name="title">标题</param>
	/// <returns>返回弹出框</returns>
	public static HelpTipDialog ShowHelpTipDialog(string content, string title)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		instance.helpTipDialog.SetContent(title, content);
		instance.helpTipDialog.Show(true);
		return instance.helpTipDialog;
	}
    
   /// <summary>
	/// 显示提示弹出框
	/// </summary>
	/// <param name="content">帮助提示</param>
	/// <param name="title">标题</param>
	/// <param name="toTransform">指向的目标</param>
	/// <returns>返回弹出框</returns>
	public static HelpTipOnceDialog ShowHelpTipOnceDialog(string content, string title,Transform toTransform)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// The target transform is handed to the dialog along with the text.
		instance.helpTipOnceDialog.SetContent(title, content, toTransform);
		instance.helpTipOnceDialog.Show(true);
		
		return instance.helpTipOnceDialog;
	}

	/// <summary>
	/// 资源改变的弹出框，资源获取时右上角的数字按动画滚动显示
	/// </summary>
	/// <param name="resource">加资源</param>
	/// <param name="changeNumber">Change number.</param>
	public static void DisplayResourceChanged(Resource resource, int changeNumber)
	{
		// Changes reported outside the Menu game state are dropped rather than queued.
		if  (GameSystem.GameState == GameState.Menu)
		{
			// Shows at once when the interval has elapsed; otherwise queues the change for Update,
			// which releases one every 0.4 seconds.
			if (instance.resourceChangedIntervalTimer <= 0)
			{
				instance.ResourceChange(resource, changeNumber);
			}
			else
			{
				instance.cachedChangedResource.Enqueue(new Pair<Resource, int>(resource, changeNumber));
			}
		}
	}
	
	
	/// <summary>
	/// 显示奖励弹出框
	/// </summary>
	/// <param name="titleText">标题内容</param>
	/// <param name="buttonText">按钮的内容</param>
	/// <param name="rewardDatasObject">奖励数据对象</param>
	/// <param name="showStarVFX">特效声音</param>
	/// <param name="animText">动画文字</param>
	/// <param name="pConfirmcallback">确认回调</param>
	/// <param name="pCloseCallback">关闭回调</param>
	public static void ShowRewardDialog(string titleText, string buttonText,RewardDataObject rewardDatasObject,bool showStarVFX = false, string animText = "",Action pConfirmcallback = null, Action pCloseCallback = null)
	{
		// Activates the page object directly instead of calling Show, then optionally plays the
		// star effect and the text animation.
		instance.rewardDlg.SetContent(titleText, buttonText, rewardDatasObject, pConfirmcallback, pCloseCallback);
		instance.rewardDlg.pageGameObject.SetActive(true);
		if (showStarVFX) {
			instance.rewardDlg.PlayStartVFX();
		}
		if (animText != string.Empty) {
			instance.rewardDlg.PlayTextAnimation(animText);
		}
	}

	public static void ShowProvicyDialog()
	{
		instance.provicyDialog.pageGameObject.SetActive(true);	
	}
	   
	/// <summary>
	/// localID is used only for the Building case, where it is cast to a BuildingId; indexes
	/// without a case do nothing.
	/// </summary>
	public static void JumpToPage(UIPageIndex uiPageIndex, int localID)
	{
		switch(uiPageIndex) {
			case UIPageIndex.Building:
				Building building = GameSystem.GetBuilding((BuildingId)localID);
				// The building page is opened before centering so the item lookup happens on the
				// shown list.
				Instance.mainUI.ButtonBuildingOnClick();
				Instance.buildingUI.CenterOnBuildingItem(building);
				break;
			case UIPageIndex.Hero:
				Instance.mainUI.ButtonHeroOnClick();
				break;
			case UIPageIndex.Training:
				Instance.cityUI.ButtonArmyTrainOnClick();
				break;
			case UIPageIndex.Workshop:
	        	Instance.mainUI.ButtonWorkshopOnClick();
				break;
			case UIPageIndex.Vassal:
				Instance.cityUI.ButtonVassalsOnClick();
				break;
			case UIPageIndex.CityDetail:
				Instance.cityUI.CityComponentHomeTownOnClick();
				break;
			case UIPageIndex.Family:
				Instance.cityUI.ButtonFamilyOnClick();
				break;
			default:
				break;
		}
	}

	private void Awake()
	{	
		// Registers the singleton before anything else, then asks the Android layer whether it
		// provides its own exit box.
		instance = this;
		this.RequestSDKHasQuitBox ();
	}

	/// <summary>
	/// Stays 0 until CheckExitBoxCallback stores a value; nonzero makes Escape skip the in-game
	/// quit dialog.
	/// </summary>
	private int androidSDK_hasExitBox = 0;

	private void RequestSDKHasQuitBox ()
	{
		AndroidInterfaces.CallCheckHasExitBox ();
	}
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		// Makes sure every BaseUI page found under this object has its GameObject switched on.
		foreach (BaseUI ui in GetComponentsInChildren<BaseUI>()) {
			ui.gameObject.SetActive(true);
		}

        // Passing true includes inactive children, so labels on hidden pages are localized too.
        Transform[] transformArray = uiRoot.GetComponentsInChildren<Transform>(true);
        foreach (Transform transform in transformArray) {
            UILabelLocalization localization = transform.gameObject.GetComponent(typeof(UILabelLocalization)) as UILabelLocalization;
            if (localization && localization.enabled) {
                localization.BindText();
            }
        }

		// Ordering matters: the flag, the atlas dictionaries and the helpers are ready before
		// InitUIDelay starts using pages.
		mIsLocalizationInited = true;
		BlockFullScreen = false;
		InitStaticAtlas();
		ItemHelper.Init();
		OnceHelpTipRecorder.Init();
		
		//为了保证开场动画之前的资源加载完成，初始化稍后运行
		CoroutineTool.DoCoroutine(InitUIDelay());


	}

	/// <summary>
	/// Each yield return 0 waits one frame, spreading page Init calls over many frames; pages used
	/// by later ones, such as mainUI and cityUI, come first.
	/// </summary>
	private IEnumerator InitUIDelay()
	{
		mainUI.Init();
		yield return 0;
		cityUI.Init();
		cityDetailUI.Init();
		yield return 0;
		buildingUI.Init();
		workshopUI.Init();
		yield return 0;
		populationUI.Init();
		heroUI.Init();
		yield return 0;
		headIconChoosingUI.Init();
		heroGroupUI.Init();
		yield return 0;
		armyGroupUI.Init();
		armyInfoUI.Init();
		yield return 0;
		heroChoosingUI.Init();
		heroTrainingUI.Init();
		yield return 0;

		preBattleUI.Init();
		marketUI.Init();
		mailUI.Init();
		yield return 0;

		vassalsUI.Init();
		worldMapUI.Init();
		yield return 0;
		rankingUI.Init();
		yield return 0;
		rechargeUI.Init();
		giftBagUI.Init();
		yield return 0;
		taskUI.Init();
		armyTrainingUI.Init();
		armyTrainChoosingUI.Init();
		armyAcademyUI.Init();
		yield return 0;
		familyUI.Init();
		playerInfoUI.Init();
		tournamentUI.Init ();

		yield return 0;
		activityUI.Init();
		vipUI.Init();
		yield return 0;
		attackCityUI.Init ();

		worldChatUI.Init ();
		yield return 0;
		exclusiveShopUI.Init ();
		secretShopUI.Init ();
		battleUI.Init();
		
		yield return 0;
		noticeUI.Init();
		rechargeActivityUI.Init ();
		rechargeActivity2UI.Init ();
		portralUI.Init();

		yield return 0;
		rewardDlg.Init ();


		// Set before the event hooks below, so code waiting on AllUIInited can proceed once every
		// page Init has run.
		mAllUIInited = true;
		yield return 0;
		
		
		// From here on a change of the player's upper triggers PlayerUpperChanged.
		Player.Instance.Event_UpperChanged += this.PlayerUpperChanged;
		
		// Subscribes both save dialogs to each hero's gain event and also feeds them every current
		// hero once, so their most-intelligent-hero state is correct from the start.
		foreach (KeyValuePair<HeroId, Hero> kvp in GameSystem.Heros) {
			kvp.Value.Event_Gain += saveDialog.UpdateMostIntelligentHero;
			kvp.Value.Event_Gain += saveDialog5Btn.UpdateMostIntelligentHero;
			
			saveDialog.UpdateMostIntelligentHero(kvp.Value);
			saveDialog5Btn.UpdateMostIntelligentHero(kvp.Value);
		}
		yield return 0;      
		// Hides the loading page and clears references to the loading backgrounds so
		// UnloadUnusedAssets can free those textures.
		EnterGameLoadUI.Instance.loadingPage.gameObject.SetActive(false);
		GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture = null;
		initialUI.backgroundTexture.mainTexture = null;
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// tutorialUI is initialised here rather than in InitUIDelay, just before the main page is
	/// shown.
	/// </summary>
	public void ShowFirstPage()
	{
		tutorialUI.Init ();
		Instance.mainUI.SetPageVisible (true, 0, 0);
	}
	
	private void Update ()
	{
		// Escape leads to the quit flow when the game was never entered, the tutorial is
		// unfinished, the city page is current, or a battle, network mask, timeout dialog or
		// portral page is showing; otherwise it returns to the city.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (NetworkManager.Instance.neverEnterGame
				|| TutorialManager.TutorialFinish == false
				|| CurrentPage == Instance.cityUI
				|| Instance.battleUI.IsVisible
				|| NetworkWaitingMask.Instance.IsShowing ()
				|| instance.networkTimeOutDialog.IsVisible
				|| Instance.portralUI.IsVisible
				) {
				Debug.LogWarning (".....................androidSDK_hasExitBox: "+this.androidSDK_hasExitBox+"  currentChannel: "+AndroidInterfaces.CallGetChannel ());
				// The in-game quit dialog is used only when no SDK exit box was reported and the
				// channel differs from the listed one; otherwise user info is sent and the SDK
				// quit call is made.
				if (this.androidSDK_hasExitBox == 0
					&& AndroidInterfaces.CallGetChannel() != "a-uc"
					) {
						instance.quitDialog.SetContent (LocalizationTool.GetText ("quit_confirm_title"), LocalizationTool.GetText ("quit_confirm_content"), ConfirmStyle.YesNo);
						instance.quitDialog.SetYesButtonText (LocalizationTool.GetText ("refuse_and_quit"));
						instance.quitDialog.SetNoButtonText (LocalizationTool.GetText ("stay_in_game"));
						instance.quitDialog.SetConfirmCallback (ConfirmQuitGame);
						// ToggleShow lets a second Escape hide the quit dialog again.
						instance.quitDialog.ToggleShow ();
				}
				else {
					Player.SubmitUserInfoToAGame (3, true);
					AndroidInterfaces.SendUserInfo (Player.UserInfoString);
					AndroidInterfaces.CallQuitGame(); 
				}

				SoundSystem.Instance.PlayNPCSound(npcClipName.sound_npc_xiaochan_11);
			}
			else {
				// In attack-city mode that page is closed before going back to the city.
				if (GameSystem.AttackCityMode) {
					Instance.attackCityUI.CloseOnClick(null);
				}
				Instance.mainUI.ButtonCityOnClick();
			}
		}
		
		// At most one queued resource change is shown per frame, and only after the interval timer
		// has run out.
		if (cachedChangedResource.Count > 0 && resourceChangedIntervalTimer <= 0) {
			Pair<Resource, int> pair = cachedChangedResource.Dequeue();
			ResourceChange(pair.d1, pair.d2);
		}
		
		if (resourceChangedIntervalTimer > 0) {
			// Counts down after a possible dequeue, so the 0.4 seconds set by ResourceChange start
			// shrinking in the same frame.
			resourceChangedIntervalTimer -= RealTime.deltaTime;
		}
	}

	/// <summary>
	/// Confirm callback of the quit dialog; a false result leaves the game running.
	/// </summary>
	public void ConfirmQuitGame(bool result)
	{
		if (result) {
			NetworkManager.Instance.Close();
			NotificationManager.StartNotification();
			ExitGame(result);
		}
	}

	/// <summary>
	/// Convert.ToInt32 returns 0 for null and throws for non-numeric text.
	/// </summary>
	private void CheckExitBoxCallback (String str)
	{
		androidSDK_hasExitBox = Convert.ToInt32 (str);
	}

	/// <summary>
	/// The result argument is not read; user info is submitted before the application quits.
	/// </summary>
	public static void ExitGame (bool result = true) {
		Player.SubmitUserInfoToAGame (3, false);
		Application.Quit ();
	}

	/// <summary>
	/// Reuses the first inactive pool item if there is one; otherwise instantiates a new item under
	/// the same parent as the first pool entry and adds it to the pool. Either way the next popup
	/// waits 0.4 seconds.
	/// </summary>
	private void ResourceChange(Resource resource, int changeNumber)
	{
		foreach (ResourceChangeItem item in resourceChangeItemList) {
			if (!item.gameObject.activeSelf) {
				item.SetChangeData(resource, changeNumber);
				item.gameObject.SetActive(true);
				
				resourceChangedIntervalTimer = 0.4f;
				
				return;
			}
		}
		
		if (resourceChangeItemPrefab == null) {
			resourceChangeItemPrefab = Resources.Load("Prefab/ResourceChangeItem") as GameObject; 
		} 
		GameObject newItem = NGUITools.AddChild(resourceChangeItemList[0].transform.parent.gameObject, resourceChangeItemPrefab);
		ResourceChangeItem resourceChangeItem = newItem.GetComponent<ResourceChangeItem>();
		resourceChangeItem.SetChangeData(resource, changeNumber);
		
		resourceChangeItemList.Add(resourceChangeItem);
		
		resourceChangedIntervalTimer = 0.4f;
	}
	
	/// <summary>
	/// Defers the tip until the city level-up page closes.
	/// </summary>
	private void PlayerUpperChanged()
	{
		// The handler removes itself after running, making the tip a one-shot per upper change.
		Instance.cityLevelUpUI.Event_Page_Close += this.ShowPlayerUpperChangedTip;
	}
	
	private void ShowPlayerUpperChangedTip()
	{
		// Shows the dialog only when the previous upper id is above 10000 and the current one
		// below 10000.
		if (Player.PreUpperId > 10000 && Player.UpperId < 10000) {
			
			ShowDialog(string.Format(LocalizationTool.GetText("leave_upper_rule"), Player.PreUpperPlayerNameText), null, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, LocalizationTool.GetText("out_of_upper_control_celebrate"));
		}
		Instance.cityLevelUpUI.Event_Page_Close -= this.ShowPlayerUpperChangedTip;
	}

	public static void InitStaticAtlas()
	{
		// Dictionaries must be filled first because LoadReplacementAtlas iterates them.
		InitStaticAtlasDict ();
		LoadReplacementAtlas ();
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so this may run only once per session.
	/// </summary>
	public static void InitStaticAtlasDict()
	{
		UIAtlas tmpAtlas1 = Resources.Load<UIAtlas> ("Atlas/Battle");
		staticAtlasDict.Add (StaticAtlasEnum.Battle, tmpAtlas1);
		staticAtlasToPathDict.Add (StaticAtlasEnum.Battle, ArtResManager.Battle_Res_Path);
		UIAtlas tmpAtlas2 = Resources.Load<UIAtlas> ("Atlas/Main");
		staticAtlasDict.Add (StaticAtlasEnum.Main, tmpAtlas2);
		staticAtlasToPathDict.Add (StaticAtlasEnum.Main, ArtResManager.Main_Res_Path);
		
		UIAtlas tmpAtlas3 = Resources.Load<UIAtlas> ("Atlas/MainGray");
		staticAtlasDict.Add (StaticAtlasEnum.MainGray, tmpAtlas3);
		staticAtlasToPathDict.Add (StaticAtlasEnum.MainGray, ArtResManager.MainGray_Res_Path);
		
		UIAtlas tmpAtlas4 = Resources.Load<UIAtlas> ("Atlas/Person");
		staticAtlasDict.Add (StaticAtlasEnum.Person, tmpAtlas4);
		staticAtlasToPathDict.Add (StaticAtlasEnum.Person, ArtResManager.Person_Res_Path);
		
		UIAtlas tmpAtlas5 = Resources.Load<UIAtlas> ("Atlas/Resource");
		staticAtlasDict.Add (StaticAtlasEnum.Resource, tmpAtlas5);
		staticAtlasToPathDict.Add (StaticAtlasEnum.Resource, ArtResManager.Resource_Res_Path);
		
		UIAtlas tmpAtlas7 = Resources.Load<UIAtlas> ("Atlas/StableUse");
		staticAtlasDict.Add (StaticAtlasEnum.StableUse, tmpAtlas7);
		staticAtlasToPathDict.Add (StaticAtlasEnum.StableUse, ArtResManager.StableUse_Res_Path);
		
		UIAtlas tmpAtlas10 = Resources.Load<UIAtlas> ("Atlas/VIP");
		staticAtlasDict.Add (StaticAtlasEnum.VIP, tmpAtlas10);
		staticAtlasToPathDict.Add (StaticAtlasEnum.VIP, ArtResManager.VIP_Res_Path);
	}

	/// <summary>
	/// For each static atlas, loads its bundle asynchronously and sets the loaded atlas as the
	/// Resources atlas's replacement; a missing bundle only logs a warning and the Resources atlas
	/// stays in use.
	/// </summary>
	private static void LoadReplacementAtlas()
	{
		foreach (KeyValuePair<StaticAtlasEnum, UIAtlas> keyPair in staticAtlasDict) {
			// The key is copied into a local so each callback works with its own atlas rather than
			// whatever the loop variable holds later.
			StaticAtlasEnum tmpEnum = keyPair.Key;

			ArtResManager.LoadAtlasRes(staticAtlasToPathDict[keyPair.Key], delegate(string error, string text, AssetBundle bundle) {
				if (bundle == null) {
					Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " + tmpEnum);
					return;
				}
				
		        // The bundle asset is looked up by the Resources atlas's name, so both must be
		        // named alike.
		        UIAtlas assetBundleAtlas = ((GameObject)bundle.Load(staticAtlasDict[tmpEnum].name, typeof(GameObject))).GetComponent<UIAtlas>();

		        // The gray atlas gets a gray shader and the Main texture from the same bundle.
		        if (assetBundleAtlas.name == "MainGray") {
		        	Shader shader = Resources.Load<Shader>("Shader/Unlit - Transparent Colored Gray");
		        	assetBundleAtlas.spriteMaterial.shader = shader;
		        	Texture tex = bundle.Load("Main", typeof(Texture)) as Texture;
		        	assetBundleAtlas.spriteMaterial.mainTexture = tex;
		        }

				staticAtlasDict[tmpEnum].replacement = assetBundleAtlas;
			});
		}

		ArtResManager.LoadAssetBundle("ArtRes/Atlas/Main.unity3d", delegate(string error, string text, AssetBundle bundle) {

		});
	}

	/// <summary>
	/// Must run before LoadReplacementFont, which iterates these dictionaries; Add throws if it
	/// runs twice.
	/// </summary>
	public static void InitStaticFontDict()
	{
		UIFont tmpFont1 = Resources.Load<UIFont> ("Font/FZL2JW");
		staticFontDict.Add (StaticFontEnum.FZL2JW, tmpFont1);
		staticFontToPathDict.Add (StaticFontEnum.FZL2JW, ArtResManager.FZL2JW_Res_Path);

		UIFont tmpFont2 = Resources.Load<UIFont> ("Font/LTCHJ");
		staticFontDict.Add (StaticFontEnum.LTCHJ, tmpFont2);
		staticFontToPathDict.Add (StaticFontEnum.LTCHJ, ArtResManager.LTHJ_Res_Path);

		UIFont tmpFont = Resources.Load<UIFont> ("Font/LTHJ");
		staticFontDict.Add (StaticFontEnum.LTHJ, tmpFont);
		staticFontToPathDict.Add (StaticFontEnum.LTHJ, ArtResManager.LTHJ_Res_Path);
	}

	/// <summary>
	/// Set once every font callback and the login background callback have succeeded.
	/// </summary>
	public static bool isFontLoaded = false;

	public void ShareWXSuccess()
	{
		CoroutineTool.DoCoroutine (this.ShareWXSuccessDelay ());
	}

	/// <summary>
	/// Waits 0.4 seconds before granting the share reward.
	/// </summary>
	private IEnumerator ShareWXSuccessDelay()
	{
		yield return new WaitForSeconds(0.4f);
		
		Player.GainShareWXReward();
	}

	/// <summary>
	/// Counts successful font and background loads; failed loads return before incrementing it.
	/// </summary>
	public static int loadedFont = 0;

	/// <summary>
	/// Starts one bundle load per font plus one for the login background, all sharing the
	/// loadedFont counter. With three fonts the threshold is 3 + 1 = 4, reached only when all four
	/// succeed.
	/// </summary>
	public static void LoadReplacementFont()
	{
		foreach (KeyValuePair<StaticFontEnum, UIFont> keyPair in staticFontDict) {
			StaticFontEnum tmpEnum = keyPair.Key;

			CoroutineTool.DoCoroutine (ArtResManager.LoadFirstRequiredData(staticFontToPathDict[tmpEnum], delegate(string error, string text, AssetBundle bundle) {
				if (bundle == null) {
					Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " + tmpEnum);
					return;
				}
				
				// The in-bundle asset name is the bundle path with "Font/" and ".unity3d" removed,
				// so "Font/X.unity3d" becomes "X".
				UIFont font = ((GameObject)bundle.Load(staticFontToPathDict[tmpEnum].Replace ("Font/", string.Empty).Replace (".unity3d", string.Empty), typeof(GameObject))).GetComponent<UIFont>();
				
				staticFontDict[tmpEnum].replacement = font;
				loadedFont++;
				// Loading content on the launch screen is hidden as soon as the LTCHJ font
				// arrives, not after all fonts.
				if (tmpEnum == StaticFontEnum.LTCHJ) {
					GameManager.Instance.gameLaunchUI.loadingContent.SetActive(false);
				}
				// The last successful load, whichever it is, hides the launch page and copies the
				// login background onto initialUI if that page is visible.
				if (loadedFont >= staticFontDict.Count + 1) {
					isFontLoaded = true;
					if (Instance.initialUI != null && Instance.initialUI.IsVisible) {
						GameManager.Instance.gameLaunchUI.pageObject.gameObject.SetActive(false);
						Instance.initialUI.backgroundTexture.mainTexture = GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture;
					}
				}
			}), null);
		}

		CoroutineTool.DoCoroutine (ArtResManager.LoadFirstRequiredData (ArtResManager.loginMain_Res_Path,
		    delegate(string error, string text, AssetBundle bundle) {
				if (bundle == null) {
					Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " +  ArtResManager.loginMain_Res_Path);
					return;
				}

				// Applies the login background to gameLoadUI before counting this load.
				Texture tex = bundle.Load("login_main", typeof(Texture)) as Texture;
				GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture = tex;
				
				loadedFont++;
				if (loadedFont >= staticFontDict.Count + 1)
				{
					isFontLoaded = true;
					if (Instance.initialUI != null && Instance.initialUI.IsVisible) {
						GameManager.Instance.gameLaunchUI.pageObject.gameObject.SetActive(false);
						Instance.initialUI.backgroundTexture.mainTexture = GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture;
					}
				}
			}), null);
	}

	// 分享自己的战力到微信好友，微信好友分享功能，微信朋友圈分享功能

	/// <summary>
	/// 微信分享时分享图标的字节数组
	/// </summary>
	private void InitWXShare()
	{
		// Starts the icon download coroutine, which prefers the copy cached on disk.
		CoroutineTool.DoCoroutine(GetWXIconTexture("http://data1.share-assets.example/images/share/share_1.png"));
	}

	private IEnumerator GetWXIconTexture(string url)
	{
        // The icon is cached under persistentDataPath so later sessions can skip the download.
        string shareIconPath = Application.persistentDataPath + "/temp/share.png";
        string shareIconDir = Application.persistentDataPath + "/temp/";
        if (System.IO.File.Exists(shareIconPath))
        {
            this.wxIconBytes = System.IO.File.ReadAllBytes(shareIconPath);
        } 
        // A non-empty cached file ends the coroutine without any network request.
        if (this.wxIconBytes != null && this.wxIconBytes.Length > 0) {
			Debug.LogWarning (this.wxIconBytes.Length);
			yield break;
		}
        WWW www = new WWW(url);
		yield return www;
        // On success the texture is encoded to PNG for wxIconBytes and written to the cache; a
        // failed request leaves wxIconBytes unchanged.
        if (www.isDone && www.error == null)
        {
			this.wxIconTexture = www.texture;
			Debug.Log (this.wxIconTexture.width+"  "+this.wxIconTexture.height);
			this.wxIconBytes = this.wxIconTexture.EncodeToPNG ();

            // Write failures are only logged; the in-memory bytes stay usable for this session.
            try
            {
                System.IO.Directory.CreateDirectory(shareIconDir);

                using (System.IO.FileStream fs = System.IO.File.Create(shareIconPath))
                {
                    fs.Write(this.wxIconBytes, 0, this.wxIconBytes.Length);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e);
            }
		}
	}
}
