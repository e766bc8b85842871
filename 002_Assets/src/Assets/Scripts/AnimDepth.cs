/*
 * Collects every child widget, inactive ones included, and each one's depth offset from the lowest
 * depth, on Awake or on first use. Setting RootDepth rewrites every depth as the root plus its
 * offset. AnimLayerCount reports the span of depths in use.
 */
using UnityEngine;

// Keeps the sprite layers of an animated actor together in depth: setting RootDepth puts the bottom layer there
// and the others just above it, in their own order.
public class AnimDepth : MonoBehaviour
{
    private UIWidget[] mLayers;
    private int[] mLayerOffsets;
    private int mLayerCount;
    private int mRootDepth;

    public int AnimLayerCount
    {
        get
        {
            CollectLayers();
            return mLayerCount;
        }
    }

    public int RootDepth
    {
        get { return mRootDepth; }
        set
        {
            CollectLayers();
            mRootDepth = value;
            for (int i = 0; i < mLayers.Length; i++)
            {
                mLayers[i].depth = mRootDepth + mLayerOffsets[i];
            }
        }
    }

    void Awake()
    {
        CollectLayers();
    }

    void CollectLayers()
    {
        // Widgets are collected only once, so widgets added later are never moved.
        if (mLayers != null)
        {
            return;
        }

        mLayers = GetComponentsInChildren<UIWidget>(true);
        mLayerOffsets = new int[mLayers.Length];
        mLayerCount = 0;
        // With no widgets the count stays 0, and setting RootDepth moves nothing.
        if (mLayers.Length == 0)
        {
            return;
        }

        int minDepth = int.MaxValue;
        int maxDepth = int.MinValue;
        for (int i = 0; i < mLayers.Length; i++)
        {
            minDepth = Mathf.Min(minDepth, mLayers[i].depth);
            maxDepth = Mathf.Max(maxDepth, mLayers[i].depth);
        }

        for (int i = 0; i < mLayers.Length; i++)
        {
            mLayerOffsets[i] = mLayers[i].depth - minDepth;
        }
        // This is the span of depths, not the widget count: depths 5, 5 and 8 give 4, with offsets
        // 0, 0 and 3.
        mLayerCount = maxDepth - minDepth + 1;
        mRootDepth = minDepth;
    }
}
