/*
 * Moves an object along the paths of a CityMapPath in order, one linear HOTween per path, and
 * starts over from the first path after the last. Each path takes the time at the same index in
 * roadWalkTime. With fading on, the object fades in over the first path and out over the last.
 * While it moves, the object can face along the path or flip its horizontal scale whenever it
 * changes direction.
 */
using UnityEngine;
using Holoville.HOTween;

public class CityMapObject : MonoBehaviour
{
	public CityMapPath cityMapPath;
	public float[] roadWalkTime;
	public bool orientToPath;
	public bool autoFlip;
    public bool fadeInOut = true;

	protected int roadIndex = 0;

    protected Vector3 prePos;
    protected Vector3 prePosDiff;

    protected Vector3 initScale;

    protected virtual void Start()
    {
        initScale = transform.localScale;

        // roadWalkTime needs exactly one entry per path; if the lengths differ, the object logs an
        // error and never starts walking.
        if (roadWalkTime.Length == cityMapPath.paths.Length)
        {
            StartWalk();
        }
        else
        {
            Debug.LogError("CityMapObject --- [walkTime array element count should = waypoint array element count]");
        }
    }

    private void Update()
    {

    }

    public void StartWalk()
    {
        roadIndex = 0;
        prePos = transform.localPosition;
        prePosDiff = Vector3.zero;
        // Restores the starting scale so flips left over from the last loop do not carry into the
        // next one.
        transform.localScale = initScale;

        WalkOnRoad(roadIndex);
    }

    private void WalkOnRoad(int index)
    {
        // Moves the object under the path's parent and onto the path's start point before
        // tweening, so the path's local coordinates line up.
        transform.parent = cityMapPath.paths[roadIndex].transform.parent;
        transform.position = cityMapPath.paths[roadIndex].transform.position;

        Holoville.HOTween.Plugins.PlugVector3Path plugVector3Path = cityMapPath.paths[roadIndex].MakeLocalAbsPlugVector3Path().Is2D(false);

        if (orientToPath)
        {
            plugVector3Path = plugVector3Path.OrientToPath();
        }

        HOTween.To(transform, roadWalkTime[roadIndex], new TweenParms().Prop("localPosition", plugVector3Path, true).Ease(EaseType.Linear)
                                                .OnStart(WalkStart)
                                                .OnUpdate(WalkUpdate)
                                                .OnComplete(WalkComplete)
            );
    }

    protected virtual void WalkStart(TweenEvent data)
    {
        prePos = transform.localPosition;

        if (fadeInOut)
        {
            // With a single path, index 0 is both first and last, so only the fade-in runs.
            if (roadIndex == 0)
            {
                TweenAlphaAddon tw = TweenAlphaAddon.Begin(gameObject, roadWalkTime[roadIndex], 1);
                tw.from = 0;
            }
            else if (roadIndex == cityMapPath.paths.Length - 1)
            {
                TweenAlphaAddon tw = TweenAlphaAddon.Begin(gameObject, roadWalkTime[roadIndex], 0);
                tw.from = 1;
            }
        }
    }

    protected virtual void WalkUpdate(TweenEvent data)
    {
        Vector3 currDiff = transform.localPosition - prePos;

        if (autoFlip)
        {
            // Flips when the horizontal movement changes sign between frames: a step of +3
            // followed by -2 gives a negative product. A frame with no horizontal movement gives
            // zero, so it never flips.
            bool needFlip = currDiff.x * prePosDiff.x < 0;

            if (needFlip)
            {
                Vector3 currScale = transform.localScale;

                currScale.x = -currScale.x;

                transform.localScale = currScale;
            }
        }

        prePos = transform.localPosition;
        prePosDiff = currDiff;
    }

    protected virtual void WalkComplete(TweenEvent data)    //Or use OnWaypointChange method
    {
        // Moves to the next path, or restarts the whole walk after the last one.
        if (++roadIndex < cityMapPath.paths.Length)
        {
            WalkOnRoad(roadIndex);
        }
        else
        {
            StartWalk();
        }
    }
}
