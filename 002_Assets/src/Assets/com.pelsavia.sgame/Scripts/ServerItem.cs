/*
 * Row in the server list. SetContent copies a ServerData into the row, points the click event at
 * the initial UI's server handler, and builds a label from name and status text, wrapped in a
 * color chosen by status. CopyConstruct copies another row's handler, label text and connection
 * fields. OnClick plays a sound and raises the event with this row.
 */
using UnityEngine;
using System;

public class ServerItem : MonoBehaviour {

	public System.Action<ServerItem> Event_ServerButtonOnClick;

	public UISprite background;

    public UILabel  serverName;
    public int    serverId;
    private string serverNameNoStatus;
    public string serverNameStr;
    public string host;
    public int    port;
    public int    status;
    public string statusStr;

    public UISprite[] sprites;

	public string ServerNameNoStatus
	{
		get
		{
			return serverNameNoStatus;
		}
		set
		{
			serverNameNoStatus = value;
		}
	}

	void Start() {
        // The sprites array is replaced with one holding just the background when the object
        // starts.
        sprites = new UISprite[]{background};
    }

    public void CopyConstruct(ServerItem item)
    {
        Event_ServerButtonOnClick = item.Event_ServerButtonOnClick;
        ServerName.text = item.ServerName.text;
        serverNameNoStatus = item.serverNameNoStatus;
        serverId = item.serverId;
        host = item.host;
        port = item.port;
        status = item.status;
        statusStr = item.statusStr;
    }

    public void SetContent(ServerData data, bool showArea = false, string areaName = "")
    {
        Event_ServerButtonOnClick = UISystem.Instance.initialUI.ServerButtonOnClick;
        // With showArea set, area Alpha, server S1 and status text New give Alpha S1(New);
        // otherwise the label is S1(New).
        if(showArea)
           ServerName.text = string.Format("{0} {1}({2})", areaName, data.serverName, data.statusStr);
        else
            ServerName.text = string.Format("{0}({1})", data.serverName, data.statusStr);
        serverNameNoStatus = data.serverName;
        serverId = data.serverId;
        host = data.host;
        port = data.port;
        status = data.status;
        statusStr = data.statusStr;
        serverNameStr = data.serverName;

        // Status 0 wraps the label in NGUI gray color markup, statuses 1 to 3 use the Constant
        // color formats, and any other status leaves it uncolored.
        if(status == 0)
        {
            ServerName.text = string.Format("[808080]{0}[-]",ServerName.text);
        }
        else if(status == 1)
        {
            ServerName.text = string.Format(Constant.Str_COLOR_C,ServerName.text);
        }
        else if(status == 2)
        {
            ServerName.text = string.Format(Constant.Str_COLOR_S,ServerName.text);
        }
        else if(status == 3)
        {
            ServerName.text = string.Format(Constant.Str_COLOR_Prepare,ServerName.text);
        }
    }
    public UILabel ServerName
    {
        get
        {
            return serverName;
        }
        set
        {
            serverName = value;
        }
    }

    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if(Event_ServerButtonOnClick != null)
            Event_ServerButtonOnClick(this);
    }
}
