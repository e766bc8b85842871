/*
 * Confirmation dialog that also shows a diamond cost. The inherited overloads route through the
 * four-argument SetContent with a cost of 0, so the cost label is rewritten on every call. Three
 * layout parameters are overridden.
 */
using UnityEngine;

public class ResourceCostDialog : AutoDialog
{
	public UILabel diamondCostLabel;
	
	protected override int MenuBgHeightParam
	{
		get
		{
			return 94;
		}
	}
	
	protected override int ButtonHeight
	{
		get
		{
			return 110;
		}
	}
	
	protected override int ButtonPositionParam
	{
		get
		{
			return 70;
		}
	}
	
	public override void SetContent(string titleText, string contentText)
	{
		SetContent(titleText, contentText, 0, ConfirmStyle.Yes);
	}
	
	public override void SetContent(string titleText, string contentText, ConfirmStyle confirmStyle)
	{
		SetContent(titleText, contentText, 0, confirmStyle);
	}
	
	public virtual void SetContent(string titleText, string contentText, int cost, ConfirmStyle confirmStyle)
	{
		base.SetContent(titleText, contentText, confirmStyle);
		diamondCostLabel.text = cost.ToString();
	}
}
