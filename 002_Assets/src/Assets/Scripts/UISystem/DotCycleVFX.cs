/*
 * Update adds RealTime.deltaTime and, each interval, steps the dot count, going back from
 * maxDotCount to 0. With 0.5 s and 3 dots the label goes through its four states every 2 seconds.
 * Setting OriginalText or enabling the object starts again with no dots.
 */
using UnityEngine;

// Shows the label's text followed by one, two, three dots, then none again, in turn.
public class DotCycleVFX : MonoBehaviour
{
    public float interval = 0.5f;
    public int maxDotCount = 3;

    private UILabel mLabel;
    private string mOriginalText = string.Empty;
    private int mDotCount;
    private float mTimer;

    public string OriginalText
    {
        get { return mOriginalText; }
        set
        {
            mOriginalText = value ?? string.Empty;
            mDotCount = 0;
            mTimer = 0;
            RefreshText();
        }
    }

    void Awake()
    {
        mLabel = GetComponent<UILabel>();
    }

    void OnEnable()
    {
        mDotCount = 0;
        mTimer = 0;
        RefreshText();
    }

    void Update()
    {
        mTimer += RealTime.deltaTime;
        if (mTimer >= interval)
        {
            // Subtracting the interval instead of zeroing the timer keeps the leftover time, so
            // long frames do not make the dots drift.
            mTimer -= interval;
            mDotCount = mDotCount >= maxDotCount ? 0 : mDotCount + 1;
            RefreshText();
        }
    }

    void RefreshText()
    {
        if (mLabel == null)
        {
            // The label is looked up again here in case the OriginalText setter runs before Awake.
            mLabel = GetComponent<UILabel>();
        }

        if (mLabel != null)
        {
            mLabel.text = mOriginalText + new string('.', mDotCount);
        }
    }
}
