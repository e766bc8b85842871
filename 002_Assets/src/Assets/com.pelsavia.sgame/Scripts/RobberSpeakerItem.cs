/*
 * Shows a speech bubble with a random localized idle line at random intervals. Update calls the
 * UpdateFunc delegate each frame, and the timer methods add and remove themselves from it.
 * Enabling sets IsSaying to false, which schedules a line after 15 to 25 seconds. When that delay
 * runs out, Say fades the bubble in for 13 seconds, then EndAnimation fades it out, and its finish
 * callback sets IsSaying to false again, which starts the next delay.
 */
using System.Collections.Generic;
using UnityEngine;
using GOLib.Tool;
using System;


public class RobberSpeakerItem : MonoBehaviour {

    public GameObject tip;
    public UILabel tipLabel;
    
    
    /// <summary>
    /// Starts as an empty lambda so it can be invoked while no timer is subscribed.
    /// </summary>
    private Action UpdateFunc = ()=>{};

    private float timerForSayDuration;
    private bool isSaying;
    
    public bool IsSaying
    {
        get 
        {
            return isSaying;
        }
        set
        {
            isSaying = value;
            
            // Setting false through the property restarts the delay cycle; OnDisable writes the
            // field directly, so disabling schedules nothing.
            if(isSaying == false)
            {
                PrepareToSayActively();
            }
        }
    }

    
    private List<string> robberIdleWords = new List<string>();

    private float timerForTryToSayDelay;

    void Start()
    {
        // Every widget under the bubble starts fully transparent, so nothing shows until the first
        // fade-in.
        UIWidget[] ws = tip.transform.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < ws.Length; i++) 
        {
            ws[i].alpha = 0;
        }
        InitWords();
    }

    void OnEnable()
    {
        tip.gameObject.SetActive(true);
        IsSaying = false;
    }

    void OnDisable()
    {
        isSaying = false;
        tip.gameObject.SetActive(false);
    }

    void Update () 
    {
        UpdateFunc();
    }

    public void Say()
    {
        IsSaying = true;
        BeginAnimation();

        
        List<string> currWords = robberIdleWords;
        if(currWords == null)
        {
            Debug.Log("RobberSpeakerItem : This Robber Has No Words To Say");
            return;
        }
        
        int minIndex = 0;
        int maxIndex = currWords.Count -1;
        int index = RandomTool.IntRange(minIndex, maxIndex);
        
        tipLabel.text = currWords[index];

        timerForSayDuration = 13;

        // Removing before adding keeps at most one RenewDurationTimer subscription, so a repeated
        // Say restarts the 13-second timer instead of running two.
        UpdateFunc -= RenewDurationTimer;
        UpdateFunc += RenewDurationTimer;
    }

    private void TryToSayActively()
    {
        if(IsSaying == false)
        {
            Say();
        }
    }

    public void PrepareToSayActively()
    {
        if(IsSaying == false)
        {

            timerForTryToSayDelay = Convert.ToSingle(RandomTool.IntRange(15, 25));
            
            UpdateFunc += RenewDelayTimer;
        }
    }
    
    private void RenewDelayTimer()
    {
        if (timerForTryToSayDelay > 0)
        {
            timerForTryToSayDelay -= RealTime.deltaTime;
        }
        else
        {
            // Say is skipped if a line is already showing, but the delay timer unsubscribes either
            // way.
            TryToSayActively();
            
            UpdateFunc -= RenewDelayTimer;   
        }
    }

    private void RenewDurationTimer()
    {
        if(timerForSayDuration > 0)
        {
            timerForSayDuration -= RealTime.deltaTime;
        }
        else
        {
            EndAnimation();

            UpdateFunc -= RenewDurationTimer;
        }
    }

    private void BeginAnimation ()
    {
        GameObject tipNode = tip;
        
        for (int i = 0 ; i < tipNode.transform.childCount; i++) 
        {
            TweenAlpha.Begin(tipNode.transform.GetChild(i).gameObject, 0.2f, 1);
        }
    }

    private void EndAnimation()
    {
        GameObject tipNode = tip;
        TweenAlpha tweenAlpha = null;
        for (int i = 0 ; i < tipNode.transform.childCount; i++) 
        {
           // All children fade over the same 0.5 seconds, so only the last tween gets the finish
           // callback, added as a one-shot.
           tweenAlpha = TweenAlpha.Begin(tipNode.transform.GetChild(i).gameObject, 0.5f, 0);
        }
        
        // If the bubble has no children, no tween exists, so IsSaying stays true and no further
        // line is scheduled.
        if(tweenAlpha != null)
        {
            EventDelegate.Add(tweenAlpha.onFinished, EndAnimationOnFinish, true);
        }
    }

    void EndAnimationOnFinish()
    {
        IsSaying = false;
    }
    
    public void InitWords()
    {
        InitCommonWords(robberIdleWords, "robber_idle_"); 
    }

    /// <summary>
    /// Reads textKey1, textKey2 and so on, up to 254, and stops at the first missing key. With
    /// robber_idle_1 to robber_idle_3 present and robber_idle_4 absent, three lines are added.
    /// </summary>
    private void InitCommonWords(List<string> whichWords, string textKey)
    {
        int keyID = 1;
        string wordKey;
        string wordString;
        do{
            wordKey = textKey + string.Format("{0}", keyID);
            if(LocalizationTool.HasKey(wordKey))
            {
                wordString = LocalizationTool.GetText(string.Format(textKey + "{0}", keyID));
                whichWords.Add(wordString);
            }
            else
            {
                break;
            }
            keyID++;
        }while(keyID < 255);
    }
}
