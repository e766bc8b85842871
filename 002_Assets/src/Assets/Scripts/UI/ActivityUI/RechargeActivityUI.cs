/*
 * Shows a recharge-ranking activity page with a hero banner, the player's own claimable reward and
 * a list of the top payers. Visibility is deferred in the same way as the other activity page:
 * SetPageVisible(true) keeps its arguments and loads the activity atlas bundle, and AfterLoadAtlas
 * hands them to the base class once the atlas is set. ShowPage resets the rank background and
 * button label, then requests hero-pay info. That callback fills the texts through SetContent,
 * fills the rank rows and sizes the background. myRewardNum is the shared state that decides
 * whether the button claims the reward or opens the recharge page, and it is zeroed after a
 * successful claim.
 */
using System;
using UnityEngine;

using SimpleJson;

public class RechargeActivityUI : BaseUI, IDynamicUIRes
{
    public static RechargeActivityUI instance = null;

    // NGUI Property
	public UISprite[] activityAtlasSprites;
    public UITexture heroTexture;
    public UILabel titleLabel;
    public UISprite rewardIcon;
    public UISprite rewardRankBG;
    public UILabel rechargeActivityDescLabel;
    public UILabel rechargeActivityNo1Label;
    public UILabel rechargeActivityNo2Label;
    public UILabel rechargeActivityNo3Label;
    public UILabel totalRewardLabel;
    public UILabel gainOrRechargeLabel;
    /// <summary>
    /// Indexed by rank minus one, so rank 1 fills element 0. The server's ranks must lie between 1
    /// and the array length.
    /// </summary>
    public RechargeActivityRankItem[] rankItemList;

    // Property
    public AssetBundle AssetBundle { get { return assetBundle; } set { assetBundle = value; } }
    public UISprite[] Sprites { get { return activityAtlasSprites; } }

    // Data
    private bool visible;
    /// <summary>
    /// With visible and changeVisibleCount, this stores the last SetPageVisible arguments so
    /// AfterLoadAtlas can forward them after the bundle loads.
    /// </summary>
    private int popStackCount;
    private int changeVisibleCount;

    // Data
    private AssetBundle assetBundle;
    private UIAtlas activityAtlas;

    private int myRewardNum; // 领取者的奖励额度

    void Awake()
    {
    }

    void Start()
    {
        UISystem.Instance.rechargeActivityUI = this;
        instance = this;

        // Hidden until SetPageVisible(true) completes through the atlas load.
        this.pageGameObject.SetActive(false);

        // Leaving the UI queue releases the atlas bundle, and the next show reloads it.
        this.Event_QuitQueue += this.HandleThisQuitQueue;
    }

    public void Init()
    {
    }

    public void ShowPage()
    {
        this.SetPageVisible(true);
        // The background and label are reset before the request so values from a previous opening
        // do not show while the new response is pending.
        this.rewardRankBG.height = 0;
        this.gainOrRechargeLabel.text = TextManager.GetText("recharge");
        this.rewardRankBG.gameObject.SetActive(false);
        NetworkManager.HeroPayInfo(this.HeroPayInfoFinish);
    }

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
    /// Applies the response only when its code equals CODE_OK. rank counts rich-list entries that
    /// pay at least HERO_PAY_MIN_JIFEN, and that count sets the height of the highlighted
    /// background.
    /// </summary>
    private void HeroPayInfoFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HeroPayInfoFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            int rank = 0;

            JsonObject myReward = data["myReward"] as JsonObject;

            JsonObject rewardInfo = data["rewardInfo"] as JsonObject;
            int heroid = Convert.ToInt32(rewardInfo["heroid"]);
            int top2spirit = Convert.ToInt32(rewardInfo["top2spirit"]);
            int top3spirit = Convert.ToInt32(rewardInfo["top3spirit"]);
            int ratio = Convert.ToInt32(rewardInfo["ratio"]);

            // Only the first element of each myReward array is used, so a single reward kind is
            // shown and claimed.
            myRewardNum = Convert.ToInt32((myReward["num"] as JsonArray)[0]);

            // The type value read here is passed as rewardType, but SetContent builds the icon and
            // text from rewardId alone.
            this.SetContent(heroid, Convert.ToInt32((myReward["type"] as JsonArray)[0]), Convert.ToInt32((myReward["id"] as JsonArray)[0]), myRewardNum, top2spirit, top3spirit, ratio);

            JsonArray richList = data["richList"] as JsonArray;
            foreach (JsonObject richListObj in richList)
            {
                int richRank = Convert.ToInt32(richListObj["rank"]);
                int currPay = Convert.ToInt32(richListObj["currPay"]);
                string name = richListObj["name"].ToString();

                // update rank item
                this.rankItemList[richRank - 1].SetContent(richRank, name, currPay);

                // Entries below the minimum still fill their row but do not enlarge the highlight.
                if (currPay >= Constant.HERO_PAY_MIN_JIFEN) rank++;
            }

            this.RefreshGainOrRechargeLabel();

            // 更改第二有三标题背景图片大小
            if (rank > 3) rank = 3;
            // Example: two qualifying entries give a height of 2 × 70 = 140. Five would be capped
            // at 3, giving 210. Zero hides the background.
            if (rank > 0)
            {
                this.rewardRankBG.gameObject.SetActive(true);
                this.rewardRankBG.height = rank * 70;
            }
            else
            {
                this.rewardRankBG.gameObject.SetActive(false);
            }
        }
    }

    public void RefreshGainOrRechargeLabel()
    {
        // myRewardNum is the single switch for both this label and GainButtonOnClick.
        this.gainOrRechargeLabel.text = myRewardNum > 0 ? TextManager.GetText("gain") : TextManager.GetText("recharge");
    }

    /// <summary>
    /// heroId and rewardId are cast to the HeroId and ResourceId enums to look up game data. The
    /// description formats the ratio with the reward's name, and the second and third labels add
    /// the top2spirit and top3spirit amounts.
    /// </summary>
    public void SetContent(int heroId, int rewardType, int rewardId, int myRewardCount, int top2spirit, int top3spirit, int ratio)
    {
        Hero hero = GameSystem.Heros[(HeroId)heroId];
        Hero.LoadHeroImageScalable(hero.SpriteNameText, this.heroTexture);

        this.rechargeActivityDescLabel.text = string.Format(TextManager.GetText("recharge_activity_desc"), ratio, GameSystem.Resources[(ResourceId)rewardId].NameText);
        this.rechargeActivityNo1Label.text = string.Format(TextManager.GetText("recharge_activity_no_1"), hero.NameText);
        this.rechargeActivityNo2Label.text = string.Format(TextManager.GetText("recharge_activity_no_2"), hero.NameText, top2spirit);
        this.rechargeActivityNo3Label.text = string.Format(TextManager.GetText("recharge_activity_no_3"), hero.NameText, top3spirit);

        this.rewardIcon.spriteName = GameSystem.Resources[(ResourceId)rewardId].SpriteNameText;


        // Shows the claimable amount, for example "x50" for 50.
        this.totalRewardLabel.text = string.Format("x{0}", myRewardCount);
    }

    public void GainButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // 有可领取的奖励则领取 否则跳转至充值界面
        if (myRewardNum > 0)
        {
            NetworkManager.HeroPayReward(this.HeroPayRewardFinish);
        }
        else
        {
            RechargeUI.JumpToRechargeUI(true);
        }
    }

    /// <summary>
    /// After a successful claim, the reward is credited through ItemHelper.ReceiveItems and shown
    /// in a dialog. The local amount is then zeroed so the button switches back to the recharge
    /// action without another request.
    /// </summary>
    public void HeroPayRewardFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HeroPayRewardFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject reward = data["reward"] as JsonObject;

            // reward dialog
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems(reward));

            this.totalRewardLabel.text = string.Format("x{0}", 0);
            this.myRewardNum = 0;
            this.RefreshGainOrRechargeLabel();
        }
    }

    public void CloseOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		SetPageVisible(false);
    }

    /// <summary>
    /// Runs when this page leaves the UI queue, for any queued UI passed in.
    /// </summary>
    private void HandleThisQuitQueue(BaseUI cityUI)
    {
        this.UnLoadAtlas();
    }

    #region Lazy Load Bundle

    /// <summary>
    /// A cached bundle shows the page at once. Otherwise ArtResManager loads it asynchronously and
    /// BundleRequestFinished continues.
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
    /// Stores the bundle, takes the UIAtlas from its "Activity" prefab, applies it to the page
    /// sprites and finishes the pending show.
    /// </summary>
    private void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
        this.AssetBundle = recieveBundle;
        this.activityAtlas = (this.assetBundle.Load("Activity", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
        this.SetSpriteAtlas(activityAtlas);
        this.AfterLoadAtlas();
    }

    /// <summary>
    /// Sprites are detached first so none refers to an atlas in the bundle being unloaded.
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

    public void SetSpriteAtlas(UIAtlas atlas)
    {
        foreach (UISprite spriteElement in Sprites)
        {
            spriteElement.atlas = atlas;
        }
    }

    #endregion
}
