/*
 * Description dialog with hit-point, attack and defence labels. Each shorter SetContent overload
 * forwards with an empty sprite and zero stats, and speed is accepted but never displayed.
 */
using UnityEngine;

public class SoldierDescDialog : DescDialog 
{
	public UILabel hpLabel;
	public UILabel attackLabel;
	public UILabel defenceLabel;
	
	protected virtual int PropertyPadding
	{
		get
		{
			return 20;
		}
	}

	protected override int MenuBgHeightParam
	{
		get
		{
			return 158;
		}
	}
	
	public override void SetContent(string titleText, string messageText)
	{
		SetContent(string.Empty, 0, 0, 0, 0, titleText, messageText, ConfirmStyle.Yes);
	}
	
	public override void SetContent(string titleText, string messageText, ConfirmStyle confirmStyle)
	{
		SetContent(string.Empty, 0, 0, 0, 0, titleText, messageText, confirmStyle);
	}
	
	public override void SetContent(string spriteName, string titleText, string messageText, ConfirmStyle confirmStyle)
	{
		SetContent(spriteName, 0, 0, 0, 0, titleText, messageText, confirmStyle);
	}
	
	public virtual void SetContent(string spriteName, int hp, int attack, int defence, int speed, string titleText, string messageText, ConfirmStyle confirmStyle)
	{
		hpLabel.text = hp.ToString();
		attackLabel.text = attack.ToString();
		defenceLabel.text = defence.ToString();
		base.SetContent(spriteName, titleText, messageText, confirmStyle);
	}
	
	protected override Vector3 ContentLabelPos()
	{
		Vector3 localPos = contentLabel.transform.localPosition;
		// Centres the label between A, the bottom of the title area (menuBg.height/2 - title
		// height - TitleBgHeightParam/2), and B, the top of the bottom band of button rows,
		// paddings and two stat-label heights, using (A - B)/2. For example, with height 400,
		// title 40, param 60, one row of 100 and label 30: A = 130, B = 0, y = 65.
		localPos.y = (this.menuBg.height / 2 - titleLabel.height - TitleBgHeightParam / 2 - (this.menuBg.height / 2 - (ButtonHeight / 2 + ButtonPositionParam) * buttonRowNumber - PropertyPadding * 2 - hpLabel.height * 2)) / 2;
		return localPos;
	}
}
