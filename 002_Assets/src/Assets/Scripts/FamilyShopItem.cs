/*
 * Shows one family shop entry bound to a FamilyShopdata record and handles its buy and info
 * buttons. Reset switches the FamilyCoin count-changed subscription to the new record, then
 * rebuilds the icon, name, price, currency sprite and sold/cut covers. A buy click checks the
 * balance of the record's currency and refuses a hero the player already has. Otherwise it opens a
 * confirm dialog whose positive answer passes this item to familyShopContent.BuyShopItem. IsSold
 * and IsCut write straight into the shared record and toggle their cover objects.
 */
using UnityEngine;

public class FamilyShopItem : MonoBehaviour {
	public Transform iconRoot;
	public UILabel itemNameLabel;
	public UISprite coinSprite;
	public UILabel itemCostCountLabel;
	public UISprite infoSprite;
	public GameObject soldCoverObject;
	public GameObject cutCoverObject;
	
	/// <summary>
	/// Built in Reset from the record's rid and type; supplies the icon, name, info dialog and hero
	/// check.
	/// </summary>
	private BaseAdaptedItemData mItemData;
	private FamilyShopdata mFamilyShopData;
	
	public FamilyShopdata FamilyShopData {
		get {
			return mFamilyShopData;
		}
	}
	
	/// <summary>
	/// Inverse of canBuy; the setter changes the record itself, so any other holder of the same
	/// FamilyShopdata sees the item as sold.
	/// </summary>
	public bool IsSold {
		get {
			return !mFamilyShopData.canBuy;
		}
		set {
			mFamilyShopData.canBuy = !value;
			soldCoverObject.SetActive(value);
		}
	}
	public bool IsCut {
		get {
			return mFamilyShopData.isCut;
		}
		set {
			mFamilyShopData.isCut = value;
			cutCoverObject.SetActive(value);
		}
	}


	public void Reset(FamilyShopdata pFamilyShopData) {
		// A non-null previous record means a handler was added, so removing it first keeps at most
		// one subscription across repeated Reset calls.
		if(mFamilyShopData != null) {
			GameSystem.Resources[ResourceId.FamilyCoin].Event_CountChanged -= UpdateCostLabelColor;
		}
			
		mFamilyShopData = pFamilyShopData;
		if(mFamilyShopData != null) {
			GameSystem.Resources[ResourceId.FamilyCoin].Event_CountChanged += UpdateCostLabelColor;
		}
		
		
		
		soldCoverObject.SetActive(!mFamilyShopData.canBuy);
		cutCoverObject.SetActive(mFamilyShopData.isCut);
		
		mItemData = null;
		// Fresh adapted data is created on every Reset rather than reused, because the record may
		// name a different item.
		mItemData = ItemHelper.CreateAdaptedItemData((int)mFamilyShopData.rid, (ItemType)mFamilyShopData.type);
		ItemHelper.GetIconItem(mItemData, iconRoot);
		
		coinSprite.spriteName = GameSystem.Resources[(ResourceId)mFamilyShopData.currency].SpriteNameText;
		
		itemCostCountLabel.text = mFamilyShopData.price.ToString();
		// An item named "Sword" with num 3 shows as "Swordx3".
		itemNameLabel.text = mItemData.Name + "x" + mFamilyShopData.num;
		
		
		// Only these four item types show the info sprite, which leads to ButtonInfoOnClick and
		// ShowInfoDialog.
		if(mItemData.ItemType == ItemType.Hero || mItemData.ItemType == ItemType.Prop || mItemData.ItemType == ItemType.Soldier || mItemData.ItemType == ItemType.HeroSoul) {
			infoSprite.gameObject.SetActive(true);
		} else {
			infoSprite.gameObject.SetActive(false);
		}
		
		// The event fires only on later balance changes, so the initial colour is set here.
		UpdateCostLabelColor();		
	}
	
	
	public void ButtonBuyOnClick() {
		// Sold items ignore the click without any dialog.
		if(!IsSold) {
			// With 90 of the record's currency and a price of 100, this test fails and the
			// not-enough dialog is shown.
			if(GameSystem.Resources[(ResourceId)mFamilyShopData.currency].ResourceCount >= mFamilyShopData.price){
				// A hero that is already gained only gets an informational dialog and no purchase.
				if(mItemData.ItemType == ItemType.Hero && GameSystem.Heros[(HeroId)mItemData.ItemId].Gained == true) {
					UISystem.ShowDialog(LocalizationTool.GetText("has_gain_this_hero"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty);
				} else {
					// Ownership text, when present, is appended on a new line under the standard
					// confirm text.
					string resultString = mItemData.GetCurrentOwnText();
					if(string.IsNullOrEmpty(resultString)){
						UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content"), LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, 
							delegate(bool result) {
								if(result) {
									// The purchase happens only after the dialog returns true; the
									// panel receives this item, not just its record.
									UISystem.Instance.familyUI.familyShopContent.BuyShopItem(this);
								}
							}, null, string.Empty, string.Empty);
					} else {
						UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content") + "\n" + resultString, LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, 
							delegate(bool result) {
								if(result) {
									UISystem.Instance.familyUI.familyShopContent.BuyShopItem(this);
								}
							}, null, string.Empty, string.Empty);						
					}
				}
			} else {
				UISystem.ShowDialog(LocalizationTool.GetText("family_coin_not_enough"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty);				
			}
		}
	}
	
	public void ButtonInfoOnClick() {
		mItemData.ShowInfoDialog();
	}
	/// <summary>
	/// This overload matches the event's signature and ignores the resource argument.
	/// </summary>
	private void UpdateCostLabelColor(Resource whichResource) {
		UpdateCostLabelColor();
	}
	private void UpdateCostLabelColor() {
		// The null guard covers events that arrive before any record is bound.
		if(mFamilyShopData != null){
			if(GameSystem.GetResourceCount(ResourceId.FamilyCoin) >= mFamilyShopData.price) {
				itemCostCountLabel.color = Constant.ColorByteToFloat(255, 237, 0, 255);
			} else {
				itemCostCountLabel.color = Color.red;
			}
		}
	}
}
