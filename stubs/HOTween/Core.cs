// Stand-in for Holoville.HOTween.Core: the base of Tweener and Sequence.
namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent
	{
		internal bool killed;

		// A tween runs whole on the frame after it is made, so playing and pausing change nothing.
		public void Play() { }

		public void Pause() { }

		public void Kill() { killed = true; }
	}
}
