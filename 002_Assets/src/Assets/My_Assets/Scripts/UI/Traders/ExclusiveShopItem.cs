/*
 * Shows one exclusive-shop offer and handles buying it. Reset loads a TraderData: it draws the
 * icon, title and price, shows the info button for some item types, and subscribes to the Diamond
 * count so the price turns red when unaffordable. A click checks the purchase limit, then the
 * player's YuanBao, then whether a hero is already owned, and after a confirmation hands the trade
 * ID to exclusiveShopUI.BuyShopItem.
 */
using System;
using UnityEngine;
using SLGSanGuo.DataClass;

public class ExclusiveShopItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel costLabel;
    public UISprite infoSprite;
    public Transform iconRoot;

    private BaseAdaptedItemData mItemData;
    private int mCost;
    private int mItemCount;
    private TraderData mTraderData;

    public TraderData TraderData
    {
        get
        {
            return mTraderData;
        }
    }

    /// <summary>
    /// The Diamond subscription is dropped only if earlier data was set and added only for non-null
    /// data, so calling Reset again does not add a second handler.
    /// </summary>
    public void Reset(TraderData traderData)
    {
        if (mTraderData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged -= UpdateCostLabelColor;
        }

        mTraderData = traderData;
        if (mTraderData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += UpdateCostLabelColor;
        }

        mItemData = ItemHelper.CreateAdaptedItemData(traderData.Goods, (ItemType)traderData.Type);

        mCost = traderData.price;
        mItemCount = traderData.num;

        ItemHelper.GetIconItem(mItemData,iconRoot ,false,false);
        costLabel.text = mCost.ToString();
        // A title is the name, "x" and the count; for example, a name of "Sword" and a num of 5
        // gives "Swordx5".
        titleLabel.text = mItemData.Name + "x" + mItemCount.ToString();
        // The info button appears only for Hero, Prop, Soldier and HeroSoul items.
        if (mItemData.ItemType == ItemType.Hero || mItemData.ItemType == ItemType.Prop || mItemData.ItemType == ItemType.Soldier 
            || mItemData.ItemType == ItemType.HeroSoul)
        {
            infoSprite.gameObject.SetActive(true);
        }
        else
        {
            infoSprite.gameObject.SetActive(false);
        }
        UpdateCostLabelColor();
    }

    public void ItemOnClick()
    {
        // The buy count is checked before funds: below TRADER_BUY_MAX the purchase can go ahead,
        // and otherwise the reset offer is shown.
        if (Constant.TRADER_BUY_MAX> Player.TraderBuyCount)
        {
            // Affordability here uses Player.YuanBao compared with the price.
            if (Player.YuanBao >= mTraderData.price)
            {

                if (mItemData.ItemType == ItemType.Hero&&GameSystem.Heros[(HeroId)mItemData.ItemId].Gained)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("has_gain_this_hero"));
                    return;
                }

                // When the item reports current-ownership text, it is added on a new line under
                // the confirmation message.
                string specialText = mItemData.GetCurrentOwnText();
                if (string.IsNullOrEmpty(specialText))
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content"), LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, result =>
                    {
                        if (result)
                        {
                            UISystem.Instance.exclusiveShopUI.BuyShopItem(mTraderData.ID);
                        }
                    });
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content") + "\n" + specialText, LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, result =>
                    {
                        if (result)
                        {
                            UISystem.Instance.exclusiveShopUI.BuyShopItem(mTraderData.ID);
                        }
                    });
                }
            }
            else
            {
                // The dialog's confirm button opens the recharge screen.
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
            }
        }
        else
        {
            // The reset cost is formatted into the message; confirming calls ResetBuyCountOnCLick.
            UISystem.ShowDialog(String.Format(LocalizationTool.GetText("not_enough_buy_count"), Player.TraderResetCost), null, ConfirmStyle.YesNo, XiaoChanStyle.naughty, flag =>
            {
                if (flag)
                {
                    UISystem.Instance.exclusiveShopUI.ResetBuyCountOnCLick();
                }
            }); 
        }
    }

    public void InfoOnClick()
    {
        mItemData.ShowInfoDialog();
    }

    /// <summary>
    /// Matches the Event_CountChanged signature and ignores which resource changed.
    /// </summary>
    private void UpdateCostLabelColor(Resource whichResource)
    {
        UpdateCostLabelColor();
    }

    private void UpdateCostLabelColor()
    {
        if (mTraderData!=null)
        {
            // Yellow (255, 237, 0) when the Diamond count covers the price, red when it does not;
            // with no trader data the color is left unchanged.
            if (GameSystem.GetResourceCount(ResourceId.Diamond) >= mTraderData.price)
            {
                costLabel.color = Constant.ColorByteToFloat(255, 237, 0, 255);
            }
            else
            {
                costLabel.color = Color.red;
            }
        }
    }
}
