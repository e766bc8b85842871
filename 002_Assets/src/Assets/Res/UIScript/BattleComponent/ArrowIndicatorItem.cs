/*
 * Fades a left and a right arrow in and out with NGUI TweenAlpha tweens. Each arrow keeps its own
 * state (hidding, showing or loop), so repeated calls don't restart a tween that is already
 * heading the same way. UpdateArrow is the entry point and runs Init first, so it works even if
 * called before Start. Showing fades an arrow up to full alpha in 0.23 s. If enableLoopAlpha is
 * set, a one-shot finish callback then switches the arrow to a 1 s PingPong toward 0.5 alpha.
 * Hiding fades the arrow to 0 and drops any pending callback.
 */
using UnityEngine;


public class ArrowIndicatorItem : MonoBehaviour
{
    public TweenAlpha arrowLeftSprite;
    public TweenAlpha arrowRightSprite;

    public bool enableLoopAlpha = true;

    /// <summary>
    /// Guards Init so the reset to zero alpha happens once, whichever of Start or UpdateArrow runs
    /// first.
    /// </summary>
    private bool isInited;
    private ArrowState arrowLeftState = ArrowState.hidding;
    private ArrowState arrowRightState = ArrowState.hidding;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        if (!isInited)
        {
            arrowLeftSprite.value = 0;
            arrowRightSprite.value = 0;
            arrowRightSprite.GetComponent<UISprite>().alpha = 0;
            arrowLeftSprite.GetComponent<UISprite>().alpha = 0;
            arrowLeftState = ArrowState.hidding;
            arrowRightState = ArrowState.hidding;
            isInited = true;
        }
    }

    public void UpdateArrow(bool showLeft, bool showRight)
    {
        Init();
        if (showLeft)
        {
            ShowArrowLeft();
        }
        else
        {
            HideArrowLeft();
        }
        if (showRight)
        {
            ShowArrowRight();
        }
        else
        {
            HideArrowRight();
        }
    }

    private void HideArrowLeft()
    {
        // Returns early only when already hidden, so an arrow that is showing or looping fades out
        // alike.
        if (arrowLeftState == ArrowState.hidding)
            return;
        arrowLeftSprite.enabled = false;
        arrowLeftSprite.to = 0f;
        arrowLeftSprite.duration = 0.23f;
        arrowLeftSprite.style = UITweener.Style.Once;
        // Removes a pending LoopArrowLeft; without this, a fade-out that finishes could switch the
        // arrow into its pulsing loop and set its state to loop.
        arrowLeftSprite.onFinished.Clear();
        arrowLeftSprite.enabled = true;
        arrowLeftSprite.PlayForward();

        arrowLeftState = ArrowState.hidding;
    }

    private void HideArrowRight()
    {
        if (arrowRightState == ArrowState.hidding)
            return;
        arrowRightSprite.enabled = false;
        arrowRightSprite.to = 0f;
        arrowRightSprite.duration = 0.23f;
        arrowRightSprite.style = UITweener.Style.Once;
        // Same reason as on the left: a pending LoopArrowRight would otherwise run when the
        // fade-out ends.
        arrowRightSprite.onFinished.Clear();
        arrowRightSprite.enabled = true;
        arrowRightSprite.PlayForward();


        arrowRightState = ArrowState.hidding;
    }

    private void ShowArrowLeft()
    {
        // Acts only from hidding; an arrow that is already showing or looping is left alone.
        if (arrowLeftState != ArrowState.hidding)
            return;
        arrowLeftSprite.enabled = false;
        arrowLeftSprite.to = 1f;
        arrowLeftSprite.duration = 0.23f;
        arrowLeftSprite.style = UITweener.Style.Once;
        if (enableLoopAlpha)
        {
            // The last argument registers the callback as one-shot, so the loop starts once per
            // fade-in.
            EventDelegate.Add(arrowLeftSprite.onFinished, LoopArrowLeft, true);
        }
        arrowLeftSprite.enabled = true;
        arrowLeftSprite.PlayForward();
        arrowLeftState = ArrowState.showing;
    }

    private void ShowArrowRight()
    {
        if (arrowRightState != ArrowState.hidding)
            return;
        arrowRightSprite.enabled = false;
        arrowRightSprite.to = 1f;
        arrowRightSprite.duration = 0.23f;
        arrowRightSprite.style = UITweener.Style.Once;
        if (enableLoopAlpha)
        {
            EventDelegate.Add(arrowRightSprite.onFinished, LoopArrowRight, true);
        }
        arrowRightSprite.enabled = true;
        arrowRightSprite.PlayForward();
        arrowRightState = ArrowState.showing;
    }

    /// <summary>
    /// Runs when the fade-in finishes; the loop check stops a second call from reconfiguring a
    /// tween that is already pulsing.
    /// </summary>
    private void LoopArrowLeft()
    {
        if (arrowLeftState == ArrowState.loop)
            return;
        TweenAlpha tween = arrowLeftSprite;
        tween.to = 0.5f;
        tween.duration = 1f;
        tween.style = UITweener.Style.PingPong;
        tween.onFinished.Clear();

        tween.enabled = true;
        tween.PlayForward();
        arrowLeftState = ArrowState.loop;
    }

    private void LoopArrowRight()
    {
        if (arrowRightState == ArrowState.loop)
            return;

        TweenAlpha tween = arrowRightSprite;
        tween.to = 0.5f;
        tween.duration = 1f;
        tween.style = UITweener.Style.PingPong;
        tween.onFinished.Clear();

        tween.enabled = true;
        tween.PlayForward();
        arrowRightState = ArrowState.loop;
    }

}
