/*
 * Displays a resource icon and a rate label; each property setter redraws its part immediately.
 */
using UnityEngine;
using System;

public class VassalResourceRateItem : MonoBehaviour {
    public UISprite resourceSprite;
    public UILabel rateLabel;

    private Resource vassalResource;
    private Int32 rate;
    public Resource VassalResource {
        get {
            return vassalResource;
        }
        set {
            vassalResource = value;
            UpdateResourceSprite();
        }
    }
    public Int32 Rate {
        get {
            return rate;
        }
        set {
            rate = value;
            UpdateRate();
        }
    }
    private void UpdateResourceSprite() {
        // The sprite is resized to its native pixel size after the name changes, so icons of
        // different sizes display correctly.
        resourceSprite.spriteName = VassalResource.SpriteNameText;
        resourceSprite.MakePixelPerfect();
    }
    private void UpdateRate() {
        // A rate of 25 shows as "+25".
        rateLabel.text = "+" + Rate.ToString();
    }
}
