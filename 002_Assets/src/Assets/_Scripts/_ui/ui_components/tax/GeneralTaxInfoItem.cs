/*
 * UpdateGeneralTaxInfoItem arms the count and Update advances it each frame with unscaled time.
 * OnDisable jumps to the final amount, so a hidden item never keeps a partial number.
 */
using UnityEngine;

// One total of the collected taxes (gold or diamond): the resource's icon and the amount, counted up from 0.
public class GeneralTaxInfoItem : MonoBehaviour
{
    public UISprite resourceSprite;
    public UILabel countLabel;

    private int mCount;
    private float mDuration;
    private float mElapsed;
    private bool mIsCounting;

    public void UpdateGeneralTaxInfoItem(ResourceId resourceId, int count, float duration)
    {
        resourceSprite.spriteName = GameSystem.Resources[resourceId].SpriteNameText;

        mCount = count;
        mDuration = duration;
        mElapsed = 0f;
        // There is no animation for a zero or negative duration or for a zero count; the final
        // number shows at once.
        mIsCounting = duration > 0f && count != 0;
        countLabel.text = (mIsCounting ? 0 : count).ToString();
    }

    void Update()
    {
        if (!mIsCounting)
        {
            return;
        }

        mElapsed += RealTime.deltaTime;
        if (mElapsed >= mDuration)
        {
            mIsCounting = false;
            countLabel.text = mCount.ToString();
        }
        else
        {
            // The label shows a linear share of the total: count 500, duration 2 s and 0.5 s
            // elapsed give 125.
            countLabel.text = Mathf.RoundToInt(mCount * mElapsed / mDuration).ToString();
        }
    }

    void OnDisable()
    {
        if (mIsCounting)
        {
            mIsCounting = false;
            countLabel.text = mCount.ToString();
        }
    }
}
