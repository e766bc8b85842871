/*
 * Makes an eye blink by toggling the alpha of an eyeSprite. At alpha 0 the eye is open, and it
 * stays that way for a random whole number of seconds. At alpha 1 the eye is closed, and it stays
 * that way for closeTime. The first closing lasts twice as long. Update adds RealTime.deltaTime to
 * a timer. Each time the timer passes nextAnimationTime, the state flips, a new duration is chosen
 * and the timer restarts from zero.
 */
using UnityEngine;

public class EyeAnimation : MonoBehaviour {

    /// <summary>
    /// 眼睛的精灵图
    /// </summary>
    public UISprite eyeSprite;

    /// <summary>
    /// 眯眼的时间,第一次眯眼会花closeTime*2的时间
    /// </summary>
    public float closeTime = 0.15f;

    /// <summary>
    /// 游戏初始化结束多久以后第一个眨眼动作
    /// </summary>
    public float firstEyeAnimationTime = 2.0f;

    /// <summary>
    /// 眨两次眼睛的最小间隔时间
    /// </summary>
    public int nextMinAnimationTime = 2;

    /// <summary>
    /// 眨两次眼睛的最大间隔时间
    /// </summary>
    public int nextMaxAnimationTime = 6;

    /// <summary>
    /// 计时器
    /// </summary>
    private float timer = 0.0f;
    /// <summary>
    /// Seconds the current open or closed state lasts; it starts as firstEyeAnimationTime.
    /// </summary>
    private float nextAnimationTime;
    /// <summary>
    /// True while the closed sprite is visible (alpha 1).
    /// </summary>
    private bool isClosed = false;

    //是不是第一次眯眼
    //第一次眯眼动画会比较长
    private bool isFirstClose = true;

    void Start()
    {
        nextAnimationTime = firstEyeAnimationTime;
        eyeSprite.alpha = 0.0f;
    }

	void Update ()
    {
        timer += RealTime.deltaTime;
        if (timer > nextAnimationTime)
        {
            if (isClosed)
            {
                // Integer Random.Range excludes its maximum, so the defaults 2 and 6 give an open
                // time of 2, 3, 4 or 5 seconds.
                nextAnimationTime = System.Convert.ToSingle(Random.Range(nextMinAnimationTime, nextMaxAnimationTime));
                isClosed = false;
                eyeSprite.alpha = 0.0f;
            }
            else
            {
                if (isFirstClose)
                {
                    // With the default closeTime of 0.15, the first blink keeps the eye closed for
                    // 0.3 seconds.
                    nextAnimationTime = closeTime * 2.0f;
                }
                else
                {
                    nextAnimationTime = closeTime;
                }
                isFirstClose = false;
                isClosed = true;
                eyeSprite.alpha = 1.0f;
            }
            timer = 0.0f;
        }
	}
}
