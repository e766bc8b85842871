// Stand-in for Holoville.HOTween.HOTween: To() makes a tween that sets its end values and runs its callbacks at once.
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			var tweener = new Tweener(target, duration, parms);
			tweener.Run();
			return tweener;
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
		Restart,
		Yoyo,
	}

	// What a callback that takes a parameter is given.
	public class TweenEvent
	{
		internal TweenEvent(Tweener tween) { this.tween = tween; }

		public Tweener tween { get; private set; }
	}
}
