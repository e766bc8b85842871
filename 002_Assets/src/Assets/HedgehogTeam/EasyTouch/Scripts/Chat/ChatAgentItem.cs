/*
 * Keeps one pooled chat row under root for a CommonChatData. Setting the data first retypes the
 * player's own world or family messages. The current row is kept only if its chat type still
 * matches; otherwise it goes back to worldChatUI and a new one is taken. The data is then passed
 * to the row for display.
 */
using UnityEngine;

public class ChatAgentItem : MonoBehaviour {
	public Transform root;

	private CommonChatData commonChatData;

	public CommonChatData CommonChatData 
	{
		get { return commonChatData; }
		set { commonChatData = value;
			GetAppropriateChatItem();
		}
	}

	private CommonChatItem commonChatItem;
	public CommonChatItem CommonChatItem
	{
		get { return commonChatItem; }
	}
	
	private void GetAppropriateChatItem()
	{
		// Changes chatType on the data object itself, so the pooled row picked below is the
		// own-message variant.
		if (commonChatData.uid==Player.UID)
		{
			if (commonChatData.chatType==ChatType.world)
				commonChatData.chatType = ChatType.myWorld;
			else if (commonChatData.chatType==ChatType.family)
				commonChatData.chatType = ChatType.myFamily;
		}

		if (commonChatItem != null)
		{
			if (commonChatItem.CommonChatData!=null)
			{
				if (commonChatItem.CommonChatData.chatType != commonChatData.chatType)
					DropUnusedChatItem();
			}
			else
				DropUnusedChatItem();
				
		}

		if (commonChatItem == null)
		{
			commonChatItem = RequestNewChatItem();
		}

		commonChatItem.CommonChatData = commonChatData;
	}
	
	private void DropUnusedChatItem()
	{
		UISystem.Instance.worldChatUI.RecycleChatItem(commonChatItem);
		commonChatItem = null;
	}
	
	private CommonChatItem RequestNewChatItem()
	{
		return UISystem.Instance.worldChatUI.GetAvailableChatItem(commonChatData.chatType,root);
	}
}
