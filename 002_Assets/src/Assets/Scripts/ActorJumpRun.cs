using UnityEngine;

// Makes an actor (a soldier or a worker sprite) hop up and down while it runs along x at RunSpeed.
public class ActorJumpRun : MonoBehaviour
{
    public const float JUMP_Y_MAX = 10f;

    private bool mRun = true;
    private float mJumpSpeed = 60f;
    private float mRunSpeed = 0f;
    private float mOffsetFactor = 1f;
    private float mOffsetY = 0f;
    private float mSpeedFactor = 1f;
    private Vector3 mStartPos;

    private float mJumpHeight;
    private float mJumpDirection = 1f;
    private float mRunDistance;

    // Hopping on (cheering, running) or off (standing on the ground).
    public bool Run
    {
        get { return mRun; }
        set
        {
            mRun = value;
            if (!mRun)
            {
                mJumpHeight = 0f;
                ApplyPosition();
            }
        }
    }

    // Pixels per second of the hop.
    public float JumpSpeed
    {
        get { return mJumpSpeed; }
        set { mJumpSpeed = value; }
    }

    // Pixels per second along x; negative runs to the left.
    public float RunSpeed
    {
        get { return mRunSpeed; }
        set { mRunSpeed = value; }
    }

    // 1: the hop starts going up, -1: going down.
    public float OffsetFactor
    {
        get { return mOffsetFactor; }
        set
        {
            mOffsetFactor = value;
            mJumpDirection = value >= 0f ? 1f : -1f;
        }
    }

    // The height the hop starts at.
    public float OffsetY
    {
        get { return mOffsetY; }
        set
        {
            mOffsetY = Mathf.Clamp(value, 0f, JUMP_Y_MAX);
            mJumpHeight = mOffsetY;
        }
    }

    public Vector3 StartPos
    {
        get { return mStartPos; }
        set { mStartPos = value; }
    }

    public string SpriteName
    {
        set
        {
            UISprite sprite = GetComponent<UISprite>();
            if (sprite == null)
            {
                sprite = GetComponentInChildren<UISprite>();
            }
            if (sprite != null)
            {
                sprite.spriteName = value;
            }
        }
    }

    void Awake()
    {
        mStartPos = transform.localPosition;
    }

    // Back to the start of the hop, from where the actor stands now.
    public void Reset()
    {
        mStartPos = transform.localPosition;
        mRunDistance = 0f;
        mJumpHeight = mOffsetY;
        mJumpDirection = mOffsetFactor >= 0f ? 1f : -1f;
    }

    // With random, each actor hops and runs a little faster or slower than the others.
    public void RandomFactor(bool random)
    {
        mSpeedFactor = random ? GOLib.Tool.RandomTool.IntRange(80, 120) / 100f : 1f;
    }

    void Update()
    {
        float dt = Time.deltaTime;

        mRunDistance += mRunSpeed * mSpeedFactor * dt;

        if (mRun)
        {
            mJumpHeight += mJumpDirection * mJumpSpeed * mSpeedFactor * dt;
            if (mJumpHeight >= JUMP_Y_MAX)
            {
                mJumpHeight = JUMP_Y_MAX;
                mJumpDirection = -1f;
            }
            else if (mJumpHeight <= 0f)
            {
                mJumpHeight = 0f;
                mJumpDirection = 1f;
            }
        }

        ApplyPosition();
    }

    void ApplyPosition()
    {
        transform.localPosition = new Vector3(mStartPos.x + mRunDistance, mStartPos.y + mJumpHeight, mStartPos.z);
    }
}
