/*
 * Shows one mail attachment: an icon built from an object id and item type, plus a label holding a
 * count or a hero name. Reset creates the adapted item data, places the icon under iconRoot and
 * hides the glow effect. It then fills the label by type and caches the resource, prop, hero or
 * soldier it looked up. ItemOnClick opens the item's info dialog only if the last Reset asked for
 * one.
 */
using UnityEngine;

public class MailAttachmentItem : MonoBehaviour
{
    #region Public Api

    public UILabel nameLabel;
    public GameObject liuguangVFXObject;
    public Transform iconRoot;

    public void Reset(int objId, ItemType type, int count = 0, bool hasDialog = false)
    {
        mItemData = ItemHelper.CreateAdaptedItemData(objId, type);
        ItemHelper.GetIconItem(mItemData, iconRoot);
        liuguangVFXObject.SetActive(false);
        mHasDialog = hasDialog;

        // Reset only ever turns nameLabel on. For types not listed here, the label keeps its
        // previous visibility and text.
        switch (type)
        {
            case ItemType.Resource:
            case ItemType.YuanBao:
            {
                // Resources and YuanBao both index GameSystem.Resources by the id. The label is
                // filled only when a resource comes back.
                mResource = GameSystem.Resources[(ResourceId)objId];
               	if(mResource != null){
                	nameLabel.gameObject.SetActive(true);
                	nameLabel.text = count.ToString();
            	}
                break;
            }
            case ItemType.Prop:
            {
                // Cleared first, so a prop id with no match leaves both references null rather
                // than holding values from an earlier Reset.
                mProp = null;
                mResource = null;
                GameSystem.Props.TryGetValue((PropId)objId,out mProp);
                if(mProp != null){
                	nameLabel.gameObject.SetActive(true);
                	nameLabel.text = count.ToString();
                	mResource = mProp.Resource;
            	}
                break;
            }
            // Hero souls show the count without any lookup.
            case ItemType.HeroSoul:
            {
                nameLabel.gameObject.SetActive(true);
                nameLabel.text = count.ToString();
                break;
            }
            case ItemType.Hero:
            {
                mHero = GameSystem.Heros[(HeroId)objId];
                if(mHero != null){
                	nameLabel.gameObject.SetActive(true);
                	// Heroes show their name rather than a count, and show the glow effect only
                	// when a dialog is enabled.
                	nameLabel.text = mHero.NameText;
                	if(hasDialog)
                	{
                		liuguangVFXObject.SetActive(true);
                	}
            	}
                break;
            }
            case ItemType.Soldier:
            {
                mSoldier = GameSystem.Soldiers[(SoldierId)objId];
                if(mSoldier != null){
                	nameLabel.gameObject.SetActive(true);
                	nameLabel.text = count.ToString();
            	}
                break;
            }
        }

    }
	#endregion
	#region MonoBehaviour功能函数	
	#endregion
	#region Public API
	public void ItemOnClick(){
		if (mItemData != null && mHasDialog) mItemData.ShowInfoDialog();
	}
	#endregion
	#region Private Fields
	private Hero mHero;
    private Resource mResource;
    private Soldier mSoldier;
    private Prop mProp;
    
    private BaseAdaptedItemData mItemData;
    private bool mHasDialog = false;
    #endregion
}
