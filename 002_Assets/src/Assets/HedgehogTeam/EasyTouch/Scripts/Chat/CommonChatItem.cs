/*
 * Displays one chat message row and opens a player info dialog when the sender's head icon is
 * tapped. Setting CommonChatData fills the labels and sizes the speech bubble to the text. A tap
 * looks the sender up in a small static cache shared by all rows. On a miss it asks the network,
 * caches the reply and shows it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;
public class CommonChatItem : MonoBehaviour {
	public UILabel speakerNameLabel;
	public UILabel timeLabel;
	public UILabel wordsLabel;
	public HeadIconForScaleItem headIconItem;
	public VipItem vipItem;
	public UISprite wordsBackgroundSprite;

	private CommonChatData commonChatData;
	public CommonChatData CommonChatData 
	{
		get { return commonChatData; }
		set { commonChatData = value;
			if (commonChatData!=null)
			{
				if (commonChatData.chatType == ChatType.chatTime)
				{
					// The time field is milliseconds since 1970-01-01 UTC, shifted into local
					// time. Time-stamp rows show only the clock when the date is today.
					System.DateTime time = new System.DateTime(1970, 1, 1).ToLocalTime().AddMilliseconds((double)commonChatData.time);
					if (time.Date == DateTime.Now.Date)
					{
						timeLabel.text = time.ToString("HH:mm:ss");
					}
					else
					{
						timeLabel.text = time.ToString("yyyy/MM/dd HH:mm:ss");

					}
				}
				else
				{
					if (commonChatData.chatType == ChatType.myPrivateChat)
					{
						speakerNameLabel.text = String.Format(LocalizationTool.GetText("chat_to_"), commonChatData.receivePlayerName);
					}
					else
						speakerNameLabel.text = commonChatData.playerName;

					System.DateTime time = new System.DateTime(1970, 1, 1).ToLocalTime().AddMilliseconds((double)commonChatData.time);
					timeLabel.text = time.ToString("HH:mm:ss");
					
					// The text is laid out at a fixed 355 wrap width first so printedSize gives
					// the real line width. The bubble is that width plus 28, with a floor of 86:
					// printed 40 gives 86 and printed 200 gives 228. The label then shrinks to its
					// printed width, and the bubble grows to the label height plus 10.
					wordsLabel.width = 355;
					wordsLabel.text = commonChatData.words;

					int width = 28 + Mathf.RoundToInt(wordsLabel.printedSize.x);
					if (width < 86)
						width = 86;

					wordsBackgroundSprite.width = width;

					wordsLabel.width = Mathf.RoundToInt(wordsLabel.printedSize.x) + 1;
					wordsBackgroundSprite.height = 10 + wordsLabel.height;

					headIconItem.HeadIconId = commonChatData.headIconId;

					vipItem.VipLevel = commonChatData.vip;
				}
			}
		}
	}


	//玩家头像响应
	public void HeadIconOnClick()
	{
		if (commonChatData!=null)
			if ((commonChatData.chatType == ChatType.world) || (commonChatData.chatType == ChatType.privateChat))
			{
				SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

				PlayerInfo cachedInfo = TyrToGetCachedPlayerInfo(commonChatData.uid);
				if (cachedInfo != null)
					UISystem.ShowPlayerInfoDialog(cachedInfo);
				else
				{
					NetworkManager.GetPlayerInfo(commonChatData.uid, GetPlayerInfoCallback);
				}
			}
	}	

	private void GetPlayerInfoCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(String.Format("GetPlayerInfoCallback --------------- with code:{0} data:{1}",

		                        code, data));
		if (code == NetworkManager.CODE_OK)
		{
			PlayerInfo info = new PlayerInfo();
			info.Reset();
			info.Parse(data);

			AddPlayerInfoToCache(info);

			UISystem.ShowPlayerInfoDialog(info);
		}
	}

	private static List<PlayerInfo> cachedPlayerInfoList = new List<PlayerInfo> ();
	private static int cacheListIndex = 0;
	private static PlayerInfo TyrToGetCachedPlayerInfo(int playerId)
	{
		for (int i=0; i<cachedPlayerInfoList.Count; i++)
			if (cachedPlayerInfoList[i].playerId == playerId)
				return cachedPlayerInfoList[i];
		return null;
	}

	private static void AddPlayerInfoToCache(PlayerInfo whichPlayerInfo)
	{
		if (whichPlayerInfo!=null)
		{
			//index start from 0
			if (cachedPlayerInfoList.Count > 3)
			{
				cachedPlayerInfoList[cacheListIndex] = whichPlayerInfo;
				cacheListIndex ++;

				//index 0 1 2
				if (cacheListIndex > 2)
					cacheListIndex = 0;
			}
			else
				cachedPlayerInfoList.Add(whichPlayerInfo);
		}
	}

}
