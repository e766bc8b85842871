/*
 * Runs the tournament screen: it asks the server for a rival list and builds one player item per
 * rival, reusing detached items from a queue. It also tracks fight, win and reset counts and three
 * reward boxes. The boxes open at win thresholds, and the claimed ones are stored as bits in
 * BoxReceive. Clicking a rival sets up a PK battle. Clicking a box either claims its reward from
 * the server or previews its gift contents. A reset asks the server for a fresh list, and when the
 * server reports success, the local counters return to zero.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GOLib.Common;
using SimpleJson;

public class TournamentUI : BaseUI
{
	public static TournamentUI instance = null;

	/// <summary>
	/// Win thresholds for the three boxes: box 1 opens at 1 win, box 2 at 5 and box 3 at 9. They
	/// pair with mask bits 0x1, 0x2 and 0x4.
	/// </summary>
	private const int winCountBox1 = 1;
	private const int winCountBox2 = 5;
	private const int winCountBox3 = 9;
	private int resetCount;
	private int fightCount;
	private int winCount;
	/// <summary>
	/// Bitmask of claimed boxes. For example, 5 (0x1 | 0x4) means boxes 1 and 3 are claimed and box
	/// 2 is not.
	/// </summary>
	private int boxReceive;

	public UISlider progressSlider;
	public UILabel leftCount;
	public UILabel resetCountLabel;

	public GameObject[] boxClosed;
	public GameObject[] boxOpen;

	public UIGrid playerList;
	public UIScrollView playerListScrollView;
	public Transform recycle;
	public Transform helpButtonTransform;
	private GameObject tournamentPlayerItemPrefab;
	private Dictionary<int, TournamentPlayerItem> playerItems = new Dictionary<int, TournamentPlayerItem>();
	/// <summary>
	/// Holds items that have been moved under recycle, so that a list rebuild reuses them before
	/// instantiating new prefabs.
	/// </summary>
	private Queue<TournamentPlayerItem> playerItemQueue = new Queue<TournamentPlayerItem>(4);
	private TournamentPlayerItem selectPlayerItem;
	private bool isReset;
	private bool dataDirty = true;

	public int ResetCount {
		get {
			return resetCount;
		}
		set {
			resetCount = value;
			//refresh red dot
			UISystem.Instance.cityUI.UpdateTournamentDot();
		}
	}

	public int FightCount {
		get {
			return fightCount;
		}
		set {
			fightCount = value;
			// Remaining fights are the tournament max plus the VIP ArenaPlus bonus, minus the
			// fights used. For example, a max of 5 with a bonus of 2 and 3 fights used shows 4.
			leftCount.text = string.Format("{0}", (Constant.TOURNAMENT_FIGHT_COUNT_MAX + DataManager.GetVipData(Player.Vip).ArenaPlus - FightCount));
			//refresh red dot
			UISystem.Instance.cityUI.UpdateTournamentDot();
		}
	}

	public int WinCount {
		get {
			return winCount;
		}
		set {
			winCount = value;
			// Ten wins fill the slider, so 9 wins gives 0.9.
			progressSlider.value = winCount / 10f;
			RefreshBox();
		}
	}

	public int BoxReceive {
		get {
			return boxReceive;
		}
		set {
			boxReceive = value;
		}
	}

	/// <summary>
	/// Returns true if any of the three bits is clear, whatever the win count. A mask of 3 still
	/// returns true because bit 0x4 is unset.
	/// </summary>
	public bool HasNoReceivedBox() {
		if ((BoxReceive & 0x1) == 0 || (BoxReceive & 0x2) == 0 || (BoxReceive & 0x4) == 0) {
			return true;
		}
		return false;
	}

	public TournamentPlayerItem SelectPlayerItem {
		get {
			return selectPlayerItem;
		}
	}

	void Awake() {
	}
	// Use this for initialization
	void Start ()
	{
		UISystem.Instance.tournamentUI = this;
		pageGameObject.SetActive(false);
		// The prefab is loaded only once and then cached for AddTournamentPlayerItem.
		if (tournamentPlayerItemPrefab == null) {
			tournamentPlayerItemPrefab = Resources.Load("Prefab/TournamentPlayerItem") as GameObject;
		}
	}
	
	public void Init() {
		RefreshBaseInfo();
		// A VIP level change alters ArenaPlus, so the labels are recomputed when it fires.
		Player.Instance.Event_VipLevelChanged += RefreshBaseInfo;
	}
	
	public void RefreshBaseInfo() {
		leftCount.text = string.Format ("{0}", (Constant.TOURNAMENT_FIGHT_COUNT_MAX + DataManager.GetVipData(Player.Vip).ArenaPlus - FightCount));
		// Remaining resets (max minus used) are put into the localized "left_count" format and
		// wrapped in parentheses.
		resetCountLabel.text = string.Format("({0})", (string.Format(TextManager.GetText("left_count"), Player.MaxTournamentResetCount - ResetCount)));
		progressSlider.value = WinCount / 10f;
	}
	
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0) {
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		if (visible) {
			// The help tip shows only the first time, as recorded by OnceHelpTipRecorder.
			if (OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.tournament) == false) {
				OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.tournament, true);
				UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_tournament"), LocalizationTool.GetText("once_help_title_tournament"), helpButtonTransform);
			}
		
			// The flag is cleared as soon as the request is sent, not when the reply arrives.
			if (dataDirty) {
				NetworkManager.GetTournamentInfo(GetTournamentInfoFinish);
				dataDirty = false;
			}
			SoundSystem.Instance.PlayBgmPrebattle();
		}
	}
	
	public TournamentPlayerItem AddTournamentPlayerItem() {
		TournamentPlayerItem tournamentPlayerItem;
		// A recycled item already carries its BattleOnClick handler from creation, so only new
		// items subscribe.
		if (playerItemQueue.Count > 0) {
			tournamentPlayerItem = playerItemQueue.Dequeue();
			tournamentPlayerItem.transform.parent = playerList.transform;
		} else {
			GameObject newPlayerItemGo = NGUITools.AddChild(playerList.gameObject, tournamentPlayerItemPrefab);
			tournamentPlayerItem = newPlayerItemGo.GetComponent<TournamentPlayerItem>();
			tournamentPlayerItem.Event_OnClick += BattleOnClick;
		}
		return tournamentPlayerItem;
	}
	
	public void RemoveAllTournamentPlayerItems() {
		// Each current item is moved under recycle and queued. The dictionary is then emptied so
		// the next list starts clean.
		foreach(TournamentPlayerItem item in playerItems.Values) {
			playerItemQueue.Enqueue(item);
			item.transform.parent = recycle;
		}
		playerItems.Clear();
	}
	public void GetTournamentInfoFinish(JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetTournamentInfoFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code ) {
			// Old items are recycled only after a successful reply, so a failed request leaves the
			// current list shown.
			RemoveAllTournamentPlayerItems();
			
			JsonArray playerInfoArray = data["data"] as JsonArray;
			foreach(JsonObject playerInfo in playerInfoArray) {
				TournamentPlayerItem tournamentPlayerItem = AddTournamentPlayerItem();
				
				tournamentPlayerItem.Reset();
				tournamentPlayerItem.RivalId = Convert.ToInt32(playerInfo["rivalid"]);
				// Dictionary.Add throws if two entries share a rivalid.
				playerItems.Add(tournamentPlayerItem.RivalId, tournamentPlayerItem);
				
				tournamentPlayerItem.IsWin = Convert.ToInt32(playerInfo["isWin"]) == 1;
				
				JsonObject rivalData = playerInfo["rival"] as JsonObject;
				JsonObject playerData = rivalData["player"] as JsonObject;
				
				tournamentPlayerItem.playerNameLabel.text = playerData["nick"].ToString();
				tournamentPlayerItem.PeerUid = Convert.ToInt32(playerData["peerUid"]);
				// A peerUid below 10000 is treated as an NPC, so its head icon is derived from the
				// nick name rather than read from headIcon.
				if (tournamentPlayerItem.PeerUid < 10000) {
					tournamentPlayerItem.playerIconItem.HeadIconId = HeadIconChoosingUI.TranslateNPCNameToHeadiconId(tournamentPlayerItem.playerNameLabel.text);
				} else {
					tournamentPlayerItem.playerIconItem.HeadIconId = Convert.ToInt32(playerData["headIcon"]);
				}
				
				tournamentPlayerItem.ArmysArray = rivalData["armys"] as JsonArray;
				tournamentPlayerItem.HerosArray = rivalData["heros"] as JsonArray;
				tournamentPlayerItem.AddArmys();
				tournamentPlayerItem.RefreshFightForce();
			}
			// Items sort in ascending FightForce order, and the weakest rival comes first.
			playerList.onCustomSort = ItemCustomSort;
			playerList.Reposition();
			// Counters are zeroed only for a reset reply. Through the setters, FightCount updates
			// its label and the red dot, and WinCount redraws the boxes.
			if (isReset) {
				FightCount = 0;
				ResetCount++;
				BoxReceive = 0;
				WinCount = 0;
				
				RefreshBaseInfo();
				
				isReset = false;
			}
		}
	}
	public int ItemCustomSort(Transform a, Transform b) {
		// Never returns 0, so items with equal FightForce are ordered as if a were greater.
		if (a.GetComponent<TournamentPlayerItem>().FightForce < b.GetComponent<TournamentPlayerItem>().FightForce) {
			return -1;
		}
		return 1;
	}
	//reward call back
	public void GetTournamentRewardFinish(JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetTournamentRewardFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			// The server's arenaBoxRecv replaces the local mask before the boxes are redrawn.
			BoxReceive = Convert.ToInt32(data["arenaBoxRecv"]);
			int rate = Convert.ToInt32(data["rate"]);
			JsonObject rewardData = data["reward"] as JsonObject;
			RewardDataObject rewardObject = ItemHelper.ReceiveItems(rewardData);
			// A rate of 2 or more marks the reward as doubled and adds the "double" text.
			UISystem.ShowRewardDialog(
					LocalizationTool.GetText("receive"),
					LocalizationTool.GetText("confirm"),
					rewardObject,
					rate >= 2? true: false,
					rate >= 2? TextManager.GetText("double"): string.Empty);
			RefreshBox();
		}
	}
	
	public void RefreshBox() {
		// Every box is first reset to closed and still. Then each reached threshold makes its box
		// shake if unclaimed, or open if claimed. With 5 wins and mask 1, box 1 is open, box 2
		// shakes and box 3 stays closed. Both arrays need at least three entries.
		for (int i = 0; i < boxClosed.Length; i++) {
			boxClosed[i].SetActive(true);
			boxClosed[i].GetComponent<UIShake>().StopShake();
			boxOpen[i].SetActive(false);
		}
		if (winCount >= winCountBox1) {
			if ((BoxReceive & 0x1) == 0) {
				boxClosed[0].GetComponent<UIShake>().StartShake();
			} else {
				boxClosed[0].SetActive(false);
				boxOpen[0].SetActive(true);
			}
		}
		if (winCount >= winCountBox2) {
			if ((BoxReceive & 0x2) == 0) {
				boxClosed[1].GetComponent<UIShake>().StartShake();
			} else {
				boxClosed[1].SetActive(false);
				boxOpen[1].SetActive(true);
			}
		}
		if (winCount >= winCountBox3) {
			if ((BoxReceive & 0x4) == 0) {
				boxClosed[2].GetComponent<UIShake>().StartShake();
			} else {
				boxClosed[2].SetActive(false);
				boxOpen[2].SetActive(true);
			}
		}
		UISystem.Instance.cityUI.UpdateTournamentDot();
	}
		
	public void BattleOnClick(TournamentPlayerItem item) {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Uses the same remaining-fights formula as the label, so the VIP bonus counts here.
		if ((Constant.TOURNAMENT_FIGHT_COUNT_MAX + DataManager.GetVipData(Player.Vip).ArenaPlus - FightCount) > 0) {
			UISystem.Instance.preBattleUI.BattleType = BattleType.PK;
			UISystem.Instance.preBattleUI.PkType = PKType.FromTournament;
			
			UISystem.Instance.tournamentUI.SetPageVisible(false);
			UISystem.Instance.cityUI.SetPageVisible(false);
			// Kept so that SelectPlayerItem can report which rival the battle is against.
			selectPlayerItem = item;
			
			UISystem.Instance.battleUI.AddHeroAndArmyDatas(false, selectPlayerItem.HerosArray, selectPlayerItem.ArmysArray);
			UISystem.Instance.battleUI.BattleFieldPrepare(item.PeerUid, Player.HeadIconId, item.playerIconItem.HeadIconId, 
				Player.PlayerName, item.playerNameLabel.text);
		} else {
			UISystem.ShowDialog(TextManager.GetText("count_not_enough"));
		}
	}
	
	public void BoxOnClick(GameObject obj) {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// The Tag value picks the box, from 1 to 3.
		int boxId = obj.GetComponent<Tag>().intValue;
		// A box is claimed only when its threshold is reached and its bit is clear. Any other
		// click falls through to a preview.
		if (boxId == 1 && winCount >= winCountBox1 && (BoxReceive & 0x1) == 0 ||
			boxId == 2 && winCount >= winCountBox2 && (BoxReceive & 0x2) == 0 ||
			boxId == 3 && winCount >= winCountBox3 && (BoxReceive & 0x4) == 0) {
			NetworkManager.GetTournamentReward(boxId, GetTournamentRewardFinish);
		} else {
			// The preview reads gift 4000 plus the box number, so box 2 maps to 4002.
			int giftId = 4000 + boxId;
			UISystem.ShowRewardDialog(LocalizationTool.GetText(string.Format("tournament_box_{0}", boxId)), 
								LocalizationTool.GetText("confirm"), 
								ItemHelper.ConvertPairDataToRewardData(DataManager.GetGiftData(giftId).RewardList), 
								false);
		}
	}
	
	public void RecruitOnClick(GameObject obj) {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (UISystem.CurrentPage != UISystem.Instance.armyGroupUI) {
			UISystem.PopPageStopAt(UISystem.Instance.mainUI);
			UISystem.Instance.armyGroupUI.ShowPage(true);
		}
	}
	
	public void MedalShopOnClick(GameObject obj) {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.Instance.marketUI.EnterMeFromMarket(MarketType.Medal);
	}
	void ConfirmResetCallback(bool result) {
		if (result) {
			// Remaining resets are checked again when the dialog answer arrives.
			if (Player.MaxTournamentResetCount - ResetCount > 0) {
				// Tells GetTournamentInfoFinish that the coming list comes from a reset, so the
				// counters must be cleared.
				isReset = true;
				NetworkManager.ResetTournament(GetTournamentInfoFinish);
			} else {
				UISystem.ShowDialog(TextManager.GetText("no_reset_count"));
			}
		}
	}
	
	public void ResetOnClick(GameObject obj) {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// A reset is blocked while any box whose threshold is reached is still unclaimed. With 6
		// wins and mask 1, box 2 is unclaimed, so "box_not_open" is shown.
		if ((winCount >= winCountBox3 && ((BoxReceive & 0x4) == 0 || (BoxReceive & 0x2) == 0 || (BoxReceive & 0x1) == 0)) ||
			(winCount >= winCountBox2 && ((BoxReceive & 0x2) == 0 || (BoxReceive & 0x1) == 0)) ||
			(winCount >= winCountBox1 && (BoxReceive & 0x1) == 0)) {
			UISystem.ShowDialog(TextManager.GetText("box_not_open"));
		} else if (Player.MaxTournamentResetCount - ResetCount > 0) {
			// Skips the confirmation when the base fights are used up (without the VIP bonus) or
			// when 9 wins are reached. Otherwise a yes/no dialog routes the answer to
			// ConfirmResetCallback.
			if (Constant.TOURNAMENT_FIGHT_COUNT_MAX - FightCount <= 0 || winCount >= winCountBox3) {
				isReset = true;
				NetworkManager.ResetTournament(GetTournamentInfoFinish);
			} else {
				UISystem.ShowDialog(LocalizationTool.GetText("confirm_reset_tournament"),
					string.Empty,
					ConfirmStyle.YesNo,
					XiaoChanStyle.normal,
					ConfirmResetCallback);
			}
		} else {
			UISystem.ShowDialog(TextManager.GetText("no_reset_count"));
		}
	}
	
	public void CloseOnClick(GameObject obj) {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Closing goes through SetPageVisible(false), the same path used when a battle starts.
		SetPageVisible(false);
	}
	
	public void HelpOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_tournament"),
						LocalizationTool.GetText("help_title_tournament")
			);
	}
}
