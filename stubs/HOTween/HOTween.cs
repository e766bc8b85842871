// Stand-in for Holoville.HOTween.HOTween: To() makes a tween that, on the next frame, sets its end values and
// runs its callbacks (so a tween started from another's OnComplete runs a frame later, not within it).
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		static readonly List<Tweener> pending = new List<Tweener>();
		static Runner runner;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			var tweener = new Tweener(target, duration, parms);
			pending.Add(tweener);
			if (runner == null)
				runner = new GameObject("HOTween").AddComponent<Runner>();
			return tweener;
		}

		// HOTween's own object in the scene, which runs the tweens made since the last frame.
		class Runner : MonoBehaviour
		{
			void Update()
			{
				List<Tweener> due = new List<Tweener>(pending);
				pending.Clear();
				foreach (Tweener tweener in due)
					if (!tweener.killed)
						tweener.Run();
			}
		}
	}

	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseInQuad,
		EaseInOutQuad,
		EaseInBack,
		EaseOutBack,
	}

	public enum LoopType
	{
		Yoyo,
	}

	// What a callback that takes a parameter is given.
	public class TweenEvent
	{
		internal TweenEvent(Tweener tween) { this.tween = tween; }

		public Tweener tween { get; private set; }
	}
}
