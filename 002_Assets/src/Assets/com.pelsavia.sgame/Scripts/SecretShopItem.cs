/*
 * One offer slot in the secret shop. Reset binds a SecretShopData to the slot: it moves the
 * diamond-count subscription to this offer, builds item data for the goods, and places the icon
 * under iconRoot. It also writes the price and a title with name and count, shows the info sprite
 * for some item types, and colors the price. ItemOnClick then runs the purchase checks in order:
 * remaining buy count, YuanBao against the price, an already gained hero, and last a confirmation
 * dialog. A yes answer asks secretShopUI to buy the offer by its ID.
 */
using UnityEngine;
using System;
using SLGSanGuo.DataClass;

public class SecretShopItem : MonoBehaviour 
{

    public UILabel     titleLabel;
    public UILabel     costLabel;
    public UISprite    infoSprite;
    
    public Transform   iconRoot;
    
    public BaseIconItem      heroSoulIconItem;
    private BaseAdaptedItemData mItemData;
    private int mCost;
    private int mItemCount;
    
    private SecretShopData mSecretShopData;
    
    public SecretShopData SecretShopData
    {
        get
        {
            return mSecretShopData;
        }
    }
    
    public void Reset(SecretShopData secretData)
    {
        // Unsubscribing the old offer before subscribing again keeps one diamond handler per slot,
        // however often Reset is called.
        if(mSecretShopData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged -= UpdateCostLabelColor;
        }
        
        mSecretShopData = secretData;
        
        if(mSecretShopData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += UpdateCostLabelColor;
        }
        
        // The rest of Reset reads secretData directly, so it must be non-null here.
        mItemData = ItemHelper.CreateAdaptedItemData(secretData.Goods, (ItemType)secretData.Type);
        
        mCost     = secretData.price;
        mItemCount = secretData.num;
        

        ItemHelper.GetIconItem(mItemData, iconRoot, false, false);
        
        costLabel.text = mCost.ToString();
        
        // The title is the name followed by x and the count, so name Gem with num 3 gives Gemx3.
        titleLabel.text = "";
        titleLabel.text += mItemData.Name;
        titleLabel.text += "x" + mItemCount.ToString();
        
        // Only heroes, props, soldiers and hero souls get the info sprite whose click opens
        // InfoOnClick's dialog.
        if(mItemData.ItemType == ItemType.Hero 
           || mItemData.ItemType == ItemType.Prop
           || mItemData.ItemType == ItemType.Soldier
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
        // Purchases are allowed while the count is below the maximum. At the limit, the player is
        // instead offered a reset of the buy count at SecretShopResetCost.
        if(Constant.SECRET_SHOP_BUY_MAX > Player.SecretShopBuyCount)
        {
            if(Player.YuanBao >= mSecretShopData.price)
            {
                // A hero the player has already gained cannot be bought again; a dialog explains
                // this and the click ends.
                if(mItemData.ItemType == ItemType.Hero)
                {
                    if(GameSystem.Heros[(HeroId)mItemData.ItemId].Gained)
                    {
                        UISystem.ShowDialog(LocalizationTool.GetText("has_gain_this_hero"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                        return;
                    }
                }
                
                
                string preGainOwnText = mItemData.GetCurrentOwnText();
                
                // When the item reports an owned amount, that text is appended on a new line under
                // the confirmation text.
                if(string.IsNullOrEmpty(preGainOwnText))
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content"), LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, (confirm)=>{
                        if(confirm == true)
                        {
                            UISystem.Instance.secretShopUI.BuyShopItem(mSecretShopData.ID);
                        }
                    }, null, string.Empty, string.Empty, true);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content") + "\n" + preGainOwnText, LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, (confirm)=>{
                        if(confirm == true)
                        {
                            UISystem.Instance.secretShopUI.BuyShopItem(mSecretShopData.ID);
                        }
                    }, null, string.Empty, string.Empty, true);
                }
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
            }
        }
        else
        {
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("not_enough_buy_count"), Player.SecretShopResetCost), null, 
            ConfirmStyle.YesNo, XiaoChanStyle.naughty, (flag)=>{if(flag){UISystem.Instance.secretShopUI.ResetBuyCountOnCLick();}}, null, string.Empty, string.Empty, true);
        }
    }

    public void InfoOnClick( )
    {
        mItemData.ShowInfoDialog();
    }

    /// <summary>
    /// This overload matches the count-changed event's signature and ignores which resource
    /// changed.
    /// </summary>
    void UpdateCostLabelColor(Resource whichResource)
    {
        UpdateCostLabelColor();
    }

    void UpdateCostLabelColor()
    {
        if(mSecretShopData != null)
        {
            // The price is yellow (255, 237, 0) when the diamond count covers it and red
            // otherwise; nothing changes while no offer is bound.
            if(GameSystem.GetResourceCount(ResourceId.Diamond) >= mSecretShopData.price)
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
