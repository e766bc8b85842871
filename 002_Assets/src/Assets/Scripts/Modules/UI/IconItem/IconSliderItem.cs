/*
 * Shows a slider that, while running, polls its value every frame from a caller-supplied getter,
 * with alpha tweens fading it in and out. StartSlider stores the data and getter, shows the
 * slider, plays the tweens forward and hooks SliderUpdate into the per-frame delegate. StopSlider
 * unhooks it, reverses the tweens and hides the slider once the first tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IconSliderItem : MonoBehaviour {

    public List<TweenAlpha> TweenList = new List<TweenAlpha>();

	#region Public API
	public UISlider slider;
    #endregion

    #region Private Api

    object dataObject;
    Func<object, float> getDataValue;
    
    /// <summary>
    /// 滑动条的显示状态，true为正在显示，fasle为正在消失
    /// </summary>
    bool isSliderShow;

    /// <summary>
    /// Starts as an empty action so Update can call it without a null check.
    /// </summary>
    Action UpdateFunc = ()=> { };
	#endregion
	
	#region MonoBehaviour功能函数

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        UpdateFunc();
	}
	#endregion
	#region Public API
	
	public void StartSlider(object dataObject, Func<object, float> getDataValue)
    {
        if (dataObject == null) return;
        this.dataObject = dataObject;
        this.getDataValue = getDataValue;
        slider.gameObject.SetActive(true);
        isSliderShow = true;
        for(int i=0; i< TweenList.Count; i++)
        {
            TweenList[i].PlayForward();
        }
        // Removing before adding keeps a single SliderUpdate subscription when StartSlider is
        // called more than once.
        UpdateFunc -= SliderUpdate;
        UpdateFunc += SliderUpdate;
    }

    public void StopSlider()
    {
        UpdateFunc -= SliderUpdate;
        for (int i = 0; i < TweenList.Count; i++)
        {
            TweenList[i].PlayReverse();
        }
        isSliderShow = false;

        // use first tween as End reference.
        if (TweenList.Count >=1 )
        {
            // One-shot callback. If StartSlider ran again before the fade ended, isSliderShow is
            // true and the slider stays visible.
            EventDelegate.Add(TweenList[0].onFinished, () => {
                if (isSliderShow) return;
                slider.gameObject.SetActive(false);
            }, true);
        }

    }
	#endregion


    void SliderUpdate()
    {
        // Maps the getter's value v to 0.001 plus 0.999 times v. So 0 gives 0.001, 0.5 gives
        // 0.5005 and 1 gives 1.
        slider.value = 0.001f + (0.999f * getDataValue(dataObject));
    }
}
