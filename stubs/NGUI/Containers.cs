// Stand-in for NGUI's containers: UIGrid, UITable, UIScrollView, UIWrapContent, UICenterOnChild and
// UIDragScrollView. Their items are the children of their Transform; repositioning sorts the children
// (in the Transform's own order) as the sorting asks, and does no layout math beyond what callers read back:
// a grid's items lie in a row, one cell apart.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Sorting shared by UIGrid and UITable: the active children, in order, and the reordering of the
// Transform's children to match.
static class ChildSorter
{
	internal static List<Transform> ActiveChildren(Transform parent)
	{
		return parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
	}

	internal static List<Transform> Sort(List<Transform> items, bool alphabetic, Comparison<Transform> custom)
	{
		if (alphabetic)
			return items.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
		if (custom != null)
			return items.OrderBy(t => t, Comparer<Transform>.Create(custom)).ToList();
		return items;
	}

	// The sorted items take the places the active children held; inactive children stay where they are.
	internal static void Apply(Transform parent, List<Transform> sorted)
	{
		var queue = new Queue<Transform>(sorted);
		List<Transform> order = parent.Cast<Transform>().Select(t => sorted.Contains(t) ? queue.Dequeue() : t).ToList();
		for (int i = 0; i < order.Count; i++)
			order[i].SetSiblingIndex(i);
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Sorting
	{
		None,
		Alphabetic,
		Custom,
	}

	public Sorting sorting = Sorting.None;
	public Comparison<Transform> onCustomSort;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// The active children in the grid's order.
	public List<Transform> GetChildList()
	{
		return ChildSorter.Sort(ChildSorter.ActiveChildren(transform), sorting == Sorting.Alphabetic,
			sorting == Sorting.Custom ? onCustomSort : null);
	}

	public void Reposition()
	{
		List<Transform> items = GetChildList();
		ChildSorter.Apply(transform, items);
		for (int i = 0; i < items.Count; i++)
			items[i].localPosition = new Vector3(i * cellWidth, 0f, 0f);
	}
}

public class UITable : MonoBehaviour
{
	public enum Sorting
	{
		None,
		Alphabetic,
		Custom,
	}

	public Sorting sorting = Sorting.None;
	public Comparison<Transform> onCustomSort;
	public bool repositionNow;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		List<Transform> items = ChildSorter.Sort(ChildSorter.ActiveChildren(transform), sorting == Sorting.Alphabetic,
			sorting == Sorting.Custom ? onCustomSort : null);
		ChildSorter.Apply(transform, items);
	}
}

// A scrolled panel: scrolling moves the Transform and the panel's clip offset the other way. No drag
// ever happens, so onDragStarted and onDragFinished only run when a caller runs them.
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public bool disableDragIfFits;
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	Vector3 startPosition;
	Vector2 startClipOffset;
	bool started;

	void Awake() { RememberStart(); }

	void RememberStart()
	{
		if (started)
			return;
		started = true;
		startPosition = transform.localPosition;
		UIPanel p = GetComponent<UIPanel>();
		startClipOffset = p != null ? p.clipOffset : Vector2.zero;
	}

	// The panel it scrolls (one is added when missing, as NGUI requires one).
	public UIPanel panel { get { return GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>(); } }

	// The last movement made by MoveRelative or a SpringPanel.
	public Vector3 scrollOffset { get; internal set; }

	// The box around the content's widgets, in the scroll view's space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, false); } }

	public bool shouldMoveVertically { get { return bounds.size.y > panel.finalClipRegion.w; } }

	public void MoveRelative(Vector3 relative)
	{
		RememberStart();
		transform.localPosition += relative;
		UIPanel p = panel;
		p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
		scrollOffset = relative;
	}

	// Back to the unscrolled position.
	public void ResetPosition()
	{
		RememberStart();
		DisableSpring();
		transform.localPosition = startPosition;
		panel.clipOffset = startClipOffset;
	}

	// Bounds are measured when asked for, so there is nothing to forget.
	public void InvalidateBounds() { }

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null)
			sp.enabled = false;
	}
}

// A pool of items standing for a longer list. Items are laid out one itemSize apart: downwards, with real
// indexes 0, -1, -2 ..., when the index range lies below 0 (minIndex < 0), else rightwards with 0, 1, 2 ...;
// each item is handed to onInitializeItem with its real index.
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex;
	public int maxIndex;
	public OnInitializeItem onInitializeItem;

	bool Vertical { get { return minIndex < 0; } }

	List<Transform> Items() { return transform.Cast<Transform>().ToList(); }

	public void SortBasedOnScrollMovement() { Lay(Items()); }

	// The game's variant of SortBasedOnScrollMovement.
	public void SortBaseOnScrollMovementAppropriately() { Lay(Items()); }

	public void SortAlphabetically()
	{
		List<Transform> items = Items().OrderBy(t => t.name, StringComparer.Ordinal).ToList();
		ChildSorter.Apply(transform, items);
		Lay(items);
	}

	void Lay(List<Transform> items)
	{
		for (int i = 0; i < items.Count; i++)
			items[i].localPosition = Vertical ? new Vector3(0f, -i * itemSize, 0f) : new Vector3(i * itemSize, 0f, 0f);
		WrapContent();
	}

	// Nothing scrolls, so no item moves: each is initialized for the place it holds.
	public void WrapContent()
	{
		List<Transform> items = Items();
		for (int i = 0; i < items.Count; i++)
		{
			Vector3 p = items[i].localPosition;
			int realIndex = Mathf.RoundToInt((Vertical ? p.y : p.x) / itemSize);
			if (onInitializeItem != null && (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex)))
				onInitializeItem(items[i].gameObject, i, realIndex);
		}
	}
}

// Centers a scroll view on one of its children (the children of this object): only the choice is kept.
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	public GameObject centeredObject { get; private set; }

	public void CenterOn(Transform target)
	{
		centeredObject = target != null ? target.gameObject : null;
		if (onCenter != null && centeredObject != null)
			onCenter(centeredObject);
	}

	// Centers on the active child nearest the centre of the scroll view's panel (its clip region moved by its
	// clip offset); nothing without a scroll view.
	public void Recenter()
	{
		var view = (UIScrollView)gameObject.GetComponentInParent(typeof(UIScrollView));
		if (view == null)
			return;
		UIPanel p = view.panel;
		Vector3 centre = p.transform.TransformPoint(p.baseClipRegion.x + p.clipOffset.x, p.baseClipRegion.y + p.clipOffset.y, 0f);
		Transform target = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).OrderBy(t => (t.position - centre).sqrMagnitude).FirstOrDefault();
		if (target != null)
			CenterOn(target);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	[HideInInspector] public UIScrollView scrollView;
}
