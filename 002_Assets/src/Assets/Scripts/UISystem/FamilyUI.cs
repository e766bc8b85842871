/*
 * Drives the family page. When the player has no family, it lists, searches, creates and joins
 * families. When the player is in one, it shows chat, check-in, member management, team dispatch,
 * shop, enemy, attack-city and rank tabs. Showing the page first waits for a dynamic atlas;
 * AfterLoadAtlas then picks the in-family or not-in-family content and replays the current tab's
 * handler from tabActionDict. Server calls go through NetworkManager, and each callback changes
 * Player state and widgets only when the reply's "code" equals CODE_OK. Chat, family, member and
 * team rows are pooled between live lists under their tables and recycled lists under a recycle
 * transform. Init must run before the page is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using SLGSanGuo.DataClass;
using SimpleJson;

/// <summary>
/// Family ui.
/// </summary>
public class FamilyUI : BaseUI {
    /// <summary>
    /// Each value is a key into tabActionDict, and AfterLoadAtlas invokes
    /// tabActionDict[currentTab], so every value here needs a handler registered in Init or showing
    /// the page throws KeyNotFoundException.
    /// </summary>
    enum Tab {
        Chat,
        CheckIn,
        Manage,
        FamilyTeam,
        Shop,
        Enemy,
        AttackCity,
        Rank,
    }

    /// <summary>
    /// Every tab handler sets this sprite's height to background_chat_height.
    /// </summary>
    public UISprite background1;

    /// <summary>
    /// Parent transform for pooled family, member and chat rows that are not in use; reparenting a
    /// row here takes it out of its table's layout.
    /// </summary>
    public Transform recycle;

    public GameObject inFamilyContent;

    public UILabel announcementLabel;

    public UILabel inFamilyContentTitleLabel;

    public GameObject changeFamilyAnnouncement;

    public GameObject emailAll;

    public GameObject joinRule;

    public UITable chatContentTable;

    public UIScrollView chatScrollView;

    public UIInput chatInput;

    public GameObject unreadMessageDot;

    public UILabel dateLabel;

    public GameObject buttonCheckInCheckedContent;
    public GameObject buttonCheckInNotCheckedContent;

    /// <summary>
    /// Seven day slots, one per weekday starting from Monday; RefreshCheckInContent indexes the
    /// signing data by each slot's position in this list.
    /// </summary>
    public List<CheckInItem> checkItemList;

    public UILabel checkInLogLabel;

    public UIScrollView checkInLogScrollView;

    /// <summary>
    /// Shows Activeness divided by the level's ActiveValue; RefreshFamilyLevelUpInfo sets it.
    /// </summary>
    public UIProgressBar levelUpSlider;

    public UILabel levelUpSliderLabel;

    public UILabel levelUpInfoLabel;
    public GameObject levelUpButton;

    public GameObject uncheckInDot;

    public FamilyIconContent checkInFamilyIconContent;

    public UITable familyMemberItemTable;

    public UIScrollView familyMemberScollview;

    public UILabel familyIDLabel;

    public UILabel familyMemberCountLabel;

    public UILabel dismissLabel;

    public UIInput emailTitleInput;

    public UIInput emailContentInput;

    public UIInput familyAnnouncementInput;

    public UIInput sloganInput;

    /// <summary>
    /// Holds the minimum city level used by the join rule: GetFamilyInfo loads it from the family,
    /// and ButtonSaveJoinRuleOnClick sends it to the server.
    /// </summary>
    public FamilyJoinFilterContent familyJoinFilterContent;

    public GameObject notInFamilyContent;

    public GameObject familyListObject;

    public GameObject createFamilyObject;
    public GameObject searchFamilyObject;
    public GameObject buttonJoinAvailableContent;
    public GameObject buttonJoinNotAvailableContent;

    public UITable familyItemTable;

    public UILabel createFamilyTitleLabel;
    public UILabel createFamilyTipLabel;

    public UIInput familyNameInput;

    public UILabel enterNameLabel;

    public UILabel changeNameTipLabel;

    /// <summary>
    /// Preview of the icon being chosen in the create/settings panel; the three SelectedFamilyIcon*
    /// setters redraw it.
    /// </summary>
    public FamilyIconContent selectedFamilyIconContent;

    public UILabel buttonConfirmLabel;

    public UIInput familyIDInput;

    public FamilyShopContent familyShopContent;

    public FamilyEnemyLogContent familyEnemyLogContent;

    public FamilyAttackCityContent familyAttackCityContent;

    public FamilyMoneyPacketContent familyMoneyPacketContent;

    public UISprite familyMoneyPacketRedDotSprite;

    public Transform familyHelpTransform;

    /// <summary>
    /// Loaded lazily from Resources the first time a chat row has to be created rather than reused.
    /// </summary>
    GameObject chatContentPrefab;
    GameObject familyItemPrefab;
    /// <summary>
    /// Row the player last clicked in the family list; null means no selection, which keeps the
    /// join button in its unavailable state.
    /// </summary>
    FamilyItem selectedFamilyItem;
    /// <summary>
    /// chatContentItemList holds the rows shown in chatContentTable, one per entry in
    /// Player.Family.ChatList and in the same order. RefreshChatContent grows or shrinks it to that
    /// count by moving rows to and from recycledChatContentItemList.
    /// </summary>
    List<ChatAgentItem> chatContentItemList = new List<ChatAgentItem>(20);
    List<ChatAgentItem> recycledChatContentItemList = new List<ChatAgentItem>(10);
    /// <summary>
    /// Live and recycled family-list rows. GetAnFamilyItem takes from the recycled list before
    /// creating new ones, and RecycleAllFamilyItem returns every live row to it.
    /// </summary>
    List<FamilyItem> familyItemList = new List<FamilyItem>(10);
    List<FamilyItem> recycledFamilyItemList = new List<FamilyItem>(10);
    /// <summary>
    /// Live and recycled member rows, filled by RefreshManageContent through GetAnFamilyMemberItem.
    /// </summary>
    List<FamilyMemberItem> familyMemberItemList = new List<FamilyMemberItem>(20);
    List<FamilyMemberItem> recycledFamilyMemberItemList = new List<FamilyMemberItem>(20);
    GameObject familyMemberItemPrefab;
    
    // Store the content of check log
    StringBuilder checkLogStringBuildier;

    /// <summary>
    /// Every tab handler assigns this height, so switching tabs never changes the background size.
    /// </summary>
    int background_chat_height = 1000;

    /// <summary>
    /// Survives hiding the page, so the next AfterLoadAtlas replays the tab that was open last; it
    /// starts on Chat.
    /// </summary>
    Tab currentTab = Tab.Chat;

    /// <summary>
    /// Filled once in Init with eight entries; the 4 is only an initial capacity. Because Init uses
    /// Dictionary.Add, a second Init call would throw on the duplicate keys.
    /// </summary>
    Dictionary<Tab, Action> tabActionDict = new Dictionary<Tab, Action> (4);

    int selectedFamilyIconId;
    /// <summary>
    /// Setting this redraws selectedFamilyIconContent with all three selected values, so the
    /// preview always matches the id, outline id and icon string together.
    /// </summary>
    public int SelectedFamilyIconId {
        get {
            return selectedFamilyIconId;
        }
        
        set {
            selectedFamilyIconId = value;
            RefeshSelectedFamilyIcon();
        }
    }

    int selectedFamilyIconOutlineId;
    /// <summary>
    /// Like SelectedFamilyIconId, the setter redraws the preview with all three selected values.
    /// </summary>
    public int SelectedFamilyIconOutlineId {
        get {
            return selectedFamilyIconOutlineId;
        }

        set {
            selectedFamilyIconOutlineId = value;
            RefreshSelectedFamilyOutlineIcon();
        }
    }

    string selectedFamilyIconString = string.Empty;
    /// <summary>
    /// The setter calls RefreshSelectedFamilyOutlineIcon, which resets the preview with the same
    /// three values that RefeshSelectedFamilyIcon uses, so the result is identical.
    /// </summary>
    public string SelectedFamilyIconString {
        get {
            return selectedFamilyIconString;
        }

        set {
            selectedFamilyIconString = value;
            RefreshSelectedFamilyOutlineIcon();
        }
    }

    public UITable familyTeamTable;
    public Transform familyTeamRecycle;
    /// <summary>
    /// Live and recycled team rows. Recycled rows sit under familyTeamRecycle, and
    /// GetAvailableFamilyTeamItem takes from the front of the recycled list.
    /// </summary>
    List<FamilyTeamItem> familyTeamItemList = new List<FamilyTeamItem>();
    List<FamilyTeamItem> recycledFamilyTeamItemList = new List<FamilyTeamItem>();
    /// <summary>
    /// familyTeamList and familyTeamDict are rebuilt from familyTeamMemberList on every
    /// RefreshFamilyTeamList. familyTeamMemberList itself is refilled from the server by
    /// GetFamilyTeamDataCallback.
    /// </summary>
    List<FamilyTeam> familyTeamList = new List<FamilyTeam>();
    Dictionary<long, FamilyTeam> familyTeamDict = new Dictionary<long, FamilyTeam>();
    List<FamilyTeamMember> familyTeamMemberList = new List<FamilyTeamMember>();
    public UIScale buttonScale;
    public UISprite buttonNormalSprite;
    public UISprite buttonGraySprite;
    public UILabel buttonNormalLabel;
    public UILabel buttonGrayLabel;
    bool needGetFamilyTeamData = false;
    /// <summary>
    /// Read only in Init: if set before Init runs, Init requests team data once and then clears it.
    /// </summary>
    public bool NeedGetFamilyTeamData {
        get {
            return needGetFamilyTeamData;
        }
        
        set {
            needGetFamilyTeamData = value;
        }
    }
    public UISprite teamRedDotSprite;
    public GameObject logTabObject;
    public FamilyTeamSummaryContent familyTeamSummaryContent;
    
    /// <summary>
    /// JoinFamilyTeamCallback clears this on a successful join and calls Rollback on a failed one.
    /// </summary>
    FamlyTeamHeroDispatchRollback mFamilyTeamRollback = new FamlyTeamHeroDispatchRollback();
    public FamlyTeamHeroDispatchRollback FamilyTeamRollback {
        get {
            return mFamilyTeamRollback;
        }
        
        set {
            mFamilyTeamRollback = value;
        }
    }

    public Action Event_FamilyAtlas_Loaded;
    public UIAtlas familyAtlas;
    /// <summary>
    /// Passed to DynamicAtlasProvider when the page is shown, and AfterLoadAtlas runs once the
    /// atlas is provided for the page.
    /// </summary>
    public UISprite[] dynamicSprites;
    public AssetBundle assetBundle;

    /// <summary>
    /// Latest visibility requested through SetPageVisible. AfterLoadAtlas runs after the atlas
    /// arrives and applies this value, so a hide requested in between is not undone.
    /// </summary>
    bool mPageVisible = false;

    GameObject familyTeamPrefab;
    /// <summary>
    /// Pending team-join state for a quit-then-join chain. JoinTeam stores the caller's callback
    /// here, QuitTeamSuccess starts the join when hasHeroNeedToJoinTeam is set, and
    /// JoinFamilyTeamCallback invokes this callback with the join reply.
    /// </summary>
    Action<JsonObject, bool> mFinishCallback;
    /// <summary>
    /// Team id sent with the join request. It is 0 when GetAvailableTeamId finds no open team, and
    /// JoinTeamSuccess resets it to 0.
    /// </summary>
    long mTargetTeamId;
    bool hasHeroNeedToJoinTeam;
    Hero heroWaitForJoin;
    
    void Start() {
        // Registers this component with the UI system when one exists, then hides the page until
        // SetPageVisible(true) is called.
        if (UISystem.Instance != null) {
            UISystem.Instance.familyUI = this;
        }
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// One-time wiring: subscribes to Player and team-storage events, fills tabActionDict, loads
    /// the team prefab and sets the initial button states. The subscriptions and the dictionary
    /// fills are not guarded, so this must run only once.
    /// </summary>
    public void Init() {
        Player.Instance.Event_GetFamilyInfo += GetFamilyInfo;
        Player.Instance.Event_FamilyQuited += PlayerFamilyDismissedOrQuited;
        Player.Instance.Event_FamilyDismissed += PlayerFamilyDismissedOrQuited;
        Player.Instance.Event_FamilyLost += OnFamilyLost;
        // A zero FamilyId means the player has no family, so no family info is fetched. When the
        // info arrives, the callback labels the dismiss button by role and requests the
        // money-packet data.
        if (Player.FamilyId != 0) {
            Player.RequestFamilyInfo(-1, () => {
                if (Player.FamilyRole == FamilyRole.Owner) {
                    dismissLabel.text = TextManager.GetText("dismiss_family");
                } else {
                    dismissLabel.text = TextManager.GetText("quit_family");
                }

                familyMoneyPacketContent.RequestMoneyPacketGiverDatas();
            });
        }
        
        // selectedFamilyItem is still null here, so the join button starts in its unavailable
        // state.
        buttonJoinAvailableContent.SetActive(selectedFamilyItem != null);
        buttonJoinNotAvailableContent.SetActive(selectedFamilyItem == null);
        
        chatInput.selectAllTextOnFocus = false;
        familyNameInput.selectAllTextOnFocus = false;
        familyAnnouncementInput.selectAllTextOnFocus = false;
        familyIDInput.selectAllTextOnFocus = false;
       
        // Maps each tab to its click handler so AfterLoadAtlas can reopen whichever tab was
        // active.
        tabActionDict.Add(Tab.Chat, ChatTabOnClick);
        tabActionDict.Add(Tab.CheckIn, CheckInTabOnClick);
        tabActionDict.Add(Tab.Manage, ManageTabOnClick);
        tabActionDict.Add(Tab.FamilyTeam, FamilyTeamTabOnClick);
        tabActionDict.Add(Tab.Shop, ShopTabOnClick);
        tabActionDict.Add(Tab.Enemy, EnemyOnClick);
        tabActionDict.Add(Tab.AttackCity, AttackCityOnClick);
        tabActionDict.Add(Tab.Rank, RankOnClick);
        
        // The checked and not-checked button contents are mutually exclusive, and the reminder dot
        // is shown only while today's check-in is still open.
        buttonCheckInCheckedContent.SetActive(Player.TodayCheckIn);
        buttonCheckInNotCheckedContent.SetActive(!Player.TodayCheckIn);
        uncheckInDot.SetActive(!Player.TodayCheckIn);

        // Must be loaded before AddNewFamilyTeamItem runs, because that method instantiates this
        // prefab without a null check.
        familyTeamPrefab = Resources.Load("Prefab/FamilyTeamItem") as GameObject;
        // A team state change redraws both the join/quit button and the team tab's red dot. Hero
        // changes in the team storage redraw only the button.
        Player.Instance.Event_FamilyTeamStateChanged += UpdateJoinButtonLabel;
        Player.Instance.Event_FamilyTeamStateChanged += UpdateTeamRedDot;
        GameSystem.MyFamilyTeamStorage.Event_Hero_Changed += (hero) => {
            UpdateJoinButtonLabel();
        };

        // Lets other code request a team-data fetch before Init has run; the flag is cleared so
        // the fetch happens once.
        if (NeedGetFamilyTeamData) {
            NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
            NeedGetFamilyTeamData = false;
        }

        // The log tab is shown only when the team feature flag is non-zero; FamilyTeamTabOnClick
        // checks the same flag.
        if (Constant.ENABLE_FAMILY_TEAM != 0) {
            logTabObject.SetActive(true);
        } else {
            logTabObject.SetActive(false);
        }

        // Typing a name re-evaluates whether the name-change cost tip is shown.
        EventDelegate.Add(familyNameInput.onChange, UpdateChangeFamilyNameTip);

        // Releases the dynamic atlas when this page leaves the UI queue, matching the release in
        // SetPageVisible(false).
        Event_QuitQueue += (BaseUI a) => {
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.Family, pageGameObject);
        };

        familyMoneyPacketContent.Init();

        familyJoinFilterContent.Init();
    }
    
    /// <summary>
    /// Handler for Player's family-info event. It subscribes to the current Family's level,
    /// activeness, unread-message and money-packet events, and copies the announcement, slogan and
    /// minimum entry level into the edit inputs so those panels open with the current values.
    /// </summary>
    void GetFamilyInfo() {
        Player.Family.Event_LevelChanged += FamilyLevelChanged;
        Player.Family.Event_ActivenessChanged += FamilyActivenessChanged;
        Player.Family.Event_UnreadMessage += FamilyHasUnreadMessage;
        Player.Family.Event_HasNewMoneyPacket += UpdateFamilyMoneyPacketRedDot;
        
        familyAnnouncementInput.value = Player.Family.Announcement;
        sloganInput.value = Player.Family.Slogan;

        familyJoinFilterContent.RequiredCityLevel = Player.Family.MinLevelToEnter;

        UpdateFamilyMoneyPacketRedDot();
    }

    /// <summary>
    /// Drops all chat rows so a later family starts with an empty chat. If the page is open, it
    /// pops back to the city page; when the player-info page was also visible, it re-shows that
    /// page after the pop.
    /// </summary>
    void PlayerFamilyDismissedOrQuited() {
        RecycleAllFamilyChatContentItem();
        if (IsVisible) {
            if (UISystem.Instance.playerInfoUI.IsVisible) {
                UISystem.PopPageStopAt(UISystem.Instance.cityUI);
                UISystem.Instance.playerInfoUI.SetPageVisible(true);
            } else {
                UISystem.PopPageStopAt(UISystem.Instance.cityUI);
            }
        }
    }
    
    /// <summary>
    /// Showing does not call the base method directly. It asks for the atlas, and AfterLoadAtlas
    /// calls base.SetPageVisible with the stored mPageVisible. Hiding calls base at once and
    /// cancels the atlas request.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0) {
        mPageVisible = visible;
        if (visible) {
            // The first-visit help tip is recorded as shown before it opens, so it appears only
            // once.
            if (!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.family)) {
                OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.family, true);
                UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_family"), LocalizationTool.GetText("once_help_title_family"), familyHelpTransform);
            }

            DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.Family, pageGameObject, dynamicSprites, AfterLoadAtlas);
        } else {
            base.SetPageVisible(false);
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.Family, pageGameObject);
        }
    }
    
    /// <summary>
    /// A level change alters both the level-up target and the check-in rewards, which DataManager
    /// looks up by family level, so both panels are redrawn.
    /// </summary>
    void FamilyLevelChanged() {
        RefreshFamilyLevelUpInfo();

        RefreshCheckInContent();
    }
    
    void FamilyActivenessChanged() {
        RefreshFamilyLevelUpInfo();
    }
    
    /// <summary>
    /// While the page is visible, it fetches new chat from the time of the last cached message, or
    /// passes -1 when none is cached. The dot stays lit only if another tab is active. When the
    /// page is hidden, it only lights the dot, and the fetch happens when ShowInFamilyContent runs.
    /// </summary>
    void FamilyHasUnreadMessage() {
        // Update unreadMessageDot
        if (IsVisible) {
            if (currentTab != Tab.Chat) {
                unreadMessageDot.SetActive(true);
            } else {
                unreadMessageDot.SetActive(false);
                
                // On the chat tab the new messages count as read at once, so the city page's
                // indicator is cleared too.
                UISystem.Instance.cityUI.MarkAllFamilyMessagedRead();
            }

            Player.Family.ChatNeedUpdate = false;

            if (Player.Family.LastFamilyChatInList != null) {
                Player.RequestFamilyInfo(Player.Family.LastFamilyChatInList.time, RequestFamilyInfoFinish);
            } else {
                Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);
            }
        } else {
            unreadMessageDot.SetActive(true);
        }
    }
    
    // 刷新军团升级信息
    void RefreshFamilyLevelUpInfo() {
        // Title reads level, the localized "level" text, then the name; for example 3, "Lv" and
        // "Red" give "3Lv  Red".
        inFamilyContentTitleLabel.text = string.Format("{0}{1}  {2}", Player.Family.Level, TextManager.GetText("level"), Player.Family.Name);

        // Multiplying by 1f forces float division: Activeness 300 of ActiveValue 1000 gives 0.3,
        // where integer division would give 0.
        levelUpSlider.value = Player.Family.Activeness * 1f / Player.Family.LevelData.ActiveValue;
        levelUpSliderLabel.text = string.Format("{0}/{1}", Player.Family.Activeness, Player.Family.LevelData.ActiveValue);

        // How much activeness is still missing. For example, with ActiveValue 1000 and Activeness
        // 1200 the difference is -200, so the level-up button shows and the info label hides. At
        // 700 the difference is 300, and the label shows 300 with the next level.
        int difference = Player.Family.LevelData.ActiveValue - Player.Family.Activeness;
        levelUpInfoLabel.text = string.Format(TextManager.GetText("family_level_up_info"), difference, Player.Family.Level + 1);
        levelUpButton.SetActive(difference <= 0);
        levelUpInfoLabel.gameObject.SetActive(difference > 0);
    }
    
    /// <summary>
    /// Swaps to in-family content and fetches chat incrementally from the last cached message time,
    /// or with -1 when nothing is cached. RequestFamilyInfoFinish then redraws every in-family
    /// panel.
    /// </summary>
    void ShowInFamilyContent() {
        notInFamilyContent.SetActive(false);
        inFamilyContent.SetActive(true);

        // Update chat content
        Player.Family.ChatNeedUpdate = false;
        if (Player.Family != null && Player.Family.LastFamilyChatInList != null) {
            Player.RequestFamilyInfo(Player.Family.LastFamilyChatInList.time, RequestFamilyInfoFinish);
        } else {
            Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);
        }
        
        // Disable unrelated contents
        changeFamilyAnnouncement.SetActive(false);
        emailAll.SetActive(false);
        joinRule.SetActive(false);
    }
    
    /// <summary>
    /// Swaps to the no-family view with the family list showing and the create and search overlays
    /// closed. It then reloads the list; the join button stays unavailable until a row is clicked.
    /// </summary>
    void ShowNotInFamilyContent() {
        notInFamilyContent.SetActive(true);
        inFamilyContent.SetActive(false);
        inFamilyContent.SetActive(false);
        familyListObject.SetActive(true);
        createFamilyObject.SetActive(false);
        searchFamilyObject.SetActive(false);

        NetworkManager.SearchAllFamily(SearchAllFamilyFinish);

        buttonJoinNotAvailableContent.SetActive(true);
        buttonJoinAvailableContent.SetActive(false);
    }
    
    /// <summary>
    /// Redraws every in-family panel from Player.Family, so it needs Player.Family to be set.
    /// </summary>
    public void RefreshFamilyContent() {
        inFamilyContentTitleLabel.text = string.Format("{0}{1}  {2}", Player.Family.Level, TextManager.GetText("level"), Player.Family.Name);
        announcementLabel.text = Player.Family.Announcement;

        RefreshFamilyLevelUpInfo();
        RefreshChatContent();
        RefreshCheckInContent();
        RefreshManageContent();
    }
    
    /// <summary>
    /// Makes the row count equal the chat count, then rebinds every row by index. For example, 12
    /// rows and 9 chats recycle 3 rows from the front, while 5 rows and 9 chats add 4 rows. Rows
    /// are reused in order, so row i always shows ChatList[i].
    /// </summary>
    void RefreshChatContent() {
        int difference = chatContentItemList.Count - Player.Family.ChatList.Count;
        if (difference > 0) {
            for (int i = 0; i < difference; i++) {
                RecycleChatItemFromUsedItemList();
            }
        } else if (difference < 0) {
            for (int i = 0; i < -difference; i++) {
                AddNewChatItemToUsedItemList();
            }
        }
        int count = Player.Family.ChatList.Count;
        for (int i = 0; i < count; i++) {
            chatContentItemList[i].CommonChatData = Player.Family.ChatList[i];
            // Each row is named by its message time, and rows that are not ChatType.chatTime get a
            // "-d" suffix, so a time row and a message row with the same time still get distinct
            // names.
            chatContentItemList[i].gameObject.name = Player.Family.ChatList[i].time.ToString();
            if (Player.Family.ChatList[i].chatType != ChatType.chatTime) {
                chatContentItemList[i].gameObject.name += "-d";
            }
        }
        chatContentTable.Reposition();

        // When the content is taller than the view, it pins to the bottom so the newest messages
        // show after ResetPosition; otherwise it pins to the top. The panel check skips this while
        // the scroll view has no panel.
        if (chatScrollView.panel != null) {
            if (chatScrollView.shouldMoveVertically) {
                chatScrollView.contentPivot = UIWidget.Pivot.Bottom;
            } else {
                chatScrollView.contentPivot = UIWidget.Pivot.Top;
            }
            chatScrollView.ResetPosition();
        }
    }
    
    void RefreshCheckInContent() {
        // The zh-CN culture fixes the date and weekday format whatever the device locale is.
        dateLabel.text = DateTime.Now.ToString("yyyy-MM-dd, dddd", System.Globalization.CultureInfo.CreateSpecificCulture("zh-CN"));
        // Shifts DayOfWeek so Monday is 0. Monday (1) becomes 0 and Saturday (6) becomes 5, while
        // Sunday (0) becomes -1 and the +7 below turns it into 6.
        int checkedInDayIndex = (int)DateTime.Now.ToLocalTime().DayOfWeek - 1;
        if (checkedInDayIndex < 0) {
            checkedInDayIndex += 7;
        }
        
        int dayIndex = 0;
        // Signing data for the family's current level; each slot i in checkItemList takes entry i.
        List<FamilySigningData> teamSigningList = DataManager.GetFamilySigningData(Player.Family.Level);
        foreach (var item in checkItemList) {
            item.FamilySigningData = teamSigningList[dayIndex];
            // Slots before today show as history and unchecked. Today's slot shows the player's
            // actual check-in state, and later slots show as future and unchecked.
            if (dayIndex < checkedInDayIndex) {
                // History Day
                item.SetAsHistory();
                item.IsChecked = false;
            } else if (dayIndex == checkedInDayIndex) {
                // Today
                item.SetAsToday();
                item.IsChecked = Player.TodayCheckIn;
            } else {
                // Future Day
                item.SetAsFuture();
                item.IsChecked = false;
            }            
            dayIndex ++;
        }
        
        RefreshCheckInFamilyIconContent();
    }
    
    /// <summary>
    /// Returns early without a family. Otherwise it redraws the member count, the family ID and the
    /// member rows from Player.Family.MemberList.
    /// </summary>
    void RefreshManageContent() {
        if (Player.Family == null) {
            return;
        }
        
        familyMemberCountLabel.text = string.Format("{0} {1}/{2}", TextManager.GetText("family_member"), 
            Player.Family.MemberNumber, 
            Player.Family.LevelData.MemberLimit);
        familyIDLabel.text = string.Format("{0}ID\n{1}", TextManager.GetText("family"), Player.Family.ID);
        
                
        // All rows are recycled first and then rebound in member-list order, so no row keeps stale
        // member data.
        RecycleAllFamilyMemberItem();
        
        int count = 1;
        foreach (var item in Player.Family.MemberList) {
            FamilyMemberItem newMemberItem = GetAnFamilyMemberItem();
            // The owner's row is named "0" and others "1" plus a 4-digit counter, so "0" comes
            // before every other name in string order. The counter also advances past the owner:
            // if the owner is first, the next member is "10002".
            if (item.role != FamilyRole.Owner) {
                newMemberItem.name = string.Format("1{0:0000}", count);
            } else {
                newMemberItem.name = "0";
            }
            newMemberItem.FamilyMember = item;
            
            count++;
        }
        
        familyMemberItemTable.Reposition();
        familyMemberScollview.ResetPosition();
    }
    
    void RefreshCheckInFamilyIconContent() {
        if (Player.Family == null) {
            return;
        }
        
        // Shows the family's saved icon, outline and icon string in the check-in panel.
        checkInFamilyIconContent.Reset(Player.Family.FamilyIconId, Player.Family.FamilyIconOutlineId, Player.Family.FamilyIconString);
    }
    
    void RefeshSelectedFamilyIcon() {
        selectedFamilyIconContent.Reset(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString);
    }

    void RefreshSelectedFamilyOutlineIcon() {
        selectedFamilyIconContent.Reset(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString);
    }

    /// <summary>
    /// Opens the panel shared with settings in create mode. The preview is reset directly to 0, 0
    /// and empty, while the SelectedFamilyIcon* fields keep whatever values they last had.
    /// </summary>
    public void ButtonCreateFamilyOnClick() {
        createFamilyObject.SetActive(true);
        buttonConfirmLabel.text = LocalizationTool.GetText("create");
        createFamilyTitleLabel.text = LocalizationTool.GetText("create_family");
        // Shows the creation cost; UpdateChangeFamilyNameTip below decides whether the label is
        // visible.
        createFamilyTipLabel.text = "x" + Constant.CREATE_FAMILY_COST;
        enterNameLabel.text = LocalizationTool.GetText("enter_family_name");
        selectedFamilyIconContent.Reset(0, 0, string.Empty);
        UpdateChangeFamilyNameTip();
    }

    public void ButtonSearchFamilyOnClick() {
        searchFamilyObject.SetActive(true);
    }
    
    /// <summary>
    /// Input that is not an integer is ignored silently; no request is sent.
    /// </summary>
    public void ButtonDoSearchFamilyOnClick() {
        int id;
        if (!int.TryParse(familyIDInput.value, out id)) {
            return;
        }
        NetworkManager.SearchFamilyByID(id, SearchFamilyByIDFinish);
    }

    public void ButtonRefreshFamilyOnClick() {
        NetworkManager.SearchAllFamily(SearchAllFamilyFinish);
    }
    
    public void ButtonJoinFamilyOnClick() {
        // The available content is active only after a row has been selected, which keeps
        // selectedFamilyItem non-null on the path below.
        if (buttonJoinAvailableContent.activeSelf) {
            // The city-level requirement is checked on the client before any join request is sent.
            if (City.CityLevel >= selectedFamilyItem.Family.MinLevelToEnter) {
                NetworkManager.JoinFamily(selectedFamilyItem.Family.ID, JoinFamilyFinish);
            } else {
                UISystem.ShowDialog(LocalizationTool.GetText("not_satisfy_family_entry_requirement"));
            }
        }
    }

    /// <summary>
    /// The backdrop behind the page hides it through SetPageVisible, which also releases the atlas.
    /// </summary>
    public void BlackOnClick() {
        SetPageVisible(false);
    }

    public void CreateFamilyBlackOnClick() {
        createFamilyObject.SetActive(false);
    }
    
    public void SearchFamilyBlackOnClick() {
        searchFamilyObject.SetActive(false);
    }

    public void ChangeFamilyAnnouncementBlackOnClick() {
        changeFamilyAnnouncement.SetActive(false);
    }

    public void EmailAllBlackOnClick() {
        emailAll.SetActive(false);
    }

    public void JoinRuleBlackOnlick() {
        joinRule.SetActive(false);
    }
    
    /// <summary>
    /// UIEventTrigger.current is the row that fired the click. Every other row is deselected, so at
    /// most one row is selected at a time.
    /// </summary>
    public void FamilyItemOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        selectedFamilyItem = UIEventTrigger.current.GetComponent<FamilyItem>();
        buttonJoinAvailableContent.SetActive(selectedFamilyItem != null);
        buttonJoinNotAvailableContent.SetActive(selectedFamilyItem == null);
        
        foreach (var item in familyItemList) {
            item.Selected = item == selectedFamilyItem;
        }
    }
    
    public void FamilyMemberItemOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        FamilyMemberItem memberItem = UIEventTrigger.current.GetComponent<FamilyMemberItem>();
        // Clicking your own row opens the player-info page in "mine" mode; other members open in
        // family mode.
        if (memberItem.FamilyMember.uid != Player.UID) {
            UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.family, memberItem.FamilyMember.uid, PKType.FromFamily, null);
        } else {
            UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.mine, memberItem.FamilyMember.uid, PKType.FromFamily, null);
        }
    }

    public void ButtonCheckInOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // A second tap after checking in does nothing, and the request is sent only while today is
        // still open.
        if (!Player.TodayCheckIn) {
            NetworkManager.FamilyCheckIn(FamilyCheckInFinish);
        }
    }
    
    public void ButtonLevelUpOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // Requires a vice owner or owner and enough activeness; the same test drives the
        // visibility of levelUpButton.
        if (CheckHasPermission(FamilyPermission.levelUp) && Player.Family.Activeness >= Player.Family.LevelData.ActiveValue) {
            NetworkManager.FamilyUpgrade(FamilyUpgradeFinish);
        }
    }
    
    public void ButtonDismissOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The owner's action dismisses the family and anyone else's quits it, and both ask for
        // confirmation first.
        if (Player.FamilyRole == FamilyRole.Owner) {
            UISystem.ShowDialog(TextManager.GetText("confirm_dismiss_family"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate(bool result) {
                if (result) {
                    Player.DismissFamily();
                }
            });
        } else {
            UISystem.ShowDialog(LocalizationTool.GetText("confirm_quit_family"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate(bool result) {
                if (result) {
                    Player.QuitFamily();
                }
            });
        }
    }

    public void ButtonSettingsOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Owner only. It fills the shared create panel with the family's current name and icon,
        // and the Selected* setters redraw the preview.
        if (Player.Family != null && CheckHasPermission(FamilyPermission.setting)) {
            createFamilyObject.SetActive(true);
            buttonConfirmLabel.text = LocalizationTool.GetText("confirm");
            createFamilyTipLabel.text = string.Format(LocalizationTool.GetText("family_setting_cost_tip_"), Constant.CHANGE_FAMILY_NAME_COST);
            createFamilyTitleLabel.text = LocalizationTool.GetText("family_settings");
            enterNameLabel.text = LocalizationTool.GetText("change_family_name");
            familyNameInput.value = Player.Family.Name;
            SelectedFamilyIconId = Player.Family.FamilyIconId;
            SelectedFamilyIconOutlineId = Player.Family.FamilyIconOutlineId;
            SelectedFamilyIconString = Player.Family.FamilyIconString;
            UpdateChangeFamilyNameTip();
        } else {
            UISystem.ShowDialog(LocalizationTool.GetText("only_family_creator_can_modify"));
        }
    }

    public void ButtonAnnouncementOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Opens the announcement editor only for the owner or vice owner, and shows no message
        // otherwise.
        if (CheckHasPermission(FamilyPermission.announce)) {
            changeFamilyAnnouncement.SetActive(true);
        }
    }
    
    public void ButtonChangeAnnouncementOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Empty announcements are refused on the client; ChangeFamilyAnnouncementFinish stores the
        // text only after the server accepts it.
        if (string.IsNullOrEmpty(familyAnnouncementInput.value)) {
            UISystem.ShowDialog(TextManager.GetText("family_announcement_cannot_be_empty"));
        } else {
            NetworkManager.ChangeFamilyAnnouncement(familyAnnouncementInput.value, ChangeFamilyAnnouncementFinish);
        }
    }

    public void ButtonJoinRuleOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (CheckHasPermission(FamilyPermission.slogan)) {
            joinRule.SetActive(true);
        }
    }

    public void ButtonSaveJoinRuleOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Sends the slogan together with the minimum city level from the filter content; both are
        // stored locally only after a successful reply.
        if (string.IsNullOrEmpty(sloganInput.value)) {
            UISystem.ShowDialog(TextManager.GetText("family_slogan_cannot_be_empty"));
        }  else {
            NetworkManager.ChangeFamilySlogan(sloganInput.value, familyJoinFilterContent.RequiredCityLevel, ChangeFamilySloganFinish);
        }
    }
    
    public void ButtonEmailAllOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (CheckHasPermission(FamilyPermission.mail)) {
            emailAll.SetActive(true);
        }
    }

    public void ButtonSendEmailToAllMemberOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (string.IsNullOrEmpty(emailTitleInput.value) 
            || string.IsNullOrEmpty(emailContentInput.value)) {
            UISystem.ShowDialog(TextManager.GetText("family_email_cannot_be_empty"));
        } else {
            // Limits count string Length in UTF-16 units: the title can be at most 12 and the
            // content at most 100.
            if (emailTitleInput.value.Length > 12) {
                UISystem.ShowDialog(LocalizationTool.GetText("family_email_title_length_exceeded"));
            } else if (emailContentInput.value.Length > 100) {
                UISystem.ShowDialog(LocalizationTool.GetText("family_email_content_length_exceeded"));
            } else {
                NetworkManager.FamilyEmailAll(emailTitleInput.value, emailContentInput.value, FamilyEmailAllFinish);
            }
        }
    }

    /// <summary>
    /// Unlike CheckHasPermission, this shows a refusal dialog when it returns false.
    /// </summary>
    public bool CheckIsOwner() {
        if (Player.FamilyRole == FamilyRole.Owner) {
            return true;
        } else {
            UISystem.ShowDialog(TextManager.GetText("only_family_owner_can_modify"));
            return false;
        }
    }

    /// <summary>
    /// Pure role check with no dialog. Setting, dismiss and appoint need the owner. Announce,
    /// slogan, mail, declareWar, levelUp and kickMember accept the owner or vice owner. Any other
    /// permission returns false.
    /// </summary>
    public bool CheckHasPermission(FamilyPermission whichPermission) {
        switch (whichPermission) {
            case FamilyPermission.setting:
                return Player.FamilyRole == FamilyRole.Owner;
            case FamilyPermission.announce:
                return Player.FamilyRole == FamilyRole.Owner || Player.FamilyRole == FamilyRole.ViceOwner;
            case FamilyPermission.slogan:
                return Player.FamilyRole == FamilyRole.Owner || Player.FamilyRole == FamilyRole.ViceOwner;
            case FamilyPermission.mail:
                return Player.FamilyRole == FamilyRole.Owner || Player.FamilyRole == FamilyRole.ViceOwner;
            case FamilyPermission.declareWar:
                return Player.FamilyRole == FamilyRole.Owner || Player.FamilyRole == FamilyRole.ViceOwner;
            case FamilyPermission.levelUp:
                return Player.FamilyRole == FamilyRole.Owner || Player.FamilyRole == FamilyRole.ViceOwner;
            case FamilyPermission.dismiss:
                return Player.FamilyRole == FamilyRole.Owner;
            case FamilyPermission.kickMember:
                return Player.FamilyRole == FamilyRole.Owner || Player.FamilyRole == FamilyRole.ViceOwner;
            case FamilyPermission.appoint:
                return Player.FamilyRole == FamilyRole.Owner;
            default:
                return false;
        }
    }

    public void ButtonSendChatMessageOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Empty input sends nothing. The input text is read again in FamilySpeakFinish, so it
        // stays in the box until the server confirms.
        if (!string.IsNullOrEmpty(chatInput.value)) {
            NetworkManager.FamilySpeak(chatInput.value, FamilySpeakFinish);
        }
    }
    
    #region Tab Buttons
    // 聊天
    public void ChatTabOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Opening chat clears the unread dot here and the city page's family message indicator
        // below.
        unreadMessageDot.SetActive(false);
        
        currentTab = Tab.Chat;
        background1.height = background_chat_height;
        
        UISystem.Instance.cityUI.MarkAllFamilyMessagedRead();
    }
    
    // 签到
    public void CheckInTabOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        currentTab = Tab.CheckIn;
        background1.height = background_chat_height;
        
        // The check-in log is fetched again each time this tab opens.
        NetworkManager.GetFamilyLog(GetFamilyLogFinish);
    }
    
    // 管理
    public void ManageTabOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        currentTab = Tab.Manage;
        background1.height = background_chat_height;
        
        RefreshManageContent();
    }
    
    // 团队
    public void FamilyTeamTabOnClick() {
        // With the team feature off, the tab does nothing, not even the click sound.
        if (Constant.ENABLE_FAMILY_TEAM == 0) {
            return;
        }
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        currentTab = Tab.FamilyTeam;
        background1.height = background_chat_height;
        
        NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
    }
    
    // 商店
    public void ShopTabOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        currentTab = Tab.Shop;
        background1.height = background_chat_height;
    }
    
    // 仇敌
    public void EnemyOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        currentTab = Tab.Enemy;
        background1.height = background_chat_height;
    }
    
    // 攻城
    public void AttackCityOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        currentTab = Tab.AttackCity;
        background1.height = background_chat_height;
        
        familyAttackCityContent.RefreshContent();
    }
    
    // 排行
    public void RankOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        currentTab = Tab.Rank;
        background1.height = background_chat_height;
        
        // The rank tab redraws the money-packet content.
        familyMoneyPacketContent.RefreshContent();
    }
    #endregion
    
    void FlagOnClick() {
        
    }
    
    #region Network Callbacks
    /// <summary>
    /// On success, replaces the whole list with the returned families sorted by ascending ID and
    /// clears any selection, because the old selected row has been recycled.
    /// </summary>
    void SearchAllFamilyFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SearchFamilyFinish --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK) {
            JsonArray listData = data["list"] as JsonArray;
            RecycleAllFamilyItem();
            List<Family> familyList = new List<Family>(listData.Count);
            foreach (JsonObject item in listData) {
                Family family = Family.Parse(item);
                familyList.Add(family);
            }
            
            familyList.Sort(SortFamily);
            foreach (var item in familyList) {
                FamilyItem familyItem = GetAnFamilyItem();
                familyItem.Family = item;
                familyItem.Selected = false;
            }
            
            selectedFamilyItem = null;
            buttonJoinAvailableContent.SetActive(selectedFamilyItem != null);
            buttonJoinNotAvailableContent.SetActive(selectedFamilyItem == null);
            
            familyItemTable.Reposition();
        }
    }

    /// <summary>
    /// Ascending by family ID; for example, IDs 12, 5 and 9 display as 5, 9, 12.
    /// </summary>
    int SortFamily(Family family1, Family family2) {
        if (family1.ID > family2.ID) {
            return 1;
        } else if (family1.ID == family2.ID) {
            return 0;
        } else {
            return -1;
        }
    }
    
    /// <summary>
    /// Shows only the found family, clears the ID input, closes the search overlay and resets the
    /// selection.
    /// </summary>
    void SearchFamilyByIDFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SearchFamilyFinish --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK) {
            RecycleAllFamilyItem();

            Family family = Family.Parse(data["info"] as JsonObject);
        
            FamilyItem familyItem = GetAnFamilyItem();
            familyItem.Family = family;
            familyItem.Selected = false;
            
            familyItemTable.Reposition();
            
            familyIDInput.value = string.Empty;
            searchFamilyObject.SetActive(false);
            
            selectedFamilyItem = null;
            buttonJoinAvailableContent.SetActive(selectedFamilyItem != null);
            buttonJoinNotAvailableContent.SetActive(selectedFamilyItem == null);
        }
    }
    
    /// <summary>
    /// Rows are reparented under recycle and kept for reuse. Their click handlers stay attached, so
    /// GetAnFamilyItem does not add them again.
    /// </summary>
    void RecycleAllFamilyItem() {
        recycledFamilyItemList.AddRange(familyItemList);
        
        foreach (FamilyItem item in familyItemList) {
            item.transform.parent = recycle;
        }

        familyItemList.Clear();
    }
    
    void RecycleAllFamilyMemberItem() {
        recycledFamilyMemberItemList.AddRange(familyMemberItemList);
        
        foreach (FamilyMemberItem item in familyMemberItemList) {
            item.transform.parent = recycle;
        }

        familyMemberItemList.Clear();
    }
    
    void RecycleAllFamilyChatContentItem() {
        recycledChatContentItemList.AddRange(chatContentItemList);
        
        foreach (ChatAgentItem item in chatContentItemList) {
            item.transform.parent = recycle;
        }

        chatContentItemList.Clear();
    }

    /// <summary>
    /// Reuses the front recycled row if one exists. Otherwise it creates one under
    /// chatContentTable, loading the prefab on first use.
    /// </summary>
    void AddNewChatItemToUsedItemList() {
        if (recycledChatContentItemList.Count > 0) {
            ChatAgentItem item = recycledChatContentItemList[0];
            item.transform.parent = chatContentTable.transform;
            
            chatContentItemList.Add(item);
            recycledChatContentItemList.RemoveAt(0);
        } else {
            if (chatContentPrefab == null) {
                chatContentPrefab = Resources.Load("Prefab/ChatItemPrefabs/ChatAgentItem") as GameObject;
            }
            GameObject chatContentItemGameObject = NGUITools.AddChild(chatContentTable.gameObject, chatContentPrefab);
            ChatAgentItem item = chatContentItemGameObject.GetComponent<ChatAgentItem>();

            chatContentItemList.Add(item);
        }
    }

    /// <summary>
    /// Removes the front row; RefreshChatContent rebinds all remaining rows by index afterwards, so
    /// which row goes does not matter.
    /// </summary>
    void RecycleChatItemFromUsedItemList() {
        if (chatContentItemList.Count > 0) {
            ChatAgentItem item = chatContentItemList[0];
            item.transform.parent = recycle;
            
            recycledChatContentItemList.Add(item);
            chatContentItemList.RemoveAt(0);
        }
    }
    
    /// <summary>
    /// Takes the last recycled row, or creates one and registers FamilyItemOnClick on its trigger.
    /// The handler is added only at creation, so recycled rows never get a second one.
    /// </summary>
    FamilyItem GetAnFamilyItem() {
        FamilyItem item = null;
        if (recycledFamilyItemList.Count > 0) {
            item = recycledFamilyItemList[recycledFamilyItemList.Count - 1];
            recycledFamilyItemList.Remove(item);
            
            item.transform.parent = familyItemTable.transform;
        } else {
            if (familyItemPrefab == null) {
                familyItemPrefab = Resources.Load("Prefab/FamilyItem") as GameObject;
            }
            GameObject familyItemGameObject = NGUITools.AddChild(familyItemTable.gameObject, familyItemPrefab);
            item = familyItemGameObject.GetComponent<FamilyItem>();
            
            UIEventTrigger uiEventTrigger = familyItemGameObject.GetComponent<UIEventTrigger>();
            EventDelegate.Add(uiEventTrigger.onClick, FamilyItemOnClick);
        }
        
        familyItemList.Add(item);
        
        return item;
    }
    
    /// <summary>
    /// Same pooling as GetAnFamilyItem, for member rows in familyMemberItemTable with
    /// FamilyMemberItemOnClick as the handler.
    /// </summary>
    FamilyMemberItem GetAnFamilyMemberItem() {
        FamilyMemberItem item = null;
        if (recycledFamilyMemberItemList.Count > 0) {
            item = recycledFamilyMemberItemList[recycledFamilyMemberItemList.Count - 1];
            recycledFamilyMemberItemList.Remove(item);
            
            item.transform.parent = familyMemberItemTable.transform;
        } else {
            if (familyMemberItemPrefab == null) {
                familyMemberItemPrefab = Resources.Load("Prefab/FamilyMemberItem") as GameObject;
            }
            GameObject familyMemberItemGameObject = NGUITools.AddChild(familyMemberItemTable.gameObject, familyMemberItemPrefab);
            item = familyMemberItemGameObject.GetComponent<FamilyMemberItem>();
            
            UIEventTrigger uiEventTrigger = familyMemberItemGameObject.GetComponent<UIEventTrigger>();
            EventDelegate.Add(uiEventTrigger.onClick, FamilyMemberItemOnClick);
        }
        
        familyMemberItemList.Add(item);
        
        return item;
    }
    
    /// <summary>
    /// Create mode (no family): it needs a name and enough YuanBao, and sends only the icon id with
    /// the name; CreateFamilyFinish then sends the full icon. Settings mode (owner): a changed name
    /// costs CHANGE_FAMILY_NAME_COST after a confirmation, and the icon change is sent after the
    /// rename succeeds. An unchanged name sends the icon change alone.
    /// </summary>
    public void ButtonConfirmCreateFamilyOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Player.Family == null) {
            if (!string.IsNullOrEmpty(familyNameInput.value)) {
                if (Player.YuanBao >= Constant.CREATE_FAMILY_COST) {
                    NetworkManager.CreateFamily(SelectedFamilyIconId, familyNameInput.value, CreateFamilyFinish);
                } else {
                    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"));
                }
            }
        } else {
            if (Player.Family != null && Player.FamilyRole == FamilyRole.Owner) {
                if (familyNameInput.value != Player.Family.Name) {
                    UISystem.ShowDialog(string.Format(LocalizationTool.GetText("confirm_change_family_name_"), Constant.CHANGE_FAMILY_NAME_COST), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate(bool flag) {
                        if (flag) {
                            if (Player.YuanBao >= Constant.CHANGE_FAMILY_NAME_COST) {
                                NetworkManager.ChangeFamilyName(familyNameInput.value, (data) => {
                                    Debug.Log("ChangeFamilyName Callback(anonymous) -------------------- " + data.ToString());
                                    if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK) {
                                        // The server's remaining diamond count replaces the local
                                        // one when present.
                                        if (data.ContainsKey("leftDiamond")) {
                                            GameSystem.SetResourceCount(ResourceId.Diamond, Convert.ToInt32(data["leftDiamond"]));
                                        }
                                        
                                        NetworkManager.ChangeFamilyIcon(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString, ChangeFamilyIconCallback);
                                    }
                                });
                            } else {
                                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"));
                            }
                        }
                    });
                } else {
                    NetworkManager.ChangeFamilyIcon(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString, ChangeFamilyIconCallback);
                }
            }
        }
    }
    
    public void ButtonChooseFamilyIconOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.headIconChoosingUI.EnterMeFromFamilyIconChoosing();
    }

    public void ButtonChooseFamilyIconOutlineOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.headIconChoosingUI.EnterMeFromFamilyIconOutlineChoosing();
    }
    
    /// <summary>
    /// Deducts the cost locally rather than reading it from the reply, then sends the outline and
    /// icon string that the create request left out.
    /// </summary>
    void CreateFamilyFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("CreateFamilyFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            UISystem.ShowDialog(TextManager.GetText("confirm_create_family"), null, ConfirmStyle.Yes, XiaoChanStyle.normal, null, () => { });
            
            Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);
            Player.YuanBao -= Constant.CREATE_FAMILY_COST;

            NetworkManager.ChangeFamilyIcon(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString, ChangeFamilyIconAfterCreateFamilyCallback);
        }
    }

    void ChangeFamilyIconAfterCreateFamilyCallback(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeFamilyIconAfterCreateFamilyCallback --------------- with code:{0} data:{1}", code, data));
        
        // A failed icon update after creation only asks the player to set the icon again; the
        // family itself was already created.
        if (code != NetworkManager.CODE_OK) {
            UISystem.ShowDialog(LocalizationTool.GetText("need_reset_family_icon"));
        }
    }

    void ChangeFamilyIconCallback(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeFamilyIconCallback --------------- with code:{0} data:{1}", code, data));
        
        // The panel closes and the family info reloads only on success, so a failed change leaves
        // the panel open.
        if (code == NetworkManager.CODE_OK) {
            createFamilyObject.SetActive(false);
            
            Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);
        }
    }
    
    /// <summary>
    /// Common end point of create, join, icon change and chat fetches. It hides the list and create
    /// overlays, shows in-family content, redraws every panel and relabels the dismiss button by
    /// role.
    /// </summary>
    void RequestFamilyInfoFinish() {
        familyListObject.SetActive(false);
        createFamilyObject.SetActive(false);

        inFamilyContent.SetActive(true);

        RefreshFamilyContent();

        if (Player.FamilyRole == FamilyRole.Owner) {
            dismissLabel.text = TextManager.GetText("dismiss_family");
        } else {
            dismissLabel.text = TextManager.GetText("quit_family");
        }
    }

    void JoinFamilyFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("JoinFamilyFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            UISystem.ShowDialog(TextManager.GetText("confirm_join_family"), null, ConfirmStyle.Yes, XiaoChanStyle.normal, null, () => { });
            Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);
        }
    }
    
    /// <summary>
    /// Builds the new message locally from the input text and the reply's time instead of
    /// refetching chat, redraws the chat, then clears the input.
    /// </summary>
    void FamilySpeakFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilySpeakFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            CommonChatData newChat = new CommonChatData();
            newChat.uid = Player.UID;
            newChat.time = Convert.ToInt64(data["time"]);
            newChat.words = chatInput.value;
            newChat.playerName = Player.PlayerName;
            newChat.headIconId = Player.HeadIconId;
            newChat.vip = Player.Vip;
            
            Player.Family.AddPlayerSpeak(newChat);
            RefreshChatContent();
            
            chatInput.value = string.Empty;
        }
    }

    /// <summary>
    /// Rebuilds the log text in a reused StringBuilder, newest entry last by walking the array
    /// backwards. Each "log" string is split on commas, and field 1 picks the text key. Type 6
    /// formats fields 0 and 2, type 7 adds a role text from field 3, and any other type formats
    /// field 0 only.
    /// </summary>
    void GetFamilyLogFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyLogFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            JsonArray logData = data["data"] as JsonArray;
            
            if (checkLogStringBuildier == null) {
                checkLogStringBuildier = new StringBuilder(200);
            }
            // Empties the reused builder so entries from the last fetch do not stay.
            checkLogStringBuildier.Remove(0, checkLogStringBuildier.Length);
            
            for (int i = logData.Count - 1; i >= 0; i--) {
                JsonObject singleJsonData = logData[i] as JsonObject;
                string[] number = singleJsonData["log"].ToString().Split(',');
                string content;
                string key;
                
                int operateType = Convert.ToInt32(number[1]);
                if (operateType == 6) {
                    key = string.Format("family_log_{0}", operateType);
                    content = string.Format(LocalizationTool.GetText(key), number[0], number[2]);
                } else if (operateType == 7) {
                    key = string.Format("family_log_{0}", operateType);
                    content = string.Format(LocalizationTool.GetText(key), number[0], number[2], 
                                            LocalizationTool.GetText(string.Format("family_role_{0}", Convert.ToInt32(number[3]))));
                } else {
                    key = string.Format("family_log_{0}", operateType);
                    content = string.Format(LocalizationTool.GetText(key), number[0]);
                }
                
                checkLogStringBuildier.AppendLine(content);
            }
            
            checkInLogLabel.text = checkLogStringBuildier.ToString();
            
            // Same bottom/top pinning as the chat view, using the left-aligned pivots so the log
            // text stays at the left edge.
            if (checkInLogScrollView.panel != null) {
                if (checkInLogScrollView.shouldMoveVertically) {
                    checkInLogScrollView.contentPivot = UIWidget.Pivot.BottomLeft;
                } else {
                    checkInLogScrollView.contentPivot = UIWidget.Pivot.TopLeft;
                }
                checkInLogScrollView.ResetPosition();
            }
            
        }
    }
    
    /// <summary>
    /// On success, it marks today checked, using the same Monday-is-0 index as
    /// RefreshCheckInContent, and updates only that slot. It then takes the new activeness if
    /// present, applies the reward, clears the reminder dots and fetches the log again so the new
    /// entry shows.
    /// </summary>
    void FamilyCheckInFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyCheckInFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            Player.TodayCheckIn = true;
            
            int dayIndex = 0;
            int checkedInDayIndex = (int)DateTime.Now.ToLocalTime().DayOfWeek - 1;
            if (checkedInDayIndex < 0) {
                checkedInDayIndex += 7;
            }
            foreach (var item in checkItemList) {
                if (dayIndex == checkedInDayIndex) {
                    // Today
                    item.IsChecked = Player.TodayCheckIn;
                }
                dayIndex ++;
            }
            
            buttonCheckInCheckedContent.SetActive(Player.TodayCheckIn);
            buttonCheckInNotCheckedContent.SetActive(!Player.TodayCheckIn);

            if (data.ContainsKey ("activeness")) {
                Player.Family.Activeness = Convert.ToInt32 (data ["activeness"]);
            }

            JsonObject jsonReward = data["reward"] as JsonObject;
            ReceiveCheckInReward(jsonReward);
            
            uncheckInDot.SetActive(false);
            
            UISystem.Instance.cityUI.CheckFamilyDotVisibility();
            
            NetworkManager.GetFamilyLog(GetFamilyLogFinish);
        }
    }
    
    /// <summary>
    /// type, id and num are parallel arrays read at the same index. Types 1 and 4 change a resource
    /// by num and show the change. Type 2 gains the hero only if not already gained, and ignores
    /// num. Type 3 adds num to a soldier's population, and type 5 adds num to APFloat. Other types
    /// are skipped.
    /// </summary>
    void ReceiveCheckInReward(JsonObject rewardData) {
        JsonArray typeArray = rewardData["type"] as JsonArray;
        JsonArray idArray = rewardData["id"] as JsonArray;
        JsonArray numArray = rewardData["num"] as JsonArray;

        for (int i = 0; i < typeArray.Count; i++) {
            int resourceOrHeroType = Convert.ToInt32(typeArray[i]);
            if (resourceOrHeroType == 1 || resourceOrHeroType == 4) {
                ResourceId id = (ResourceId)Convert.ToInt32(idArray[i]);
                int number = Convert.ToInt32(numArray[i]);
                GameSystem.ChangeResourceCount(id, number);
                UISystem.DisplayResourceChanged(GameSystem.Resources[id], number);
            } else if (resourceOrHeroType == 2) {
                if (!GameSystem.Heros[(HeroId)Convert.ToInt32(idArray[i])].Gained) {
                    GameSystem.Heros[(HeroId)Convert.ToInt32(idArray[i])].Gain(1, true);
                }
            } else if (resourceOrHeroType == 3) {
                GameSystem.Soldiers[(SoldierId)Convert.ToInt32(idArray[i])].PopulationCount += Convert.ToInt32(numArray[i]);
            } else if (resourceOrHeroType == 5) {
                Player.APFloat += Convert.ToInt32(numArray[i]);
            }
        }

    }
    
    void FamilyUpgradeFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyUpgradeFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            // Only the local level changes on success; the reply body is not read.
            Player.Family.Level ++;
        }
    }
    
    void ChangeFamilyAnnouncementFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeFamilyAnnouncementFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            // The announcement is stored and shown only after the server accepts it.
            Player.Family.Announcement = familyAnnouncementInput.value;
            announcementLabel.text = familyAnnouncementInput.value;
            
            changeFamilyAnnouncement.SetActive(false);
        }
    }
    
    void ChangeFamilySloganFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeFamilySloganFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            Player.Family.Slogan = sloganInput.value;
            Player.Family.MinLevelToEnter = familyJoinFilterContent.RequiredCityLevel;
            
            joinRule.SetActive(false);
        }
    }
    
    void FamilyEmailAllFinish(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyEmailAllFinish --------------- with code:{0} data:{1}", code, data));
        
        if (code == NetworkManager.CODE_OK) {
            emailTitleInput.value = string.Empty;
            emailContentInput.value = string.Empty;
            
            emailAll.SetActive(false);
        }
    }
    #endregion

    #region FamilyTeam
    /// <summary>
    /// Creates a row from familyTeamPrefab, which Init loads, and puts it straight into the live
    /// list.
    /// </summary>
    FamilyTeamItem AddNewFamilyTeamItem() {
        GameObject itemGameObject = NGUITools.AddChild(familyTeamTable.gameObject, familyTeamPrefab);
        FamilyTeamItem item = itemGameObject.GetComponent<FamilyTeamItem>();

        familyTeamItemList.Add(item);
        
        return item;
    }
    
    /// <summary>
    /// Reuses the front recycled row by reparenting it into the table, or creates a new one.
    /// </summary>
    FamilyTeamItem GetAvailableFamilyTeamItem() {
        FamilyTeamItem item;
        if (recycledFamilyTeamItemList.Count > 0) {
            item = recycledFamilyTeamItemList[0];
            recycledFamilyTeamItemList.Remove(item);
            familyTeamItemList.Add(item);
            
            item.transform.parent = familyTeamTable.transform;
        } else {
            item = AddNewFamilyTeamItem();
        }
        
        return item;
    }
    
    /// <summary>
    /// Moves every live row under familyTeamRecycle and keeps it in the recycled list.
    /// </summary>
    void RemoveAllFamilyTeamItemFromGrid() {
        for (int i = 0; i < familyTeamItemList.Count; i++) {
            recycledFamilyTeamItemList.Add(familyTeamItemList[i]);
            familyTeamItemList[i].transform.parent = familyTeamRecycle;
        }
        
        familyTeamItemList.Clear();
    }

    /// <summary>
    /// Ready: it targets the first Ready team with room and opens the hero chooser if no hero is
    /// dispatched; otherwise it quits. Process: nothing happens. Finished: it finds the player's
    /// own member row and opens the summary for that team.
    /// </summary>
    public void JoinFamilyTeamOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Player.FamilyTeamState == FamilyTeamState.Ready) {
            mTargetTeamId = GetAvailableTeamId();
            if (GameSystem.MyFamilyTeamStorage.CurrentHero == null) {
                UISystem.Instance.heroChoosingUI.EnterMeWithStorage(GameSystem.MyFamilyTeamStorage);
            } else {
                QuitTeam();
            }
        } else if (Player.FamilyTeamState == FamilyTeamState.Process) {
            
        } else if (Player.FamilyTeamState == FamilyTeamState.Finished) {
            // Find the team
            FamilyTeamMember targetMember = null;
            for (int i = 0; i < familyTeamMemberList.Count; i++) {
                if (familyTeamMemberList[i].playerId == Player.UID) {
                    targetMember = familyTeamMemberList[i];
                    break;
                }
            }
            
            FamilyTeam targetTeam = null;
            if (familyTeamDict.ContainsKey(targetMember.teamId)) {
                targetTeam = familyTeamDict[targetMember.teamId];
            } else {
                Debug.LogWarning(">>>>>> no team found in record");
                return;
            }
            
            familyTeamSummaryContent.EnterMeWithFamilyTeam(targetTeam);
        }
    }
    
    /// <summary>
    /// Unlike JoinFamilyTeamOnClick, the target team is given, and nothing happens when a hero is
    /// already dispatched.
    /// </summary>
    public void JoinTargetFamilyTeam(long targetTeamId) {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        mTargetTeamId = targetTeamId;
        if (Player.FamilyTeamState == FamilyTeamState.Ready) {
            if (GameSystem.MyFamilyTeamStorage.CurrentHero == null) {
                UISystem.Instance.heroChoosingUI.EnterMeWithStorage(GameSystem.MyFamilyTeamStorage);
            }
        }
    }
    
    /// <summary>
    /// A hero in Process or Finished state blocks the call, which reports (null, false). With an
    /// old hero, the quit runs first. On success with a waiting hero, the flag and mFinishCallback
    /// are set, and QuitTeamSuccess sends the join, whose reply goes to mFinishCallback. With no
    /// old hero, the join is sent directly, or (null, true) is reported when no hero is given.
    /// </summary>
    public void JoinTeam(Hero whichHero, Action<JsonObject, bool> finishCallback) {
        heroWaitForJoin = whichHero;

        Hero oldHero = GameSystem.MyFamilyTeamStorage.CurrentHero;
        // Quit old team first
        if (oldHero != null)
        if (oldHero.State == HeroState.FamilyTeamProcess || oldHero.State == HeroState.FamilyTeamFinished) {
            if (oldHero.State == HeroState.FamilyTeamProcess) {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_process_not_dispatch"));
            } else if (oldHero.State == HeroState.FamilyTeamFinished) {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_finish_not_dispatch"));
            }
            if (finishCallback != null) {
                finishCallback(null, false);
            }
            return;
        }
        
        if (oldHero != null) {
            NetworkManager.QuitFamilyTeam(Player.FamilyId, Convert.ToInt32(oldHero.Id), (jsonData) => {
                if (Convert.ToInt32(jsonData["code"]) == NetworkManager.CODE_OK) {
                    if (heroWaitForJoin != null) {
                        hasHeroNeedToJoinTeam = true;
                        mFinishCallback = (a, b) => {
                            if (finishCallback != null) {
                                finishCallback(a, b);
                            }
                        };
                    }
                }
                // Must run after the flag and mFinishCallback are set, because QuitTeamSuccess
                // inside it starts the join and reads them.
                QuitFamilyTeamCallback(jsonData);
                if (Convert.ToInt32(jsonData["code"]) == NetworkManager.CODE_OK) {
                    // With no hero waiting, a successful quit ends the chain here. With one
                    // waiting, the caller is notified later through mFinishCallback.
                    if (heroWaitForJoin == null) {
                        if (finishCallback != null) {
                            finishCallback(jsonData, true);
                        }
                    }
                } else {
                    if (finishCallback != null) {
                        finishCallback(jsonData, true);
                    }
                }
            });
        } else {
            if (heroWaitForJoin != null) {
                NetworkManager.JoinFamilyTeam(Player.FamilyId, Convert.ToInt32(heroWaitForJoin.Id), mTargetTeamId, (jsonData) => {
                    JoinFamilyTeamCallback(jsonData);
                    if (finishCallback != null) {
                        finishCallback(jsonData, true);
                    }
                });
            } else {
                if (finishCallback != null) {
                    finishCallback(null, true);
                }
            }
        }
    }
    /// <summary>
    /// Records the hero in the team storage, clears the pending-join state and reloads team data
    /// only while the page is active.
    /// </summary>
    void JoinTeamSuccess(Hero joinedHero) {
        GameSystem.MyFamilyTeamStorage.AddHero(joinedHero);
        hasHeroNeedToJoinTeam = false;
        heroWaitForJoin = null;
        mTargetTeamId = 0;
        
        if (pageGameObject.activeSelf) {
            NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
        }
    }
    /// <summary>
    /// Does nothing, and never calls the callback, when no hero is dispatched or the hero is in
    /// Process or Finished state.
    /// </summary>
    public void QuitTeam(Action<JsonObject> callback = null) {
        Hero oldHero = GameSystem.MyFamilyTeamStorage.CurrentHero;
        if (oldHero != null)
        if (oldHero.State != HeroState.FamilyTeamProcess && oldHero.State != HeroState.FamilyTeamFinished) {
            NetworkManager.QuitFamilyTeam(Player.FamilyId, Convert.ToInt32(oldHero.Id), (jsonData) => {
                QuitFamilyTeamCallback(jsonData);
                if (callback != null) {
                    callback(jsonData);
                }
            });
        }
    }
    
    /// <summary>
    /// Removes the quit hero from storage, then sends the join when a hero is waiting, which
    /// completes JoinTeam's quit-then-join chain.
    /// </summary>
    void QuitTeamSuccess(Hero quitedHero) {
        GameSystem.MyFamilyTeamStorage.RemoveHero(quitedHero);
        if (hasHeroNeedToJoinTeam && heroWaitForJoin != null) {
            NetworkManager.JoinFamilyTeam(Player.FamilyId, Convert.ToInt32(heroWaitForJoin.Id), mTargetTeamId, JoinFamilyTeamCallback);
        }
    }
    
    /// <summary>
    /// Groups members into teams by teamId, takes each team's state from its first member and sums
    /// member scores into teamScore. Unfinished teams are numbered 1, 2, 3… in the order
    /// familyTeamDict enumerates, and finished teams get 0. For example, Ready, Finished, Process
    /// becomes 1, 0, 2.
    /// </summary>
    void RefreshFamilyTeamList() {
        familyTeamList.Clear();
        familyTeamDict.Clear();
        
        for (int i = 0; i < familyTeamMemberList.Count; i++) {
            if (familyTeamDict.ContainsKey(familyTeamMemberList[i].teamId)) {
                familyTeamDict[familyTeamMemberList[i].teamId].familyMemberList.Add(familyTeamMemberList[i]);
            } else {
                // A new FamilyTeam is built for every id on each rebuild, so scores from earlier
                // refreshes are not carried over.
                FamilyTeam newTeam = new FamilyTeam();
                newTeam.familyMemberList.Add(familyTeamMemberList[i]);
                familyTeamDict.Add(familyTeamMemberList[i].teamId, newTeam);
            }
        }
        
        foreach (var item in familyTeamDict) {
            item.Value.teamId = item.Key;
            if (item.Value.familyMemberList.Count > 0) {
                item.Value.familyTeamState = item.Value.familyMemberList[0].familyTeamState;
                for (int i = 0; i < item.Value.familyMemberList.Count; i++) {
                    item.Value.teamScore += item.Value.familyMemberList[i].teamScore;
                    item.Value.familyMemberList[i].familyTeam = item.Value;
                }
            }
            
            familyTeamList.Add(item.Value);
        }

        int toBeUsedTeamIndex = 0;
        for (int i = 0; i < familyTeamList.Count; ++i) {
            if (familyTeamList[i].familyTeamState == FamilyTeamState.Finished) {
                // field the finished team
                familyTeamList[i].index = 0;
            } else {
                ++toBeUsedTeamIndex;
                familyTeamList[i].index = toBeUsedTeamIndex;
            }
        }

        // Add a new empty team item for creating a new team
        mTargetTeamId = GetAvailableTeamId();
        // When no Ready team has room, a placeholder team with id 0 is added after the numbered
        // ones, but only while the player is Ready or Finished; in the example above its index
        // would be 3.
        if (mTargetTeamId == 0) {
            if (Player.FamilyTeamState == FamilyTeamState.Ready || Player.FamilyTeamState == FamilyTeamState.Finished) {
                FamilyTeam newTeam = new FamilyTeam();
                newTeam.teamId = 0;
                newTeam.index = toBeUsedTeamIndex + 1;
                familyTeamList.Add(newTeam);
            }
        }

        RemoveAllFamilyTeamItemFromGrid();
        
        for (int i = 0; i < familyTeamList.Count; i++) {
            FamilyTeamItem item = GetAvailableFamilyTeamItem();
            item.FamilyTeam = familyTeamList[i];
            // The placeholder row is named "a" and real rows by their team id.
            item.gameObject.name = item.FamilyTeam.teamId == 0 ? "a" : item.FamilyTeam.teamId.ToString();
        }

        familyTeamTable.Reposition();
        
        UIScrollView scrollView = familyTeamTable.GetComponentInParent<UIScrollView>();
        if (scrollView != null) {
            scrollView.ResetPosition();
        }
    }
    
    /// <summary>
    /// First Ready team with fewer than 5 members, in familyTeamList order. It returns 0 when there
    /// is none, the same id the placeholder team uses.
    /// </summary>
    long GetAvailableTeamId() {
        for (int i = 0; i < familyTeamList.Count; i++) {
            if (familyTeamList[i].familyTeamState == FamilyTeamState.Ready && familyTeamList[i].familyMemberList.Count < 5) {
                return familyTeamList[i].teamId;
            }
        }
        return 0;
    }
    
    void JoinFamilyTeamCallback(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("JoinFamilyTeamCallback --------------- with code:{0} data:{1}", code, data));

        // On success, the hero named by the reply's "heroid" joins the storage and the rollback is
        // cleared; on failure the rollback is applied. Either way any stored mFinishCallback
        // receives the reply.
        if (code == NetworkManager.CODE_OK) {
            JoinTeamSuccess(GameSystem.Heros[(HeroId)Convert.ToInt32(data["heroid"])]);


            FamilyTeamRollback.Clear();
        } else {
            FamilyTeamRollback.Rollback();
        }
        
        if (mFinishCallback != null) {
            mFinishCallback(data, true);
        }
    }
    
    /// <summary>
    /// Only a successful reply removes the hero and may continue into a pending join.
    /// </summary>
    void QuitFamilyTeamCallback(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("QuitFamilyTeamCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK) {
            QuitTeamSuccess(GameSystem.Heros[(HeroId)Convert.ToInt32(data["heroid"])]);
        }
        
    }
    
    /// <summary>
    /// Rebuilds familyTeamMemberList from the reply. It first resets the player's state to Ready,
    /// so a player missing from every row stays Ready. Each row gets a display hero whose final
    /// stats are base plus the reply's bonuses. For the player's own row, it syncs the team storage
    /// to that hero and sets the hero's state.
    /// </summary>
    void GetFamilyTeamDataCallback(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyTeamDataCallback --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK) {
            JsonArray teamData = data["data"] as JsonArray;
            
            familyTeamMemberList.Clear();
            Player.FamilyTeamState = FamilyTeamState.Ready;
            foreach (JsonObject item in teamData) {
                FamilyTeamMember member = new FamilyTeamMember();
                member.playerId = Convert.ToInt32(item["uid"]);
                member.playerName = Convert.ToString(item["nick"]);
                member.familyTeamState = (FamilyTeamState)Convert.ToInt32(item["status"]);
                member.teamId = Convert.ToInt64(item["formid"]);
                member.teamScore = Convert.ToInt32(item["formpower"]);
                
                member.playerScore = Convert.ToInt32(item["heropower"]);
                Hero playerHero = new Hero((HeroId)Convert.ToInt32(item["heroid"]), Convert.ToInt32(item["herolv"]), true);
                playerHero.ELevel = Convert.ToInt32(item["star"]);
                playerHero.FinalForce = playerHero.BaseForce + Convert.ToInt32(item["sForce"]);
                playerHero.FinalLeadership = playerHero.BaseLeadership + Convert.ToInt32(item["sLeader"]);
                playerHero.FinalWisdom = playerHero.BaseWisdom + Convert.ToInt32(item["sWisdom"]);
                playerHero.Owner = member.playerName;
                if (GameSystem.Heros.ContainsKey(playerHero.Id)) {
                    playerHero.Gained = true;
                }
                member.playerHero = playerHero;
                
                if (member.playerId == Player.UID) {
                    Player.FamilyTeamState = member.familyTeamState;
                    // The storage receives the player's own hero object from GameSystem.Heros, not
                    // the display copy built above. A different stored hero is swapped out first.
                    if (GameSystem.MyFamilyTeamStorage.CurrentHero == null) {
                        GameSystem.MyFamilyTeamStorage.AddHero(GameSystem.Heros[playerHero.Id]);
                    } else if (GameSystem.MyFamilyTeamStorage.CurrentHero.Id != playerHero.Id) {
                        GameSystem.MyFamilyTeamStorage.RemoveHero(GameSystem.MyFamilyTeamStorage.CurrentHero);
                        GameSystem.MyFamilyTeamStorage.AddHero(GameSystem.Heros[playerHero.Id]);
                    }

                    if (member.familyTeamState == FamilyTeamState.Ready) {
                        GameSystem.MyFamilyTeamStorage.CurrentHero.State = HeroState.FamilyTeamIdle;
                    } else if (member.familyTeamState == FamilyTeamState.Process) {
                        GameSystem.MyFamilyTeamStorage.CurrentHero.State = HeroState.FamilyTeamProcess;
                    } else if (member.familyTeamState == FamilyTeamState.Finished) {
                        GameSystem.MyFamilyTeamStorage.CurrentHero.State = HeroState.FamilyTeamFinished;
                    }
                }
                
                familyTeamMemberList.Add(member);
            }
            // Team rows are rebuilt only while the page is active; JoinTeamSuccess fetches again
            // when the page is open.
            if (pageGameObject.activeSelf) {
                RefreshFamilyTeamList();
            }
        }
    }
    
    void GainFamilyTeamRewardCallback(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GainFamilyTeamRewardCallback --------------- with code:{0} data:{1}", code, data));
        
        // After the reward is claimed, the player is Ready again. The dispatched hero leaves the
        // storage through QuitTeamSuccess, which also sends any pending join.
        if (code == NetworkManager.CODE_OK) {
            Player.FamilyTeamState = FamilyTeamState.Ready;

            JsonObject jsonReward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), 
                ItemHelper.ReceiveItems(jsonReward), false, string.Empty, null, null);
            
            QuitTeamSuccess(GameSystem.MyFamilyTeamStorage.CurrentHero);
        }
    }
    
    /// <summary>
    /// Starts from the normal button and switches per state. Ready shows join when no hero is
    /// dispatched and quit otherwise. Process shows the gray button with its animated text, and
    /// Finished shows the reward text. Join and reward also start the scale animation.
    /// </summary>
    void UpdateJoinButtonLabel() {
        buttonGraySprite.gameObject.SetActive(false);
        buttonGrayLabel.gameObject.SetActive(false);
        buttonNormalSprite.gameObject.SetActive(true);
        buttonNormalLabel.gameObject.SetActive(true);

        switch (Player.FamilyTeamState) {
            case FamilyTeamState.Ready:
                if (GameSystem.MyFamilyTeamStorage.CurrentHero == null) {
                    buttonNormalLabel.text = LocalizationTool.GetText("button_team_join");
                    buttonScale.StartScale();
                } else {
                    buttonNormalLabel.text = LocalizationTool.GetText("button_team_quit");
                }
                break;
            case FamilyTeamState.Process:
                buttonGrayLabel.GetComponent<DotCycleVFX>().OriginalText = LocalizationTool.GetText("button_team_process");
                buttonGraySprite.gameObject.SetActive(true);
                buttonGrayLabel.gameObject.SetActive(true);
                buttonNormalSprite.gameObject.SetActive(false);
                buttonNormalLabel.gameObject.SetActive(false);
                break;
            case FamilyTeamState.Finished:
                buttonNormalLabel.text = LocalizationTool.GetText("button_team_reward");
                buttonScale.StartScale();
                break;
        }
    }
    
    #region Server Push
    /// <summary>
    /// Any team-state push triggers a full team-data reload instead of applying the pushed state
    /// directly.
    /// </summary>
    public void RefreshAfterServerPushedFamilyTeamState() {
        NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
    }
    #endregion
    #endregion

    int SortFamilyTeamByTeamId(FamilyTeam a, FamilyTeam b) {
        return (a.teamId > b.teamId) ? 1 : -1;
    }

    /// <summary>
    /// Acts only when the family id is now 0. It switches to the no-family view and removes the
    /// dispatched hero from the team storage.
    /// </summary>
    void OnFamilyLost() {
        if (Player.FamilyId == 0) {
            ShowNotInFamilyContent();
            GameSystem.MyFamilyTeamStorage.RemoveHero(GameSystem.MyFamilyTeamStorage.CurrentHero);
        }
    }

    public void FamilyHelpOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_family"), LocalizationTool.GetText("help_title_family"));
    }

    public void GainFamilyTeamReward() {
        NetworkManager.GainFamilyTeamReward(Player.FamilyId, GainFamilyTeamRewardCallback);
    }

    /// <summary>
    /// The team tab's red dot shows only while a reward is waiting in the Finished state.
    /// </summary>
    void UpdateTeamRedDot() {
        teamRedDotSprite.gameObject.SetActive(Player.FamilyTeamState == FamilyTeamState.Finished);
    }

    /// <summary>
    /// Shows the cost tip whenever the panel is in create mode (no family or not owner). In owner
    /// settings, it shows the tip only while the typed name differs from the current one, since an
    /// unchanged name costs nothing.
    /// </summary>
    void UpdateChangeFamilyNameTip() {
        if (Player.Family != null && Player.FamilyRole == FamilyRole.Owner) {
            if (familyNameInput.value != Player.Family.Name) {
                createFamilyTipLabel.gameObject.SetActive(true);
            } else {
                createFamilyTipLabel.gameObject.SetActive(false);
            }
        } else {
            createFamilyTipLabel.gameObject.SetActive(true);
        }
    }

    void UpdateFamilyMoneyPacketRedDot() {
        // Lit only when the player has a family and its HasNewMoneyPacket count is above zero.
        familyMoneyPacketRedDotSprite.gameObject.SetActive(Player.Family != null && Player.Family.HasNewMoneyPacket > 0);
    }

    /// <summary>
    /// Runs once the atlas is ready and applies the latest requested visibility. When visible, it
    /// picks the in-family view only when both FamilyId is positive and Family is loaded, then
    /// replays the current tab's handler, which also plays its click sound.
    /// </summary>
    private void AfterLoadAtlas() {
        base.SetPageVisible(mPageVisible);
        if (mPageVisible) {
            if (Player.FamilyId > 0 && Player.Family != null) {
                ShowInFamilyContent();
            } else {
                ShowNotInFamilyContent();
            }
            tabActionDict[currentTab].Invoke();
        }
    }
}
