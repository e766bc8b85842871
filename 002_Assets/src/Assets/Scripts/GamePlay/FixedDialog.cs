using System;
using UnityEngine;

/// <summary>
/// A dialog page of fixed layout: title, content, a yes and a no button, and the callbacks they answer.
/// </summary>
public class FixedDialog : BaseUI
{
	public UILabel titleLabel;
	public UILabel contentLabel;
	public GameObject yesButton;
	public GameObject noButton;
	public UILabel yesButtonLabel;
	public UILabel noButtonLabel;

	/// <summary>
	/// A touch outside the buttons closes the dialog.
	/// </summary>
	public bool anyTouchClose = true;

	/// <summary>
	/// The dialog was shown again (from inside one of its callbacks): its new callbacks are kept.
	/// </summary>
	public bool newInstanceCalled;

	public Action closeCallback;
	protected Action<bool> confirmCallback;

	public virtual void SetContent(string titleText, string contentText)
	{
		if (titleText != null)
		{
			titleLabel.text = titleText;
		}
		if (contentText != null)
		{
			contentLabel.text = contentText;
		}
	}

	public void SetConfirmCallback(Action<bool> callback)
	{
		confirmCallback = callback;
	}

	public void SetCloseCallback(Action callback)
	{
		closeCallback = callback;
	}

	public void SetYesButtonText(string text)
	{
		yesButtonLabel.text = text;
	}

	public void SetNoButtonText(string text)
	{
		noButtonLabel.text = text;
	}

	public virtual void Show(bool show)
	{
		if (show)
		{
			newInstanceCalled = true;
		}
		DoShow(show);
	}

	public void ToggleShow()
	{
		Show(!IsVisible);
	}

	protected void DoShow(bool show)
	{
		if (!show)
		{
			newInstanceCalled = false;
		}
		SetPageVisible(show, 0, 0);
	}

	public virtual void YesButtonOnClick()
	{
		Action<bool> callback = confirmCallback;
		DoShow(false);
		if (callback != null)
		{
			callback(true);
		}
		if (!newInstanceCalled)
		{
			ClearCallback();
		}
	}

	public virtual void NoButtonOnClick()
	{
		Action<bool> callback = confirmCallback;
		DoShow(false);
		if (callback != null)
		{
			callback(false);
		}
		if (!newInstanceCalled)
		{
			ClearCallback();
		}
	}

	public virtual void CloseButtonOnClick()
	{
		if (anyTouchClose)
		{
			DoShow(false);
			if (closeCallback != null)
			{
				closeCallback();
			}
			if (!newInstanceCalled)
			{
				ClearCallback();
			}
		}
	}

	protected virtual void ClearCallback()
	{
		confirmCallback = null;
		closeCallback = null;
	}
}
