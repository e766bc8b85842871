// Stand-in for Holoville.HOTween.Core: the base of Tweener and Sequence.
namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent
	{
		// Nothing is left running, so playing, pausing and killing change nothing.
		public void Play() { }

		public void Pause() { }

		public void Kill() { }
	}
}
