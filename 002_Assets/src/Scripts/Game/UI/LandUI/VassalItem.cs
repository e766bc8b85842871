/*
 * Shows one vassal row: head icon, name, level, a tax slider with a count/max label, and a robber
 * button. Assigning Vassal refreshes every part, resets the tax baseline and moves the
 * robber-killed subscription to the new vassal. CheckResourceValueAnimation counts tax increases
 * up with a one-second tween that redraws the label on each update. When a robber is killed the
 * button fades and scales out, and the tweenAlpha finish callback then hides it and redraws the
 * resources.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class VassalItem : MonoBehaviour {
    /// <summary>
    /// Player ids below this belong to NPCs, whose head icon is derived from the name instead of a
    /// stored id.
    /// </summary>
    private const int NPC_PLAYER_ID_THRESHOLD = 10000;

    public HeadIconForScaleItem headiconItem;
    public UILabel vassalNameLabel;
    public UILabel vassalLevelLabel;
    public UISprite resourceSprite;
    public UILabel resourceNameLabel;
    public UILabel rateLabel;
    public UILabel sumLabel;
    public UISlider resourceSlider;
    public UISprite sliderForegroundSprite;
    public UISprite sliderBackgroundSprite;
    public UISprite robberSprite;
    public GameObject robberButton;
    public UISprite backgroundFullSprite;
    public UISprite backgroundNormalSprite;
    public TweenAlpha tweenAlpha;
    public TweenScale tweenScale;
    public UIShake shake;
    public UISprite patternSprite;

    private Vassal vassal;
    private int lastTaxCount;
    /// <summary>
    /// Public because HOTween tweens it by name; it holds the displayed count, which lags
    /// CurrentTaxCount during a count-up.
    /// </summary>
    [HideInInspector]
    public int tweenCurrentTaxCount;
    private Tweener tweener;
    public Vassal Vassal {
        get {
            return vassal;
        }
        set {
            // Unsubscribing the previous vassal first means only the current vassal's robber event
            // reaches this row.
            if (vassal != null) {
                vassal.Event_Robber_Killed -= RobberKilledHandler;
            }
            vassal = value;
            // A null value only detaches; the labels keep showing the last vassal.
            if (vassal != null) {
                UpdateAll();
                lastTaxCount = Vassal.CurrentTaxCount;
                ClearTween();
                vassal.Event_Robber_Killed += RobberKilledHandler;
            }
        }
    }
    private void Start() {
        // Hooking onFinished here ties the end of the fade to hiding the button and refreshing
        // resources.
        EventDelegate.Add(tweenAlpha.onFinished, RobberKilledHandlerFinish);
    }
    private void UpdateHeadIcon() {
        if (Vassal.playerId < NPC_PLAYER_ID_THRESHOLD) {
            headiconItem.HeadIconId = HeadIconChoosingUI.TranslateNPCNameToHeadiconId(Vassal.playerName);
        }
        else {
            headiconItem.HeadIconId = Vassal.headIcon;
        }
    }
    private void UpdatePlayerInfo() {
        vassalNameLabel.text = Vassal.playerName;
        vassalLevelLabel.text = LocalizationTool.GetText("city_level_name_" + Vassal.currrentLevel.ToString());
    }
    public void UpdateResourceInfo() {
        resourceSprite.spriteName = GameSystem.Resources[Vassal.vassalResourceId].SpriteNameText;
        resourceSprite.MakePixelPerfect();
        resourceNameLabel.text = GameSystem.Resources[Vassal.vassalResourceId].NameText;
        tweenCurrentTaxCount = Vassal.CurrentTaxCount;
        UpdateResourceValue();
    }
    public void CheckResourceValueAnimation() {
        int tempResult = Vassal.CurrentTaxCount;
        // Only increases animate: with a last value of 100 and a current one of 160, the label
        // counts from 100 to 160 over one second. A drop or an unchanged value is shown at once.
        if (tempResult > lastTaxCount) {
            TweenParms tweenParms = new TweenParms();
            tweenCurrentTaxCount = lastTaxCount;
            tweenParms.Prop("tweenCurrentTaxCount", tempResult).Ease(EaseType.EaseOutSine);
            tweenParms.OnUpdate(UpdateResourceValue);
            ClearTween();
            tweener = HOTween.To(this, 1f, tweenParms);
        }
        else {
            tweenCurrentTaxCount = tempResult;
            UpdateResourceValue();
        }
        // The new value becomes the baseline for the next check.
        lastTaxCount = tempResult;
    }
    private void ClearTween() {
        if (tweener != null) {
            tweener.Kill();
            tweener = null;
        }
    }
    public void UpdateResourceValue() {
        // Both background sprites are reset to normal first, so only the full-slider branch below
        // shows the full background.
        sumLabel.text = string.Format("{0}/{1}", tweenCurrentTaxCount, Vassal.MaxResourceCount);
        backgroundFullSprite.gameObject.SetActive(false);
        backgroundNormalSprite.gameObject.SetActive(true);
        // Float division gives the slider fraction, so 250 of 500 is 0.5.
        resourceSlider.value = Convert.ToSingle(tweenCurrentTaxCount) / Vassal.MaxResourceCount;
        // More robbers than the threshold grey the slider whatever the amount. Otherwise the
        // slider is green below the maximum, and red with the full background at the maximum.
        if (Vassal.robberCount > Constant.TAX_AVAILABLE_ROBBER_THRESHOLD) {
            sliderForegroundSprite.color = VassalsUI.ForegroundGrey;
            sliderBackgroundSprite.color = VassalsUI.BackgroundBlack;
        }
        else {
            if (tweenCurrentTaxCount < Vassal.MaxResourceCount) {
                sliderForegroundSprite.color = VassalsUI.ForegroundGreen;
            }
            else {
                sliderForegroundSprite.color = VassalsUI.ForegroundRed;
                backgroundFullSprite.gameObject.SetActive(true);
                backgroundNormalSprite.gameObject.SetActive(false);
            }
            sliderBackgroundSprite.color = VassalsUI.BackgroundBrown;
        }
    }
    private void UpdateRobberInfo() {
        if (Vassal.robberCount > Constant.TAX_AVAILABLE_ROBBER_THRESHOLD) {
            robberButton.SetActive(true);
            shake.StartShake(false);
        }
        else {
            robberButton.SetActive(false);
            shake.StopShake();
        }
        // Resetting puts the fade and scale tweens back at their start, so the button shows at
        // full size again.
        tweenAlpha.ResetToBeginning();
        tweenScale.ResetToBeginning();
    }
    private void UpdateAll() {
        UpdateHeadIcon();
        UpdatePlayerInfo();
        UpdateResourceInfo();
        UpdateRobberInfo();
    }
    public void ItemOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        int tempPlayerId = Vassal.playerId;
        UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.subCity, tempPlayerId, PKType.FromRank, Vassal);
    }
    public void RobberOnClick() {
        // Visual feedback comes back through Event_Robber_Killed, which runs RobberKilledHandler.
        Vassal.KillVassalRobber();
    }
    private void RobberKilledHandler() {
        shake.StopShake();
        tweenAlpha.enabled = true;
        tweenScale.enabled = true;
        tweenAlpha.ResetToBeginning();
        tweenScale.ResetToBeginning();
        tweenScale.method = UITweener.Method.EaseOut;
        tweenAlpha.PlayForward();
        tweenScale.PlayForward();
    }
    private void RobberKilledHandlerFinish() {
        robberButton.SetActive(false);
        UpdateResourceInfo();
    }
}
