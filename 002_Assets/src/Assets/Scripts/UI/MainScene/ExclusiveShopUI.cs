/*
 * Runs the exclusive shop page: it lists trader offers unlocked by the city level and sends buy
 * and buy-count reset requests whose callbacks write the returned values back to Player. Start
 * registers the component with UISystem and loads the item prefab, and Init must come after it
 * because it creates item views from that prefab and hooks label refreshes to player, city and
 * diamond events. mExistTraderDataIdDict records which trader ids already have a view, so a level
 * change adds only new offers and purchases are only sent for listed ids. Item views are reused
 * from a recycle list before new ones are created.
 */
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using SimpleJson;
using System;
using UnityEngine;

public class ExclusiveShopUI : BaseUI {

    public UILabel remainingBuyCountLabel;
    public UILabel remainingRefreshCountLabel;
    public UILabel remainingRefreshCostLabel;

    public LadyHelperItem ladyHelperItem;

	public UIScrollView scrollView;
	public UIGrid grid;
	public Transform recycle;

	private GameObject mExclusiveShopItemPrefab;
    /// <summary>
    /// A view moves between these two lists through GetAvailableItem and RecycleItem.
    /// </summary>
    private List<ExclusiveShopItem> mUsedItemList = new List<ExclusiveShopItem>();
    private List<ExclusiveShopItem> mRecycleItemList = new List<ExclusiveShopItem>();
    /// <summary>
    /// Used as a set of trader ids that already have a view; the bool value is not read.
    /// </summary>
    private Dictionary<int, bool> mExistTraderDataIdDict = new Dictionary<int, bool>();

	// Use this for initialization
	void Start () {
        UISystem.Instance.exclusiveShopUI = this;

		mExclusiveShopItemPrefab = UnityEngine.Resources.Load("Prefab/ExclusiveShopItem") as GameObject;
        pageGameObject.SetActive(false);
	}

    public void Init()
    {
        // Initial fill takes every offer up to the current level, e.g. city level 5 gives offers
        // of levels 1 to 5.
        AddNewItemsForCityLevel(City.CityLevel, true);

        City.Instance.Event_LevelChanged += AddNewItemWhenCityLevelChanged;

        Player.Instance.Event_TraderBuyCountChanged += UpdateBuyCountLabel;
        Player.Instance.Event_TraderRefreshCountChanged += UpdateRefreshCountLabel;
        Player.Instance.Event_TraderRefreshCountChanged += UpdateRefreshCost;
        Player.Instance.Event_TraderRefreshCountChanged += UpdateRefreshCostColor;
        // The changed resource argument is ignored; any diamond change just recomputes the cost
        // colour.
        GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += (Resource a) => { UpdateRefreshCostColor(); };

        // Sets the labels once now, since the handlers above only run when a value changes.
        UpdateBuyCountLabel();
        UpdateRefreshCountLabel();
        UpdateRefreshCost();
        UpdateRefreshCostColor();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible)
        {
            // Lays the grid out again on show, so items added or reparented in the meantime get
            // placed.
            grid.Reposition();
        }
    }

	void AddNewItemsForCityLevel(int cityLevel, bool isItemBelowLevelIncluded = false) {
		foreach (KeyValuePair<int, TraderData> item in DataManager.GetTraderDatas().dict) {
            bool ok;
            if (isItemBelowLevelIncluded)
            {
                ok = item.Value.Level <= cityLevel;
            }
            else
            {
                // After a level change only offers of exactly the new level are added, e.g. rising
                // to 6 adds level 6 offers only.
                ok = (item.Value.Level == cityLevel);
            }

			// Ids already shown are skipped, so repeated calls never duplicate a view.
			if (ok && !mExistTraderDataIdDict.ContainsKey(item.Value.ID)) {
                ExclusiveShopItem itemObj = GetAvailableItem();
                itemObj.Reset(item.Value);
                mExistTraderDataIdDict.Add(item.Value.ID, true);
			}
		}
	}

    ExclusiveShopItem GetAvailableItem()
    {
        ExclusiveShopItem itemObj = null;
        if (mRecycleItemList.Count > 0)
        {
            // Reuses the oldest recycled view and moves it back under the grid before returning
            // it.
            itemObj = mRecycleItemList[0];
            mRecycleItemList.RemoveAt(0);

			itemObj.transform.parent = grid.transform;
            mUsedItemList.Add(itemObj);
        }
        else
        {
            // No spare view exists, so the prefab is instantiated as a child of the grid.
            GameObject item = NGUITools.AddChild(grid.gameObject, mExclusiveShopItemPrefab);
            itemObj = item.GetComponent<ExclusiveShopItem>();
            mUsedItemList.Add(itemObj);
        }

        return itemObj;
    }

    void RecycleItem(ExclusiveShopItem item)
    {
        // Remove returns false for a view not in use, so recycling the same view twice has no
        // effect.
        if (item != null && mUsedItemList.Remove(item))
        {
            mRecycleItemList.Add(item);
			item.transform.parent = recycle;
        }
    }

	void AddNewItemWhenCityLevelChanged() {
		AddNewItemsForCityLevel(City.CityLevel);
	}

    public void ResetBuyCountOnCLick()
    {
        // If purchases remain, the reset is confirmed in a yes/no dialog first, and only a yes
        // answer resets; otherwise it resets at once.
        if (Player.TraderBuyCount < Constant.TRADER_BUY_MAX)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("trader_buy_count_not_exhausted"), null,
                ConfirmStyle.YesNo, XiaoChanStyle.normal,
                delegate(bool flag)
                {
                    if (flag)
                    {
                        ResetBuyCount();
                    }
                },
                null, string.Empty, string.Empty, true);
        }
        else
        {
            ResetBuyCount();
        }
    }

	void ResetBuyCount()
	{
		// Sends nothing when the player cannot pay the reset cost.
		if (Player.YuanBao >= Player.TraderResetCost)
		{
            NetworkManager.ResetTraderBuyCount(ResetBuyCountCallback);
		}
	}

	public void ResetBuyCountCallback(JsonObject data)
	{
		// Only a response whose code equals CODE_OK changes any state.
		int code = Convert.ToInt32(data["code"]);
        Debug.Log(String.Format("ResetBuyCountCallback --------------- with code:{0} data:{1}", code, data));

		if (NetworkManager.CODE_OK == code)
		{
			// The server's values replace the local diamond, reset and buy counts.
			Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);
			Player.TraderResetCount = Convert.ToInt32(data["nTraderReset"]);
			Player.TraderBuyCount = Convert.ToInt32(data["nTraderBuy"]);

            ladyHelperItem.Say(WordsType.refresh);
		}
	}

    public void BuyShopItem(int traderDataId)
    {
        // Only ids listed in the shop are sent to the server.
        if (mExistTraderDataIdDict.ContainsKey(traderDataId))
        {
            NetworkManager.BuyExclusiveShopItem(traderDataId, BuyShopItemCallback);
        }
        else
        {
            Debug.LogWarning(">>>> BuyShopItem : this id is not used : " + traderDataId);
        }
    }

	public void BuyShopItemCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
        Debug.Log(String.Format("BuyShopItemCallback --------------- with code:{0} data:{1}", code, data));

		if (NetworkManager.CODE_OK == code)
		{
            // The reward is granted before the diamond and buy counts are updated.
            ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true, false);
			Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);
            Player.TraderBuyCount = Convert.ToInt32(data["nTraderBuy"]);

            ladyHelperItem.Say(WordsType.buy);
		}
	}

    public void UpdateBuyCountLabel()
    {
        // Shows purchases left as the maximum minus those used, e.g. 10 - 3 = 7.
        remainingBuyCountLabel.text = string.Format(LocalizationTool.GetText("remain_buy_count_"), Constant.TRADER_BUY_MAX - Player.TraderBuyCount);
    }

    public void UpdateRefreshCountLabel()
    {
        remainingRefreshCountLabel.text = string.Format(LocalizationTool.GetText("remain_refresh_count_"), Player.TraderResetCount);
    }

    public void UpdateRefreshCost()
    {
        remainingRefreshCostLabel.text = Player.TraderResetCost.ToString();
    }

    public void UpdateRefreshCostColor()
    {
        // The first colour marks a cost higher than the player's YuanBao, the second one that can
        // be paid.
        if (Player.TraderResetCost > Player.YuanBao)
        {
            remainingRefreshCostLabel.color = Constant.ColorByteToFloat(255, 58, 0, 255);
        }
        else
        {
            remainingRefreshCostLabel.color = Constant.ColorByteToFloat(255, 222, 36, 255);
        }
    }

    public void CloseOnClick()
    {
        SetPageVisible(false);
    }
}
