/*
 * Drives a shop helper's speech bubble. It loads localized lines for each category, fades the
 * tip's children in to show a random line, and fades them out after a timed interval. UpdateFunc
 * is a delegate that Update invokes every frame, and the timer methods add and remove themselves
 * from it. The idle cycle runs OnEnable, then RenewDelayTimer, then Say, then RenewDurationTimer,
 * then EndAnimation; the finished fade clears IsSaying, which schedules the next delay.
 */
using UnityEngine;
using System.Collections.Generic;
using GOLib.Tool;

public class GirlHelperItem : MonoBehaviour
{
    public GameObject tip;
    public UILabel tipLabel;
    /// <summary>
    /// Starts as an empty delegate so Update can invoke it before any timer has subscribed.
    /// </summary>
    System.Action UpdateFunc = delegate() { };
    List<string> girlRefreshWords = new List<string>();
    List<string> girlRefreshCountWords = new List<string>();

    List<string> girlBuyWords = new List<string>();
    List<string> girlClickWords = new List<string>();
    List<string> girlIdleWords = new List<string>();
    List<string> girlRapWords = new List<string>();

    /// <summary>
    /// Seconds left before the shown line fades out; Say sets it to 6.
    /// </summary>
    float timerForSayDuration = 0;
    bool isSaying = false;
    float timerForTryToSayDelay = 0;

    public bool IsSaying
    {
        get
        {
            return isSaying;
        }
        // Clearing the flag through this setter schedules the next idle line, so code that must
        // not reschedule writes the field directly, as OnDisable does.
        set
        {
            isSaying = value;
            if (!isSaying)
            {
                PrepareToSayActively();
            }
        }
    }

    void Start()
    {
		// Hides the bubble at startup by zeroing every widget under tip, so the first
		// BeginAnimation fades in from invisible.
		UIWidget[] widgets = tip.transform.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget i in widgets)
		{
			i.alpha = 0;
		}
        InitWords();
    }
	
	void OnEnable()
	{
		// Goes through the setter, so each enable starts a fresh wait of 5 to 15 seconds before an
		// idle line.
		IsSaying = false;
	}
	
	void OnDisable()
	{
		// Writes the field, not the property, so disabling does not schedule a new delay.
		isSaying = false;
	}
	
    void Update()
    {
        UpdateFunc();
    }

    public void Say(WordsType type)
    {

        IsSaying = true;
        BeginAnimation();
        List<string> wordsToUse = null;
        switch (type)
        {
            case WordsType.buy:
                wordsToUse = girlBuyWords;
                break;
            case WordsType.click:
                wordsToUse = girlClickWords;
                break;
            case WordsType.count:
                wordsToUse = girlRefreshCountWords;
                break;
            case WordsType.idle:
                wordsToUse = girlIdleWords;
                break;
            case WordsType.rap:
                wordsToUse = girlRapWords;
                break;
            case WordsType.refresh:
                wordsToUse = girlRefreshWords;
                break;
            default:
                break;
        }
        if (wordsToUse == null)
        {
            Debug.Log("GirlHelper:>>>>>>>>>>> This girl has no words to Say");
            return;
        }
        // An empty list leaves the label showing its previous text, while the bubble is still
        // faded in and timed.
        if (wordsToUse.Count>0)
        {
            int first = 0;
            int last = wordsToUse.Count - 1;
            tipLabel.text = wordsToUse[RandomTool.IntRange(first, last)];
        }
        timerForSayDuration = 6.0f;
        // Removing before adding keeps a single subscription, so a second Say during a shown line
        // only resets the 6 second timer and does not double the countdown speed.
        UpdateFunc -= RenewDurationTimer;
        UpdateFunc += RenewDurationTimer;
    }

    void TryToSayActively()
    {
        if (IsSaying == false)
        {
            Say(WordsType.idle);
        }
    }

    public void PrepareToSayActively()
    {
        if (IsSaying == false)
        {
            timerForTryToSayDelay = System.Convert.ToSingle(RandomTool.IntRange(5, 15));
            UpdateFunc += RenewDelayTimer;
        }
    }

    void RenewDelayTimer()
    {
        if (timerForTryToSayDelay > 0.0f)
        {
            timerForTryToSayDelay = timerForTryToSayDelay - RealTime.deltaTime;
            return;
        }
        // When the wait ends, an idle line is said only if nothing else started speaking in the
        // meantime; the timer then unsubscribes itself.
        TryToSayActively();
        UpdateFunc -= RenewDelayTimer;
    }

    void RenewDurationTimer()
    {
        if (timerForSayDuration > 0.0f)
        {
            timerForSayDuration = timerForSayDuration - RealTime.deltaTime;
            return;
        }
        EndAnimation();
        UpdateFunc -= RenewDurationTimer;
    }

    void BeginAnimation()
    {
        for (int i = 0; i < tip.transform.childCount; i++)
        {
            TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.2f, 1);
        }
    }

    void EndAnimation()
    {
        TweenAlpha action = null;
        for (int i = 0; i < tip.transform.childCount; i++)
        {
            action = TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.5f, 0);
        }
        // Only the last child's tween gets the one-shot finish callback, and every fade lasts 0.5
        // seconds; if tip has no children, no callback is added and IsSaying stays true.
        if (action != null)
        {
            EventDelegate.Add(action.onFinished, EndAnimationOnFinish, true);
        }
    }

    void EndAnimationOnFinish()
    {
        IsSaying = false;
    }

    /// <summary>
    /// 点击触发
    /// </summary>
    public void ButtonOnClock()
    {
        Say(WordsType.click);
    }

    public void InitWords()
    {
        // Refresh
        InitCommonWords(girlRefreshWords, "shop_girl_refresh_");
        // Refresh - Count
        InitCommonWords(girlRefreshCountWords, "shop_girl_refresh_count_");
        // Buy
        InitCommonWords(girlBuyWords, "shop_girl_buy_");
        // click
        InitCommonWords(girlClickWords, "shop_girl_click_");
        // Idle
        InitCommonWords(girlIdleWords, "shop_girl_idle_");
    }

    void InitCommonWords(List<string> whichWords, string textKey)
    {
        // Tries keys textKey1, textKey2 and so on, e.g. shop_girl_buy_1 then shop_girl_buy_2,
        // stopping at the first missing key or after 254, so a gap in the numbering hides every
        // later line; entries are appended and never cleared.
        int testIndex = 1;
        while (testIndex < 255)
        {
            string temp = string.Format(textKey + "{0}", testIndex);
            if (LocalizationTool.HasKey(temp))
            {
                string value = LocalizationTool.GetText(string.Format(textKey + "{0}", testIndex));
                whichWords.Add(value);
            }
            else
            {
                break;
            }
            testIndex += 1;
        }
    }
}
