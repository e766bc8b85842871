using System.Collections.Generic;

namespace GOLib.Tool
{
	public static class CollectionTool
	{
		public static bool Contains<T>(T[] array, T value)
		{
			return array != null && System.Array.IndexOf(array, value) >= 0;
		}

		// A random element of the list; the default value when the list is empty.
		public static T Element<T>(this IList<T> list)
		{
			if (list == null || list.Count == 0)
			{
				return default(T);
			}
			return list[RandomTool.Int(list.Count)];
		}
	}
}
