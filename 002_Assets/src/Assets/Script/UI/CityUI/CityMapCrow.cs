/*
 * Animates wing and eye frames together on a 0.5 s timer. Each step shows one wing and one eye and
 * then moves both indexes forward, wrapping to zero. With 3 wings the frames go 0, 1, 2, 0. Each
 * tween's finish callback starts the next step, so the loop never ends.
 */
using UnityEngine;

public class CityMapCrow : MonoBehaviour
{
    public GameObject[] wings;
    public GameObject[] eyes;

    private int wingIndex = 0;
    private int eyeIndex = 0;

    private int wingAnimDirection = 1;
    private int eyeAnimDirection = 1;

    private void Start()
    {
        TweenValue dummyTween = gameObject.AddComponent<TweenValue>();

        EventDelegate.Add(dummyTween.onFinished, PlayFlyAnimation);

        PlayFlyAnimation();
    }

    private void Update()
    {

    }

    private void PlayFlyAnimation()
    {
        for (int i = 0; i < wings.Length; i++)
        {
            wings[i].SetActive(i == wingIndex);
        }

        wingIndex += wingAnimDirection;

        // The modulo restarts the cycle at frame 0 instead of reversing direction.
        wingIndex %= wings.Length;

        for (int i = 0; i < eyes.Length; i++)
        {
            eyes[i].SetActive(i == eyeIndex);
        }

        eyeIndex += eyeAnimDirection;

        eyeIndex %= eyes.Length;

        TweenValue dummyTween = TweenValue.Begin(gameObject, 0.5f, 1);

        dummyTween.from = 0;
    }
}
