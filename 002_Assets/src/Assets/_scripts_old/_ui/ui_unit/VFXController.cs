/*
 * Init gathers ParticleSystem and Animation components from this object and its active children.
 * Play calls Init first, then starts each particle system found.
 */
using UnityEngine;

public class VFXController : MonoBehaviour
{
    private ParticleSystem[] mParticleArray;
    private Animation[] mAnimationArray;
    private bool mInited = false;

    public void Init()
    {
        if (!mInited)
        {
            mParticleArray = this.GetComponentsInChildren<ParticleSystem>();
            mAnimationArray = this.GetComponentsInChildren<Animation>();
        }
    }

    public void Play()
    {
        Init();
        if (mParticleArray != null)
        {
            for (int j=0;j<mParticleArray.Length;j++)
            {
                mParticleArray[j].Play();
            }
        }
    }
}
