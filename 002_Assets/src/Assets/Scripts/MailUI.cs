/*
 * Shows the player's mailbox. Showing the page requests the mail list, and the reply is rebuilt
 * into MailData records, filtered by the active tab into pooled MailItem rows and, on click, into
 * a detail page with pooled attachment icons. The confirm and close buttons send read or PvP
 * replay requests. Their callbacks mark mails read, grant rewards, drop consumed mails and keep
 * UnreadCount and Event_HasUnreadMail in step. A read-all mode claims attachments one request at a
 * time and blocks list rebuilds and row clicks until it ends. Init has to run to hook the VFX
 * events and the custom sort.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJson;

public class MailUI : BaseUI {
	public static MailUI instance = null;

	/// <summary>
	/// Each tab maps to the server's mail type numbers: System is type 1, BattleInfo type 2,
	/// Announce type 3, and All covers any of these. None is never a real tab; it only forces the
	/// next SwitchTab call to run.
	/// </summary>
	public enum MailTab
	{
		None = -1,
		All = 0,
		System = 1,
		BattleInfo = 2,
		Announce = 3,
	}
	
	/// <summary>
	/// Invoked with true when unread mail exists after a list load or recount, and with false when
	/// the count falls to zero or below.
	/// </summary>
	public Action<bool> Event_HasUnreadMail;
	
	public GameObject mailListPage;
	public GameObject mailDetailPage;
	public GameObject noMailContent;
	public GameObject tabAll;
	public GameObject tabSystem;
	public GameObject tabBattleInfo;
	public GameObject tabAnnounce;
	public UITable mailTable;
	public UIScrollView mailListScrollView;
	public UILabel mailTitleLabel;
	public UILabel mailContentLabel;
	public UIScrollView mailContentScrollView;
	public BoxCollider2D mailContentDragCollider;
	public UILabel confirmButtonLabel;
	public GameObject attachmentRegion;
	public UIGrid attachmentGrid;
	public GameObject hasGot;
	/// <summary>
	/// Parent that pooled rows and attachment icons are moved under while they are not shown.
	/// </summary>
	public Transform recycle;
	public ArrowIndicatorItem arrowIndicatorItem;
	public HasGotVFX hasGotVFX;
	public UIScrollView attachmentScrollView;
	public UISprite mailBG;
	
	/// <summary>
	/// Loaded from Resources in Start when not already set.
	/// </summary>
	private GameObject mailItemPrefab;
	private GameObject mailAttachmentItemPrefab;
	
	private int unreadCount = 0;
	public int UnreadCount
	{
		get
		{
			return unreadCount;
		}
		set
		{
			unreadCount = value;
		}
	}
	
	/// <summary>
	/// Each pair is a live list plus a recycle queue; items move between them instead of being
	/// destroyed.
	/// </summary>
	private List<MailAttachmentItem> attachmentItemList = new List<MailAttachmentItem>(4);
	private Queue<MailAttachmentItem> recycledMailAttachmentItemQueue = new Queue<MailAttachmentItem>(4);
	
	private List<MailItem> mailItemList = new List<MailItem>(10);
	private Queue<MailItem> recycledMailItemQueue = new Queue<MailItem>(10);
	
	private List<MailData> mailDataList = new List<MailData>(10);
	/// <summary>
	/// Starts true and is cleared only after a successful list load; outside code reads or sets it
	/// through DataDirty.
	/// </summary>
	private bool dataDirty = true;
	public bool DataDirty
	{
		get
		{
			return dataDirty;
		}
		set
		{
			dataDirty = value;
		}
	}
	
	private MailTab currentTab = MailTab.None;
	
	private MailItem currentMailItem;

	/// <summary>
	/// Set to true when a battle replay starts from a mail.
	/// </summary>
	public bool showPkLog = false;
	
	void Awake ()
	{
	}

	// Use this for initialization
	void Start ()
	{
		UISystem.Instance.mailUI = this;

		pageGameObject.SetActive (false);
		if (mailItemPrefab == null) {
			mailItemPrefab = Resources.Load ("Prefab/MailItem") as GameObject;
		} 
		
		if (mailAttachmentItemPrefab == null) {
			mailAttachmentItemPrefab = Resources.Load ("Prefab/MailAttachmentItem") as GameObject;
		}
		
		// Reset to None so the SwitchTab call below is not skipped by its equal-tab early return.
		currentTab = MailTab.None;
		SwitchTab (MailTab.System);
	}
	
	public void Init ()
	{
		// Hooks the stamp animation callbacks and sets the table to sort its rows with
		// SortMailByTimeAndRead.
		hasGotVFX.OnFinished += OnHasGotAnimationFinished;
		hasGotVFX.OnBufferTimeFinished += OnHasGotAnimationBufferTimeFinished;
		
		mailTable.sorting = UITable.Sorting.Custom;
		mailTable.onCustomSort = SortMailByTimeAndRead;
	}
	
	public override void SetPageVisible (bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible (visible, popStackCount, changeVisibleCount);
		if (visible) {
			// The tab is set directly without redrawing. The rows are rebuilt when the list reply
			// arrives, where currentTab is reset to None first.
			currentTab = MailTab.System;
			SwitchPage (true);
			NetworkManager.RequestMailList (RequestMailListFinish);
		}
	}
	
	public void SwitchPage (bool showMailList)
	{
		mailListPage.SetActive (showMailList);
		mailDetailPage.SetActive (!showMailList);

		if (!showMailList) {
			// The attachment grid may have been filled while its page was hidden, so it is laid
			// out again when the detail page appears.
			attachmentGrid.Reposition ();
		}
	}
	
	public void SwitchTab (MailTab tab)
	{
		// Clicking the tab that is already active rebuilds nothing.
		if (tab == currentTab) {
			return;
		}
		
		currentTab = tab;
		
		switch (tab) {
		case MailTab.All:
			tabAll.SetActive (true);
			tabSystem.SetActive (false);
			tabBattleInfo.SetActive (false);
			tabAnnounce.SetActive (false);
			RefreshMailList (tab);
			break;
		case MailTab.System:
			tabAll.SetActive (false);
			tabSystem.SetActive (true);
			tabBattleInfo.SetActive (false);
			tabAnnounce.SetActive (false);
			RefreshMailList (tab);
			break;
		case MailTab.BattleInfo:
			tabAll.SetActive (false);
			tabSystem.SetActive (false);
			tabBattleInfo.SetActive (true);
			tabAnnounce.SetActive (false);
			RefreshMailList (tab);
			break;
		case MailTab.Announce:
			tabAll.SetActive (false);
			tabSystem.SetActive (false);
			tabBattleInfo.SetActive (false);
			tabAnnounce.SetActive (true);
			RefreshMailList (tab);
			break;
		}
	}
	
	public void RefreshMailList (MailTab tab)
	{
		// While read-all runs, rows are not rebuilt, because that walk indexes mailItemList by
		// position.
		if (isReadingAllAttachmentMail)
		{
			return;
		}
		
		int mailCount = 0;
		// Cleared because the row it pointed at is about to be recycled.
		currentMailItem = null;
		RemoveAllMailItems ();
		
		foreach (var iter in mailDataList) {
			// Example: a type 2 mail appears under All and BattleInfo only, and a mail with any
			// other type number appears under no tab.
			if ((iter.type == 1 && (tab == MailTab.All || tab == MailTab.System))
			    || (iter.type == 2 && (tab == MailTab.All || tab == MailTab.BattleInfo))
			    || (iter.type == 3 && (tab == MailTab.All || tab == MailTab.Announce))) {
				MailItem item = AddMailItem ();
				item.MailData = iter;
				item.Event_OnClick += MailItemOnClick;
				mailCount++;
			}
		}
		
		if (mailItemList.Count <= 0) {
			noMailContent.SetActive (true);
		} else {
			noMailContent.SetActive (false);
		}
		
		mailTable.Reposition ();
		mailListScrollView.ResetPosition ();
	}
	
	/// <summary>
	/// Reuses a recycled row by moving it back under the table, or instantiates the prefab
	/// otherwise. The caller has to set MailData on the result.
	/// </summary>
	public MailItem AddMailItem ()
	{
		MailItem item = null;
		if (recycledMailItemQueue.Count > 0) {
			item = recycledMailItemQueue.Dequeue ();
			item.transform.parent = mailTable.transform;
		} else {
			GameObject itemObject = NGUITools.AddChild (mailTable.gameObject, mailItemPrefab);
			item = itemObject.GetComponent<MailItem> ();
		}
		
		mailItemList.Add (item);
		
		return item;
	}
	
	public void RemoveAllMailItems ()
	{
		foreach (var iter in mailItemList) {
			recycledMailItemQueue.Enqueue (iter);
			iter.transform.parent = recycle;
		}
		mailItemList.Clear ();
	}
	
	/// <summary>
	/// The break right after Remove ends the enumeration before the changed list is read again.
	/// </summary>
	public void RemoveMailItem (MailItem removedItem)
	{
		foreach (var iter in mailItemList) {
			if (iter == removedItem) {
				recycledMailItemQueue.Enqueue (iter);
				iter.transform.parent = recycle;
				mailItemList.Remove (iter);
				mailListScrollView.ResetPosition();
				break;
			}
		}
	}
	
	/// <summary>
	/// Fills the detail page for one mail. With attachments, the content clip and drag area sit at
	/// y -45 with height 290 and the background is 378 tall. Without them, the content grows into
	/// the freed space: y -120, height 460, background 490.
	/// </summary>
	public void RefreshMailDetail (MailData mailData)
	{
		mailTitleLabel.text = mailData.title;
		attachmentScrollView.ResetPosition ();

		if (mailData.hasAttachment) {
			attachmentRegion.SetActive (true);
			if (mailData.mailRewards.Count > 4) {
				arrowIndicatorItem.UpdateArrow (true, true);
			} else {
				arrowIndicatorItem.UpdateArrow (false, false);
			}
			
			Vector4 clipRegion = mailContentScrollView.GetComponent<UIPanel>().baseClipRegion;
			clipRegion.y = -45f;
			clipRegion.w = 290f;
			mailContentScrollView.GetComponent<UIPanel>().baseClipRegion = clipRegion;
			
			Vector2 center = mailContentDragCollider.center;
			center.y = -45f;
			mailContentDragCollider.center = center;
			
			Vector2 size = mailContentDragCollider.size;
			size.y = 290f;
			mailContentDragCollider.size = size;
			
			mailBG.height = 378;
			mailBG.transform.localPosition = new Vector3(0f, -34f, 0f);
		} else {
			attachmentRegion.SetActive (false);
			
			Vector4 clipRegion = mailContentScrollView.GetComponent<UIPanel>().baseClipRegion;
			clipRegion.y = -120f;
			clipRegion.w = 460f;
			mailContentScrollView.GetComponent<UIPanel>().baseClipRegion = clipRegion;
			
			Vector2 center = mailContentDragCollider.center;
			center.y = -120f;
			mailContentDragCollider.center = center;
			
			Vector2 size = mailContentDragCollider.size;
			size.y = 460f;
			mailContentDragCollider.size = size;
			
			mailBG.height = 490;
			mailBG.transform.localPosition = new Vector3(0f, -85f, 0f);
		}

		mailContentLabel.text = mailData.content;
		mailContentScrollView.ResetPosition ();

		RemoveAllAttachmentItems ();
		// Rewards are three parallel arrays, "type", "id" and "num". Index i across all three
		// describes one icon, and the loop length comes from the "type" array.
		if(mailData.mailRewards != null && mailData.mailRewards.ContainsKey("type"))
		{
			SimpleJson.JsonArray itemType = mailData.mailRewards["type"] as SimpleJson.JsonArray;
			SimpleJson.JsonArray itemId = mailData.mailRewards["id"] as SimpleJson.JsonArray;
			SimpleJson.JsonArray itemCount = mailData.mailRewards["num"] as SimpleJson.JsonArray;
			for (int i = 0; i < itemType.Count; i++) {
				MailAttachmentItem attachmentItem = AddAttachmentItem ();
				attachmentItem.Reset(System.Convert.ToInt32(itemId[i]), (ItemType)System.Convert.ToInt32(itemType[i]), System.Convert.ToInt32(itemCount[i]), false);
			}
			attachmentGrid.Reposition ();
		}
		
		// An unread mail with an attachment shows "gain" even when it is type 2. Otherwise type 2
		// shows the replay label, and everything else shows confirm.
		if (!mailData.read && mailData.hasAttachment) {
			confirmButtonLabel.text = LocalizationTool.GetText ("gain");
		} else if (mailData.type == 2) {
			confirmButtonLabel.text = LocalizationTool.GetText("replay_pkLog");
		} else {
			confirmButtonLabel.text = LocalizationTool.GetText ("confirm");
		}
		
		// The claimed stamp shows only for read mails that have attachments.
		if (mailData.read && mailData.hasAttachment) {
			hasGot.SetActive (true);
		} else {
			hasGot.SetActive (false);
		}
	}
	
	public MailAttachmentItem AddAttachmentItem ()
	{
		MailAttachmentItem item = null;
		if (recycledMailAttachmentItemQueue.Count > 0) {
			item = recycledMailAttachmentItemQueue.Dequeue ();
			item.transform.parent = attachmentGrid.transform;
		} else {
			GameObject itemObject = NGUITools.AddChild (attachmentGrid.gameObject, mailAttachmentItemPrefab);
			item = itemObject.GetComponent<MailAttachmentItem> ();
		}
		attachmentItemList.Add (item);
		
		return item;
	}
	
	public void RemoveAllAttachmentItems ()
	{
		foreach (var iter in attachmentItemList) {
			recycledMailAttachmentItemQueue.Enqueue (iter);
			iter.transform.parent = recycle;
		}
		attachmentItemList.Clear ();
	}
	
	/// <summary>
	/// Replaces mailDataList entirely with the server's list and recounts unread mail. A state of 2
	/// means read, and hasAttach 1 means the mail has an attachment. The "reward" field holds the
	/// reward object for mails with attachments, or the PvP log id for type 2 mails without them.
	/// </summary>
	public void RequestMailListFinish (JsonObject data)
	{
		var code = Convert.ToInt32 (data ["code"]);
		Debug.Log (string.Format ("RequestMailListFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			SimpleJson.JsonArray mails = data ["mails"] as SimpleJson.JsonArray;
			mailDataList.Clear ();
			UnreadCount = 0;
			foreach (SimpleJson.JsonObject iter in mails) {
				MailData mailData = new MailData ();
				mailData.Id = Convert.ToInt32 (iter ["mid"]);
				mailData.title = iter ["title"].ToString ();
				mailData.content = iter ["content"].ToString ();
				mailData.from = iter ["from"].ToString ();
				mailData.type = Convert.ToInt32 (iter ["type"]);
				mailData.begin = Convert.ToInt64 (iter ["begin"]);
				mailData.read = Convert.ToInt32 (iter ["state"]) == 2;
				mailData.hasAttachment = Convert.ToInt32 (iter ["hasAttach"]) == 1;
				mailData.endTime = Convert.ToInt64(iter["end"]);
				
				if (mailData.hasAttachment) {
					JsonObject mailReward = iter["reward"] as JsonObject;
					mailData.mailRewards = mailReward;
				}	
				else if(mailData.type == 2)
				{
					mailData.pkLogId = Convert.ToInt32 (iter ["reward"]);
				}
				
				// Read system mails with attachments are already claimed, so they are not kept in
				// the list.
				bool shouldRemovePermanently = mailData.type == 1 && mailData.hasAttachment && mailData.read;
				if(!shouldRemovePermanently)
				{
					mailDataList.Add (mailData);
				}
				// Dropped mails are all read, so every unread mail counted here is also kept.
				if (!mailData.read) {
					UnreadCount++;
				}
			}
			
			// Only true is raised here; a zero count leaves listeners untouched until
			// CheckUnreadMail or a read callback runs.
			if (UnreadCount > 0 && Event_HasUnreadMail != null) {
				Event_HasUnreadMail.Invoke (true);
			}
			
			currentTab = MailTab.None;
			SwitchTab (MailTab.System);
			
			dataDirty = false;
		}
	}
	
	/// <summary>
	/// Recounts from mailDataList, always reports the result to listeners, and returns the count.
	/// </summary>
	public int CheckUnreadMail ()
	{
		UnreadCount = 0;
		foreach (var iter in mailDataList) {
			if (!iter.read) {
				UnreadCount++;
			}
		}
		if (Event_HasUnreadMail != null) {
			Event_HasUnreadMail.Invoke (UnreadCount > 0);
		}
		return UnreadCount;
	}
	
	public void ConfirmButtonOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);

		// Type 2 mails always request a replay, whether read or not. Other unread mails are read,
		// and read ones just return to the list.
		if (currentMailItem != null) {
			if(currentMailItem.MailData.type == 2)
			{
				NetworkManager.PvpReplay(currentMailItem.MailData.pkLogId, currentMailItem.MailData.Id, PvpReplayFinish);
			}
			else if (!currentMailItem.MailData.read) {
				NetworkManager.ReadMail (currentMailItem.MailData.Id, ReadMailFinish);
			} else {
				SwitchPage(true);
			}
		} else {
			SwitchPage (true);
		}
	}
	
	public void CloseOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);

		// On the detail page, closing an unread mail with no attachment marks it read. An unread
		// mail with an attachment returns to the list still unread, so it can be claimed later. On
		// the list page, the whole mail page is hidden.
		if (mailDetailPage.activeSelf) {
			if (currentMailItem != null && !currentMailItem.MailData.read && !currentMailItem.MailData.hasAttachment) {
				NetworkManager.ReadMail (currentMailItem.MailData.Id, ReadMailFinish);
			} else {
				SwitchPage (true);
			}
		} else {
			SetPageVisible (false, 0, 1);
		}
	}
	
	/// <summary>
	/// Works on currentMailItem, which the click or the read-all walk set before the request. On
	/// success it marks the mail read, grants any reward, plays the stamp animation and lowers
	/// UnreadCount by one.
	/// </summary>
	public void ReadMailFinish (JsonObject data)
	{
		var code = Convert.ToInt32 (data ["code"]);
		Debug.Log (string.Format ("ReadMailFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			currentMailItem.MailData.read = true;
			currentMailItem.RefreshReadState ();
			
			if (data.ContainsKey ("reward")) {
				JsonObject mailReward = data["reward"] as JsonObject;
				ItemHelper.ReceiveItems(mailReward);
			}
			
			// Announcements and system mails with attachments are removed once read.
			// currentMailItem becomes null, so the marker step below skips them.
			if (currentMailItem.MailData.type == 3 || (currentMailItem.MailData.type == 1 && currentMailItem.MailData.hasAttachment)) {
				mailDataList.Remove(currentMailItem.MailData);
				RemoveMailItem(currentMailItem);
				
				mailTable.repositionNow = true;
				
				currentMailItem = null;
			}
			// When its buffer time ends, this animation sends the view back to the list page
			// through OnHasGotAnimationBufferTimeFinished.
			hasGotVFX.PlayAnimation();
			
			UnreadCount--;
			if (UnreadCount <= 0 && Event_HasUnreadMail != null) {
				Event_HasUnreadMail.Invoke (false);
			}
			
			if (currentMailItem != null && currentMailItem.MailData.read && currentMailItem.MailData.hasAttachment) {
				currentMailItem.attachmentIcon.SetActive(false);
			}
			
			// The read-all walk moves down one row and reads again after a short delay, or ends at
			// row 0. Because it runs from the last row downward, removing the current row only
			// shifts rows above its index, so lower indices stay valid.
			if (isReadingAllAttachmentMail) {
				if(readAllAttachmentMailIndex > 0)
				{
					readAllAttachmentMailIndex --;
					StartCoroutine(DelayReadNextMail());
				}
				else
				{
					ReadFinish();
				}
			}
		} else if (isReadingAllAttachmentMail) {
			isReadingAllAttachmentMail = false;
		}
	}
	
	/// <summary>
	/// After a successful replay request, the mail is marked read, the mail and city pages close,
	/// and the reply goes to preBattleUI as an Invade battle where this player is not the attacker.
	/// The battle page is then shown.
	/// </summary>
	public void PvpReplayFinish(JsonObject data)
	{
		var code = Convert.ToInt32 (data ["code"]);
		Debug.Log (string.Format ("PvpReplayFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			currentMailItem.MailData.read = true;
			currentMailItem.RefreshReadState ();
			
			SetPageVisible(false, 0, 1);
			UISystem.Instance.cityUI.SetPageVisible(false);
			
			//标记使用战斗回放
			showPkLog = true;
			BattleManager.iAmAttacker = false;
			UISystem.Instance.preBattleUI.BattleType = BattleType.Invade;
			UISystem.Instance.preBattleUI.FightCallback(data);
			UISystem.Instance.battleUI.SetPageVisible(true);
			
			UnreadCount--;
			if (UnreadCount <= 0 && Event_HasUnreadMail != null) {
				Event_HasUnreadMail.Invoke (false);
			}
		}
	}
	
	public void TabAllOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (MailTab.All);
	}
	
	public void TabSystemOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (MailTab.System);
	}
	
	public void TabBattleInfoOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (MailTab.BattleInfo);
	}
	
	/// <summary>
	/// Row clicks are ignored while read-all runs, so currentMailItem stays on the mail being
	/// claimed.
	/// </summary>
	public void MailItemOnClick (MailItem item)
	{
		if(isReadingAllAttachmentMail)
		{
			return;
		}
		
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		
		currentMailItem = item;
		RefreshMailDetail (currentMailItem.MailData);
		SwitchPage (false);
	}
	
	public void TabAnnounceOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (MailTab.Announce);
	}

	/// <summary>
	/// Position in mailItemList of the mail being claimed; it only counts down.
	/// </summary>
	int readAllAttachmentMailIndex = 0;
	bool isReadingAllAttachmentMail = false;
	
	/// <summary>
	/// Starts from the last row. An empty list shows the completion dialog right away, and clicks
	/// during a run are ignored.
	/// </summary>
	public void ButtonReadAllAttachmentMailOnClick()
	{
		if(!isReadingAllAttachmentMail)
		{
			if(mailItemList.Count > 0)
			{
				isReadingAllAttachmentMail = true;
				readAllAttachmentMailIndex = mailItemList.Count - 1;
				
				ReadNextAttachmentMail();
			}
			else
			{
				ReadFinish();
			}
		}
	}
	
	void OnHasGotAnimationFinished()
	{
		hasGot.SetActive(true);
	}
	
	/// <summary>
	/// Returns to the list page after the buffer time, unless the animation is still playing.
	/// </summary>
	void OnHasGotAnimationBufferTimeFinished()
	{
		if(hasGotVFX.IsPlaying)
		{
			return;
		}
		
		SwitchPage(true);
	}
	
	/// <summary>
	/// Gives each row +1000 if unread and +100 if its begin time is the later one, and returns b
	/// minus a so heavier rows sort first. Example: a is unread and older (1000), b is read and
	/// newer (100), giving -900, so a comes first. With equal begin times, b gets the 100.
	/// </summary>
	int SortMailByTimeAndRead(Transform a, Transform b)
	{
		int aSortWeight = 0;
		int bSortWeight = 0;
		
		long aDateTime = a.GetComponent<MailItem>().MailData.begin;
		long bDateTime = b.GetComponent<MailItem>().MailData.begin;
		
		if(aDateTime > bDateTime)
		{
			aSortWeight += 100;
		}
		else
		{
			bSortWeight += 100;
		}
		
		bool aIsRead = a.GetComponent<MailItem>().MailData.read;
		bool bIsRead = b.GetComponent<MailItem>().MailData.read;
		
		if(!aIsRead)
		{
			aSortWeight += 1000;
		}
		
		if(!bIsRead)
		{
			bSortWeight += 1000;
		}
		
		return -(aSortWeight - bSortWeight);
	}
	
	/// <summary>
	/// Steps down from the current index past rows without attachments. If it reaches row 0 without
	/// finding one, it finishes and sends no request.
	/// </summary>
	void ReadNextAttachmentMail()
	{
		currentMailItem = mailItemList[readAllAttachmentMailIndex];
		MailData mailData = currentMailItem.MailData;
		
		while(!mailData.hasAttachment)
		{
			if(readAllAttachmentMailIndex == 0)
			{
				ReadFinish();
				break;
			}
			
			readAllAttachmentMailIndex --;
			currentMailItem = mailItemList[readAllAttachmentMailIndex];
			mailData = currentMailItem.MailData;
		}
		
		if(mailData.hasAttachment)
		{
			NetworkManager.ReadMail (mailData.Id, ReadMailFinish);
		}
	}
	
	IEnumerator DelayReadNextMail()
	{
		// A 0.2 second pause between consecutive read requests.
		yield return new WaitForSeconds(0.2f);
		
		ReadNextAttachmentMail();
	}
	
	/// <summary>
	/// Shows the completion dialog, re-sorts the table and clears the flag so rebuilds and row
	/// clicks work again.
	/// </summary>
	void ReadFinish()
	{
		UISystem.ShowDialog (TextManager.GetText ("read_all_attachment_mail_done"));
		
		mailTable.Reposition();
		mailListScrollView.ResetPosition();
		
		isReadingAllAttachmentMail = false;
	}
}
