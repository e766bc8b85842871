/*
 * Drives a shop page with two modes, a normal market paid in diamonds and a medal shop, each
 * showing a list of item slots filled from server responses. Entry goes through EnterMeFromMarket,
 * which sets the mode, shows the page and asks NetworkManager for shop data; the matching callback
 * turns each JSON entry into a CommonShopData and resets the slot at the same index. Buying and
 * refreshing follow the same pattern: a request is sent with a callback, and the callback updates
 * resources, slot state and the helper character's speech. marketType is shared state that every
 * branch reads, so it must be set before the page is shown or a request is sent. A countdown timer
 * is decremented from the global update event and is re-based from the server's last shop time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class MarketUI : BaseUI
{
    public UILabel timeLabel;
    /// <summary>
    /// Slots for the normal market, filled in server order: entry n of the response goes to
    /// itemList[n], so a response must not hold more entries than the list has slots.
    /// </summary>
    public List<MarketItem> itemList = new List<MarketItem>(6);		// MarketUI have 6 items
	/// <summary>
	/// Slots for the medal shop, filled the same way from the medal responses.
	/// </summary>
	public List<MarketItem> medalItemList = new List<MarketItem>(6);		// MedalShop or MarketUI have 6 items
    /// <summary>
    /// 页面装饰标题文本
    /// </summary>
    public UILabel title;

    /// <summary>
    /// 无货币刷新商店独有文本
    /// </summary>
    public UILabel promptLabel;
    public GirlHelperItem girlHelperItem;
    public UILabel yuanBaoCostLabel;

    /// <summary>
    /// 今日剩余免费刷新次数
    /// </summary>
    public UILabel remainingRefreshCountLabel;

    public GameObject normalObj;
    public GameObject medalObj;
    public UILabel totalMedalLabel;
    public UIScale refreshButtonScale;
    /// <summary>
    /// Raised with true when a free refresh becomes available and with false whenever the page is
    /// shown, so listeners can set or clear a notice.
    /// </summary>
    public Action<bool> Event_HasNotified;
	/// <summary>
	/// Chooses which slot list, panel, request and callback every branch uses; it defaults to the
	/// normal market.
	/// </summary>
	private MarketType marketType = MarketType.Normal;
    /// <summary>
    /// Length of one countdown in seconds: 60 * 60 * 3 = 10800, which is three hours.
    /// </summary>
    private float refreshInterval = 60f * 60f * 3;        // Customable
    /// <summary>
    /// Seconds left in the countdown. RenewTimer counts it down and ShopDataCallback re-bases it.
    /// </summary>
    private float timer;
    /// <summary>
    /// While true, entering the normal market requests its data from the server. ShopDataCallback
    /// clears it and ReadyToRefreshShopFreely sets it again.
    /// </summary>
    private bool isReadyToRefreshFreely = true;             // When ready, when refresh, the shop refresh without cost resources
    private bool canRefresh;
    /// <summary>
    /// The slot of the pending purchase. BuyItem sets it, and the buy callbacks read it to deduct
    /// the price and mark the slot sold.
    /// </summary>
    private MarketItem boughtItem;

    /// <summary>
    /// Parsed server entries for the normal market, in slot order.
    /// </summary>
    private List<CommonShopData> mMarketShopDataList = new List<CommonShopData>();
    private List<CommonShopData> mMedalShopDataList = new List<CommonShopData>();

    #region properties
    public float RefreshInterval
    {
        get { return refreshInterval; }
        set { refreshInterval = value; }
    }

    private bool isFreeToRefresh;
    /// <summary>
    /// Whether the next refresh is shown as costing nothing. Every assignment also redraws the cost
    /// label, so the flag and the label stay in step.
    /// </summary>
    public bool IsFreeToRefresh
    {
        get { return isFreeToRefresh; }
        set 
		{ 
			isFreeToRefresh = value; 
			UpdateYuanBaoCostLabel();
		}
    }
    #endregion

    /// <summary>
    /// Registers this page with UISystem, hides it, and wires the global hooks.
    /// </summary>
    void Start()
    {
        UISystem.Instance.marketUI = this;
        pageGameObject.SetActive(false);

        for (int i = 0; i < itemList.Count; i++)
        {
        }

        // This is an assignment, not +=, so RenewTimer replaces whatever handler Event_Update
        // held.
        GameSystem.Instance.Event_Update = this.RenewTimer;
        // Replaces the empty default so other code can open the normal market by invoking
        // JumpToMarket(true); passing false does nothing.
        JumpToMarket = (bool flag) =>
        {
			if (flag)
			{
				EnterMeFromMarket(MarketType.Normal);
			}
        };

        // Both panels stay hidden until EnterMeFromMarket picks a mode.
        normalObj.SetActive(false);
        medalObj.SetActive(false);
    }

	public void RefreshMedalLabel()
	{
        totalMedalLabel.text = string.Format("{0}", GameSystem.Resources[ResourceId.Medal].ResourceCount);
	}

    void Update()
    {
        if (IsVisible)
        {
        }
    }

    /// <summary>
    /// When the page becomes visible, this replays the slot animations of the current mode only,
    /// redraws the medal count and refresh cost, and reports the notice as seen by raising
    /// Event_HasNotified with false.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
			if (marketType == MarketType.Normal)
			{
				for (int i = 0; i < itemList.Count; i++)
				{
					itemList[i].ResetAnimation();
				}
			}
			else if (marketType == MarketType.Medal)
			{
				for (int i = 0; i < medalItemList.Count; i++)
				{
					medalItemList[i].ResetAnimation();
				}
			}
            
            RefreshMedalLabel();
            UpdateYuanBaoCostLabel();

            if (Event_HasNotified != null)
            {
                Event_HasNotified(false);
            }
        }
    }

    /// <summary>
    /// Order matters here. marketType is set before SetPageVisible, because the override picks
    /// which slot list to reset from it. It is also set before UpdateMarketRefreshRemainingCount,
    /// which shows or hides its label by mode.
    /// </summary>
    public void EnterMeFromMarket(MarketType type = MarketType.Normal)
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();
		
		marketType = type;

        SetPageVisible(true);
        
		if (marketType == MarketType.Normal)
		{
            normalObj.SetActive(true);
            medalObj.SetActive(false);
			
			title.text = TextManager.GetText("market");
            promptLabel.text = TextManager.GetText("shop_refresh_time_info");

            // The normal shop is fetched only when a free refresh is ready; otherwise the slots
            // keep the items from the last response.
            if (isReadyToRefreshFreely)
			{
				NetworkManager.ShopData(this.ShopDataCallback);
			}
		}
		else if (marketType == MarketType.Medal)
		{
            normalObj.SetActive(false);
            medalObj.SetActive(true);

			title.text = TextManager.GetText("medal_shop");
			promptLabel.text = TextManager.GetText("medal_shop_prompt");
            // Once MedalShopDataCallback has run, this flag stays set for the life of the page, so
            // later entries reuse the medal slots without a new request.
            if (!medalShopRefreshed)
            {
                NetworkManager.MedalShopData(this.MedalShopDataCallback);
            }
		}

        UpdateMarketRefreshRemainingCount();
    }

    public void EnterMeFromRandomEvent()
    {
        SetPageVisible(true);

        title.text = "随机商店";
    }

    /// <summary>
    /// 上次公共商店数据超过刷新间隔时，客户端开放免费刷新的能力
    /// </summary>
    public void ReadyToRefreshShopFreely(bool hasCut = false)
    {
        // Lets the next entry to the normal market fetch fresh data.
        isReadyToRefreshFreely = true;

        // Tells listeners through Event_HasNotified(true) that a notice should be shown.
        if (Event_HasNotified != null)
        {
            Event_HasNotified(true);
        }
    }

    /// <summary>
    /// Subscribes to diamond count changes, so the cost label turns red or back as the balance
    /// crosses the refresh cost. It also subscribes to refresh count changes, so the
    /// remaining-count label stays current. The cast picks the overload that takes a Resource.
    /// </summary>
    public void Init()
    {
        GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += (Action<Resource>)this.UpdateYuanBaoCostLabel;
        Player.Instance.Event_MarketRefreshRemainingCountChanged += this.UpdateMarketRefreshRemainingCount;

        UpdateMarketRefreshRemainingCount();
    }

    #region UI callbacks

    /// <summary>
    /// Handles the refresh button. A click is ignored while any slot of the current mode is still
    /// animating.
    /// </summary>
    public void RefreshButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
        if (marketType == MarketType.Normal)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].IsAnimationPlaying)
                {
                    return;
                }
            }
        }
        else
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (medalItemList[i].IsAnimationPlaying)
                {
                    return;
                }
            }
        }

        // When player should paid for refresh cost :
        if (IsFreeToRefresh)
        {
            // A pending free refresh is consumed here: the button stops pulsing and the flag is
            // cleared, which also redraws the cost label.
            refreshButtonScale.StopScale();
            IsFreeToRefresh = false;
        }
        // && binds tighter than ||, so this reads as enough diamonds and either normal mode with
        // refreshes left under the VIP allowance, or medal mode. Example: with an allowance of 5,
        // a count of 4 and enough diamonds, the shop refreshes; a count of 5 falls through to the
        // third branch.
        if (GameSystem.Resources[ResourceId.Diamond].ResourceCount >= Constant.YUAN_BAO_COST_OF_REFRESH_SHOP
            && (marketType == MarketType.Normal && Player.MarketRefreshCount < DataManager.GetVipData(Player.Vip).ShopRefreshPlus 
				|| marketType == MarketType.Medal))
        {
			this.RefreshRandomShopItemsByMoney();
        }
		else if (GameSystem.Resources[ResourceId.Diamond].ResourceCount < Constant.YUAN_BAO_COST_OF_REFRESH_SHOP)
		{
            // Not enough diamonds in either mode: a dialog offers a jump to the recharge page.
            UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, 
                LocalizationTool.GetText("jump_to"), string.Empty, true);
		}
		else if (marketType == MarketType.Normal && Player.MarketRefreshCount >= DataManager.GetVipData(Player.Vip).ShopRefreshPlus)
		{
            // Normal mode only: the VIP allowance of refreshes is used up.
            UISystem.ShowDialog(LocalizationTool.GetText("no_market_refresh_count"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, 
                LocalizationTool.GetText("jump_to"), string.Empty, true);
		}
    }
    #endregion

	#region Refresh Items
    /// <summary>
    /// Sends the paid refresh request for the current mode. ShopRefreshCallback or
    /// MedalShopRefreshCallback handles the server response.
    /// </summary>
    public void RefreshRandomShopItemsByMoney()
    {
		if (marketType == MarketType.Normal)
		{
			NetworkManager.ShopRefresh(this.ShopRefreshCallback);
		}
		else if (marketType == MarketType.Medal)
		{
			NetworkManager.MedalShopRefresh(this.MedalShopRefreshCallback);
		}
    }

    /// <summary>
    /// Makes no request itself. It only re-enables the data fetch on the next entry to the normal
    /// market, through the instance that UISystem holds.
    /// </summary>
    public void RefreshRandomShopItemsFreely()
    {
        UISystem.Instance.marketUI.ReadyToRefreshShopFreely(false);
    }
    #endregion
	
	#region Buy Items
	/// <summary>
	/// Stores the slot first so the buy callback can reach it, then sends the slot's index, item id
	/// and price to the shop of the current mode.
	/// </summary>
	public void BuyItem(MarketItem whichItem)
	{
        boughtItem = whichItem;

		if (marketType == MarketType.Normal)
		{
            NetworkManager.ShopBuy(whichItem.Index, whichItem.ItemId, Convert.ToInt32(whichItem.SellingResourceAmount), ShopBuyCallback);
		}
		else
		{
            NetworkManager.MedalShopBuy(whichItem.Index, whichItem.ItemId, Convert.ToInt32(whichItem.SellingResourceAmount), MedalShopBuyCallback);
		}
	}
    #endregion

    #region About Timer
    /// <summary>
    /// Runs on every update through Event_Update and subtracts the frame time from timer. Once the
    /// timer has gone below zero, it restarts at RefreshInterval. It does not trigger a refresh
    /// itself.
    /// </summary>
    public void RenewTimer()
    {
        if (timer < 0)
        {
            timer = RefreshInterval;
        }
        else
        {
            timer -= RealTime.deltaTime;
        }
    }

    /// <summary>
    /// Formats the remaining seconds as hh:mm:ss. Example: a timer of 3725.4 rounds to 3725
    /// seconds, which gives 1 hour, 62 % 60 = 2 minutes and 5 seconds, so the label reads 01:02:05.
    /// </summary>
    public void UpdateTimerLabel()
    {
        long lastSeconds = Convert.ToInt64(timer);
        int hour = Convert.ToInt32(lastSeconds / 3600);
        int minute = Convert.ToInt32((lastSeconds / 60) % 60);
        int second = Convert.ToInt32(lastSeconds % 60);

        timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
    }
    #endregion

    /// <summary>
    /// Closes the page. Leaving the medal shop also reopens the tournament page.
    /// </summary>
    public void BlackOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
        if (marketType == MarketType.Medal)
        {
            UISystem.Instance.tournamentUI.SetPageVisible(true);
        }
    }

    #region Server Logic & Node
    /// <summary>
    /// Fills the normal-market slots from the "shop" array and restarts the countdown from the
    /// server's last shop time.
    /// </summary>
    public void ShopDataCallback(SimpleJson.JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ShopDataCallback --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            JsonArray shop = data["shop"] as JsonArray;

            bool hasCut = false;
            int index = 0;
            foreach (JsonObject item in shop)
            {
                CommonShopData data1 = new CommonShopData();
                data1.type = System.Convert.ToInt32(item["type"]);
                data1.pos = System.Convert.ToInt32(item["pos"]);
                data1.rid = System.Convert.ToInt32(item["rid"]);
                data1.num = System.Convert.ToInt32(item["num"]);
                data1.currency = System.Convert.ToInt32(item["currency"]);
                data1.price = System.Convert.ToInt32(item["price"]);
                data1.canBuy = System.Convert.ToBoolean(item["canBuy"]);
                data1.isCut = System.Convert.ToBoolean(item["isCut"]);

                mMarketShopDataList.Add(data1);

                itemList[index].Reset(data1);
                hasCut |= itemList[index].IsCut;
                index += 1;
            }
            long lastShopTime = System.Convert.ToInt64(data["shopTime"]);
            // The "shopTime" value is divided by 1000 before the subtraction, so it is treated as
            // milliseconds and the elapsed time is in the units of GetCurrentServerTime. Example:
            // with the default 10800 and 3600 seconds elapsed, the timer starts at 7200.
            timer = RefreshInterval - Convert.ToSingle(GameSystem.GetCurrentServerTime() - Convert.ToDouble(lastShopTime) / 1000);
            // Cleared so that re-entering the market shows these items without another request
            // until ReadyToRefreshShopFreely runs.
            isReadyToRefreshFreely = false;

            // If every slot arrives already sold, the next refresh is offered free and the refresh
            // button starts pulsing.
            bool allSold = true;
            for (int i = 0; i < itemList.Count; i++)
            {
                if (!itemList[i].IsSold)
                {
                    allSold = false;
                    break;
                }
            }

            if (allSold)
            {
                IsFreeToRefresh = true;
                StartFreeRefreshAnimation();
            }
        }
    }

    /// <summary>
    /// Applies a successful purchase: it grants the goods, charges the price locally, and then
    /// either refreshes the shop or plays the helper's buy line.
    /// </summary>
    public void ShopBuyCallback(SimpleJson.JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ShopBuyCallback --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            // With a "reward" object, the goods go through ItemHelper. Otherwise "rid" and "num"
            // give the new absolute count of one resource.
            if (data.ContainsKey("reward"))
            {
                JsonObject reward = data["reward"] as JsonObject;
                ItemHelper.ReceiveItems(reward, true, true, false);
            }
            else
            {
                // Success to buy one item, so get it
                ResourceId id = (ResourceId)Enum.ToObject(typeof(ResourceId), System.Convert.ToInt32(data["rid"]));
                int count = System.Convert.ToInt32(data["num"]);
                Resource resource = GameSystem.Resources[id];
                int oldCount = resource.ResourceCount;
                // The change shown is the difference from the current count. Example: an old count
                // of 40 and a num of 50 show +10, and the count is then set to 50.
                int amount = count - oldCount;

                UISystem.DisplayResourceChanged(resource, amount);
                GameSystem.SetResourceCount(resource.Id, count);
            }

            // The price is deducted on the client from the stored slot's currency, so BuyItem must
            // have set boughtItem for this response.
            GameSystem.ChangeResourceCount(this.boughtItem.MoneyResourceId, -this.boughtItem.MoneyResourceAmount);
            this.boughtItem.IsSold = true;

            bool allSold = true;
            for (int i = 0; i < itemList.Count; i++)
            {
                if (!itemList[i].IsSold)
                {
                    allSold = false;
                    break;
                }
            }

            // Buying the last unsold slot sends a paid refresh request at once.
            if (allSold)
            {
                this.RefreshRandomShopItemsByMoney();
            }
            else
            {
                girlHelperItem.Say(WordsType.buy);
            }
        }
    }

    /// <summary>
    /// Replaces all normal-market slots with a refreshed set and takes the diamond balance and
    /// refresh count from the server.
    /// </summary>
    public void ShopRefreshCallback(SimpleJson.JsonObject data)
    {
        bool hasCut = false;
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ShopRefresh --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            JsonArray shop = data["shop"] as JsonArray;
            // Cleared before rebuilding, so the list holds only the new entries.
            mMarketShopDataList.Clear();
            int index = 0;
            foreach (JsonObject item in shop)
            {
                CommonShopData data1 = new CommonShopData();
                data1.type = System.Convert.ToInt32(item["type"]);
                data1.pos = System.Convert.ToInt32(item["pos"]);
                data1.rid = System.Convert.ToInt32(item["rid"]);
                data1.num = System.Convert.ToInt32(item["num"]);
                data1.currency = System.Convert.ToInt32(item["currency"]);
                data1.price = System.Convert.ToInt32(item["price"]);
                data1.canBuy = System.Convert.ToBoolean(item["canBuy"]);
                data1.isCut = System.Convert.ToBoolean(item["isCut"]);

                mMarketShopDataList.Add(data1);

                itemList[index].Reset(data1);
                if (itemList[index].IsCut)
                {
                    hasCut = true;
                }
                // Staggers the slot animations by 0.14 s each: slot 0 starts at once and slot 5
                // starts after 0.7 s.
                itemList[index].RefreshAnimation(index * 0.14f);
                index += 1;
            }
            Player.YuanBao = System.Convert.ToInt32(data["diamond"]);
			// The server's count of refreshes used, which the remaining-count label subtracts from
			// the VIP allowance.
			Player.MarketRefreshCount = System.Convert.ToInt32(data["nShopRefresh"]);

            // The helper's line depends on whether any new slot is discounted.
            if (hasCut)
            {
                girlHelperItem.Say(WordsType.count);
            }
            else
            {
                girlHelperItem.Say(WordsType.refresh);
            }
        }
    }
	
	/// <summary>
	/// A free refresh shows 0. Otherwise the label shows the fixed price text, drawn in red when
	/// the diamond balance is below Constant.YUAN_BAO_COST_OF_REFRESH_SHOP.
	/// </summary>
	private void UpdateYuanBaoCostLabel()
	{
		if (IsFreeToRefresh)
		{
            yuanBaoCostLabel.text = "0";
            yuanBaoCostLabel.color = new Color(1f, 0.5412f, 0f);
		}
		else
		{
            yuanBaoCostLabel.text = "10";
            if (GameSystem.Resources[ResourceId.Diamond].ResourceCount >= Constant.YUAN_BAO_COST_OF_REFRESH_SHOP)
            {
                yuanBaoCostLabel.color = new Color(1f, 0.5412f, 0f);
            }
            else
            {
                yuanBaoCostLabel.color = Color.red;
            }
		}
	}
	
	/// <summary>
	/// Matches the Resource event signature used in Init and ignores its argument.
	/// </summary>
	private void UpdateYuanBaoCostLabel(Resource whichResource)
	{
		UpdateYuanBaoCostLabel();
	}
	
	private void StartFreeRefreshAnimation()
	{
        refreshButtonScale.StartScale();
	}

    /// <summary>
    /// In normal mode, shows how many paid refreshes remain. Example: an allowance of 5 with 2 used
    /// shows 3. In the medal shop the label is hidden.
    /// </summary>
    private void UpdateMarketRefreshRemainingCount()
    {
		if (marketType == MarketType.Normal)
		{
            remainingRefreshCountLabel.gameObject.SetActive(true);
            
			remainingRefreshCountLabel.text = string.Format(LocalizationTool.GetText("remaining_market_refresh_times_"), DataManager.GetVipData(Player.Vip).ShopRefreshPlus - Player.MarketRefreshCount);
		}
		else if (marketType == MarketType.Medal)
		{
			remainingRefreshCountLabel.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Fills the medal slots from the "data" array, not "shop", and marks the medal shop as loaded.
    /// </summary>
    public void MedalShopDataCallback(SimpleJson.JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("MedalShopDataCallback --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            JsonArray shop = data["data"] as JsonArray;

            bool hasCut = false;
            int index = 0;
            foreach (JsonObject item in shop)
            {
                CommonShopData data1 = new CommonShopData();
                data1.type = System.Convert.ToInt32(item["type"]);
                data1.pos = System.Convert.ToInt32(item["pos"]);
                data1.rid = System.Convert.ToInt32(item["rid"]);
                data1.num = System.Convert.ToInt32(item["num"]);
                data1.currency = System.Convert.ToInt32(item["currency"]);
                data1.price = System.Convert.ToInt32(item["price"]);
                data1.canBuy = System.Convert.ToBoolean(item["canBuy"]);
                data1.isCut = System.Convert.ToBoolean(item["isCut"]);

                mMedalShopDataList.Add(data1);

                medalItemList[index].Reset(data1);
                hasCut |= medalItemList[index].IsCut;
                index += 1;
            }

            medalShopRefreshed = true;
        }
    }

    /// <summary>
    /// Medal purchases are always read as a "reward" object, and the price is always taken from the
    /// medal balance, whatever currency the slot lists; boughtItem must have been set by BuyItem.
    /// </summary>
    public void MedalShopBuyCallback(SimpleJson.JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("MedalShopBuyCallback --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            JsonObject reward = data["reward"] as JsonObject;
            ItemHelper.ReceiveItems(reward, true, true, false);

            GameSystem.ChangeResourceCount(ResourceId.Medal, -this.boughtItem.MoneyResourceAmount);
            // Redraws the medal count right after the deduction.
            RefreshMedalLabel();

            this.boughtItem.IsSold = true;
            girlHelperItem.Say(WordsType.buy);
        }
    }

    /// <summary>
    /// Works like ShopRefreshCallback for the medal slots, but reads "data" and updates only the
    /// diamond balance, not the refresh count.
    /// </summary>
    public void MedalShopRefreshCallback(SimpleJson.JsonObject data)
    {
        bool hasCut = false;
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ShopRefresh --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            JsonArray shop = data["data"] as JsonArray;

            int index = 0;
            foreach (JsonObject item in shop)
            {
                CommonShopData data1 = new CommonShopData();
                data1.type = System.Convert.ToInt32(item["type"]);
                data1.pos = System.Convert.ToInt32(item["pos"]);
                data1.rid = System.Convert.ToInt32(item["rid"]);
                data1.num = System.Convert.ToInt32(item["num"]);
                data1.currency = System.Convert.ToInt32(item["currency"]);
                data1.price = System.Convert.ToInt32(item["price"]);
                data1.canBuy = System.Convert.ToBoolean(item["canBuy"]);
                data1.isCut = System.Convert.ToBoolean(item["isCut"]);

                mMedalShopDataList.Add(data1);

                medalItemList[index].Reset(data1);
                if (medalItemList[index].IsCut)
                {
                    hasCut = true;
                }
                medalItemList[index].RefreshAnimation(index * 0.14f);
                index += 1;
            }
            Player.YuanBao = System.Convert.ToInt32(data["diamond"]);

            if (hasCut)
            {
                girlHelperItem.Say(WordsType.count);
            }
            else
            {
                girlHelperItem.Say(WordsType.refresh);
            }
        }
    }
    #endregion

	#region Medal UI
	/// <summary>
	/// Opens the medal shop's help dialog.
	/// </summary>
	public void MedalShopHelpOnClick()
	{
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_medal"), LocalizationTool.GetText("help_title_medal"));
	}
	#endregion

    /// <summary>
    /// Set by MedalShopDataCallback; once it is true, EnterMeFromMarket stops requesting medal
    /// data.
    /// </summary>
    bool medalShopRefreshed;
    /// <summary>
    /// Starts as an empty handler, so invoking it before Start replaces it does nothing instead of
    /// throwing.
    /// </summary>
    public static Action<bool> JumpToMarket = (bool flag) => { };
}
