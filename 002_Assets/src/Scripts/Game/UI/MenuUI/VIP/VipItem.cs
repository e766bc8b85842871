/*
 * Shows a VIP badge whose digit sprite is chosen from VipLevel each time it is set.
 */
using UnityEngine;

public class VipItem : MonoBehaviour {
    public UISprite digitSprite;
    public UISprite vipSprite;
    public UISprite wholeSprite;

    private int vipLevel;
    public int VipLevel {
        get {
            return vipLevel;
        }
        set {
            vipLevel = value;
            UpdateVipLevel();
        }
    }

    private void UpdateVipLevel() {
        digitSprite.gameObject.SetActive(false);
        vipSprite.gameObject.SetActive(false);
        wholeSprite.gameObject.SetActive(false);
        // All three sprites are hidden first, and only levels 0 to 15 bring the badge back. Level
        // 7 uses sprite "digit_7"; any other level leaves nothing visible.
        if (vipLevel >= 0 && vipLevel <= 15) {
            digitSprite.gameObject.SetActive(true);
            vipSprite.gameObject.SetActive(true);
            digitSprite.spriteName = string.Format("digit_{0}", vipLevel);
            digitSprite.MakePixelPerfect();
            vipSprite.MakePixelPerfect();
        }
    }
}
