using System;
using UnityEngine;

public class BaseUI : MonoBehaviour
{
	public GameObject pageGameObject;

	public Action<BaseUI> Event_BeActive;
	public Action<BaseUI> Event_EnterQueue;
	public Action<BaseUI> Event_QuitQueue;
	public Func<BaseUI, bool> Event_CanQuitQueue;
	public Func<BaseUI, bool> Event_CanBeInActive;

	public virtual bool IsVisible
	{
		get { return pageGameObject != null && pageGameObject.activeInHierarchy; }
	}

	/// <summary>
	/// visible: push the page on the page stack, or pop it.
	/// popStackCount: after closing, how many more pages are popped.
	/// changeVisibleCount: the page that many levels below this one is hidden when this one shows, and shown again when it closes.
	/// </summary>
	public virtual void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		if (visible)
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}

			if (changeVisibleCount > 0)
			{
				BaseUI lowerPage = UISystem.GetPageAt(UISystem.PageCount - changeVisibleCount);
				if (lowerPage != null && lowerPage != this && lowerPage.FireCanEvent(lowerPage.Event_CanBeInActive))
				{
					lowerPage.pageGameObject.SetActive(false);
				}
			}

			UISystem.PushPage(this);
		}
		else
		{
			UISystem.PopPage(this);
			if (pageGameObject.activeSelf)
			{
				pageGameObject.SetActive(false);
			}

			for (int i = 0; i < popStackCount && UISystem.PageCount > 0; ++i)
			{
				UISystem.PopTopPage();
			}

			if (changeVisibleCount > 0)
			{
				BaseUI lowerPage = UISystem.GetPageAt(UISystem.PageCount - changeVisibleCount);
				if (lowerPage != null)
				{
					lowerPage.pageGameObject.SetActive(true);
				}
			}
		}
	}

	public void FireEvent(Action<BaseUI> pageEvent)
	{
		if (pageEvent != null)
		{
			pageEvent(this);
		}
	}

	/// <summary>
	/// True unless one of the event's handlers answers false.
	/// </summary>
	public bool FireCanEvent(Func<BaseUI, bool> canEvent)
	{
		bool result = true;
		if (canEvent != null)
		{
			foreach (Func<BaseUI, bool> handler in canEvent.GetInvocationList())
			{
				result &= handler(this);
			}
		}
		return result;
	}
}
