/*
 * Ties a particle effect to a UI parent transform. Init finds the parent (defaulting to the
 * transform's parent), the enclosing UIPanel and the renderers. Unless only clipping is wanted,
 * Init also listens for the parent's activation and destruction and hands the effect to
 * ParticleSimpleManager. Each LateUpdate then writes the parent's world position as _Offset, along
 * with the panel's soft-clip rectangle, into the renderers' materials. Init reruns on the next
 * Update whenever the object is enabled or the parent is replaced. Materials are per-renderer
 * instances when mForceMaterial is set, otherwise the shared materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParticleToParentExtend : MonoBehaviour
{
	/// <summary>
	/// Chooses per-renderer material instances over shared materials. The same choice is passed to
	/// every NGUISetRenderQueue found by Init.
	/// </summary>
	[SerializeField]
	private bool mForceMaterial = true;
	[SerializeField]
	private Transform mParentTransform;
	/// <summary>
	/// When set, only the clip rectangle is written: no _Offset, no parent listener and no hand-off
	/// to the manager.
	/// </summary>
	[SerializeField]
	private bool mOnlyClip;

	private Renderer[] mRenders;
	private ParticleActiveListener mListener;
	private UIPanel mPanel;
	private List<Material> mMaterialList = new List<Material>();
	private bool mNeedRefresh;
	private List<NGUISetRenderQueue> mSetRenderQueueList = new List<NGUISetRenderQueue>();

	public Transform ParentTransform
	{
		get
		{
			return mParentTransform;
		}
		set
		{
			mParentTransform = value;
			// The refresh is deferred to the next Update instead of running here.
			mNeedRefresh = true;
		}
	}

	void Start()
	{
		Init ();
	}

	void OnEnable()
	{
		mNeedRefresh = true;
	}

	void Update ()
	{
		if(mNeedRefresh)
		{
			Init();
			mNeedRefresh = false;
		}
	}

	void LateUpdate()
	{
		Vector3 offset = Vector3.zero;
		if(mOnlyClip)
		{
			if(mRenders == null)
			{
				return;
			}

			for(int i = 0; i < mRenders.Length; ++i)
			{
				// Clip bounds come from the panel's world corners 0 and 2 (bottom-left and
				// top-right). They are written only while the panel uses soft clipping.
				if(mPanel != null && mPanel.clipping == UIDrawCall.Clipping.SoftClip)
				{
					if(mForceMaterial)
					{
						mRenders[i].material.SetFloat("_ClipMinX", mPanel.worldCorners[0].x - offset.x);
						mRenders[i].material.SetFloat("_ClipMaxX", mPanel.worldCorners[2].x - offset.x);
						mRenders[i].material.SetFloat("_ClipMinY", mPanel.worldCorners[0].y - offset.y);
						mRenders[i].material.SetFloat("_ClipMaxY", mPanel.worldCorners[2].y - offset.y);
					}
					else
					{
						mRenders[i].sharedMaterial.SetFloat("_ClipMinX", mPanel.worldCorners[0].x - offset.x);
						mRenders[i].sharedMaterial.SetFloat("_ClipMaxX", mPanel.worldCorners[2].x - offset.x);
						mRenders[i].sharedMaterial.SetFloat("_ClipMinY", mPanel.worldCorners[0].y - offset.y);
						mRenders[i].sharedMaterial.SetFloat("_ClipMaxY", mPanel.worldCorners[2].y - offset.y);	
					}
				}
			}
		}
		else
		{			
			if(mRenders == null)
			{
				return;
			}

			for(int i = 0; i < mRenders.Length; ++i)
			{
				(mForceMaterial ? mRenders[i].material : mRenders[i].sharedMaterial).SetVector("_Offset", mParentTransform.position);
				if(mPanel != null && mPanel.clipping == UIDrawCall.Clipping.SoftClip)
				{
					if(mForceMaterial)
					{
						mRenders[i].material.SetFloat("_ClipMinX", mPanel.worldCorners[0].x - offset.x);
						mRenders[i].material.SetFloat("_ClipMaxX", mPanel.worldCorners[2].x - offset.x);
						mRenders[i].material.SetFloat("_ClipMinY", mPanel.worldCorners[0].y - offset.y);
						mRenders[i].material.SetFloat("_ClipMaxY", mPanel.worldCorners[2].y - offset.y);
					}
					else
					{
						mRenders[i].sharedMaterial.SetFloat("_ClipMinX", mPanel.worldCorners[0].x - offset.x);
						mRenders[i].sharedMaterial.SetFloat("_ClipMaxX", mPanel.worldCorners[2].x - offset.x);
						mRenders[i].sharedMaterial.SetFloat("_ClipMinY", mPanel.worldCorners[0].y - offset.y);
						mRenders[i].sharedMaterial.SetFloat("_ClipMaxY", mPanel.worldCorners[2].y - offset.y);	
					}
				}
			}
		}
	}

	void Init()
	{
		if(!CheckParentTransform())
		{
			return;
		}

		// If the parent itself carries an enabled ParticleToParentExtend, this component stops
		// here. On a first Init, mRenders then stays null and LateUpdate returns early.
		ParticleToParentExtend parentExtend = mParentTransform.GetComponent<ParticleToParentExtend>();
		if(parentExtend != null && parentExtend.enabled)
		{
			return;
		}

		mPanel = mParentTransform.GetComponentInParent<UIPanel>();
		if(!mOnlyClip)
		{
			// Handlers are removed from the previous listener before subscribing to the new one,
			// so rerunning Init never leaves a double subscription.
			if(mListener != null)
			{
				mListener.Event_ActiveState_Changed -= OnParentEnableStateChanged;
				mListener.Event_Destroyed -= OnParentDestroyed;
			}

			mListener = mParentTransform.GetComponent<ParticleActiveListener>();
			if(mListener == null)
			{
				mListener = mParentTransform.gameObject.AddComponent<ParticleActiveListener>();
			}
			mListener.Event_ActiveState_Changed += OnParentEnableStateChanged;
			mListener.Event_Destroyed += OnParentDestroyed;
			// The effect's active state is matched to the parent's before it is handed to the
			// manager.
			gameObject.SetActive(mParentTransform.gameObject.activeInHierarchy);
			ParticleSimpleManager.MoveObjectToMe(transform);
		}

		mSetRenderQueueList.Clear ();
		mSetRenderQueueList.AddRange(GetComponentsInChildren<NGUISetRenderQueue>());
		for(int i = 0; i < mSetRenderQueueList.Count; ++i)
		{
			mSetRenderQueueList[i].RelativePanel = mPanel;
			mSetRenderQueueList[i].UsedSharedMaterial = !mForceMaterial;
		}

		mRenders = GetComponentsInChildren<Renderer>();

		// Material instances are recorded so OnParentDestroyed can destroy them along with the
		// effect.
		if(mForceMaterial)
		{
			mMaterialList.Clear();
			for(int i = 0; i < mRenders.Length; ++i)
			{
				mMaterialList.AddRange(mRenders[i].materials);
			}
		}
	}

	bool CheckParentTransform()
	{
		if(mParentTransform == null)
		{
			mParentTransform = transform.parent;
		}

		if(mParentTransform == null)
		{
			return false;
		}

		return true;
	}

	void OnParentEnableStateChanged(bool flag)
	{
		gameObject.SetActive(flag);
	}

	/// <summary>
	/// Removes the effect from the manager and queues its object for destruction. If mForceMaterial
	/// is set, it then immediately destroys the recorded material instances.
	/// </summary>
	void OnParentDestroyed()
	{	
		ParticleSimpleManager.RemoveObjectFromList(transform);
		Destroy(gameObject);
		if(mForceMaterial)
		{
			for(int i = 0; i < mMaterialList.Count; ++i)
			{
				if(mMaterialList[i] != null)
				{
					DestroyImmediate(mMaterialList[i]);
				}
			}
			mMaterialList.Clear();
		}
	}

	void CheckShader()
	{
		if(mForceMaterial)
		{
			for(int i = 0; i < mRenders.Length; ++i)
			{
				if(!mRenders[i].material.shader.name.Contains("_Ex"))
				{
				}
			}
		}
		else
		{
			for(int i = 0; i < mRenders.Length; ++i)
			{
				if(!mRenders[i].sharedMaterial.shader.name.Contains("_Ex"))
				{
				}
			}
		}
	}

	/// <summary>
	/// Unsubscribes so a listener that outlives this object no longer calls into it.
	/// </summary>
	void OnDestroy()
	{
		if(mListener != null)
		{
			mListener.Event_ActiveState_Changed -= OnParentEnableStateChanged;
			mListener.Event_Destroyed -= OnParentDestroyed;
		}
	}
}
