/*
 * Runs a chat page with four tabs: world chat, private chat, a notice text and a blacklist. World
 * chat is pulled from the server in steps, using the time of the newest kept message as a cursor,
 * whenever MarkAsNeedUpdateWroldChatData flags new data; Update throttles these pulls. Private
 * chat arrives either pushed one message at a time through ReceivePrivateChatData or in a batch
 * fetch. Both feeds are filtered against the blacklist, trimmed to a maximum count and reduced to
 * a processed list, which RefreshItems binds onto one shared pool of ChatAgentItem rows. The first
 * time the page is shown it requests the blacklist, and that callback starts the first world and
 * private fetches. Showing and hiding slide the page with HOTween, and a hide only reaches the
 * base class once the slide-out has finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJson;
using System.Text;
using Holoville.HOTween;

public class WorldChatUI : BaseUI {
	public UITable chatTable;
	#region Notice Content
	public GameObject noticeContent;
	public UILabel noticeLabel;
	public UIScrollView noticeScrollView;
	#endregion

	#region Chat Content
	public UIScrollView chatScrollView;
	public GameObject chatContent;
	private GameObject commonChatItemPrefab;
	private GameObject myChatItemPrefab;
	private GameObject chatTimePrefab;
	private GameObject chatAgentPrefab;
	#endregion

	public UIScrollView blacklistScrollView;
	public GameObject blacklistContent;
	public UILabel blacklistLabel;

	public GameObject worldChatInputContent;
	public GameObject privateChatInputContent;

	public Transform recycle;

	public UIInput wordsInput;
	public UIInput privateChatInput;
	public UILabel chatTargetLabel;

	
	/// <summary>
	/// Raw world messages, kept sorted by time and trimmed to Constant.MAX_WORLD_CHAT_DATA_COUNT.
	/// The processed list holds the same entries, minus neighbours with the same uid and time, and
	/// is the one the rows display.
	/// </summary>
	private List<CommonChatData> mWorldChatDataList = new List<CommonChatData>();
	private List<CommonChatData> mProcessedWorldChatDataList = new List<CommonChatData>();

	/// <summary>
	/// ReceivePrivateChatData appends to and trims both private lists together, while
	/// GetPrivateChatDatasCallback rebuilds the processed list from the raw one.
	/// </summary>
	private List<CommonChatData> mPrivateChatDataList = new List<CommonChatData>();
	private List<CommonChatData> mProcessedPrivateChatDataList = new List<CommonChatData>();

	#region SettingsOptionItems
	/// <summary>
	/// Row pool shared by the world and private tabs despite its name. RefreshItems resizes the
	/// used list to the length of whichever list is being shown and moves spare rows under the
	/// recycle transform.
	/// </summary>
	private List<ChatAgentItem> mUsedWorldChatItemList = new List<ChatAgentItem>();
	private List<ChatAgentItem> mRecycledWorldChatItemList = new List<ChatAgentItem>();
	#endregion

	/// <summary>
	/// mIsFirstOpen makes the first SetPageVisible(true) select the world tab and request the
	/// blacklist. While mNeverReceiveWorldChatData is still true, ButtonSendOnClick resets the
	/// world cursor to 0.
	/// </summary>
	private bool mIsFirstOpen = true;
	private bool mNeverReceiveWorldChatData = true;
	private bool mNeedUpdateWorldChatData = false;
	private bool mNeedUpdatePrivateChat = false;
	/// <summary>
	/// Frame countdown that Update uses to space out world fetches; it only counts down while the
	/// page is visible.
	/// </summary>
	private int delayTimer = 0;
	/// <summary>
	/// mRecorded*Time is the time of the newest kept message and is sent as the fetch cursor.
	/// mLastRecord*Time is the cursor of the last request made; it starts at -1 so the first
	/// request, with cursor 0, is never skipped.
	/// </summary>
	private long mRecordedWorldChatTime = 0;
	private long mRecordedPrivateChatTime = 0;
	private long mLastRecordWorldChatTime = -1;
	private long mLastRecordPrivateChatTime = -1;
	/// <summary>
	/// Per-type pool of CommonChatItem objects, filled by RecycleChatItem and drained by
	/// GetAvailableChatItem.
	/// </summary>
	private Dictionary<ChatType, List<CommonChatItem>> mChatItemDict = new Dictionary<ChatType, List<CommonChatItem>>();

	/// <summary>
	/// Blacklisted player ids mapped to their names. Incoming world and private messages from these
	/// ids are dropped, and the whole map is rebuilt on each successful blacklist fetch.
	/// </summary>
	private Dictionary<int, string> mChatBlacklistDict = new Dictionary<int, string>();

	public UIButtonStateEx worldChatButton;
	public UIButtonStateEx privateChatButton;
	public UIButtonStateEx noticeButton;
	public UIButtonStateEx blacklistButton;

	/// <summary>
	/// The running slide tween; every animation or snap kills it first so two tweens never move the
	/// page at once. The three cached fields hold a hide request until the slide-out completes.
	/// </summary>
	private Tweener mPageTweener;
	private bool mCachedVisible = false;
	private int mCachedPopStackCount = 0;
	private int mCachedChangeVisibleCount = 0;
	/// <summary>
	/// Last visibility requested through SetPageVisible; the city UI's enter-queue handler uses it
	/// to snap the page back to shown.
	/// </summary>
	private bool mIsShow = false;
	private string mPrivateChatTargetName = string.Empty;
	private int mPrivateChatTargetId = 0;
	private int mPrivateChatTargetHeadIcon = 0;
	private int mPrivateChatTargetVip = 0;
	/// <summary>
	/// Stays true until the first blacklist callback has run the initial fetches, and Update does
	/// no world polling before then.
	/// </summary>
	private bool mIsFirstGetChatDatas = true;
	/// <summary>
	/// When set, the next refresh or show scrolls the chat view to its bottom and then clears the
	/// flag.
	/// </summary>
	private bool mNeedTurnToBottom = false;
	public UISprite privateChatRedPointSprite;
	public UIPanel helperPanel;
	// Use this for initialization
	void Start () {
		// Registers this instance with UISystem and starts with the page inactive.
		UISystem.Instance.worldChatUI = this;
		pageGameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if (IsVisible) {
			// Example: after a fetch sets delayTimer to 8, further marks wait until eight visible
			// frames have counted it back to 0, so several marks in that window lead to a single
			// request.
			if (delayTimer > 0) {
				delayTimer--;
			}
			if (mNeedUpdateWorldChatData && delayTimer < 1 && !mIsFirstGetChatDatas) {
				GetWorldChatDatas();
				mNeedUpdateWorldChatData = false;
				delayTimer = 8;
			}
		}
	}

	#region UI Events
	/// <summary>
	/// The world and private tabs share chatContent and chatTable, so switching tabs rebinds the
	/// pooled rows to the selected processed list and scrolls to the newest message.
	/// </summary>
	public void ButtonWorldChatOnClick () {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		chatContent.SetActive(true);
		noticeContent.SetActive(false);
		blacklistContent.SetActive(false);
		
		worldChatInputContent.SetActive(true);
		privateChatInputContent.SetActive(false);

		worldChatButton.Press = true;
		privateChatButton.Press = false;
		noticeButton.Press = false;
		blacklistButton.Press = false;

		chatTable.repositionNow = true;
		mNeedTurnToBottom = true;
		RefreshItems(mProcessedWorldChatDataList);
		
	}

	public void ButtonPrivateChatOnClick () {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		chatContent.SetActive(true);
		noticeContent.SetActive(false);
		blacklistContent.SetActive(false);
		
		worldChatInputContent.SetActive(false);
		privateChatInputContent.SetActive(true);

		worldChatButton.Press = false;
		privateChatButton.Press = true;
		noticeButton.Press = false;
		blacklistButton.Press = false;

		chatTable.repositionNow = true;
		mNeedTurnToBottom = true;
		RefreshItems(mProcessedPrivateChatDataList);

		// Opening the private tab clears both the tab's red point and the city UI's chat red dot.
		ShowPrivateChatRedPoint(false);
		UISystem.Instance.cityUI.ShowWorldChatRedDot(false);
	}

	public void ButtonNoticeOnClick () {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		chatContent.SetActive(false);
		noticeContent.SetActive(true);
		blacklistContent.SetActive(false);

		worldChatButton.Press = false;
		privateChatButton.Press = false;
		noticeButton.Press = true;
		blacklistButton.Press = false;
	}

	public void ButtonBlacklistOnClick () {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		chatContent.SetActive(false);
		noticeContent.SetActive(false);
		blacklistContent.SetActive(true);
		
		worldChatButton.Press = false;
		privateChatButton.Press = false;
		noticeButton.Press = false;
		blacklistButton.Press = true;
		blacklistScrollView.ResetPosition();
	}

	#endregion

	/// <summary>
	/// The prefab fields are only assigned here, so this must run before any rows are created. It
	/// parks the page off screen at x = -750 and wires two handlers: leaving the queue snaps the
	/// page hidden, and the city UI entering the queue snaps it shown again if it was last shown.
	/// It then fills the notice label from the notice UI's data.
	/// </summary>
	public void Init () {
		commonChatItemPrefab = Resources.Load("Prefab/ChatItemPrefabs/CommonChatItem") as GameObject;
		myChatItemPrefab = Resources.Load("Prefab/ChatItemPrefabs/MyChatItem") as GameObject;
		chatTimePrefab = Resources.Load("Prefab/ChatItemPrefabs/ChatTimeItem") as GameObject;
		chatAgentPrefab = Resources.Load("Prefab/ChatItemPrefabs/ChatAgentItem") as GameObject;

		SetToPageHideState();

		Event_QuitQueue += (BaseUI a) => {
			SetToPageHideState();
		};

		UISystem.Instance.cityUI.Event_EnterQueue += (BaseUI a) => {
			if (mIsShow) {
				SetToPageShowState();
			}
		};
		UpdateNotice(UISystem.Instance.noticeUI.NoticeData);
		ShowPrivateChatRedPoint(false);
	}

	/// <summary>
	/// Items with no data go to the world pool. The item is parented under recycle and stays there
	/// until GetAvailableChatItem hands it out again.
	/// </summary>
	public void RecycleChatItem (CommonChatItem whichItem) {
		if (whichItem == null) {
			return;
		}
		ChatType type = ChatType.world;
		if (whichItem.CommonChatData != null) {
			type = whichItem.CommonChatData.chatType;
		}
		if (!mChatItemDict.ContainsKey(type)) {
			mChatItemDict.Add(type, new List<CommonChatItem>());
		}
		mChatItemDict[type].Add(whichItem);
		whichItem.transform.parent = recycle;
	}

	/// <summary>
	/// Reuses the first pooled item of the type if there is one. Otherwise it instantiates by type:
	/// other players' world, family and private types use the common prefab, the my* types use the
	/// own-message prefab, chatTime uses the time prefab, and anything else falls back to the
	/// common prefab. The new object is created under chatTable, then reparented to root at local
	/// zero.
	/// </summary>
	public CommonChatItem GetAvailableChatItem (ChatType type, Transform root) {
		CommonChatItem result = null;
		if (mChatItemDict.ContainsKey(type)) {
			if (mChatItemDict[type].Count > 0) {
				result = mChatItemDict[type][0];
				result.transform.parent = root;
				result.transform.localPosition = Vector3.zero;
				mChatItemDict[type].RemoveAt(0);
				return result;
			}
		}
		GameObject temp = null;
		switch (type) {
		case ChatType.world:
		case ChatType.family:
		case ChatType.privateChat:
			temp = NGUITools.AddChild(chatTable.gameObject, commonChatItemPrefab);
			break;
		case ChatType.myWorld:
		case ChatType.myFamily:
		case ChatType.myPrivateChat:
			temp = NGUITools.AddChild(chatTable.gameObject, myChatItemPrefab);
			break;
		case ChatType.chatTime:
			temp = NGUITools.AddChild(chatTable.gameObject, chatTimePrefab);
			break;
		default:
			temp = NGUITools.AddChild(chatTable.gameObject, commonChatItemPrefab);
			break;
		}
		result = temp.GetComponent<CommonChatItem>();
		result.transform.parent = root;
		result.transform.localPosition = Vector3.zero;
		return result;
	}

	/// <summary>
	/// Flags a pending world fetch for Update. The city red dot is shown only while the page is not
	/// active in the hierarchy.
	/// </summary>
	public void MarkAsNeedUpdateWroldChatData () {
		mNeedUpdateWorldChatData = true;
		mNeverReceiveWorldChatData = false;
		UISystem.Instance.cityUI.ShowWorldChatRedDot(true && !(pageGameObject.activeInHierarchy));
	}

	public void MarkAsNeedUpdatePrivateChatData () {
		mNeedUpdatePrivateChat = true;
		UISystem.Instance.cityUI.ShowWorldChatRedDot(true && !(pageGameObject.activeInHierarchy));
		// The tab's red point is shown unless the private tab is already selected.
		ShowPrivateChatRedPoint(!privateChatButton.Press);
	}

	public void ShowPrivateChatRedPoint (bool flag) {

		privateChatRedPointSprite.gameObject.SetActive(flag);
	}

	/// <summary>
	/// During the 0.4 s ease-out slide to local zero, chatTable sits under helperPanel.
	/// OnPageShowAniamtionFinish moves it back under the scroll view.
	/// </summary>
	private void DoPageShowAnimation () {
		if (mPageTweener != null) {
			mPageTweener.Kill();
			mPageTweener = null;
		}
		chatTable.transform.parent = helperPanel.transform;
		helperPanel.Refresh();
		chatScrollView.panel.Refresh();
		TweenParms parms = new TweenParms();
		parms.Prop("localPosition", Vector3.zero).Ease(EaseType.EaseOutSine);
		parms.OnComplete(OnPageShowAniamtionFinish);
		mPageTweener = HOTween.To(pageGameObject.transform, 0.4f, parms);
	}

	/// <summary>
	/// Slides linearly to x = -750 over 0.35 s. The base visibility change runs only on completion,
	/// with the arguments cached by SetPageVisible.
	/// </summary>
	private void DoPageHideAnimation () {
		if (mPageTweener != null) {
			mPageTweener.Kill();
			mPageTweener = null;
		}
		TweenParms parms = new TweenParms();
		parms.Prop("localPosition", new Vector3(-750f, 0, 0)).Ease(EaseType.Linear);
		parms.OnComplete(OnPageHideAnimationFinish);
		mPageTweener = HOTween.To(pageGameObject.transform, 0.35f, parms);
	}

	private void OnPageHideAnimationFinish () {
		base.SetPageVisible(mCachedVisible, mCachedPopStackCount, mCachedChangeVisibleCount);
	}

	/// <summary>
	/// The pending-private flag is cleared even when the private tab is not selected. In that case
	/// the list is rebound later, because ButtonPrivateChatOnClick always refreshes.
	/// </summary>
	private void OnPageShowAniamtionFinish () {
		chatTable.transform.parent = chatScrollView.transform;
		chatScrollView.panel.Refresh();
		if (mNeedUpdatePrivateChat) {
			if (privateChatButton.Press) {
				RefreshItems(mProcessedPrivateChatDataList);
			}
			mNeedUpdatePrivateChat = false;
		}
	}

	private void SetToPageHideState () {
		if (mPageTweener != null) {
			mPageTweener.Kill();
			mPageTweener = null;
		}
		pageGameObject.transform.localPosition = new Vector3(-750f, 0f, 0f);
	}

	/// <summary>
	/// Snaps to the shown position with no tween and calls the base SetPageVisible directly, so
	/// mIsShow and the first-open setup are skipped, then runs the show-finish step by hand.
	/// </summary>
	public void SetToPageShowState () {
		if (mPageTweener != null) {
			mPageTweener.Kill();
			mPageTweener = null;
		}
		pageGameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		base.SetPageVisible(true, 0, 0);
		OnPageShowAniamtionFinish();
	}

	/// <summary>
	/// Showing applies base visibility at once, but hiding is delayed until the slide-out ends.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0) {
		mIsShow = visible;
		if (visible) {
			base.SetPageVisible(visible, popStackCount, changeVisibleCount);
			mNeedTurnToBottom = true;
			// The city red dot mirrors whether the private tab's red point is currently showing.
			UISystem.Instance.cityUI.ShowWorldChatRedDot(privateChatRedPointSprite.gameObject.activeSelf);

			chatTable.Reposition();
			if (mIsFirstOpen) {
				mIsFirstOpen = false;
				ButtonWorldChatOnClick();
				GetChatBlacklist();
				UpdatePrivateChatTarget();
			}else if (!mNeedUpdateWorldChatData && mNeedTurnToBottom) {
				if (chatScrollView.shouldMoveVertically) {
					chatScrollView.contentPivot = UIWidget.Pivot.Bottom;
				}
				chatScrollView.ResetPosition();
				chatScrollView.contentPivot = UIWidget.Pivot.Top;
				mNeedTurnToBottom = false;
			}
			DoPageShowAnimation();
		}else {
			mCachedVisible = visible;
			mCachedPopStackCount = popStackCount;
			mCachedChangeVisibleCount = changeVisibleCount;
			DoPageHideAnimation();
		}
	}

	#region Send and Receive Datas Part
	/// <summary>
	/// Messages longer than 100 characters or empty are rejected with a dialog. The input is
	/// cleared only when the server replies with CODE_OK, and the sent message appears through a
	/// later world fetch rather than being added here.
	/// </summary>
	public void ButtonSendOnClick () {
		if (wordsInput.value.Length > 100) {
			UISystem.ShowDialog(LocalizationTool.GetText("world_chat_length_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty,
			                    null, null, string.Empty, string.Empty, true);
			return;
		}
		if (wordsInput.value.Length <= 0) {
			UISystem.ShowDialog(LocalizationTool.GetText("world_chat_no_words_send"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty,
				                null, null, string.Empty, string.Empty, true);
			return;
		}
		mNeedTurnToBottom = true;
		if (mNeverReceiveWorldChatData) {
			mRecordedWorldChatTime = 0;
		}
		NetworkManager.SendWorldChatData(wordsInput.value, SendWorldChatDataCallback);
	}

	/// <summary>
	/// A target id of 0 means no target has been chosen, which UpdatePrivateChatTarget also shows.
	/// The length limits match world chat.
	/// </summary>
	public void ButtonSendToTargetOnClick () {
		if (mPrivateChatTargetId == 0) {
			UISystem.ShowDialog(LocalizationTool.GetText("no_chat_target"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty,
				                null, null, string.Empty, string.Empty, true);
			return;
		}
		if (privateChatInput.value.Length > 100) {
			UISystem.ShowDialog(LocalizationTool.GetText("world_chat_length_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty,
			                    null, null, string.Empty, string.Empty, true);
			return;
		}
		if (privateChatInput.value.Length <= 0) {
			UISystem.ShowDialog(LocalizationTool.GetText("world_chat_no_words_send"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty,
				                null, null, string.Empty, string.Empty, true);
			return;
		}
		NetworkManager.SendPrivateChatData(Player.UID, privateChatInput.value, Player.HeadIconId, Player.PlayerName, Player.Vip,
			                               mPrivateChatTargetId,mPrivateChatTargetHeadIcon, mPrivateChatTargetName, mPrivateChatTargetVip, SendPrivateChatDataCallback);
		mNeedTurnToBottom = true;
	}

	public void ButtonCloseOnClick () {
		SetPageVisible(false, 0, 0);
	}

	#endregion
	#region Page Settings Options
	/// <summary>
	/// The view stays pinned to the bottom if it was already wanted there, if the content's lower
	/// edge lies within 10 units of the visible bottom, or if the content fits without scrolling.
	/// Example: a clip centre y of 0 and height 600 gives a visible bottom of -300. A content
	/// bottom of -305 gives -295, which is above -300, so the view stays pinned. A content bottom
	/// of -320 gives -310, so the reader's scroll position is kept.
	/// </summary>
	private void RefreshItems (List<CommonChatData> whichList) {
		Bounds tableBounds = chatScrollView.bounds;
		Vector4 finalClipRegion = chatScrollView.panel.finalClipRegion;
		float chatScrollViewBottomPosY = tableBounds.min.y;
		float chatScrollViewVisiblePosY = finalClipRegion.y - (finalClipRegion.w / 2f);
		mNeedTurnToBottom = mNeedTurnToBottom || (chatScrollViewBottomPosY + 10f > chatScrollViewVisiblePosY);

		mNeedTurnToBottom = mNeedTurnToBottom || !chatScrollView.shouldMoveVertically;
		/// Set items
		int deltaCount = mUsedWorldChatItemList.Count - whichList.Count;
		if (deltaCount > 0) {
			for (int i = 0; i < deltaCount; i++) {
				RecycleItemFromUsedItemList();
			}
		}else if (deltaCount < 0) {
			for (int i = 0; i < -deltaCount; i++) {
				AddNewItemToUsedItemList();
			}
		}

		for (int i = 0; i < whichList.Count; i++) {
			mUsedWorldChatItemList[i].CommonChatData = whichList[i];
			mUsedWorldChatItemList[i].name = whichList[i].time.ToString();
			if (whichList[i].chatType != ChatType.chatTime) {
				mUsedWorldChatItemList[i].name += "-d";
			}
		}
		chatTable.Reposition();
		if (mNeedTurnToBottom) {
			chatScrollView.InvalidateBounds();
			if (chatScrollView.shouldMoveVertically) {
				chatScrollView.contentPivot = UIWidget.Pivot.Bottom;
			}
			chatScrollView.ResetPosition();
			chatScrollView.contentPivot = UIWidget.Pivot.Top;
			mNeedTurnToBottom = false;
		}
		chatTable.gameObject.SetActive(false);
		chatTable.gameObject.SetActive(true);
	}

	/// <summary>
	/// Reuses the first recycled row by reparenting it under chatTable; otherwise instantiates a
	/// new agent row there.
	/// </summary>
	private void AddNewItemToUsedItemList () {
		if (mRecycledWorldChatItemList.Count > 0) {
			ChatAgentItem item = mRecycledWorldChatItemList[0];
			item.transform.parent = chatTable.transform;
			mUsedWorldChatItemList.Add(item);
			mRecycledWorldChatItemList.RemoveAt(0);
		}else {
			GameObject go = NGUITools.AddChild(chatTable.gameObject, chatAgentPrefab);
			ChatAgentItem item = go.GetComponent<ChatAgentItem>();
			mUsedWorldChatItemList.Add(item);
		}
	}

	private void RecycleItemFromUsedItemList () {
		if (mUsedWorldChatItemList.Count > 0) {
			ChatAgentItem item = mUsedWorldChatItemList[0];
			item.transform.parent = recycle;
			mRecycledWorldChatItemList.Add(item);
			mUsedWorldChatItemList.RemoveAt(0);
		}
	}
	#endregion

	#region Chat
	/// <summary>
	/// On a non-OK code nothing changes. The last cursor still equals the recorded one, so the next
	/// mark retries the same request.
	/// </summary>
	private void GetWorldChatDataCallback (JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetWorldChatdataCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK) {
			mProcessedWorldChatDataList.Clear();
			JsonArray chatData = data["data"] as JsonArray;
			int chatDataCount = chatData.Count;
			// Old entries are removed before the new ones are added so the total fits the maximum,
			// and the removal is capped at the existing count. Example: a maximum of 50, 45 held
			// and 10 received gives 55, so the 5 oldest are removed.
			int finalCount = chatDataCount + mWorldChatDataList.Count;
			if (finalCount > Constant.MAX_WORLD_CHAT_DATA_COUNT) {
				int exceedCount = finalCount - Constant.MAX_WORLD_CHAT_DATA_COUNT;
				if (exceedCount > mWorldChatDataList.Count) {
					exceedCount = mWorldChatDataList.Count;
				}
				mWorldChatDataList.RemoveRange(0, exceedCount);
			}
			for (int i = 0; i < chatData.Count; i++) {
				CommonChatData cchatData = new CommonChatData();
				cchatData.uid = Convert.ToInt32((chatData[i] as JsonObject)["uid"]);
				cchatData.playerName = Convert.ToString((chatData[i] as JsonObject)["nick"]);
				cchatData.words = Convert.ToString((chatData[i] as JsonObject)["words"]);
				cchatData.time = Convert.ToInt64((chatData[i] as JsonObject)["time"]);
				// headIcon and vip are optional in each entry; uid, nick, words and time are read
				// unconditionally.
				if ((chatData[i] as JsonObject).ContainsKey("headIcon")) {
					cchatData.headIconId = Convert.ToInt32((chatData[i] as JsonObject)["headIcon"]);
				}
				if ((chatData[i] as JsonObject).ContainsKey("vip")) {
					cchatData.vip = Convert.ToInt32((chatData[i] as JsonObject)["vip"]);
				}
				cchatData.chatType = ChatType.world;
				if (!mChatBlacklistDict.ContainsKey(cchatData.uid)) {
					mWorldChatDataList.Add(cchatData);
				}
			}
			// Sorting ascending by time makes the last entry the newest, and its time becomes the
			// next fetch cursor. Neighbouring entries with the same uid and time are then shown
			// once.
			mWorldChatDataList.Sort(SortByTime);
			if (mWorldChatDataList.Count > 0) {
				mRecordedWorldChatTime = mWorldChatDataList[mWorldChatDataList.Count - 1].time;
			}
			long lastChatTime = -1;
			int lastChatUID = -1;
			for (int i = 0; i < mWorldChatDataList.Count; i++) {
				if (mWorldChatDataList[i].uid != lastChatUID || mWorldChatDataList[i].time != lastChatTime) {
					mProcessedWorldChatDataList.Add(mWorldChatDataList[i]);
					lastChatUID = mWorldChatDataList[i].uid;
					lastChatTime = mWorldChatDataList[i].time;
				}
			}

			// If the world tab is not selected and visible, the new data waits until
			// ButtonWorldChatOnClick rebinds it.
			if (worldChatButton.Press && IsVisible) {
				RefreshItems(mProcessedWorldChatDataList);
			}
			mNeverReceiveWorldChatData = false;
		}
	}

	private void SendWorldChatDataCallback (JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("SendWorldChatDataCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK) {
			wordsInput.value = string.Empty;
		}
	}

	private void SendPrivateChatDataCallback (JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("SendPrivateChatDataCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK) {
			privateChatInput.value = string.Empty;
			if (data.ContainsKey("data")) {
				ReceivePrivateChatData(data["data"] as JsonObject);
			}
		}
	}

	/// <summary>
	/// Builds one record from the send and recv objects. It is typed as the player's own message
	/// when the sender uid equals Player.UID.
	/// </summary>
	public void ReceivePrivateChatData (JsonObject data) {
		Debug.Log(string.Format("ReceivePrivateChatData --------------- data {0} ,", data));
		JsonObject message = data;
		JsonObject send = message["send"] as JsonObject;
		JsonObject recv = message["recv"] as JsonObject;
		int sendUid = Convert.ToInt32(send["uid"]);
		string content = Convert.ToString(send["content"]);
		int sendHeadIcon = Convert.ToInt32(send["headIcon"]);
		string sendName = Convert.ToString(send["nick"]);
		int sendVip = Convert.ToInt32(send["vip"]);
		long sendTime = Convert.ToInt64(send["tchat"]);
		int recvUid = Convert.ToInt32(recv["uid"]);
		int recvHeadIcon = Convert.ToInt32(recv["headIcon"]);
		string recvName = Convert.ToString(recv["nick"]);
		int recvVip = Convert.ToInt32(recv["vip"]);
		/// Build Data
		CommonChatData whichData = new CommonChatData();
		if (sendUid == Player.UID) {
			whichData.chatType = ChatType.myPrivateChat;
		}else {
			whichData.chatType = ChatType.privateChat;
		}
		whichData.headIconId = sendHeadIcon;
		whichData.playerName = sendName;
		whichData.time = sendTime;
		whichData.uid = sendUid;
		whichData.vip = sendVip;
		whichData.words = content;
		whichData.receiveHeadIconId = recvHeadIcon;
		whichData.receivePlayerId = recvUid;
		whichData.receivePlayerName = recvName;
		whichData.receiveVip = recvVip;
		// Drops messages from blacklisted senders and a repeat of the last entry with the same uid
		// and time, such as a pushed copy of a message this client has just sent.
		if (mChatBlacklistDict.ContainsKey(whichData.uid)) {
			return;
		}
		if (mPrivateChatDataList.Count > 0) {
			int last = mPrivateChatDataList.Count - 1;
			if (mPrivateChatDataList[last].uid == whichData.uid && mPrivateChatDataList[last].time == whichData.time) {
				return;
			}
		}
		// The count check runs before the append, so the oldest entry leaves both lists only once
		// the count is already above the maximum.
		if (mPrivateChatDataList.Count > Constant.MAX_PRIVATE_CHAT_DATA_COUNT) {
			mPrivateChatDataList.RemoveAt(0);
			mProcessedPrivateChatDataList.RemoveAt(0);
		}

		mPrivateChatDataList.Add(whichData);
		mProcessedPrivateChatDataList.Add(whichData);
		mRecordedPrivateChatTime = whichData.time;
		if (privateChatButton.Press && IsVisible) {
			RefreshItems(mProcessedPrivateChatDataList);
		}else {
			MarkAsNeedUpdatePrivateChatData();
		}
	}

	/// <summary>
	/// Skips the request when the last cursor sent is later than the current one; an equal cursor
	/// is requested again.
	/// </summary>
	private void GetWorldChatDatas () {
		if (mLastRecordWorldChatTime > mRecordedWorldChatTime) {
			return;
		}

		mLastRecordWorldChatTime = mRecordedWorldChatTime;
		NetworkManager.GetWorldChatData(mRecordedWorldChatTime, GetWorldChatDataCallback);
	}

	private void GetPrivateChatDatas () {
		if (mLastRecordPrivateChatTime > mRecordedPrivateChatTime) {
			return;
		}
		mLastRecordPrivateChatTime = mRecordedPrivateChatTime;
		NetworkManager.GetPrivateChatData(mRecordedPrivateChatTime, GetPrivateChatDatasCallback);
	}

	/// <summary>
	/// Trims the raw list before adding, capped at its current size like the world feed. The cursor
	/// is taken from the last list entry without sorting, so it follows the server's order. The
	/// processed list is rebuilt with neighbours of the same uid and time dropped, and the UI is
	/// only touched when at least one message was kept.
	/// </summary>
	private void GetPrivateChatDatasCallback (JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetPrivateChatDatasCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK) {
			JsonArray chatDataArray = data["data"] as JsonArray;
			int chatDataCount = chatDataArray.Count;
			int currentCount = mPrivateChatDataList.Count;
			int removeCount = currentCount + chatDataCount - Constant.MAX_PRIVATE_CHAT_DATA_COUNT;
			if (removeCount > 0) {				
				if (removeCount > mPrivateChatDataList.Count) {
					removeCount = mPrivateChatDataList.Count;
				}
				mPrivateChatDataList.RemoveRange(0, removeCount);
			}
			int addCount = 0;
			foreach (JsonObject chatData in chatDataArray) {
				JsonObject send = chatData["send"] as JsonObject;
				JsonObject recv = chatData["recv"] as JsonObject;
				int sendUid = Convert.ToInt32(send["uid"]);
				string content = Convert.ToString(send["content"]);
				int sendHeadIcon = Convert.ToInt32(send["headIcon"]);
				string sendName = Convert.ToString(send["nick"]);
				int sendVip = Convert.ToInt32(send["vip"]);
				long sendTime =  Convert.ToInt64(send["tchat"]);

				int recvUid =  Convert.ToInt32(recv["uid"]);
				int recvHeadIcon =  Convert.ToInt32(recv["headIcon"]);
				string recvName =  Convert.ToString(recv["nick"]);
				int recvVip = Convert.ToInt32(recv["vip"]);
				CommonChatData whichData = new CommonChatData();
				if (sendUid == Player.UID) {
					whichData.chatType = ChatType.myPrivateChat;
				}else {
					whichData.chatType = ChatType.privateChat;
				}
				whichData.headIconId = sendHeadIcon;
				whichData.playerName = sendName;
				whichData.time = sendTime;
				whichData.uid = sendUid;
				whichData.vip = sendVip;
				whichData.words = content;
				whichData.receiveHeadIconId = recvHeadIcon;
				whichData.receivePlayerId = recvUid;
				whichData.receivePlayerName = recvName;
				whichData.receiveVip = recvVip;
				if (!mChatBlacklistDict.ContainsKey(whichData.uid)) {
					mPrivateChatDataList.Add(whichData);
					addCount++;
				}
			}
			if (mPrivateChatDataList.Count > 0) {
				mRecordedPrivateChatTime = mPrivateChatDataList[mPrivateChatDataList.Count - 1].time;
			}
			#region Process Duplicate Datas
			mProcessedPrivateChatDataList.Clear();
			int lastUID = -1;
			long lastTime = -1;
			for (int i = 0; i < mPrivateChatDataList.Count; i++) {
				if (mPrivateChatDataList[i].uid != lastUID || mPrivateChatDataList[i].time != lastTime) {
					mProcessedPrivateChatDataList.Add(mPrivateChatDataList[i]);
					lastUID = mPrivateChatDataList[i].uid;
					lastTime = mPrivateChatDataList[i].time;
				}
			}
			#endregion
			if (addCount > 0) {
				if (IsVisible && privateChatButton.Press) {
					RefreshItems(mProcessedPrivateChatDataList);
				}else {
					MarkAsNeedUpdatePrivateChatData();
				}
			}
		}
	}

	/// <summary>
	/// Ascending time comparison for List.Sort; equal times return 0.
	/// </summary>
	private int SortByTime (CommonChatData a, CommonChatData b) {
		return (a.time > b.time) ? 1 : ((a.time < b.time) ? -1 : 0);
	}
	#endregion
	#region Notice
	/// <summary>
	/// A null array leaves the label unchanged. Each notice adds its title, a newline, its content
	/// and a blank line; for example {title A, content B} produces "A\nB\n\n".
	/// </summary>
	private void UpdateNotice (JsonArray noticeData) {
		if (noticeData == null) {
			return;
		}
		noticeLabel.text = string.Empty;
		foreach (JsonObject notice in noticeData) {
			noticeLabel.text = string.Format("{0}{1}\n", noticeLabel.text, notice["title"].ToString());
			noticeLabel.text = string.Format("{0}{1}\n\n", noticeLabel.text, notice["content"].ToString());
		}
	}
	#endregion

	#region Chat Black List
	private void GetChatBlacklist () {
		NetworkManager.GetChatBlacklist(GetChatBlacklistCallback);
	}

	/// <summary>
	/// On CODE_OK the map is cleared and rebuilt, keeping the first name for a repeated peerid.
	/// Messages already in the lists are not filtered again. Whatever the code, the first callback
	/// starts the initial world and private fetches and then unblocks polling in Update.
	/// </summary>
	private void GetChatBlacklistCallback (JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetChatBlacklistCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK) {
			mChatBlacklistDict.Clear();
			JsonArray blackList = data["data"] as JsonArray;
			foreach (JsonObject item in blackList) {
				int playerId = Convert.ToInt32(item["peerid"]);
				string playerName = Convert.ToString(item["nick"]);
				if (!mChatBlacklistDict.ContainsKey(playerId)) {
					mChatBlacklistDict.Add(playerId, playerName);
				}
			}
			RefreshBlackList();
		}
		if (mIsFirstGetChatDatas) {
			/// Get WorldChat
			GetWorldChatDatas();
			/// Get Private Chat
			GetPrivateChatDatas();
			mIsFirstGetChatDatas = false;
		}
	}

	/// <summary>
	/// Writes one name per line in the dictionary's enumeration order and scrolls the list to its
	/// start.
	/// </summary>
	private void RefreshBlackList () {
		StringBuilder strBuilder = new StringBuilder();
		foreach (KeyValuePair<int, string> item in mChatBlacklistDict) {
			strBuilder.Append(item.Value + "\n");
		}
		blacklistLabel.text = strBuilder.ToString();
		blacklistScrollView.ResetPosition();
	}

	/// <summary>
	/// Ids already in the map send no request. The callback fetches the whole blacklist again
	/// whatever code it receives.
	/// </summary>
	public void AddPlayerToChatBlacklist (int playerId) {
		if (!mChatBlacklistDict.ContainsKey(playerId)) {
			NetworkManager.AddPlayerToChatBlacklist(playerId, AddPlayerToChatBlacklistCallback);
		}
	}

	/// <summary>
	/// Switches to the private tab before storing the target, then shows the target's name in the
	/// label.
	/// </summary>
	public void PrepareChatToPlayer (int playerId, string playerName, int headIcon, int vip) {
		ButtonPrivateChatOnClick();
		mPrivateChatTargetId = playerId;
		mPrivateChatTargetName = playerName;
		mPrivateChatTargetHeadIcon = headIcon;
		mPrivateChatTargetVip = vip;
		UpdatePrivateChatTarget();
	}

	private void AddPlayerToChatBlacklistCallback (JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("AddPlayerToChatBlacklistCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK) {

		}
		GetChatBlacklist();
	}
	#endregion
	private bool IsPlayerInChatBlacklist (int playerId) {
		return mChatBlacklistDict.ContainsKey(playerId);
	}

	/// <summary>
	/// A target id of 0 shows the localized no-target text in place of a name.
	/// </summary>
	private void UpdatePrivateChatTarget () {
		if (mPrivateChatTargetId == 0) {
			chatTargetLabel.text = LocalizationTool.GetText("no_chat_target");
		}else {
			chatTargetLabel.text = mPrivateChatTargetName;
		}
	}
}
