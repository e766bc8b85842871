/*
 * Shows one money packet as a list row: the sender's name, VIP level, icon, send time, claim count
 * and a claim button. Tapping a collapsed row fetches the receiver list from the server. The
 * callback rebuilds the data, borrows or returns receiver rows through FamilyMoneyPacketContent,
 * tells it how much height the row gains, and then animates the child list open. Reset must run
 * before any move or network call, because it caches the parent panel and transform that
 * MoveToTargetPosition reads. OnNotifyMove takes a new local position from outside and tweens or
 * snaps the row to it.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using SimpleJson;

public class MoneyPacketGiverItem:MonoBehaviour
{
	#region variable

	//实际的Giver逻辑
	MoneyPacketGiver mMoneyPacketGiver;
	
	public UILabel playerNameLabel;
	public VipItem vipItem;
	public UILabel timeLabel;
	public UILabel descriptionLabel;

	public HeadIconForScaleItem headIconItem;

	public UIButtonStateEx receiveButton;
	public UILabel pressedButtonLabel;
	
	public UISprite listBackgroundSprite;

	public GameObject fillBottom;

	public Transform childRoot;

	bool mIsExpanded = false;

	/// <summary>
	/// Receiver rows this item currently holds. ChildrenItemHeight counts this list, not the data
	/// list, so the heights are only right after AdjustReceiverItemCount has matched the two.
	/// </summary>
	List<MoneyPacketReceiverItem> mReceiverItemList = new List<MoneyPacketReceiverItem>();

	Tweener positionTween;
	Tweener expandTween;
	#endregion

	#region property

	public MoneyPacketGiver MoneyPacketGiver
	{
		get
		{
			return mMoneyPacketGiver;
		}
	}
	
	/// <summary>
	/// Example: three rows give 3 * MoneyPacketReceiverItem.ItemHeight, which is 3 * 74 = 222 with
	/// the default pitch.
	/// </summary>
	public int ChildrenItemHeight
	{
		get
		{
			return mReceiverItemList.Count * MoneyPacketReceiverItem.ItemHeight;
		}
	}
	
	public int ListBackgroundTopHeight
	{
		get
		{
			return 36;
		}
	}
	
	public int ListBackgroundBottomHeight
	{
		get
		{
			return 4;
		}
	}
	
	/// <summary>
	/// Full background height while expanded: the top strip plus the bottom strip plus the rows.
	/// For three rows this is 36 + 4 + 222 = 262.
	/// </summary>
	public int ExpandedListBackgroundHeight
	{
		get
		{
			return ListBackgroundTopHeight + ListBackgroundBottomHeight + ChildrenItemHeight;
		}
	}
	
	public int ShrinkedListBackgroundHeight
	{
		get
		{
			return 5;
		}
	}

	/// <summary>
	/// The height the row adds to the list when expanded. Unlike the background, it leaves out the
	/// 36-unit top strip, so three rows give 4 + 222 = 226. This is the value handed to
	/// OnOneGiverItemStateReadyToChange.
	/// </summary>
	public int ExpandedHeight
	{
		get
		{
			return ListBackgroundBottomHeight + ChildrenItemHeight;
		}
	}

	/// <summary>
	/// While a move tween exists, this returns the destination rather than the position in
	/// mid-animation, so layout computed from it does not depend on how far the tween has run.
	/// </summary>
	public Vector3 LastPosition
	{
		get
		{
			if(positionTween != null)
			{
				return mTargetPosition;
			}
			return transform.localPosition;
		}
	}
	#endregion

	#region Interface

	void Start()
	{
		SetToShrinkState();
	}

	/// <summary>
	/// Clears the new data's receiver list. AdjustReceiverItemCount then returns every receiver
	/// row, so a reset item always starts collapsed with no children.
	/// </summary>
	public void Reset(MoneyPacketGiver pMoneyPacketGiver)
	{
		mMoneyPacketGiver = pMoneyPacketGiver;
		//根据数据来判断是否该状态能不能被领取
		mMoneyPacketGiver.canReceived = !mMoneyPacketGiver.isSlefReceived && mMoneyPacketGiver.receivedMoneyPacketCount < mMoneyPacketGiver.totalMoneyPacketCount;
		// The filler stays hidden unless MakeTheLastItemSuitable turns it on after this reset.
		fillBottom.SetActive(false);

		if (mPanel == null)
		{
			mPanel = GetComponentInParent<UIPanel>();
		}
		if (mTransform == null)
		{
			mTransform = transform;
		}

		//只有数据存在就更新显示
		if(mMoneyPacketGiver != null)
		{
			//清空之前的信息
			mMoneyPacketGiver.receiverList.Clear();

			UpdateAll();

			AdjustReceiverItemCount();
			RefreshReceiverItems();
			SetToShrinkState();
		}
	}

	public void MakeTheLastItemSuitable()
	{
		fillBottom.SetActive(true);
	}
	#endregion

	#region Data Logic

	void UpdateAll()
	{
		UpdatePlayerInfo();
		
		UpdateTime();
		
		UpdateDescription();
		
		UpdateReceiveButton();
	}

	void UpdatePlayerInfo()
	{
		playerNameLabel.text = MoneyPacketGiver.playerName;
		
		vipItem.VipLevel = MoneyPacketGiver.vipLevel;

		//设置头像
		headIconItem.HeadIconId = MoneyPacketGiver.headIconId;
	}
	
	void UpdateTime()
	{
		System.DateTime t = Constant.StampToDateTime(MoneyPacketGiver.time);
		
		// Shows only the time of day, for example 9:05:07; the date is dropped.
		timeLabel.text = string.Format("{0}:{1:00}:{2:00}",t.Hour,t.Minute,t.Second);
	}
	
	void UpdateDescription()
	{
		descriptionLabel.text = string.Format(LocalizationTool.GetText("has_send_money_packet_"),MoneyPacketGiver.receivedMoneyPacketCount,MoneyPacketGiver.totalMoneyPacketCount);
	}
	
	void UpdateReceiveButton()
	{
		//恢复到没有被按压的状态来，注意状态切换时按钮会重新复原有的动效。
		receiveButton.Press = !MoneyPacketGiver.canReceived;
		
		if (!MoneyPacketGiver.canReceived)
		{
			//如果是不能被领取的状态
			if (MoneyPacketGiver.isSlefReceived)
			{
				//已领取
				pressedButtonLabel.text = LocalizationTool.GetText("button_received");
			}
			else
			{
				//余额不足
				pressedButtonLabel.text = LocalizationTool.GetText("button_packet_empty");
			}
		}
	}
	
	/// <summary>
	/// Resizes mReceiverItemList to the number of receivers. New rows are taken under childRoot,
	/// and surplus rows are handed back from the front of the list. Example: 2 rows and 5 receivers
	/// borrows 3 rows, while 5 rows and 2 receivers returns the first 3. Every row that remains is
	/// then hidden at the collapsed position.
	/// </summary>
	void AdjustReceiverItemCount()
	{
		int diffCount = mMoneyPacketGiver.receiverList.Count - mReceiverItemList.Count;
		
		if (diffCount > 0)
		{
			//添加
			for (int i = 0; i < diffCount; i++)
			{
				MoneyPacketReceiverItem item = FamilyMoneyPacketContent.Instance.GetAvailableMoneyPacketReceiverItem(childRoot);
				mReceiverItemList.Add(item);
			}
		}
		else
		{
			//移除
			for (int i = 0; i < -diffCount; i++)
			{
				MoneyPacketReceiverItem item = mReceiverItemList[0];
				FamilyMoneyPacketContent.Instance.RecycleUnusedMoneyPacketReceiverItem(item);
				mReceiverItemList.RemoveAt(0);
			}
		}
		
		//让多余的Item全部隐藏
		for(int i=0; i<mReceiverItemList.Count; i++)
		{
			mReceiverItemList[i].SetToShrinkState();
		}
	}
	
	/// <summary>
	/// Binds receiver i to row i and gives it index i, which sets the row's slot and animation
	/// delay. AdjustReceiverItemCount must run first, or this indexes past the end of the row list.
	/// </summary>
	void RefreshReceiverItems()
	{
		//刷新每个item的显示
		for (int i = 0; i < mMoneyPacketGiver.receiverList.Count; i++)
		{
			mReceiverItemList[i].Reset(mMoneyPacketGiver.receiverList[i],i);
		}
	}

	#endregion

	#region UI Logic

	/// <summary>
	/// Snaps to collapsed with no animation. It stops both tweens so neither can overwrite these
	/// values, then hides the background at height 5.
	/// </summary>
	void SetToShrinkState()
	{
		mIsExpanded = false;
		
		if(positionTween != null)
		{
			positionTween.Kill();
			positionTween = null;
		}
		
		if(expandTween != null)
		{
			expandTween.Kill();
			expandTween = null;
		}
		
		listBackgroundSprite.alpha = 0;
		
		listBackgroundSprite.height = ShrinkedListBackgroundHeight;
	}
	
	void SetToExpandState()
	{
		mIsExpanded = true;
		
		if(positionTween != null)
		{
			positionTween.Kill();
			positionTween = null;
		}
		if(expandTween != null)
		{
			expandTween.Kill();
			expandTween = null;
		}
		
		listBackgroundSprite.alpha = 1;
		
		listBackgroundSprite.height = ExpandedListBackgroundHeight;
	}
	
	/// <summary>
	/// Tweens the background's height and alpha together over 0.3 s. It replaces any running expand
	/// tween so two animations never drive the sprite at once.
	/// </summary>
	void DoListBackgroundSpriteAniamtion(int finalHeight, bool isShow)
	{
		if (expandTween != null)
		{
			expandTween.Kill();
			expandTween = null;
		}
		
		TweenParms tweenParms = new TweenParms().Prop("height", finalHeight).Ease(EaseType.EaseOutSine);
		
		if (isShow)
		{
			tweenParms.Prop("alpha", 1f);
		}
		else
		{
			tweenParms.Prop("alpha", 0f);
		}
		
		expandTween = HOTween.To(listBackgroundSprite, 0.3f, tweenParms);
		
	}
	
	#endregion

	#region Physical move
	
	public void OnNotifyMove(Vector3 targetPosition)
	{	
		MoveToTargetPosition(targetPosition);
	}
	
	void MoveToTargetPosition(Vector3 targetPosition)
	{
		//取消正在进行的动画
		if (positionTween != null)
		{
			positionTween.Kill();
			positionTween = null;
		}
		mTargetPosition = targetPosition;
		
		//如果都不在显示区域里面，那么是不需要动画的
		Vector3[] corners = mPanel.worldCorners;
		Vector3 minimumPos = mTransform.parent.InverseTransformPoint(corners[3]);
		float mThresholdY = minimumPos.y - 100f;
		
		//当前一帧和下一帧都不在显示区域里面，无需动画
		if (mTransform.localPosition.y < mThresholdY && targetPosition.y < mThresholdY)
		{
			mTransform.localPosition = targetPosition;
		}
		else
		{
			//移动到目标位置
			TweenParms t = new TweenParms().Prop("localPosition", targetPosition).Ease(EaseType.EaseOutSine);
			positionTween = HOTween.To(transform, 0.3f, t);
		}
		
	}
	#endregion


	#region Network
	
	/// <summary>
	/// The claim request is sent only when the cached flag allows it; the pressed button shows the
	/// same flag.
	/// </summary>
	public void ReceiveMoneyPacketOnClick()
	{
		if (MoneyPacketGiver.canReceived)
		{
			NetworkManager.ReceiveFamilyMoneyPacket(MoneyPacketGiver.packetId,ReceiveMoneyPacketCallback);
		}
	}

	void ReceiveMoneyPacketCallback(SimpleJson.JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);

		Debug.Log(string.Format("ReceiveMoneyPacketCallback --------------- with code:{0} data:{1}", code, data));

		if (code == NetworkManager.CODE_OK)
		{
			// The dialog shows the gain as the new leftDiamond value from the reply minus the old
			// balance. For example, 100 before and 130 after shows 30.
			int oldDiamond = Player.YuanBao;
			Player.YuanBao = System.Convert.ToInt32(data["leftDiamond"]);
			//优化体验：如果成功领取到，显示领取成功的dialog
			UISystem.ShowDialog(
				string.Format(LocalizationTool.GetText("receive_money_packet_success"), Player.YuanBao - oldDiamond),
				null,
				ConfirmStyle.NoButton,
				XiaoChanStyle.auto,
				null,
				() =>
				{
					// Closing the dialog refetches the details, so the row expands or refreshes
					// with the new claim included.
					GetMoneyPacketInfo();
				},
				string.Empty,
				string.Empty,
				true);
			//立即修改下MoneyPacketGiver的状态
			MoneyPacketGiver.isSlefReceived = true;
			// The packet is marked claimed locally and the button updated at once, without waiting
			// for the refetch.
			MoneyPacketGiver.canReceived = false;
			//立即刷新按钮，优化体验
			UpdateReceiveButton();
		}
		else
		{
			//优化体验：如果领取失败，至少要刷新下数据，因为可能是因为余额为0，要刷新按钮状态
			GetMoneyPacketInfo();
		}
	}
	
	/// <summary>
	/// On an expanded row, the container is told the row loses ExpandedHeight and the row animates
	/// closed. On a collapsed row, only a fetch is sent; expanding happens in
	/// GetMoneyPacketInfoCallback.
	/// </summary>
	public void ItemOnClick()
	{
		if (mIsExpanded)
		{
			//通知项目隐藏子元素
			FamilyMoneyPacketContent.Instance.OnOneGiverItemStateReadyToChange(this, false, ExpandedHeight);
			DoShrink();
		}
		else
		{
			GetMoneyPacketInfo();
		}
	}

	void GetMoneyPacketInfo()
	{
		NetworkManager.GetFamilyMoneyPacketDetailInfo(mMoneyPacketGiver.packetId,GetMoneyPacketInfoCallback);
	}

	/// <summary>
	/// On success, rebuilds the receiver data from the reply's list, sorts it, resizes and rebinds
	/// the rows, then expands the row. Replies with any other code change nothing.
	/// </summary>
	void GetMoneyPacketInfoCallback(SimpleJson.JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);

		Debug.Log(string.Format("GetMoneyPacketInfoCallback --------------- with code:{0} data:{1}", code, data));

		if (code == NetworkManager.CODE_OK)
		{			
			JsonArray listData = data["list"] as JsonArray;

			//获取在获取之前的领取包个数
			int diffCountBefore = MoneyPacketGiver.receiverList.Count;

			//清空之前的信息
			MoneyPacketGiver.receiverList.Clear();

			foreach (JsonObject receiverData in (List<System.Object>)listData)
			{
				MoneyPacketReceiver packetReceiverItemData = new MoneyPacketReceiver();
				packetReceiverItemData.playerId = System.Convert.ToInt32(receiverData["uid"]);
				packetReceiverItemData.gainedMoneyAmount = System.Convert.ToInt32(receiverData["ybget"]);
				packetReceiverItemData.playerName = System.Convert.ToString(receiverData["nick"]);
				
				packetReceiverItemData.headIconId = System.Convert.ToInt32(receiverData["headIcon"]);
				packetReceiverItemData.vipLevel = System.Convert.ToInt32(receiverData["vip"]);
				packetReceiverItemData.ReceivedTime = System.Convert.ToInt64 (receiverData["tget"]);

				MoneyPacketGiver.receiverList.Add(packetReceiverItemData);
			}

			//对领取的信息进行由大到小的排序
			MoneyPacketGiver.SortReceiverList();

			//根据领取人的数量决定是否显示领取的信息
			int diff = MoneyPacketGiver.receiverList.Count - diffCountBefore;
			
			// Read before AdjustReceiverItemCount changes the row count, so an expanded row
			// reports only its growth. Going from 3 to 6 rows changes 226 to 448 and reports 222.
			int expandedHeightBefore = ExpandedHeight;

			AdjustReceiverItemCount();
			RefreshReceiverItems();
			// With no receivers the row neither expands nor notifies the container.
			if (mReceiverItemList.Count > 0)
			{
				if (mIsExpanded)
				{
					FamilyMoneyPacketContent.Instance.OnOneGiverItemStateReadyToChange(this, true, ExpandedHeight - expandedHeightBefore);
					DoDiffExpand(diff);
				}
				else
				{
					FamilyMoneyPacketContent.Instance.OnOneGiverItemStateReadyToChange(this, true, ExpandedHeight);
					DoWholeExpand();
				}
			}
			
			// The claimed count comes from the fetched list length, and whether the packet can be
			// claimed is recomputed from it.
			MoneyPacketGiver.receivedMoneyPacketCount = MoneyPacketGiver.receiverList.Count;
			MoneyPacketGiver.canReceived = !MoneyPacketGiver.isSlefReceived && mMoneyPacketGiver.receivedMoneyPacketCount < mMoneyPacketGiver.totalMoneyPacketCount;

			//其他刷新
			UpdateDescription();
			UpdateReceiveButton();
		}
	}

	#endregion

	#region Animation

	/// <summary>
	/// Opens from the collapsed state. Each row is first snapped hidden to the top, then fades and
	/// slides to its own slot with a delay that grows with its index.
	/// </summary>
	void DoWholeExpand()
	{
		DoListBackgroundSpriteAniamtion(ExpandedListBackgroundHeight, true);
		
		for (int i = 0; i < mReceiverItemList.Count; i++)
		{
			mReceiverItemList[i].SetToShrinkState();
			mReceiverItemList[i].DoWholeExpandAnimation();
		}
		mIsExpanded = true;
	}

	/// <summary>
	/// Used when the row is already open. Rows with index below diffChildCount animate in from the
	/// top as the new entries. Older rows start diffChildCount slots higher, where they were
	/// before, and slide down, so the existing list appears pushed down.
	/// </summary>
	void DoDiffExpand(int diffChildCount)
	{
		DoListBackgroundSpriteAniamtion(ExpandedListBackgroundHeight, true);
		
		for (int i = 0; i < mReceiverItemList.Count; i++)
		{
			if (mReceiverItemList[i].index < diffChildCount)
			{
				mReceiverItemList[i].SetToShrinkState();
				mReceiverItemList[i].DoWholeExpandAnimation();
			}
			else
			{
				mReceiverItemList[i].DoDiffExpandAnimation(diffChildCount);
			}
		}
		mIsExpanded = true;
	}
	
	/// <summary>
	/// The background shrinks smoothly, but the receiver rows vanish at once because
	/// DoShrinkAnimation snaps them hidden.
	/// </summary>
	void DoShrink()
	{
		DoListBackgroundSpriteAniamtion(ShrinkedListBackgroundHeight, false);
		
		for (int i = 0; i < mReceiverItemList.Count; i++)
		{
			mReceiverItemList[i].DoShrinkAnimation();
		}

		mIsExpanded = false;
	}
	#endregion

	#region utility variable
	/// <summary>
	/// Cached in Reset and read by MoveToTargetPosition.
	/// </summary>
	UIPanel mPanel;
	Transform mTransform;
	/// <summary>
	/// Destination of the latest move; LastPosition returns it while a move tween exists.
	/// </summary>
	Vector3 mTargetPosition;
	#endregion
}
