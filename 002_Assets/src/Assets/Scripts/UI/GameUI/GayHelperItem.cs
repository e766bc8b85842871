/*
 * Update calls a multicast delegate, and the two timers are added to it and taken off it as
 * needed. When speech ends, IsSaying turns false and PrepareToSayActively arms an idle delay of 5
 * to 15 seconds. When that runs out, he says an idle line. Say shows the bubble and arms a
 * 6-second duration timer; when that expires, the bubble fades out and its finish callback sets
 * IsSaying false, which starts the cycle again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// The secret shop's keeper: says a line when the shop is refreshed, something is bought or he is clicked,
// and now and then by himself while idle.
public class GayHelperItem : MonoBehaviour
{
    public GameObject tip;
    public UILabel tipLabel;

    /// <summary>
    /// Starts as an empty lambda, so Update needs no null check. Each timer is removed with -=
    /// before += so it is subscribed at most once.
    /// </summary>
    Action UpdateFunc = () => { };

    private List<string> refreshWords = new List<string>();
    private List<string> buyWords = new List<string>();
    private List<string> clickWords = new List<string>();
    private List<string> idleWords = new List<string>();

    private float timerForSayDuration = 0.0f;
    private bool isSaying = false;
    private float timerForTryToSayDelay = 0.0f;

    void Start()
    {
        // The bubble starts fully transparent; BeginAnimation fades it in. Children that are
        // inactive now are not included.
        UIWidget[] list = tip.transform.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < list.Length; i++)
        {
            list[i].alpha = 0;
        }

        InitWords();
    }

    void OnEnable()
    {
        // Going through the property, not the field, arms the idle countdown each time the object
        // is enabled.
        IsSaying = false;
    }

    void OnDisable()
    {
        // The field is set directly, so no countdown is armed; timers already subscribed just stop
        // ticking, since Update does not run while the object is disabled.
        isSaying = false;
    }

    void Update()
    {
        UpdateFunc();
    }

    public bool IsSaying
    {
        get { return isSaying; }
        set
        {
            isSaying = value;
            if (!isSaying)
            {
                PrepareToSayActively();
            }
        }
    }

    public void Say(WordsType type)
    {
        // The setter does nothing more for true, but while this is set PrepareToSayActively and
        // TryToSayActively do nothing.
        IsSaying = true;

        BeginAnimation();
        List<string> words = null;
        switch (type)
        {
            case WordsType.buy:
                words = buyWords;
                break;
            case WordsType.click:
                words = clickWords;
                break;
            case WordsType.idle:
                words = idleWords;
                break;
            case WordsType.refresh:
                words = refreshWords;
                break;
        }

        // With an empty word list the label keeps its previous text.
        if (words != null && words.Count > 0)
        {
            tipLabel.text = words[GOLib.Tool.RandomTool.IntRange(0, words.Count - 1)];
        }

        // A new line while he is already speaking restarts the 6 seconds instead of adding a
        // second timer.
        timerForSayDuration = 6.0f;
        UpdateFunc -= RenewDurationTimer;
        UpdateFunc += RenewDurationTimer;
    }

    private void TryToSayActively()
    {
        if (!IsSaying)
        {
            Say(WordsType.idle);
        }
    }

    private void PrepareToSayActively()
    {
        if (IsSaying)
        {
            return;
        }

        timerForTryToSayDelay = Convert.ToSingle(GOLib.Tool.RandomTool.IntRange(5, 15));
        UpdateFunc -= RenewDelayTimer;
        UpdateFunc += RenewDelayTimer;
    }

    private void RenewDelayTimer()
    {
        if (timerForTryToSayDelay > 0.0f)
        {
            // NGUI's RealTime keeps counting when Time.timeScale is 0.
            timerForTryToSayDelay -= RealTime.deltaTime;
        }
        else
        {
            UpdateFunc -= RenewDelayTimer;
            // A click during the delay does not cancel this timer, so TryToSayActively checks
            // IsSaying again and stays quiet if he is already speaking.
            TryToSayActively();
        }
    }

    private void RenewDurationTimer()
    {
        if (timerForSayDuration > 0.0f)
        {
            timerForSayDuration -= RealTime.deltaTime;
        }
        else
        {
            UpdateFunc -= RenewDurationTimer;
            EndAnimation();
        }
    }

    private void BeginAnimation()
    {
        for (int i = 0; i < tip.transform.childCount; ++i)
        {
            TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.2f, 1);
        }
    }

    private void EndAnimation()
    {
        TweenAlpha tweenObj = null;
        for (int i = 0; i < tip.transform.childCount; ++i)
        {
            // Only the last child's tween gets the finish handler; all children fade over the same
            // 0.5 s, so they end together.
            tweenObj = TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.5f, 0);
        }

        if (tweenObj != null)
        {
            // The handler is added as one-shot, so repeated fades do not pile up handlers.
            EventDelegate.Add(tweenObj.onFinished, EndAnimationOnFinish, true);
        }
        else
        {
            // With no children there is nothing to fade, so the speech ends at once.
            EndAnimationOnFinish();
        }
    }

    private void EndAnimationOnFinish()
    {
        IsSaying = false;
    }

    public void ButtonOnClick()
    {
        Say(WordsType.click);
    }

    private void InitWords()
    {
        InitCommonWords(refreshWords, "secret_shop_helper_refresh_");
        InitCommonWords(buyWords, "secret_shop_helper_buy_");
        InitCommonWords(clickWords, "secret_shop_helper_click_");
        InitCommonWords(idleWords, "secret_shop_helper_idle_");
    }

    private void InitCommonWords(List<string> whichWords, string textKey)
    {
        // Keys are numbered from 1 and read until the first missing number, up to 254. For
        // example, with _1 and _2 present and _3 missing, two lines are kept.
        for (int index = 1; index < 255; index++)
        {
            string key = textKey + index;
            if (!LocalizationTool.HasKey(key))
            {
                break;
            }
            whichWords.Add(LocalizationTool.GetText(key));
        }
    }
}
