using System;
using UnityEngine;

/// <summary>
/// Holds an object's Animation and tells when a clip has played: the clip's last frame carries an animation
/// event that calls AnimationFinished.
/// </summary>
public class AnimationHelper : MonoBehaviour
{
	public Animation attachedAnimation;

	public Action OnAnimationFinished;

	public void AnimationFinished()
	{
		if (OnAnimationFinished != null)
		{
			OnAnimationFinished();
		}
	}
}
