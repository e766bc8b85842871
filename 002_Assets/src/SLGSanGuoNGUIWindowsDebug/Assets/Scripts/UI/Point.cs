/*
 * Two integer coordinates; as a struct, it copies on assignment.
 */
namespace GOLib.ExtendType
{
	public struct Point
	{
		public int x;
		public int y;
	}
}
