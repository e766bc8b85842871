/*
 * Displays one VIP level's privileges and gift. Init loads the level's data and gift and
 * subscribes UpdateButton to the gift being gained and to the player's VIP level changing. It then
 * fills in the title, text, reward slots and claim button. Clicking the button asks the VIP UI to
 * grant the gift for this level.
 */
using UnityEngine;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

public class VipInfoItem : MonoBehaviour {
    public UILabel titleLabel;
    public UILabel infoLabel;
    public List<MailAttachmentItem> rewardList;
    public List<UISprite> rewardSlotSpritelist;
    public UISprite hasGotSprite;
    public UISprite buttonNormalSprite;
    public UISprite buttonDisableSprite;
    public UILabel buttonNormalLabel;
    public UILabel buttonDisableLabel;
    public UIScrollView textScrollView;

    private VipData vipData;
    private int id;

    private VipGift vipGift;

    /// <summary>
    /// ID and VipLevel both return values set by Init, so they are only meaningful after Init has
    /// run.
    /// </summary>
    public int ID {
        get {
            return id;
        }
    }
    public int VipLevel {
        get {
            return vipData.VIP;
        }
    }

    public void Init(int vipLevel) {
        vipData = DataManager.GetVipData(vipLevel);
        vipGift = Player.VipGiftDict[vipLevel];
        vipGift.Event_Gained += UpdateButton;
        Player.Instance.Event_VipLevelChanged += UpdateButton;
        id = vipData.ID;
        UpdateAll();
    }

    void Start() {
        textScrollView.ResetPosition();
    }

    private void UpdateAll() {
        UpdateContentText();
        UpdateRewards();
        UpdateButton();
    }
    private void UpdateContentText() {
        if (vipData == null) {
            return;
        }
        titleLabel.text = string.Format("VIP{0}特权", vipData.VIP);
        // Lines come from consecutive keys vip{level}_1, vip{level}_2 and so on until a key is
        // missing. With two keys at level 3, the text is a newline, the first line, a newline, the
        // second line and a final newline.
        string tempContentText = "\n";
        int tempContentTextLine = 1;
        string tempKey = string.Format("vip{0}_{1}", vipData.VIP, tempContentTextLine);
        while (LocalizationTool.HasKey(tempKey)) {
            tempContentText += LocalizationTool.GetText(tempKey);
            tempContentText += "\n";
            tempContentTextLine++;
            tempKey = string.Format("vip{0}_{1}", vipData.VIP, tempContentTextLine);
        }
        infoLabel.text = tempContentText;
    }
    private void UpdateRewards() {
        // Without gift data, every reward slot and its background are hidden.
        if (vipGift.GiftData == null) {
            for (int i = 0; i < rewardList.Count; i++) {
                rewardList[i].gameObject.SetActive(false);
                rewardSlotSpritelist[i].gameObject.SetActive(false);
            }
            return;
        }
        // When there are more rewards than slots, the slots keep whatever they showed before.
        if (vipGift.GiftData.RewardList.Count <= rewardList.Count) {
            int count = vipGift.GiftData.RewardList.Count;
            int i = 0;
            for (; i < count; i++) {
                rewardList[i].gameObject.SetActive(true);
                // Each entry's d1 is cast to ItemType, and the two d2 fields are passed as the
                // first and third arguments.
                rewardList[i].Reset(vipGift.GiftData.RewardList[i].d2.d1, (ItemType)vipGift.GiftData.RewardList[i].d1, vipGift.GiftData.RewardList[i].d2.d2, true);
                rewardSlotSpritelist[i].gameObject.SetActive(true);
            }
            for (; i < rewardList.Count; i++) {
                rewardList[i].gameObject.SetActive(false);
                rewardSlotSpritelist[i].gameObject.SetActive(false);
            }
        }
    }
    private void UpdateButton() {
        // There are three states. An unclaimed gift with the VIP level reached shows the active
        // button, an unclaimed gift below the level shows the disabled one, and a claimed gift
        // hides both. The claimed marker follows Gained.
        if (vipGift.Gained == false) {
            if (Player.Vip >= vipData.VIP) {
                buttonNormalSprite.gameObject.SetActive(true);
                buttonNormalLabel.gameObject.SetActive(true);
                buttonDisableSprite.gameObject.SetActive(false);
                buttonDisableLabel.gameObject.SetActive(false);
            }
            else {
                buttonNormalSprite.gameObject.SetActive(false);
                buttonNormalLabel.gameObject.SetActive(false);
                buttonDisableSprite.gameObject.SetActive(true);
                buttonDisableLabel.gameObject.SetActive(true);
            }
        }
        else {
            buttonNormalSprite.gameObject.SetActive(false);
            buttonNormalLabel.gameObject.SetActive(false);
            buttonDisableSprite.gameObject.SetActive(false);
            buttonDisableLabel.gameObject.SetActive(false);
        }
        hasGotSprite.gameObject.SetActive(vipGift.Gained);
    }

    /// <summary>
    /// Points the child particle and render-queue helpers at the panel that currently contains this
    /// item.
    /// </summary>
    private void UpdateLiuGuangFX() {
        var particleSpace = GetComponentsInChildren<ParticleToParentSpace>();
        for (int i = 0; i < particleSpace.Length; i++) {
            particleSpace[i].RefreshParentPanel();
        }
        var setQueue = GetComponentsInChildren<NGUISetRenderQueue>();
        for (int i = 0; i < setQueue.Length; i++) {
            setQueue[i].RelativePanel = GetComponentInParent<UIPanel>();
        }
    }

    public void ButtonRewardOnlick() {
        // Levels without gift data send no request.
        if (vipGift.GiftData != null)
            UISystem.Instance.vipUI.GainVipGift(vipData.VIP);
    }
}
