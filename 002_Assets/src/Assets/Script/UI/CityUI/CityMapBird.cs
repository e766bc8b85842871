/*
 * A path walker whose wing frames ping-pong. Each 0.2 s tween restarts the next frame from its
 * finish callback, so with 3 wings the shown frames go 0, 1, 2, 1, 0, 1 and so on.
 */
using UnityEngine;

public class CityMapBird : CityMapObject
{
	public GameObject[] wings;

    private int wingIndex = 0;
    private int animDirection = 1;

    protected override void Start()
    {
        // The base Start begins the walk along the map path; the wing loop below runs alongside
        // it.
        base.Start();

        // The added tween only times the frames; its onFinished calls PlayWingAnimation, which
        // starts the next 0.2 s tween.
        TweenValue dummyTween = gameObject.AddComponent<TweenValue>();

        EventDelegate.Add(dummyTween.onFinished, PlayWingAnimation);

        PlayWingAnimation();
    }

	private void Update () 
	{

	}

    private void PlayWingAnimation()
    {
        for (int i = 0; i < wings.Length; i++)
        {
            wings[i].SetActive(i == wingIndex);
        }

        wingIndex += animDirection;

        if (wingIndex == 0 || wingIndex == wings.Length - 1)
        {
            animDirection = -animDirection;
        }

        TweenValue dummyTween = TweenValue.Begin(gameObject, 0.2f, 1);

        dummyTween.from = 0;
    }
}
