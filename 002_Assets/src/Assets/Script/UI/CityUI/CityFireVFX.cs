/*
 * Plays a fire effect on the city map. One particle effect goes on each fire point listed for the
 * current city level, and that level's map objects are hidden for 13 s. A countdown in Update
 * shows those objects again afterwards, but only if the city level has not changed in the
 * meantime. A fire requested while the object is inactive is deferred until OnEnable. Disabling
 * pauses the running particles and moves their render order to the shared particle layer at offset
 * -1; enabling resumes them and sorts them against parentPanel again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityFireVFX : MonoBehaviour {
    //所有可用着火的地方
    public List<Transform> fireCityFirePointsList = new List<Transform>();
    //特效粒子列表
    public List<CityFireSubVFX> cityFireParticleList = new List<CityFireSubVFX>();
    public UIPanel parentPanel;

    //当前着火的地方
    private List<Transform> mCurrentActivePointList = new List<Transform>();
    //目前在运行的粒子的列表
    private List<CityFireSubVFX> mPlayedParticleList = new List<CityFireSubVFX>();
    /// <summary>
    /// A negative value means no fire is counting down; PlayCityFire sets it to 13.
    /// </summary>
    private float mTimer = -1;

    private bool isInited;
    private bool needPlay;
    private int mFiredCityLevel;

    void Start() { }
    
    void Update() {
        // Counts down on real time and acts once, on the frame the value first drops below zero.
        if (mTimer > 0) {
            mTimer -= RealTime.deltaTime;
            if (mTimer < 0) {
                if (City.CityLevel == mFiredCityLevel) {
                    UISystem.Instance.cityUI.cityContent.SetCityMapObjectVisible(UISystem.Instance.cityUI.cityContent.cityMapObjects[mFiredCityLevel], true);
                }
            }
        }
    }

    //初始化
    private void Init() {
        //特效初始化，设置所有粒子系统渲染器的渲染队列
        if (!isInited) {
            // Runs once: particles must not play when they are activated, and they sort one step
            // after parentPanel.
            for (int i = 0; i < cityFireParticleList.Count; i++) {
                cityFireParticleList[i].particle.playOnAwake = false;
                cityFireParticleList[i].setRenderQueue.RelativePanel = parentPanel;
                cityFireParticleList[i].setRenderQueue.Offset = 1;
            }
            isInited = true;
        }
    }

    private void OnDisable() {
        for (int i = 0; i < mPlayedParticleList.Count; i++) {
            mPlayedParticleList[i].particle.Pause();
            mPlayedParticleList[i].setRenderQueue.RelativePanel = ParticleSimpleManager.Layer.GetComponent<UIPanel>();
            mPlayedParticleList[i].setRenderQueue.Offset = -1;
            mPlayedParticleList[i].setRenderQueue.RefreshRenderQueue();
        }
    }

    private void OnEnable() {
        if (needPlay) {
            PlayCityFire();
            needPlay = false;
        }

        //不需要继续
        if (mTimer < 0) {
            return;
        }

        for (int i = 0; i < mPlayedParticleList.Count; i++) {
            if (mPlayedParticleList[i].particle.isPaused) {
                mPlayedParticleList[i].particle.Play();
            }

            mPlayedParticleList[i].setRenderQueue.RelativePanel = parentPanel;
            mPlayedParticleList[i].setRenderQueue.Offset = 1;
            mPlayedParticleList[i].setRenderQueue.RefreshRenderQueue();
        }
    }

    //刷新当前用于着火的Points
    private void RenewActivePoints() {
        //清空列表中原有的点
        mCurrentActivePointList.Clear();

        //拿出当前城市等级可用的火柱点
        for (int i = 0; i < fireCityFirePointsList[City.CityLevel].childCount; i++) {
            mCurrentActivePointList.Add(fireCityFirePointsList[City.CityLevel].GetChild(i));
        }
    }

    public void NeedPlayCityFire() {
        if (gameObject.activeSelf) {
            PlayCityFire();
        } else {
            needPlay = true;
        }
    }

    //播放着火动画
    private void PlayCityFire() {
        Init();

        StopCityFire();

        //刷新用于着火的点
        RenewActivePoints();

        // Particle i is paired with point i, so cityFireParticleList needs at least as many
        // entries as the level has points. Each particle is parented to its point to copy the
        // point's spot, then moved under the particle layer. Changing the parent keeps the world
        // position, so the particle stays where the point is.
        for (int i = 0; i < mCurrentActivePointList.Count; i++) {
            //临时挂接火焰VFX
            cityFireParticleList[i].transform.parent = mCurrentActivePointList[i];
            //位置归零
            cityFireParticleList[i].transform.localPosition = Vector3.zero;
            //重新挂接回粒子管理器
            cityFireParticleList[i].transform.parent = ParticleSimpleManager.Layer.transform;
            //特效前置细节调整，因为挂接关系输了，所以位置不会跟着最后一个挂接点的后面的
            cityFireParticleList[i].setRenderQueue.Offset = 1;
            //visible
            cityFireParticleList[i].gameObject.SetActive(true);

            //播放动画
            cityFireParticleList[i].particle.Play();

            mPlayedParticleList.Add(cityFireParticleList[i]);
        }
        mFiredCityLevel = City.CityLevel;
        UISystem.Instance.cityUI.cityContent.SetCityMapObjectVisible(UISystem.Instance.cityUI.cityContent.cityMapObjects[mFiredCityLevel], false);

        mTimer = 13f;
    }

    //停止着火 并回收粒子
    private void StopCityFire() {
        // Uses the same index into both lists; this holds because PlayCityFire fills
        // mPlayedParticleList from cityFireParticleList in order, starting at index 0.
        for (int i = 0; i < mPlayedParticleList.Count; i++) {
            //停止播放
            mPlayedParticleList[i].particle.Stop();
            //隐藏
            cityFireParticleList[i].gameObject.SetActive(false);
        }
        //清空
        mPlayedParticleList.Clear();
    }
}
