/*
 * Shows one mail row with a title, a formatted end time, the sender, an unread background and an
 * attachment marker. Assigning a non-null MailData redraws the row, and Refresh and
 * RefreshReadState expect mailData to be set. OnClick plays the button sound and passes this row
 * to Event_OnClick.
 */
using UnityEngine;
using System;

public class MailItem : MonoBehaviour {
    
    #region Special Event
    public  Action<MailItem>	Event_OnClick;
	#endregion

    #region Public Api
    public GameObject unreadBG;
	public UILabel titleLabel;
	public UILabel timeLabel;
	public UILabel nameLabel;
    public GameObject attachmentIcon;
	
	private MailData mailData;
	
	public MailData MailData
	{
		get{return mailData;}
        set
        {
            mailData = value;

            if (mailData != null)
                Refresh();
        }
	}

    public void Refresh()
    {
        titleLabel.text = mailData.title;
        timeLabel.text = CommonTools.TimeToFormat(mailData.endTime, false);
        nameLabel.text = mailData.from;

        RefreshReadState();

        // The attachment marker shows only for unread mail that has an attachment, so it
        // disappears once the mail is read.
        if (!mailData.read && mailData.hasAttachment)
        {
            attachmentIcon.SetActive(true);
        }
        else
        {
            attachmentIcon.SetActive(false);
        }
    }

    public void RefreshReadState()
    {
        unreadBG.SetActive(!mailData.read);
    }
    
    #endregion
    #region MonoBehaviour功能函数
    #endregion
    #region Public API
    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }
    }
	#endregion
}
