using UnityEngine;

/// <summary>
/// Sets the render queue of the renderers (particles, meshes) on an object so that they draw among NGUI's panels:
/// a fixed queue, or a queue set from a panel (Offset above or below it).
/// </summary>
public class NGUISetRenderQueue : MonoBehaviour
{
	public enum TypeEnum
	{
		Fixed,
		AutoSet,
	}

	public enum DirectionEnum
	{
		Above,
		Below,
	}

	/// <summary>
	/// NGUI's first render queue: panels draw from here up, in the order of their depth.
	/// </summary>
	const int PanelStartingRenderQueue = 3000;

	public TypeEnum Type = TypeEnum.Fixed;
	public DirectionEnum Direction = DirectionEnum.Above;
	public UIPanel RelativePanel;
	public int Offset = 1;
	public int RenderQueue = PanelStartingRenderQueue;
	public bool IncludeChildren;
	public bool UsedSharedMaterial = true;

	void OnEnable()
	{
		RefreshRenderQueue();
	}

	public void RefreshRenderQueue()
	{
		// Fixed leaves RenderQueue as it was set.
		if (Type == TypeEnum.AutoSet)
		{
			UIPanel panel = RelativePanel != null ? RelativePanel : GetComponentInParent<UIPanel>();
			// With no panel set and none among the parents, RenderQueue keeps its last value.
			if (panel == null)
			{
				return;
			}
			// Example: depth 5 gives 3005, so Offset 1 gives 3006 Above and 3004 Below.
			int panelQueue = PanelStartingRenderQueue + panel.depth;
			RenderQueue = Direction == DirectionEnum.Above ? panelQueue + Offset : panelQueue - Offset;
		}
	}
}
