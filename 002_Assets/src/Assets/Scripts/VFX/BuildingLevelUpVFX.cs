/*
 * Plays a one-shot particle effect sorted under NGUI and hides it when it is done. Awake makes the
 * particle systems non-looping and not auto-playing. Init sets up render-queue sorting against the
 * panel that contains the quick building grid and deactivates the object. Play activates and
 * starts the effect and hooks CheckState into the per-frame UpdateFunc delegate, which turns the
 * object off again once no particles remain alive.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingLevelUpVFX :MonoBehaviour {

    ParticleSystem mParticlSystem;

    NGUISetRenderQueue mRenderQueueControl;

    /// <summary>
    /// Starts as an empty lambda so Update can invoke it without a null check while no effect is
    /// playing.
    /// </summary>
    private System.Action UpdateFunc=()=>{ };


    void Start()
    {
        
    }

    void Awake()
    {
        mParticlSystem = gameObject.GetComponent<ParticleSystem>();

        if (mParticlSystem != null)
        {
            mParticlSystem.playOnAwake = false;
            mParticlSystem.loop = false;

            // GetComponentsInChildren also returns the root system, so every system in the
            // hierarchy gets the one-shot settings.
            List<ParticleSystem> mSubParticleSystemL= new List<ParticleSystem>(mParticlSystem.GetComponentsInChildren<ParticleSystem>());

            for (int i = 0; i < mSubParticleSystemL.Count; i++)
            {
                mSubParticleSystemL[i].playOnAwake = false;
                mSubParticleSystemL[i].loop = false;
            }
        }
    }

    void Update()
    {
        UpdateFunc();
    }

    public void Init()
    {
        mRenderQueueControl = gameObject.GetComponent<NGUISetRenderQueue>();

        if (mRenderQueueControl == null)
        {
            mRenderQueueControl = gameObject.AddComponent<NGUISetRenderQueue>();
        }

        mRenderQueueControl.Type = NGUISetRenderQueue.TypeEnum.AutoSet;
        mRenderQueueControl.IncludeChildren = true;

        UIPanel mUIPanel = UISystem.Instance.buildingUI.quickBuildingGrid.GetComponentInParent<UIPanel>();

        if (mUIPanel != null)
        {
            SetRenderQueueWithPanel(mUIPanel);
        }

        gameObject.SetActive(false);
    }

    public void SetRenderQueueWithPanel(UIPanel whichPanel,bool isAbove=true,int offset=1)
    {
        mRenderQueueControl.RelativePanel = whichPanel;
        mRenderQueueControl.Direction = isAbove ? NGUISetRenderQueue.DirectionEnum.Above : NGUISetRenderQueue.DirectionEnum.Below;
        mRenderQueueControl.Offset = offset;

        mRenderQueueControl.RefreshRenderQueue();
    }

    public void Play()
    {
        if (mParticlSystem == null || mRenderQueueControl == null)
        {
            // Init runs lazily when Play is the first call; Init leaves the object inactive, and
            // the next line reactivates it.
            Init();
        }

        gameObject.SetActive(true);

        mParticlSystem.Play();

        UpdateFunc += CheckState;
    }

    void CheckState()
    {
        // IsAlive(true) also checks child systems, so the object stays active until the last child
        // particle dies.
        if (mParticlSystem.IsAlive(true) == false)
        {
            CloseParticleSystem();
        }
    }

    void CloseParticleSystem()
    {
        mParticlSystem.Stop();
        // Removing CheckState stops the per-frame polling until the next Play.
        UpdateFunc -= CheckState;

        gameObject.SetActive(false);
    }

}
