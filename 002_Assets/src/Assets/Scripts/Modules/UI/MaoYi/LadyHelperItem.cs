/*
 * Drives a shop helper's speech bubble: a random localised line fades in, stays for six seconds
 * and fades out. After a random 5 to 15 second pause, she speaks an idle line on her own. All
 * timing runs through UpdateFunc, a per-frame delegate that gains and loses RenewDelayTimer and
 * RenewDurationTimer as each starts and finishes. Setting IsSaying to false schedules the next
 * idle line, which happens on enable and when a fade-out finishes. The word lists are filled once
 * in Start from numbered localisation keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LadyHelperItem : MonoBehaviour {

    #region Public Instance

    public GameObject tip;
    public UILabel tipLabel;

    /// <summary>
    /// Empty action so Update can call it before any timer is attached.
    /// </summary>
    Action UpdateFunc = () => { };

    private List<string> girlRefreshWords = new List<string>();
    private List<string> girlBuyWords = new List<string>();
    private List<string> girlClickWords = new List<string>();
    private List<string> girlIdleWords = new List<string>();
    private List<string> girlRapWords = new List<string>();
    #endregion

    #region Private Instance

    private float timerForSayDuration = 0.0f;
    private bool isSaying = false;

    private float timerForTryToSayDelay = 0.0f;
    #endregion

    // Use this for initialization
    void Start () {
        // Every widget in the bubble starts fully transparent, so nothing shows until
        // BeginAnimation fades it in.
        UIWidget[] list = tip.transform.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < list.Length; i++)
        {
            list[i].alpha = 0;
        }

        InitWords();
    }

    void OnEnable()
    {
        // Goes through the property, so enabling starts the idle-line countdown.
        IsSaying = false;
    }

    void OnDisable()
    {
        // Sets the field directly, so disabling does not schedule another idle line.
        isSaying = false;
    }

    // Update is called once per frame
    void Update () {
        UpdateFunc();
    }

    public bool IsSaying
    {
        get { return isSaying; }
        set { 
            isSaying = value;
            if (!isSaying)
            {
                PrepareToSayActively();
            }
        }
    }

    public void Say(WordsType type)
    {
        // Marked as speaking first, so TryToSayActively will not start another line on top of this
        // one.
        IsSaying = true;

        BeginAnimation();
        List<string> words = null;
        switch (type)
        {
            case WordsType.buy:
                words = girlBuyWords;
                break;
            case WordsType.click:
                words = girlClickWords;
                break;
            case WordsType.idle:
                words = girlIdleWords;
                break;
            case WordsType.rap:
                words = girlRapWords;
                break;
            case WordsType.refresh:
                words = girlRefreshWords;
                break;
            default:
                break;
        }
        // An empty list, for example one whose keys are missing from localisation, logs a message
        // and returns before the text and duration timer are set.
        if (words == null || words.Count <= 0)
        {
            UnityEngine.Debug.Log("GirlHelper:>>>>>>>>>>> This girl has no words to Say");
            return;
        }
        int min = 0;
        int max = words.Count - 1;
        tipLabel.text = words[GOLib.Tool.RandomTool.IntRange(min, max)];

        // The line stays up for 6 seconds, counted with RealTime, before EndAnimation fades it
        // out.
        timerForSayDuration = 6.0f;
        UpdateFunc -= RenewDurationTimer;
        UpdateFunc += RenewDurationTimer;
    }

    private void TryToSayActively()
    {
        if (IsSaying)
        {
            return;
        }

        Say(WordsType.idle);
    }

    public void PrepareToSayActively()
    {
        if (IsSaying)
        {
            return;
        }

        // Waits a random whole number of seconds from IntRange(5, 15) before trying the next idle
        // line.
        timerForTryToSayDelay = Convert.ToSingle(GOLib.Tool.RandomTool.IntRange(5, 15));
        UpdateFunc += RenewDelayTimer;
    }

    private void RenewDelayTimer()
    {
        // Counts down each frame. Once the delay is used up, it tries an idle line and detaches
        // itself.
        if (timerForTryToSayDelay > 0.0f)
        {
            timerForTryToSayDelay -= RealTime.deltaTime;
        }
        else
        {
            TryToSayActively();
            UpdateFunc -= RenewDelayTimer;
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
            EndAnimation();
            UpdateFunc -= RenewDurationTimer;
        }
    }

    #region Animation

    private void BeginAnimation()
    {
        for(int i = 0; i < tip.transform.childCount; ++i)
        {
            TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.2f, 1);
        }

    }

    private void EndAnimation()
    {
        // Only the last child's tween gets the finish callback; every child fades over the same
        // 0.5 seconds, so that tween ends when the bubble does. If tip has no children, no
        // callback is set and IsSaying stays true.
        TweenAlpha tweenObj = null;
        for (int i = 0; i < tip.transform.childCount; ++i)
        {
            tweenObj = TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.5f, 0);
        }
        if (tweenObj != null)
        {
            EventDelegate.Add(tweenObj.onFinished, EndAnimationOnFinish, true);
        }
    }

    /// <summary>
    /// Clearing IsSaying here restarts the 5 to 15 second wait for the next idle line.
    /// </summary>
    private void EndAnimationOnFinish()
    {
        IsSaying = false;
    }
    #endregion

    #region Button CallBack 
    public void ButtonOnClick()
    {
        Say(WordsType.click);
    }
    #endregion

    #region Words

    public void InitWords()
    {
        InitCommonWords(girlRefreshWords, "exclusive_shop_lady_reset_");
        InitCommonWords(girlBuyWords, "exclusive_shop_lady_buy_");
        InitCommonWords(girlClickWords, "exclusive_shop_lady_click_");
        InitCommonWords(girlIdleWords, "exclusive_shop_lady_idle_");
    }

    void InitCommonWords(List<string> whichWords, string textKey)
    {
        // Tries keys made of textKey plus 1, 2, 3 and so on, stopping at the first missing key or
        // after 254. For example, if only the _idle_1 and _idle_2 keys exist, the idle list gets
        // two lines.
        int temp = 1;
        while (temp < 255)
        {
            string word;
            string tk = string.Format(textKey + "{0}", temp);
            if (LocalizationTool.HasKey(tk))
            {
                word = LocalizationTool.GetText(string.Format(textKey + "{0}", temp));
                whichWords.Add(word);
            }
            else
            {
                break;
            }
            temp++;
        }
    }

    #endregion
}
