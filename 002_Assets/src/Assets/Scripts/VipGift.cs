/*
 * Holds the gift tied to one VIP level, looked up once at construction, along with a gained flag
 * whose setter notifies listeners.
 */
using SLGSanGuo.DataClass;
using SimpleJson;

public class VipGift {

    public System.Action Event_Gained;
    GiftData giftData;
    int vipLevel;
    bool gained;
    
    public VipGift(int vipLevel)
    {
        this.vipLevel = vipLevel;

        // A level outside the VIP table leaves giftData null, so GiftData returns null for it.
        if (vipLevel >= 0 && vipLevel < DataManager.GetVipDatas().list.Count)
        {
            giftData = DataManager.GetGiftData(DataManager.GetVipData(vipLevel).GiftID);
        }
        else
        {
            UnityEngine.Debug.LogWarning("VipGift : invalid vipLevel");
        }
        
    }

    public GiftData GiftData { get { return giftData; } }

    public int VipLevel { get { return vipLevel; } }


    public bool Gained
    {
        get { return gained; }

        // Raises Event_Gained on every assignment, even when the value does not change.
        set
        {
            gained = value;


            if (Event_Gained != null)
            {
                Event_Gained();
            }
        }
    }
}
