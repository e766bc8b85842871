using UnityEngine;

[System.Serializable]
public class FlareOcclusion
{
    public bool occluded;
    /// <summary>
    /// Both scale fields start at 1 rather than the float default of 0.
    /// </summary>
    public float occlusionScale = 1;
    public float cullFader = 1;

    /// <summary>
    /// Defaults to Visible, the enum's first value.
    /// </summary>
    public CullingState _CullingState;
    public float CullTimer;

    public enum CullingState
    {
        Visible,
        CullCountDown,
        CanCull,
        Culled,
        NeverCull
    }
}
