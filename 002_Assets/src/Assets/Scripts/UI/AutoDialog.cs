using UnityEngine;

/// <summary>
/// A dialog whose background grows with its content: title on top, content in the middle, a row of buttons below
/// (none for ConfirmStyle.NoButton), and Xiao Chan speaking beside it.
/// </summary>
public class AutoDialog : FixedDialog
{
	public UISprite menuBg;
	public GameObject normalSpeaker;
	public GameObject naughtySpeaker;

	protected int buttonRowNumber = 1;

	bool mLayoutInited;
	float mYesButtonX;

	/// <summary>
	/// Height added to the background beside title, content and buttons.
	/// </summary>
	protected virtual int MenuBgHeightParam
	{
		get { return 60; }
	}

	protected virtual int TitleBgHeightParam
	{
		get { return 80; }
	}

	protected virtual int ButtonHeight
	{
		get { return 90; }
	}

	/// <summary>
	/// Distance from the bottom of the background to the centre of a button row.
	/// </summary>
	protected virtual int ButtonPositionParam
	{
		get { return 40; }
	}

	public override void SetContent(string titleText, string contentText)
	{
		SetContent(titleText, contentText, ConfirmStyle.Yes);
	}

	public virtual void SetContent(string titleText, string contentText, ConfirmStyle confirmStyle)
	{
		if (!mLayoutInited)
		{
			mYesButtonX = yesButton.transform.localPosition.x;
			mLayoutInited = true;
		}

		titleLabel.text = titleText ?? string.Empty;
		contentLabel.text = contentText ?? string.Empty;

		yesButton.SetActive(confirmStyle != ConfirmStyle.NoButton);
		noButton.SetActive(confirmStyle == ConfirmStyle.YesNo);
		buttonRowNumber = confirmStyle == ConfirmStyle.NoButton ? 0 : 1;

		Vector3 yesPos = yesButton.transform.localPosition;
		yesPos.x = confirmStyle == ConfirmStyle.YesNo ? mYesButtonX : 0f;
		yesButton.transform.localPosition = yesPos;

		yesButtonLabel.text = LocalizationTool.GetText("confirm");
		noButtonLabel.text = LocalizationTool.GetText("cancel");

		UpdateLayout();
	}

	public void SetSpeakerStyle(XiaoChanStyle style)
	{
		if (style == XiaoChanStyle.auto)
		{
			style = Random.Range(0, 2) == 0 ? XiaoChanStyle.normal : XiaoChanStyle.naughty;
		}
		normalSpeaker.SetActive(style == XiaoChanStyle.normal);
		naughtySpeaker.SetActive(style == XiaoChanStyle.naughty);
	}

	protected void UpdateLayout()
	{
		int contentHeight = Mathf.RoundToInt(contentLabel.printedSize.y);
		menuBg.height = titleLabel.height + TitleBgHeightParam / 2 + contentHeight
			+ (ButtonHeight / 2 + ButtonPositionParam) * buttonRowNumber + MenuBgHeightParam;

		contentLabel.transform.localPosition = ContentLabelPos();

		float buttonY = -menuBg.height / 2 + ButtonPositionParam;
		Vector3 yesPos = yesButton.transform.localPosition;
		yesPos.y = buttonY;
		yesButton.transform.localPosition = yesPos;
		Vector3 noPos = noButton.transform.localPosition;
		noPos.y = buttonY;
		noButton.transform.localPosition = noPos;
	}

	/// <summary>
	/// The content sits midway between the title and the button rows.
	/// </summary>
	protected virtual Vector3 ContentLabelPos()
	{
		Vector3 localPos = contentLabel.transform.localPosition;
		localPos.y = (menuBg.height / 2 - titleLabel.height - TitleBgHeightParam / 2 - (menuBg.height / 2 - (ButtonHeight / 2 + ButtonPositionParam) * buttonRowNumber)) / 2;
		return localPos;
	}
}
