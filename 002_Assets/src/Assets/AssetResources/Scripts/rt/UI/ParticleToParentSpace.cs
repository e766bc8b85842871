/*
 * Makes a particle system follow a parent transform and hides particles outside a soft-clipped UI
 * panel. Each LateUpdate reads the live particles, shifts them by how far the parent moved since
 * the last frame, blanks those outside the clip rectangle, and writes them back. When
 * enableOptimize is set, Update stops the system once it is far off screen and plays it again when
 * it returns.
 */
using UnityEngine;

public class ParticleToParentSpace : MonoBehaviour 
{
	[SerializeField]
	private Transform mParentTransform;
    private ParticleSystem mParticleSystem = null;
	private Vector3 lastWorldPosition = Vector3.zero;
	private Vector3 deltaWorldPosition = Vector3.zero;
	private ParticleSystem.Particle[] mParticleArray = null;

	public bool enableConvert = true;
	public bool enableClipToParentPanel = true;

	public bool enableOptimize = false;	//到屏幕外停止运行
	/// <summary>
	/// The off-screen check allows a 1000-pixel margin beyond each edge. The screen size here is
	/// replaced with the real one in Start.
	/// </summary>
	int screenWidth = 1000;
	int screenHeight = 1000;
	int contentWidth = 1000;
	int contentHeight = 1000;

	public Transform ParentTransform
	{
		get
		{
			return mParentTransform;
		}
		set
		{
			mParentTransform = value;
		}
	}

	private UIPanel mPanel = null;
	private float clipX1 = 0;
	private float clipX2 = 0;
	private float clipY1 = 0;
	private float clipY2 = 0;
	private bool isNeedToClip = false;


	// Use this for initialization
	void Start () 
	{
		if(mParentTransform == null)
		{
			mParentTransform = transform.parent;
		}

		mParticleSystem = particleSystem;
		if(mParticleSystem == null)
		{
			Debug.LogError("ParticleToParentSpace : cannot find ParticleSystem");
		}
		
		isNeedToClip = false;
		// Starting from the parent's current position makes the first frame's delta zero. The
		// particle buffer is sized once, from maxParticles.
		lastWorldPosition = mParentTransform.position;
		mParticleArray = new ParticleSystem.Particle[mParticleSystem.maxParticles];

		RefreshParentPanel();
		
		screenWidth = 	Screen.width;
		screenHeight = 	Screen.height;
	}

	/// <summary>
	/// The clip rectangle is copied at call time, so call this again if the panel moves or changes
	/// clipping.
	/// </summary>
	public void RefreshParentPanel()
	{
		mPanel = GetComponentInParent<UIPanel>();
		if(mPanel != null && mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			clipX1 = mPanel.worldCorners[0].x;
			clipX2 = mPanel.worldCorners[2].x;
			clipY1 = mPanel.worldCorners[0].y;
			clipY2 = mPanel.worldCorners[2].y;
			isNeedToClip = true && enableClipToParentPanel;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(enableOptimize)
		{
			Vector3 objScreenPos = Camera.main.WorldToScreenPoint (this.transform.position);
			// With a 1280-wide screen, objects with x from -1000 to 2280 keep playing. At x =
			// -1200 the system stops.
			if (System.Convert.ToInt32 (objScreenPos.x) < -contentWidth || System.Convert.ToInt32 (objScreenPos.x) > screenWidth + contentWidth || System.Convert.ToInt32 (objScreenPos.y) < -contentHeight || System.Convert.ToInt32 (objScreenPos.y) > screenHeight + contentHeight) {
				if (mParticleSystem.isPlaying)
					mParticleSystem.Stop ();
			} else {
				if (!mParticleSystem.isPlaying)
					mParticleSystem.Play ();
			}
		}
	}

	void LateUpdate()
	{
		// Adding the parent's movement since the last LateUpdate to each particle carries
		// already-emitted particles along. If the parent moves from (0,0,0) to (2,0,0), each live
		// particle moves 2 units along x.
		deltaWorldPosition = mParentTransform.position - lastWorldPosition;
		lastWorldPosition = mParentTransform.position;
		int aliveParticlesCount = 0;
		aliveParticlesCount = mParticleSystem.GetParticles(mParticleArray);
		for (int i = 0; i < aliveParticlesCount; i++)
		{
			if(enableConvert)
			{
				mParticleArray[i].position += deltaWorldPosition;
			}
			if(isNeedToClip)
			{
				Vector3 worldPos = mParticleArray[i].position;
				// Local-space positions are converted to world space before comparing against the
				// world-space clip bounds.
				if(mParticleSystem.simulationSpace == ParticleSystemSimulationSpace.Local)
					worldPos = this.transform.TransformPoint(mParticleArray[i].position);
				if(worldPos.x < clipX1 || worldPos.x > clipX2 || worldPos.y < clipY1 || worldPos.y > clipY2)
				{
					// Clipped particles are hidden by a fully transparent color; they stay alive
					// and are not removed.
					mParticleArray[i].color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}
		}
		// Only the live particles counted by GetParticles are written back.
		mParticleSystem.SetParticles(mParticleArray, aliveParticlesCount);
	}
}
