using UnityEngine;

namespace GOLib.Tool
{
	public static class UnityTool
	{
		// The screen position of the mouse, measured from the screen's centre in a width x height design
		// resolution.
		public static Vector3 ConvertMousePositionToCenterBased(Vector3 mousePosition, int width, int height)
		{
			return new Vector3(
				(mousePosition.x / Screen.width - 0.5f) * width,
				(mousePosition.y / Screen.height - 0.5f) * height,
				mousePosition.z);
		}

		// Tints every widget of the object and its children, inactive ones included.
		public static void SetColorRecursively(this GameObject go, Color color)
		{
			foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
			{
				widget.color = color;
			}
		}
	}
}
