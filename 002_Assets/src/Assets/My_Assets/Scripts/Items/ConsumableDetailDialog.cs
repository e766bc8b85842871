using System;
using UnityEngine;

/// <summary>
/// The workshop's detail dialog of a consumable or an equipment; equipment can be composed from it.
/// </summary>
public class ConsumableDetailDialog : DescDialog
{
	public void SetContent(Resource resource, string spriteName, string titleText, string messageText, ConfirmStyle confirmStyle, Action<bool> confirmCallback)
	{
		SetContent(resource, spriteName, titleText, messageText, confirmStyle);
		SetConfirmCallback(confirmCallback);
	}
}
