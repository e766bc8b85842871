/*
 * Shows a cumulative-recharge activity page whose rows are built from the server's op-total-pay
 * response. Showing happens in two stages: SetPageVisible(true) stores its arguments and asks for
 * the activity atlas bundle, and AfterLoadAtlas passes them to the base class only once the bundle
 * is at hand, so atlas-bound sprites are filled when the page appears. ShowPage also requests the
 * pay data. Its callback creates or reuses one row per entry, keyed by position, and refreshes
 * each row with the paid total and its reward lists. It then points the rows' dynamic sprites at
 * the atlas. Leaving the UI queue unloads the bundle and clears the sprite atlases.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using SimpleJson;

public class RechargeActivity2UI : BaseUI, IDynamicUIRes
{
    /// <summary>
    /// Set in Start, so it stays null until this component has started.
    /// </summary>
    public static RechargeActivity2UI instance = null;

    // NGUI Property
	public UISprite[] activityAtlasSprites;
    public UILabel rechargeActivityDescLabel;
    public UITable itemsTable;
    /// <summary>
    /// Loaded by Init. Init must run before AddCommonActivityItem, which instantiates this prefab.
    /// </summary>
    private GameObject activityItemPrefab;

    // Property
    public AssetBundle AssetBundle { get { return assetBundle; } set { assetBundle = value; } }
    public UISprite[] Sprites { get { return activityAtlasSprites; } }

    // Data
    private bool visible;
    /// <summary>
    /// Together with visible and changeVisibleCount, this keeps the arguments of the last
    /// SetPageVisible call so AfterLoadAtlas can forward them after the asynchronous bundle load.
    /// </summary>
    private int popStackCount;
    private int changeVisibleCount;

    // Data
    private Dictionary<int, ActivityItem> activityItems = new Dictionary<int, ActivityItem>();
    private AssetBundle assetBundle;
    private UIAtlas activityAtlas;

    void Awake()
    {
    }

    void Start()
    {
        UISystem.Instance.rechargeActivity2UI = this;
        instance = this;

        // The page starts hidden and appears only through SetPageVisible(true) and the atlas load.
        this.pageGameObject.SetActive(false);

        // Whenever this page leaves the UI queue, the atlas bundle is released; the next show
        // loads it again.
        this.Event_QuitQueue += this.HandleThisQuitQueue;
    }

    public void Init()
    {
        if (this.activityItemPrefab == null)
            this.activityItemPrefab = Resources.Load("Prefab/ActivityItem") as GameObject;
    }

    public void ShowPage()
    {
        this.SetPageVisible(true);
        NetworkManager.OpTotalPayData(this.OpTotalPayDataFinish);
    }

    /// <summary>
    /// Hiding goes straight to the base class. Showing is deferred until LoadAtlas reaches
    /// AfterLoadAtlas, either at once when the bundle is cached or later from the bundle callback.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        this.visible = visible;
        this.popStackCount = popStackCount;
        this.changeVisibleCount = changeVisibleCount;
        if (visible)
        {
            this.LoadAtlas();
        }
        else
        {
            base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        }
    }

    // when recieve asset bundle load callback, this method is called
    public void AfterLoadAtlas()
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    /// <summary>
    /// Rows hold sprites that are not in activityAtlasSprites, so they get the atlas here. While
    /// activityAtlas is null, this leaves every row unchanged.
    /// </summary>
    public void RefreshItemAtlas()
    {
        foreach (ActivityItem item in this.activityItems.Values)
        {
            if (this.activityAtlas != null)
            {
                foreach (UISprite sprite in item.DynamicSprites)
                {
                    if (sprite != null)
                    {
                        sprite.atlas = this.activityAtlas;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the row prefab as a child of the table's game object and returns its
    /// ActivityItem component.
    /// </summary>
    public ActivityItem AddCommonActivityItem(UITable table)
    {
        GameObject itemGameObject = NGUITools.AddChild(table.gameObject, this.activityItemPrefab);
        ActivityItem item = itemGameObject.GetComponent<ActivityItem>();
        return item;
    }

    /// <summary>
    /// Only a response whose code equals CODE_OK is applied. "paid" is the player's running total
    /// and is passed to every row, and each entry supplies a money threshold, a message and
    /// parallel reward arrays.
    /// </summary>
    public void OpTotalPayDataFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("OpTotalPayDataFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            int paid = Convert.ToInt32(data["paid"]);

            JsonObject opTotalPayData = data["opTotalPay"] as JsonObject;
            JsonArray items = opTotalPayData["items"] as JsonArray;
            int i = 0;
            foreach (JsonObject itemobj in items)
            {
                int money = Convert.ToInt32(itemobj["money"]);
                string msg = itemobj["msg"].ToString();

                JsonObject reward = itemobj["reward"] as JsonObject;
                List<int> rewardTypeList = new List<int>(3);
                List<int> rewardIdList = new List<int>(3);
                List<int> rewardNumList = new List<int>(3);

                JsonArray type = reward["type"] as JsonArray;
                JsonArray id = reward["id"] as JsonArray;
                JsonArray num = reward["num"] as JsonArray;
                // The type, id and num arrays are read by the same index up to the length of type,
                // so id and num need at least that many elements. Index k describes one reward.
                for (int k = 0; k < type.Count; k++)
                {
                    rewardTypeList.Add(Convert.ToInt32(type[k]));
                    rewardIdList.Add(Convert.ToInt32(id[k]));
                    rewardNumList.Add(Convert.ToInt32(num[k]));
                }

                // The first response creates a row for each index, and later responses only
                // refresh rows that already exist.
                if (!this.activityItems.ContainsKey(i))
                {
                    ActivityItem activityItem = this.AddCommonActivityItem(this.itemsTable);
                    activityItem.ItemId = i;
                    this.activityItems.Add(activityItem.ItemId, activityItem);
                }

                // update activity item data
                this.activityItems[i].RefreshOpTotalPayData(paid, money, msg, rewardTypeList, rewardIdList, rewardNumList);
                i++;
            }

            // Rows created in this pass have no atlas yet, and the table is repositioned so new
            // rows are laid out.
            this.RefreshItemAtlas();
            this.itemsTable.Reposition();
        }
    }

    public void CloseOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		SetPageVisible(false);
    }

    private void HandleThisQuitQueue(BaseUI cityUI)
    {
        this.UnLoadAtlas();
    }

    #region Lazy Load Bundle

    /// <summary>
    /// When the bundle is already held, the page shows immediately. Otherwise ArtResManager loads
    /// it and BundleRequestFinished continues the show.
    /// </summary>
    public void LoadAtlas(bool justLoad = false)
    {
        if (this.AssetBundle == null)
        {
            ArtResManager.LoadAtlasRes(ArtResManager.Activity_Res_Path, this.BundleRequestFinished);
        }
        else
        {
            this.AfterLoadAtlas();
        }
    }

    /// <summary>
    /// Keeps the bundle, takes the UIAtlas component from its "Activity" prefab, assigns it to the
    /// page sprites and then completes the deferred show.
    /// </summary>
    private void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
        this.AssetBundle = recieveBundle;
        this.activityAtlas = (this.assetBundle.Load("Activity", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
        this.SetSpriteAtlas(activityAtlas);
        this.AfterLoadAtlas();
    }

    /// <summary>
    /// Sprite atlases are cleared before the bundle is unloaded so no sprite keeps pointing at an
    /// atlas from a released bundle.
    /// </summary>
    public void UnLoadAtlas()
    {
        this.SetSpriteAtlas(null);
        if (this.AssetBundle != null)
        {
            ArtResManager.UnloadAtlasRes(ArtResManager.Activity_Res_Path, this.AssetBundle, true);
            this.AssetBundle = null;
        }
        if (this.activityAtlas != null)
        {
            this.activityAtlas = null;
        }
    }

    /// <summary>
    /// Passing null detaches every sprite listed in activityAtlasSprites.
    /// </summary>
    public void SetSpriteAtlas(UIAtlas atlas)
    {
        foreach (UISprite spriteElement in Sprites)
        {
            spriteElement.atlas = atlas;
        }
    }

    #endregion
}
