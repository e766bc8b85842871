/*
 * FixedDialog whose SetContent override only forwards both texts to the base.
 */
using UnityEngine;

public class PropDialog : FixedDialog
{
	public override void SetContent(string titleText, string contentText)
	{
		base.SetContent(titleText, contentText);
	}
}
