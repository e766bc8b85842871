/*
 * Fetches the family's sent money packets from the server, turns each entry into a
 * MoneyPacketGiver, sorts them by descending id, and shows each in a pooled giver row inside a
 * table. Rows, and the receiver items handed out on request, are reused through recycle lists
 * parked under the recycle transform. Giver rows report expand or collapse so the rows below them
 * shift. Sending is gated by VIP level and diamond count, and a successful send reloads the list.
 * Init must run first: it stores Instance and loads both prefabs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 红包内容界面
/// </summary>
public class FamilyMoneyPacketContent : MonoBehaviour 
{
	public SendMoneyPacketDialog sendMoneyPacketDialog;

	public UITable table;
	public UIScrollView scrollView;
	public Transform recycle;

	public UIButtonStateEx sendMoneyPacketButton;

	private GameObject moneyPacketGiverPrefab;
	private GameObject moneyPacketReceiverPrefab;

	private List<MoneyPacketGiverItem> giverItemList = new List<MoneyPacketGiverItem>();
	private List<MoneyPacketGiverItem> recycledGiverItemList = new List<MoneyPacketGiverItem>();
	private List<MoneyPacketReceiverItem> recycledReceiverItemList = new List<MoneyPacketReceiverItem>();

	private List<MoneyPacketGiver> giverDataList = new List<MoneyPacketGiver>();

    public static FamilyMoneyPacketContent Instance = null;

    /// <summary>
    /// Asks the table to lay out again on start and whenever the panel is re-enabled.
    /// </summary>
    private void Start()
    {
        table.repositionNow = true;
    }
    private void OnEnable()
    {
        table.repositionNow = true;
    }

	public void Init() 
	{
		Instance = this;

		moneyPacketGiverPrefab = Resources.Load("Prefab/MoneyPacketGiverItem") as GameObject;
		moneyPacketReceiverPrefab = Resources.Load("Prefab/MoneyPacketReceiverItem") as GameObject;

		Player.Instance.Event_VipLevelChanged += UpdateSengMoneyPacketButton;
		UpdateSengMoneyPacketButton();
	}

	public void RefreshContent()
	{
        RequestMoneyPacketGiverDatas();
	}

	public void RequestMoneyPacketGiverDatas()
	{
		NetworkManager.GetFamilyMoneyPacketList(RequestMoneyPacketGiverDatasCallback);
	}

	void RequestMoneyPacketGiverDatasCallback(SimpleJson.JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RequestMoneyPacketGiverDatasCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
		{
			giverDataList.Clear();
			SimpleJson.JsonArray list = data["list"] as SimpleJson.JsonArray;
			foreach (SimpleJson.JsonObject packetData in list)
			{
				MoneyPacketGiver giver = new MoneyPacketGiver();

				giver.packetId = System.Convert.ToInt32(packetData["packetid"]);
				giver.playerId = System.Convert.ToInt32(packetData["uid"]);
				giver.playerName = System.Convert.ToString(packetData["nick"]);
				giver.headIconId = System.Convert.ToInt32(packetData["headIcon"]);
				giver.vipLevel = System.Convert.ToInt32(packetData["vip"]);
				giver.isSlefReceived = System.Convert.ToBoolean(packetData["isrecv"]);
				giver.time = System.Convert.ToInt64(packetData["tsend"]);
				giver.receivedMoneyPacketCount = System.Convert.ToInt32(packetData["nrecv"]);
				giver.totalMoneyPacketCount = System.Convert.ToInt32(packetData["npacket"]);
				// A packet can be claimed only if the player has not claimed it and some remain.
				// For example, 12 of 20 claimed gives true, and 20 of 20 gives false.
				giver.canReceived = (!giver.isSlefReceived && giver.receivedMoneyPacketCount < giver.totalMoneyPacketCount);
				giverDataList.Add(giver);
			}

            //服务器数据强刷客户端的红点状态
            if(Player.Family != null)
            {
                // While the panel is open, the new-packet flag is cleared. When the panel is
                // hidden, the flag is 1 only if at least one packet can still be claimed, and 0
                // otherwise.
                if(gameObject.activeSelf)
                {
                    Player.Family.HasNewMoneyPacket = 0;
                }
                else
                {
                    if(giverDataList.Count > 0)
                    {
                        Player.Family.HasNewMoneyPacket = 0;
                        for(int i = 0; i < giverDataList.Count; i++)
                        {
                            if(giverDataList[i].canReceived == true)
                            {
                                Player.Family.HasNewMoneyPacket = 1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        Player.Family.HasNewMoneyPacket = 0;
                    }
                }
            }

            RefreshGiverItemList();
		}
	}

	void RefreshGiverItemList()
	{
		// Grows or shrinks the row list to match the data count, so both lists have the same
		// length before the rows are filled.
		int itemCountChange = giverDataList.Count - giverItemList.Count;
		if (itemCountChange > 0)
		{
			for(int i = 0; i < itemCountChange; i++)
			{
				GetAvailableMoneyPacketGiverItem();
			}
		}
		else
		{
			for(int i = 0; i < -itemCountChange; i++)
			{
				// Recycles from the front. Which row goes does not matter, because every remaining
				// row is reset below.
				RecycleUnusedMoneyPacketGiverItem();
			}
		}

		giverDataList.Sort(SortByPacketId);

		for (int i = 0; i < giverDataList.Count; i++)
		{ 
			giverItemList[i].Reset(giverDataList[i]);
			// Names shrink as ids grow: id 42 gives 999957 and id 100 gives 999899. This keeps
			// name order in line with the descending id order.
			giverItemList[i].gameObject.name = string.Format("{0:000000}", 999999 - giverItemList[i].MoneyPacketGiver.packetId);
		}
		if (giverItemList.Count > 0)
		{
			giverItemList[giverItemList.Count - 1].MakeTheLastItemSuitable();
		}
		table.Reposition();
        table.repositionNow = true;
		scrollView.ResetPosition();
	}

	public void OnOneGiverItemStateReadyToChange(MoneyPacketGiverItem whichItem, bool isExpand, float heightWillChange)
	{
		int itemIndex = giverItemList.IndexOf(whichItem);
		float offsetY = 0f;

		if (isExpand)
		{
			// Expanding yields a negative Y offset and collapsing a positive one, whatever the
			// sign of heightWillChange. Only rows after the changed one move. If whichItem is not
			// in the list, IndexOf returns -1 and every row moves.
			offsetY = -Mathf.Abs(heightWillChange);
		}
		else
		{
			offsetY = Mathf.Abs(heightWillChange);
		}

		for (int i = itemIndex + 1; i < giverItemList.Count; i++)
		{
			NotifyGiverItem(giverItemList[i], offsetY);
		}
	}

	void NotifyGiverItem(MoneyPacketGiverItem whichItem, float changedHeight)
	{
		whichItem.OnNotifyMove(whichItem.LastPosition + new Vector3(0, changedHeight, 0));
	}

	MoneyPacketGiverItem GetAvailableMoneyPacketGiverItem()
	{
		MoneyPacketGiverItem item = null;
		// Reuses the oldest pooled row by reparenting it under the table, and otherwise
		// instantiates a new one. Either way the row is appended to the active list.
		if (recycledGiverItemList.Count > 0)
		{
			item = recycledGiverItemList[0];
			item.transform.parent = table.transform;
			recycledGiverItemList.RemoveAt(0);
		}
		else
		{
			GameObject itemRoot = NGUITools.AddChild(table.gameObject, moneyPacketGiverPrefab);
			item = itemRoot.GetComponent<MoneyPacketGiverItem>();
		}
		giverItemList.Add(item);
		return item;
	}

	void RecycleUnusedMoneyPacketGiverItem()
	{
		if (giverItemList.Count > 0)
		{
			MoneyPacketGiverItem item = giverItemList[0];
			recycledGiverItemList.Add(item);
			giverItemList.RemoveAt(0);
			item.transform.parent = recycle;
		}
	}

	/// <summary>
	/// Receiver items are not tracked in an active list. The caller owns the returned item and
	/// hands it back through RecycleUnusedMoneyPacketReceiverItem. A reused item is reparented to
	/// root and its local position is zeroed.
	/// </summary>
	public MoneyPacketReceiverItem GetAvailableMoneyPacketReceiverItem(Transform root)
	{
		MoneyPacketReceiverItem item = null;
		if (recycledReceiverItemList.Count > 0)
		{
			item = recycledReceiverItemList[0];
			item.transform.parent = root;
			item.transform.localPosition = Vector3.zero;
			recycledReceiverItemList.RemoveAt(0);
		}
		else
		{
			GameObject itemRoot = NGUITools.AddChild(root.gameObject, moneyPacketReceiverPrefab);
			item = itemRoot.GetComponent<MoneyPacketReceiverItem>();
		}
		return item;
	}

	public void RecycleUnusedMoneyPacketReceiverItem(MoneyPacketReceiverItem whichItem)
	{
		whichItem.transform.parent = recycle;
		recycledReceiverItemList.Add(whichItem);
	}

	public void SendMoneyPacketOnClick()
	{
        // The dialog opens only at or above the VIP threshold; below it the click does nothing.
        if (Player.Vip >= Constant.MONEY_PACKET_VIP_LEVEL)
        {
            sendMoneyPacketDialog.SetPageVisible(true, 0, 0);
			sendMoneyPacketDialog.SetConfirmCallback(ConfirmSendMoneyPacketCallback);
        }
	}

	void UpdateSengMoneyPacketButton()
	{
        sendMoneyPacketButton.Press = Player.Vip >= Constant.MONEY_PACKET_VIP_LEVEL;
	}

	void ConfirmSendMoneyPacketCallback(bool flag)
	{
		if (!flag)
		{
			return;
		}
		int yuanBaoAmount = sendMoneyPacketDialog.SendYuanBaoAmount;
		// The request is sent only when the local diamond count covers the chosen amount.
		// Otherwise a notice dialog appears.
		if (GameSystem.GetResourceCount(ResourceId.Diamond) >= yuanBaoAmount)
        {
            NetworkManager.SendFamilyMoneyPacket(yuanBaoAmount, 20, SendFamilyMoneyPacketCallback);
		}
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("send_money_packet_no_yuanbao"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
		}
	}

	void SendFamilyMoneyPacketCallback(SimpleJson.JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("SendFamilyMoneyPacketCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
        {
            // The server's remaining diamond count replaces the local value. The success dialog is
            // given RequestMoneyPacketGiverDatas as a callback, so the list reloads through it.
            Player.YuanBao = System.Convert.ToInt32(data["leftDiamond"]);

            UISystem.ShowDialog(LocalizationTool.GetText("send_money_packet_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.auto, null, RequestMoneyPacketGiverDatas, string.Empty, string.Empty, true);
		}
	}

	int SortByPacketId(MoneyPacketGiver a, MoneyPacketGiver b)
	{
		// Sorts by descending packetId: for a = 5 and b = 9 the result is 4, so 9 sorts first.
		return b.packetId - a.packetId;
	}
}
