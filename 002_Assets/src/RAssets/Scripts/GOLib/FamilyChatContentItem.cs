/*
 * Fills a family chat row when FamilyChat is set: speaker, message, and time read as milliseconds
 * after the 1970 epoch, shifted to local time and shown as HH:mm:ss.
 */
using System;
using UnityEngine;


public class FamilyChatContentItem : MonoBehaviour {
	
	public UILabel speakerLabel;
	public UILabel timeLabel;
	public UILabel speakContentLabel;
	
	private FamilyChat familyChat;
	
	public FamilyChat FamilyChat{
		set{
			familyChat = value;
			if (familyChat != null) {
				speakerLabel.text = familyChat.name;
				DateTime date = new DateTime(1970,1,1).ToLocalTime().AddMilliseconds(familyChat.time);
				timeLabel.text = date.ToString("HH:mm:ss");
				speakContentLabel.text = familyChat.words;
			}
		}
		get{
			return familyChat;
		}
	}
	
	void Start () {
		
	}
	
	void Update () {
	
	}
}
