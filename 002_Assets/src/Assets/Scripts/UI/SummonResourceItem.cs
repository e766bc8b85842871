/*
 * Plays one card of a summon result. Reset loads the reward into a hidden card,
 * DoAppearingAnimation pops the card back out, DoOpeningAniamtion fades the back away to reveal
 * the item, and DoDisappearingAnimation fades the revealed item out. The portal UI is notified
 * after these steps to update its open-all, confirm and summon-lock states. Fades run through
 * OuterAlpha and InnerAlpha, which HOTween drives by property name and which scale each widget's
 * alpha as captured on the first Reset.
 */
using GOLib;
using GOLib.Tool;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using SimpleJson;
using SLGSanGuo.DataClass;
using System.Collections;
using UnityEngine;

public class SummonResourceItem : MonoBehaviour
{
    public UILabel nameLabel;
    public Transform iconRoot;
    public HeroChessmanItem heroChessmanItem;
    public GameObject innerContent;
    public GameObject outerContent;
    public GameObject content;
    public ParticleSystem cardAppearingFX;
    public ParticleSystem itemAppearingFX1;
    public ParticleSystem itemDisappearingFX;
    public ParticleSystem itemAppearingFX2;
    public ParticleSystem itemPrizeA;
    public ParticleSystem itemPrizeS;
    public Animator cardAppearingAnimator;
    public GameObject heroBottomObject;
    public TweenAlpha cardLightTween;

    private BaseAdaptedItemData mItemData;
    private JsonObject mRewardData;
    private bool mIsOpen = false;

    public bool IsResultShowed
    {
        get
        {
            // True from the end of opening until the disappearing fade hides content.
            return content.activeSelf && innerContent.activeSelf;
        }
    }
    public bool IsOpen
    {
        get
        {
            return mIsOpen;
        }
    }
    public JsonObject Reward
    {
        get
        {
            // Holds the reward in the one-element-array layout built in Reset.
            return mRewardData;
        }
    }

    private bool mAppearingAnimationFinished = false;
    public bool AppearingAnimationFinished
    {
        get
        {
            return mAppearingAnimationFinished;
        }
    }

    #region widget alpha factor for easy access
    private bool mInited = false;
    private UIWidget[] outerWidgetArray;
    /// <summary>
    /// Parallel to outerWidgetArray: each widget's alpha as captured on the first Reset.
    /// </summary>
    private float[] outerWidgetOriginAlphaArray;
    private UIWidget[] innerWidgetArray;
    private float[] innerWidgetOriginAlphaArray;

    private float outerAlphaFactor = 1;
    public float OuterAlpha
    {
        get
        {
            return outerAlphaFactor;
        }
        set
        {
            // Each widget gets the factor times its captured alpha; for example, factor 0.5 on a
            // widget captured at 0.8 gives 0.4. Before the first Reset, only the factor is stored.
            outerAlphaFactor = value;
            if (outerWidgetArray != null)
            {
                for (int i = 0; i < outerWidgetArray.Length; i++)
                {
                    outerWidgetArray[i].alpha = outerAlphaFactor * outerWidgetOriginAlphaArray[i];
                }
            }
        }
    }
    private float innerAlphaFactor = 1;
    public float InnerAlpha
    {
        get
        {
            return innerAlphaFactor;
        }
        set
        {
            innerAlphaFactor = value;
            if (innerWidgetArray != null)
            {
                for (int i = 0; i < innerWidgetArray.Length; i++)
                {
                    innerWidgetArray[i].alpha = innerAlphaFactor * innerWidgetOriginAlphaArray[i];
                }
            }
        }
    }

    private Tweener mOuterScaleTweener;
    private Tweener mOuterAlphaTweener;

    private Tweener mInnerAlphaTweener;
    #endregion

    #region function
    public void Reset(ItemType type, int id, int count)
    {
        // Type, id and num are each wrapped in a one-element array, so a single reward has the
        // same shape as a list of rewards with one entry.
        JsonArray typeContainer = new JsonArray();
        typeContainer.Add(type);
        JsonArray idContainer = new JsonArray();
        idContainer.Add(id);
        JsonArray countContainer = new JsonArray();
        countContainer.Add(count);
        mRewardData = new JsonObject();
        mRewardData["type"] = typeContainer;
        mRewardData["id"] = idContainer;
        mRewardData["num"] = countContainer;

        mItemData = ItemHelper.CreateAdaptedItemData(id, type);

        if (type == ItemType.Hero)
        {
            iconRoot.gameObject.SetActive(false);
            heroChessmanItem.gameObject.SetActive(true);

            Hero tmpHero = null;
            // If the hero is not found, the chessman stays active but is not reset.
            if (GameSystem.Heros.TryGetValue((HeroId)mItemData.ItemId, out tmpHero))
            {
                heroChessmanItem.Reset(tmpHero);
            }
        }
        else
        {
            iconRoot.gameObject.SetActive(true);
            heroChessmanItem.gameObject.SetActive(false);

            ItemHelper.GetIconItem(mItemData, iconRoot, false, false);
        }

        outerContent.SetActive(false);
        innerContent.SetActive(false);
        mIsOpen = false;
        mAppearingAnimationFinished = false;
        // The label joins the name, "x" and the count; for example, "Sword" and 3 give "Swordx3".
        nameLabel.text = string.Format("{0}x{1}", mItemData.Name, count);

        if (!mInited)
        {
            // Passing true includes inactive children, which matters because outerContent and
            // innerContent were just deactivated above. The captured alphas are reused by every
            // later Reset.
            outerWidgetArray = outerContent.GetComponentsInChildren<UIWidget>(true);
            if (outerWidgetArray != null)
            {
                outerWidgetOriginAlphaArray = new float[outerWidgetArray.Length];
                for (int i = 0; i < outerWidgetArray.Length; ++i)
                {
                    outerWidgetOriginAlphaArray[i] = outerWidgetArray[i].alpha;
                }
            }

            innerWidgetArray = innerContent.GetComponentsInChildren<UIWidget>(true);
            if (innerWidgetArray != null)
            {
                innerWidgetOriginAlphaArray = new float[innerWidgetArray.Length];
                for (int i = 0; i < innerWidgetArray.Length; ++i)
                {
                    innerWidgetOriginAlphaArray[i] = innerWidgetArray[i].alpha;
                }
            }

            mInited = true;
        }
    }
    #endregion

    #region animation related
    public void DoAppearingAnimation()
    {
        DoAppearingAnimation(0f);
    }

    public void DoAppearingAnimation(float delay)
    {
        outerContent.SetActive(true);

        // Runs as a coroutine so the delay does not block the caller.
        CoroutineTool.DoCoroutine(AppearingAnimationDelay(delay));
    }

    IEnumerator AppearingAnimationDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        cardAppearingFX.Play();
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_card_appearing_2);

        // The finish step runs 0.5 seconds after the card effect starts.
        yield return new WaitForSeconds(0.5f);
        OnAppearingAnimationFinished();
    }

    void OnAppearingAnimationFinished()
    {
        content.SetActive(true);
        outerContent.SetActive(true);
        innerContent.SetActive(false);

        // Kills any running scale tween so two tweens never drive localScale at once.
        if (mOuterScaleTweener != null)
        {
            mOuterScaleTweener.Kill();
        }
        // Brings the widgets back to their captured alphas after an earlier opening faded them
        // out.
        OuterAlpha = 1f;
        // The card grows from 0.3 scale to full size over 0.4 seconds, with a slight overshoot.
        outerContent.transform.localScale = Vector3.one * 0.3f;

        TweenParms parms = new TweenParms();
        parms.Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack);
        mOuterScaleTweener = HOTween.To(outerContent.transform, 0.4f, parms);

        cardLightTween.ResetToBeginning();
        cardLightTween.PlayForward();

        // AppearingAnimationFinished is still false during UpdateOpenAllButton and is true by the
        // time UpdateSummonLock runs.
        UISystem.Instance.portralUI.UpdateOpenAllButton();
        mAppearingAnimationFinished = true;
        UISystem.Instance.portralUI.UpdateSummonLock();
    }

    public void DoOpeningAniamtion(float delay = 0f)
    {
        if (!mIsOpen)         //prevent to open twice when the player is clicking on openned card
        {
            CoroutineTool.DoCoroutine(OpeningAniamtionDelay(delay));
            // The flag is set when the coroutine starts, before its delay, so clicks during the
            // delay are ignored as well.
            mIsOpen = true;
        }
    }

    IEnumerator OpeningAniamtionDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        cardLightTween.enabled = false;
        bool isPrizeEffectPlayed = false;

        if (mItemData.ItemType == ItemType.Hero)
        {
            Hero tmpHero = null;
            if (GameSystem.Heros.TryGetValue((HeroId)mItemData.ItemId, out tmpHero))
            {
                // Quality 3 plays the A prize effect and quality 4 the S effect. Other heroes and
                // non-hero items get the plain appearing effect.
                if (tmpHero.HeroData.Quality == 3)
                {
                    itemPrizeA.Play();
                    isPrizeEffectPlayed = true;
                }
                else if (tmpHero.HeroData.Quality == 4)
                {
                    itemPrizeS.Play();
                    isPrizeEffectPlayed = true;
                }
            }
        }

        if (!isPrizeEffectPlayed)
        {
            itemAppearingFX1.Play();
        }

        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_card_appearing_2);

        // Timeline from this point: the tweens start at 0.2 seconds and end at 0.5, the second
        // effect plays at 0.4, and the finish runs at 0.6, after the fade is done.
        yield return new WaitForSeconds(0.2f);

        if (mOuterScaleTweener != null)
        {
            mOuterScaleTweener.Kill();
        }
        outerContent.transform.localScale = Vector3.one;

        TweenParms parms = new TweenParms();
        // The target equals the scale just set, so this tween leaves the scale unchanged for its
        // 0.3 seconds.
        parms.Prop("localScale", Vector3.one * 1).Ease(EaseType.Linear);
        parms.OnComplete(() =>
        {
        });
        mOuterScaleTweener = HOTween.To(outerContent.transform, 0.3f, parms);

        if (mOuterAlphaTweener != null)
        {
            mOuterAlphaTweener.Kill();
        }
        OuterAlpha = 1;
        parms = new TweenParms();
        // HOTween looks up "OuterAlpha" by name on this component, so renaming the property would
        // stop the fade.
        parms.Prop("OuterAlpha", 0f).Ease(EaseType.Linear);
        mOuterAlphaTweener = HOTween.To(this, 0.3f, parms);

        yield return new WaitForSeconds(0.2f);

        itemAppearingFX2.Play();

        yield return new WaitForSeconds(0.2f);
        OnOpeningAniamtionFinished();
    }

    void OnOpeningAniamtionFinished()
    {
        //reset outer content
        outerContent.SetActive(false);

        //reset color alpha value
        UIWidget[] widgetArray = outerContent.GetComponentsInChildren<UIWidget>(true);
        if (widgetArray != null)
        {
            for (int i = 0; i < widgetArray.Length; ++i)
            {
                // Sets each outer widget straight to 1 rather than going through OuterAlpha, so
                // outerAlphaFactor stays at 0 until the next appearing step sets it back to 1.
                widgetArray[i].alpha = 1f;
            }
        }

        //reset scale value
        outerContent.transform.localScale = Vector3.one;

        innerContent.SetActive(true);
        // Inner widgets start at their captured alphas, even after an earlier disappearing fade.
        InnerAlpha = 1f;

        UISystem.Instance.portralUI.UpdateOpenAllButton();
        UISystem.Instance.portralUI.UpdateConfirmButton();
    }

    public void DoDisappearingAnimation()
    {
        itemDisappearingFX.Play();

        if (mInnerAlphaTweener != null)
        {
            mInnerAlphaTweener.Kill();
        }
        TweenParms parms = new TweenParms();
        // The inner fade waits 0.2 seconds and takes 0.3. It then hides content, which also makes
        // IsResultShowed false.
        parms.Prop("InnerAlpha", 0f).Ease(EaseType.Linear).Delay(0.2f);
        parms.OnComplete(OnDisappearingAnimationFinished);
        mInnerAlphaTweener = HOTween.To(this, 0.3f, parms);
    }

    public void OnDisappearingAnimationFinished()
    {
        content.SetActive(false);
    }
    #endregion

    #region basic UI handle
    public void ItemOnClick()
    {
        // Clicking a card that is already open does nothing, because DoOpeningAniamtion checks
        // mIsOpen.
        DoOpeningAniamtion(0f);
    }
    #endregion
}
