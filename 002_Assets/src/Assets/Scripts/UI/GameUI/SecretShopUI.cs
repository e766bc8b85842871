/*
 * Shows shop entries from the secret shop data table, filtered by city level, with soldier entries
 * in one grid and item or horse entries in another. Init fills both grids, then subscribes to
 * level, diamond, VIP and shop-counter events so the labels, the cost color and the countdown
 * follow later changes; it relies on the prefab that Start loads. Entry views are pooled through
 * GetAvailableItem and RecycleItem, and mExistSecretShopDataIdDict stops a data ID from being
 * added twice and gates BuyShopItem. Purchases and buy-count resets go through NetworkManager, and
 * their callbacks copy the server's returned balances and counters onto Player. The countdown is a
 * handler on UpdateAction, which Update runs only while the page is visible.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

public class SecretShopUI : BaseUI
{
    /// <summary>
    /// Shows Player.SecretShopResetCost; UpdateRefreshCostColor recolors it against the current
    /// YuanBao balance.
    /// </summary>
    public UILabel remainingRefreshCostLabel;
    public UILabel leftTimeLabel;
    /// <summary>
    /// Parent of the countdown label; it is hidden for players at or above
    /// SECRET_SHOP_STATIC_VIP_LEVEL.
    /// </summary>
    public GameObject leftTimeContent;
    public UILabel leftBuyCountLabel;
    public UILabel leftRefreshCountLabel;
    public GayHelperItem gayHelperItem;
    //item and gold soldier btns
    public UIScrollView scrollView;
    /// <summary>
    /// Receives every entry whose data Type is not Soldier; soldierGrid receives the Soldier
    /// entries.
    /// </summary>
    public UIGrid grid;
    public UIGrid soldierGrid;
    /// <summary>
    /// Parking parent for views returned by RecycleItem until GetAvailableItem hands them out
    /// again.
    /// </summary>
    public Transform recycle;
    public UIButtonStateEx commonItemButton;
    public UIButtonStateEx soldierItemButton;


    private GameObject mSecretShopItemPrefab;

    /// <summary>
    /// A view moves between these two lists, never into both: GetAvailableItem removes from the
    /// recycle list before adding to the used list, and RecycleItem does the reverse.
    /// </summary>
    private List<SecretShopItem> mUsedItemList = new List<SecretShopItem>();
    private List<SecretShopItem> mRecycleItemList = new List<SecretShopItem>();
    //用于标记该武馆商店有没有初始化过，初始化的意思是情感上的初始化，逻辑上的在这里没有找到
    private Dictionary<int, bool> mExistSecretShopDataIdDict = new Dictionary<int, bool>();

    /// <summary>
    /// Per-frame work run by Update; CheckIfNeedShowExistTime adds or removes UpdateExistTime here,
    /// and UpdateExistTime removes itself once time runs out.
    /// </summary>
    private System.Action UpdateAction;

    /// <summary>
    /// Cleared by SetPageVisible so that only the first opening forces the common tab.
    /// </summary>
    bool isFirstOpen = true;
    // Use this for initialization
    void Start()
    {
        // Registers this page with UISystem so other code can reach it.
        UISystem.Instance.secretShopUI = this;
        mSecretShopItemPrefab = Resources.Load("Prefab/SecretShopItem") as GameObject;
        pageGameObject.SetActive(false);
    }

    void Update()
    {
        if (IsVisible && UpdateAction != null)
        {
            UpdateAction();
        }
    }

    public void Init()
    {
        // Passing true adds every entry at or below the current level, not only entries of exactly
        // that level.
        AddNewItemsForCityLevel(City.CityLevel, true);

        // Later level-ups add only the entries whose Level equals the new level.
        City.Instance.Event_LevelChanged += AddNewItemWhenCityLevelChanged;
        GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += (a) =>
            {
                UpdateRefreshCostColor();
            };
        // The countdown's visibility depends on both VIP level and the last show time, so either
        // change re-checks it.
        Player.Instance.Event_VipLevelChanged += CheckIfNeedShowExistTime;
        Player.Instance.Event_LastSecretShopShowTimeChanged += CheckIfNeedShowExistTime;
        Player.Instance.Event_SecretShopBuyCountChanged += UpdateBuyCountLabel;
        Player.Instance.Event_SecretShopRefreshCountChanged += UpdateRefreshCountLabel;
        // A refresh-count change re-runs both the cost label and its affordability color.
        Player.Instance.Event_SecretShopRefreshCountChanged += UpdateRefreshCost;
        Player.Instance.Event_SecretShopRefreshCountChanged += UpdateRefreshCostColor;
        GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += (a) =>
        {
            UpdateRefreshCostColor();
        };

        // The handlers above fire only on later changes, so the current state is pushed to the
        // labels once here.
        CheckIfNeedShowExistTime();
        UpdateRefreshCostColor();
        UpdateBuyCountLabel();
        UpdateRefreshCost();
        UpdateRefreshCountLabel();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible)
        {
            // Lays out children again, since entries may have been added while the page was
            // hidden.
            grid.Reposition();
            soldierGrid.Reposition();
            if (isFirstOpen)
            {
                CommonItemButtonOnClick();
                isFirstOpen = false;
            }
        }

    }

    //for enough level
    //param isItemBelowLevelIncluded is a flag that marks if need to add the items whose level is lower than cityLevel 
    //in the init phase
    private void AddNewItemsForCityLevel(int cityLevel, bool isItemBelowLevelIncluded = false)
    {
        foreach (var item in DataManager.GetSecretShopDatas().dict)
        {
            // Example: Init at city level 5 adds data of levels 1 through 5; a later change to
            // level 6 adds only level-6 data.
            if (isItemBelowLevelIncluded ? item.Value.Level <= cityLevel : item.Value.Level == cityLevel)
            {
                // Keeps an entry from being added twice when the same data ID comes up on a later
                // level change.
                if (!mExistSecretShopDataIdDict.ContainsKey(item.Value.ID))
                {
                    SecretShopItem newItem = null;
                    // Type is stored as an int, so it is compared with the converted
                    // ItemType.Soldier value.
                    if (item.Value.Type == Convert.ToInt32(ItemType.Soldier)) //soldier type
                    {
                        newItem = GetAvailableItem(soldierGrid.transform);
                    }
                    else  //item or horse type
                    {
                        newItem = GetAvailableItem(grid.transform);
                    }
                    newItem.Reset(item.Value);
                    mExistSecretShopDataIdDict.Add(item.Value.ID, true);
                }
            }
        }
    }

    private SecretShopItem GetAvailableItem(Transform parentTransform)
    {
        SecretShopItem item = null;
        // Reuses the front recycled view and moves it under the target grid; otherwise a new one
        // is instantiated as a child of that grid.
        if (mRecycleItemList.Count > 0)
        {
            item = mRecycleItemList[0];
            mRecycleItemList.RemoveAt(0);
            item.transform.parent = parentTransform;
            mUsedItemList.Add(item);
        }
        else
        {
            GameObject go = NGUITools.AddChild(parentTransform.gameObject, mSecretShopItemPrefab);
            item = go.GetComponent<SecretShopItem>();
            mUsedItemList.Add(item);
        }

        return item;
    }

    private void RecycleItem(SecretShopItem item)
    {
        // Does nothing for null or for a view that is not in the used list, so a view cannot be
        // recycled twice.
        if (item != null && mUsedItemList.Remove(item))
        {
            mRecycleItemList.Add(item);
            item.transform.parent = recycle;
        }
    }

    private void AddNewItemWhenCityLevelChanged()
    {
        AddNewItemsForCityLevel(City.CityLevel);
    }

    //handler of the refresh button click
    public void ResetBuyCountOnCLick()
    {
        // While purchases remain, the player must confirm in a yes/no dialog before the reset goes
        // ahead; once they are exhausted it resets directly.
        if (Player.SecretShopBuyCount < Constant.SECRET_SHOP_BUY_MAX)//购买次数没有用完
        {
            UISystem.ShowDialog(LocalizationTool.GetText("secret_shop_buy_count_not_exhausted"),null,
                                ConfirmStyle.YesNo,XiaoChanStyle.normal,(flag) => { if (flag) ResetBuyCount(); },null);            
        }
        else
        {
            ResetBuyCount();
        }
    }

    private void ResetBuyCount()
    {
        // When YuanBao is below SecretShopResetCost, no request is sent and nothing else happens.
        if (Player.YuanBao >= Player.SecretShopResetCost)//充足
        {
            NetworkManager.ResetSecretShopBuyCount(ResetSecretShopBuyCountCallback);
        }
    }

    public void ResetSecretShopBuyCountCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ResetSecretShopBuyCountCallback --------------- with code:{0} data:{1}", code, data));

        // For any code other than CODE_OK, Player state is left untouched.
        if (NetworkManager.CODE_OK == code)
        {
            //update states 
            Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);
            // Init subscribes to refresh-count and buy-count change events, so writing these
            // counters is what lets those labels refresh.
            Player.SecretShopResetCount = Convert.ToInt32(data["nMysticReset"]);
            Player.SecretShopBuyCount = Convert.ToInt32(data["nMysticBuy"]);

            this.gayHelperItem.Say(WordsType.refresh);

        }
    }

    public void BuyShopItem(int secretShopDataId)
    {
        // Only data IDs that have an entry in this shop can be bought.
        if (mExistSecretShopDataIdDict.ContainsKey(secretShopDataId))
        {
            NetworkManager.BuySecretShopItem(secretShopDataId, BuyShopItemCallback);
        }
        else
        {
            Debug.LogWarning(">>>> BuyShopItem : this id is not used : " + secretShopDataId);
        }
    }

    public void BuyShopItemCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("BuyShopItemCallback --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            //解析数据         
            RewardDataObject rdo= ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true, false);
            //player: diamond, buy count
            Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);
            Player.SecretShopBuyCount = Convert.ToInt32(data["nMysticBuy"]);

           
            Prop rewardedProp = null;
            int rewardedPropCount =0 ;
            // Takes the first prop reward whose prop has Effect 9 and stops; props missing from
            // GameSystem.Props are passed over.
            foreach(RewardData  rd in rdo.rewardList)
            {
                if(rd.type == ItemType.Prop && GameSystem.Props.ContainsKey((PropId)rd.id) 
                    && GameSystem.Props[(PropId)rd.id].PropData.Effect == 9) //chest
                {
                    rewardedProp = GameSystem.Props[(PropId)rd.id];
                    rewardedPropCount = rd.num;
                    break;
                }
            }
           
            if (rewardedProp != null && rewardedPropCount > 0)
            {
                // Yes runs DoEffect(1) on the prop; the two literal strings are the button
                // captions, and no leaves the chest where ReceiveItems put it.
                UISystem.ShowDialog(LocalizationTool.GetText("use_chest_at_once"),null,
                ConfirmStyle.YesNo,XiaoChanStyle.auto,
                    (result)=>{if(result) rewardedProp.DoEffect(1);},//use chest count is 1
                    null,"立即打开","存入背包");//must have been one prop
            }
           
            this.gayHelperItem.Say(WordsType.buy);
        }
    }

    public void UpdateBuyCountLabel()
    {
        // Shows purchases left as SECRET_SHOP_BUY_MAX minus purchases used, e.g. 5 − 2 = 3.
        leftBuyCountLabel.text = string.Format(LocalizationTool.GetText("remain_buy_count_"),
                                                 Constant.SECRET_SHOP_BUY_MAX - Player.SecretShopBuyCount);
    }

    public void UpdateRefreshCountLabel()
    {
        leftRefreshCountLabel.text = string.Format(LocalizationTool.GetText("remain_refresh_count_"), Player.SecretShopResetCount);
    }

    public void UpdateRefreshCost()
    {
        remainingRefreshCostLabel.text = Player.SecretShopResetCost.ToString();
    }

    //更改字体颜色
    public void UpdateRefreshCostColor()
    {
        // A cost equal to the balance counts as affordable and gets the second color.
        if (Player.SecretShopResetCost > Player.YuanBao)
        {
            remainingRefreshCostLabel.color = Constant.ColorByteToFloat(255, 58, 0,255);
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

    //显示剩余时间相关
    public void CheckIfNeedShowExistTime()
    {
        // At or above the VIP threshold, the countdown is hidden and no longer ticks.
        if (Player.Vip >= Constant.SECRET_SHOP_STATIC_VIP_LEVEL)
        {
            leftTimeContent.SetActive(false);
            UpdateAction -= UpdateExistTime;
        }
        else
        {                                                      
            // Times are in milliseconds; example: shown at 1,000,000, duration 7,200,000, now
            // 3,000,000 means inside the window, so the countdown starts; once outside it, the
            // handler is removed.
            if (Player.LastSecretShopShowTime + Constant.SECRET_SHOP_DURATION > GameSystem.GetCurrentServerTimeLong()
                    && Player.LastSecretShopShowTime < GameSystem.GetCurrentServerTimeLong()) 
            //开启时间到现在没有超过规定，并且开启时间比现在早
            {
                leftTimeContent.SetActive(true);
                UpdateAction += UpdateExistTime;
            }
            else
            {
                UpdateAction -= UpdateExistTime;
            }
        }

    }

    public void UpdateExistTime()
    {
        // Example: 3,723,000 ms left gives 3,723 s, so hour 1, min 2, sec 3, shown as "1:02:03".
        long leftTime = Player.LastSecretShopShowTime + Constant.SECRET_SHOP_DURATION - GameSystem.GetCurrentServerTimeLong();
        if (leftTime > 0)
        {            
            int hour = (int)(leftTime / 1000) / 3600;
            int min = (int)(leftTime / 1000 / 60) % 60;  
            int sec = (int)(leftTime / 1000) % 60;
                          
            string strLeftTime = string.Format("{0}:{1:00}:{2:00}", hour, min, sec);
            leftTimeLabel.text = string.Format(LocalizationTool.GetText("secret_shop_left_time_"), strLeftTime);
        }
        else
        {
            // At zero or below the label keeps its last text and the handler removes itself.
            UpdateAction -= UpdateExistTime;
        }
    }




    /// <summary>
    /// Only one grid is active at a time; ResetPosition scrolls the newly shown grid back to its
    /// start.
    /// </summary>
    public void CommonItemButtonOnClick()
    {
        commonItemButton.Press = true;
        soldierItemButton.Press = false;

        grid.gameObject.SetActive(true);
        soldierGrid.gameObject.SetActive(false);

        scrollView.ResetPosition();
    }

    public void SoldierItemButtonOnClick()
    {
        commonItemButton.Press = false;
        soldierItemButton.Press = true;

        grid.gameObject.SetActive(false);
        soldierGrid.gameObject.SetActive(true);

        scrollView.ResetPosition();
    }





}
