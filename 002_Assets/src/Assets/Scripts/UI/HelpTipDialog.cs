using UnityEngine;

/// <summary>
/// The help tip of a page: a title and a text, without buttons; a touch closes it.
/// </summary>
public class HelpTipDialog : AutoDialog
{
	public override void SetContent(string titleText, string contentText)
	{
		base.SetContent(titleText, contentText, ConfirmStyle.NoButton);
	}
}
