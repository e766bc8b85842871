/*
 * Message dialog whose title is always the localized protection-period text. Every SetContent
 * overload ignores any given title and forwards to the base, and the two-argument overload forces
 * the Yes style.
 */
using UnityEngine;

public class ProtectDialog : AutoDialog
{
	protected override int TitleBgHeightParam
	{
		get
		{
			return 62;
		}
	}
	
	protected override int ButtonPositionParam
	{
		get
		{
			return 58;
		}
	}
	
	public override void SetContent(string titleText, string contentText)
	{
		base.SetContent(LocalizationTool.GetText("protect_period"), contentText, ConfirmStyle.Yes);
	}
	
	public override void SetContent(string titleText, string contentText, ConfirmStyle confirmStyle)
	{
		base.SetContent(LocalizationTool.GetText("protect_period"), contentText, confirmStyle);
	}
	
	public virtual void SetContent(string contentText, ConfirmStyle confirmStyle)
	{
		base.SetContent(LocalizationTool.GetText("protect_period"), contentText, confirmStyle);
	}
}
