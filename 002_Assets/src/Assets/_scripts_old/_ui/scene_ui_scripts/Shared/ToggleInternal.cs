/*
 * Alternately shows Object1 for duration1 seconds and Object2 for duration2 seconds, counting
 * unscaled time through RealTime.
 */
using UnityEngine;

public class ToggleInternal : MonoBehaviour
{
    public GameObject Object1;

    public GameObject Object2;

    public float duration1 = 1f;

    public float duration2 = 1f;

    private bool toggle = true;

    private float mTimer;

    void Start()
    {
        mTimer = duration1;
        Object1.SetActive(toggle);
        Object2.SetActive(!toggle);
    }

    void Update()
    {
        mTimer -= RealTime.deltaTime;

        if (mTimer < 0)
        {
            // toggle still holds the old phase here: if Object1 was showing, the next phase shows
            // Object2 and lasts duration2. The overshoot below zero is discarded.
            mTimer = toggle ? duration2 : duration1;

            toggle = !toggle;

            Object1.SetActive(toggle);
            Object2.SetActive(!toggle);
        }
    }
}
