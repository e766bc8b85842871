/*
 * Animates a cart moving along a city map route. It shows one leg GameObject at a time, swapping
 * to the next each time a 0.3-second TweenValue finishes, which makes a repeating walk cycle. On
 * each walk segment it also tweens the object's scale from roadScales[roadIndex] to
 * roadScales[roadIndex + 1]. Start needs roadScales to have exactly one more entry than
 * cityMapPath.paths; otherwise it logs an error and the leg cycle never starts.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

public class CityMapOxcart : CityMapObject
{
    public GameObject[] legs;
    public Vector3[] roadScales;

    private int legIndex;
    private int animDirection = 1;

    protected override void Start()
    {
        base.Start();
        TweenValue tweenValue = gameObject.AddComponent<TweenValue>();
        // Hooking onFinished back to PlayWalkAnimation makes each finished tween start the next
        // one, so the cycle loops without Update.
        EventDelegate.Add(tweenValue.onFinished, PlayWalkAnimation);
        if (roadScales.Length == cityMapPath.paths.Length + 1)
            PlayWalkAnimation();
        else
            Debug.LogError("CityMapOxcart --- [scale array element count should = waypoint array element count + 1]");
    }

    private void Update()
    {
    }
    private void PlayWalkAnimation()
    {
        for (int i = 0; i < legs.Length; i++)
            legs[i].SetActive(i == legIndex);

        legIndex += animDirection;
        // With 3 legs and direction 1, legIndex runs 0, 1, 2, 0, and so on.
        legIndex %= legs.Length;
        TweenValue tweenValue = TweenValue.Begin(gameObject, 0.3f, 1f);
        tweenValue.from = 0;
    }

    protected override void WalkStart(TweenEvent data)
    {
        base.WalkStart(data);
        // Segment roadIndex uses roadScales[roadIndex] as the start scale and roadScales[roadIndex
        // + 1] as the end scale, which is why there is one more scale than paths.
        TweenScale tweenScale = TweenScale.Begin(gameObject, roadWalkTime[roadIndex], roadScales[roadIndex + 1]);
        tweenScale.from = roadScales[roadIndex];
    }
}
