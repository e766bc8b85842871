/*
 * Chat message record that holds sender and receiver details plus a chat type, which defaults to
 * world.
 */
using GOLib;

public class CommonChatData
{
    public int uid;
    public string playerName;
    public int headIconId;
    public int vip;
    public string words;
    public long time;

    public int receivePlayerId;         //消息接受玩家的id
    public string receivePlayerName;
    public int receiveHeadIconId;
    public int receiveVip;
    public ChatType chatType = ChatType.world;
}
