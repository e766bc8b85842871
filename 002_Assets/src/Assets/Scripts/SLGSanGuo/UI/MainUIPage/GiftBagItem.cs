using UnityEngine;

// One reward of a gift bag: the item's icon, name and count.
public class GiftBagItem : MonoBehaviour {

	public Transform iconRoot;
	public UILabel nameLabel;
	public UILabel numLabel;

	private BaseAdaptedItemData mItemData;

	public void Init(int id, ItemType type, int num) {
		mItemData = ItemHelper.CreateAdaptedItemData(id, type);

		ItemHelper.GetIconItem(mItemData, iconRoot);
		nameLabel.text = mItemData.Name;
		numLabel.text = "x" + num;
	}

	public void ItemOnClick() {
		if (mItemData != null) {
			mItemData.ShowInfoDialog();
		}
	}
}
