/*
 * Holds one guild's state as read from server JSON. Parse builds an instance and ParseData fills
 * the scalar fields, while ParseMemberList and ParseChatList fill the two lists in separate calls.
 * chatList stays null until ParseChatList runs, so AddPlayerSpeak and LastFamilyChatInList need
 * that call first. Likewise, ContainsPlayer needs ParseMemberList first. The setters for Level,
 * Activeness, HasNewMoneyPacket and ChatNeedUpdate raise Action events so listeners can refresh,
 * and the chat list is kept in ascending time order after every change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJson;
using SLGSanGuo.DataClass;

public class Family
{
    // 公会变化事件
    public const int LOG_TYPE_CHECK_IN = 1;
    public const int LOG_TYPE_JOIN = 2;
    public const int LOG_TYPE_EXIT = 3;
    public const int LOG_TYPE_UPGRADE = 4;
    public const int LOG_TYPE_CREATE = 5;
    public const int LOG_TYPE_KICK = 6;

    /// <summary>
    /// Each event is null-checked before it is raised, so having no subscribers is fine.
    /// Event_UnreadMessage fires only when ChatNeedUpdate is set to true.
    /// </summary>
    public Action Event_LevelChanged;
    public Action Event_ActivenessChanged;
    public Action Event_UnreadMessage;
    public Action Event_HasNewMoneyPacket;

    private int id;
    private int level;
    private int activeness;
    private string name;
    private int flag;
    private int enterType;
    private int minLevelToEnter;
    private int memberNumber;
    private string slogan;
    private string announcement;
    private string unlockedFamilyIcon;
    private int familyIconId;
    private int familyIconOutlineId;
    private int highestRank;
    private string familyIconString;
    private int hasNewMoneyPacket;

    private List<FamilyMember> memberList;
    private List<CommonChatData> chatList;
    private int declareWarCityId = 0;

    private List<int> ownCityList = new List<int>();
    // 公会界面聊天，记录打开的家族聊天
    private FamilyChat lastFamilyChatInDisplay;

    /// <summary>
    /// Config row for the current level, looked up from DataManager. It is refreshed both in the
    /// Level setter and in ParseData so it never lags behind level.
    /// </summary>
    private FamilyLevelData levelData;
    private bool chatNeedUpdate;

    public int ID { get { return id; } }
    public int Level
    {
        get { return level; }
        set
        {
            level = value;
            // The level is stored before the lookup, and the event is raised last, so handlers see
            // the new level together with its new config row.
            levelData = DataManager.GetFamilyLevelData(level);
            if (Event_LevelChanged != null) Event_LevelChanged();
        }
    }

    public int Activeness
    {
        get { return activeness; }
        set
        {
            activeness = value;
            if (Event_ActivenessChanged != null) Event_ActivenessChanged();
        }
    }

    public int HasNewMoneyPacket
    {
        get { return hasNewMoneyPacket; }
        set
        {
            hasNewMoneyPacket = value;
            if (Event_HasNewMoneyPacket != null) Event_HasNewMoneyPacket();
        }
    }

    public string Name { get { return name; } }
    public int Flag { get { return flag; } }
    public int EnterType { get { return enterType; } }
    public int MinLevelToEnter { get { return minLevelToEnter; } set { minLevelToEnter = value; } }
    public int MemberNumber { get { return memberNumber; } }

    public string Slogan { get { return slogan; } set { slogan = value; } }
    public string Announcement
    {
        get
        {
            // A null or empty announcement reads back as the localized default text, while the
            // field itself stays empty; setting "" therefore shows the default.
            if (string.IsNullOrEmpty(announcement)) return TextManager.GetText("default_announcement");
            return announcement;
        }
        set { announcement = value; }
    }

    public string UnlockedFamilyIcon { get { return unlockedFamilyIcon; } set { unlockedFamilyIcon = value; } }
    public int FamilyIconId { get { return familyIconId; } set { familyIconId = value; } }
    public int FamilyIconOutlineId { get { return familyIconOutlineId; } set { familyIconOutlineId = value; } }
    public string FamilyIconString { get { return familyIconString; } set { familyIconString = value; } }
    public int HighestRank { get { return highestRank; } set { highestRank = value; } }
    public List<FamilyMember> MemberList { get { return memberList; } }

    public List<CommonChatData> ChatList { get { return chatList; } }
    public List<int> OwnCityList { get { return ownCityList; } }

    public int DeclareWarCityId { get { return declareWarCityId; } set { declareWarCityId = value; } }
    public FamilyChat LastFamilyChatInDisplay { get { return lastFamilyChatInDisplay; } set { lastFamilyChatInDisplay = value; } }

    public CommonChatData LastFamilyChatInList
    {
        get
        {
            // Returns null for an empty list. chatList must already exist, which means
            // ParseChatList has run.
            if (chatList.Count == 0) return null;
            return chatList[chatList.Count - 1];
        }
    }

    public FamilyLevelData LevelData { get { return levelData; } }

    public bool ChatNeedUpdate
    {
        get { return chatNeedUpdate; }
        set
        {
            chatNeedUpdate = value;
            // Only a true value notifies listeners; setting false clears the flag silently.
            if (chatNeedUpdate && Event_UnreadMessage != null)
            {
                Event_UnreadMessage();
            }
        }
    }

    #region 解析

    public static Family Parse(JsonObject data)
    {
        Family instance = new Family();
        instance.ParseData(data);
        return instance;
    }

    public void ParseData(JsonObject data)
    {
        id = Convert.ToInt32(data["teamid"]);
        // ParseData writes the fields directly rather than going through the setters, so parsing
        // raises no Event_LevelChanged or Event_ActivenessChanged, and levelData has to be loaded
        // by hand on the next line.
        level = Convert.ToInt32(data["lv"]);
        levelData = DataManager.GetFamilyLevelData(level);
        activeness = Convert.ToInt32(data["activeness"]);
        name = data["name"].ToString();
        // The same "icon" value feeds both flag and FamilyIconId.
        flag = Convert.ToInt32(data["icon"]);

        FamilyIconId = Convert.ToInt32(data["icon"]);
        FamilyIconOutlineId = Convert.ToInt32(data["outline"]);
        HighestRank = Convert.ToInt32(data["highRank"]);
        FamilyIconString = Convert.ToString(data["iconStr"]);
        enterType = Convert.ToInt32(data["enterType"]);
        minLevelToEnter = Convert.ToInt32(data["minlv"]);
        memberNumber = Convert.ToInt32(data["userNum"]);
        slogan = data["slogan"].ToString();
        announcement = data["bulletin"].ToString();
        // "iconUnlock" is optional, and when it is absent the previous value is kept. Every other
        // key is read unconditionally.
        if (data.ContainsKey("iconUnlock")) UnlockedFamilyIcon = Convert.ToString(data["iconUnlock"]);
    }

    public void ParseMemberList(JsonArray data)
    {
        // The list is created with a capacity on the first parse and cleared and reused
        // afterwards, so a reference obtained through MemberList keeps seeing the current members.
        if (memberList == null)
        {
            memberList = new List<FamilyMember>(data.Count);
        }
        else
        {
            memberList.Clear();
        }
        foreach (JsonObject memberData in data)
        {
            FamilyMember member = FamilyMember.Parse(memberData);
            memberList.Add(member);
        }
    }

    // 解析新聊天
    public void ParseChatList(JsonArray data, bool clearOldData)
    {
        // When the list already exists and clearOldData is false, the new batch is appended to the
        // old entries.
        if (chatList == null)
        {
            chatList = new List<CommonChatData>(data.Count);
        }
        else if (clearOldData)
        {
            chatList.Clear();
        }
        // The newest entry is captured before the loop, so the whole batch is filtered against
        // what was held beforehand. For example, with a last time of 100, incoming times 90, 100
        // and 120 add only 120. After a clear it is null and everything is added.
        CommonChatData lastChatInList = LastFamilyChatInList;
        foreach (JsonObject chatObj in data)
        {
            CommonChatData chat = new CommonChatData();
            chat.uid = Convert.ToInt32(chatObj["uid"]);
            chat.playerName = chatObj["nick"].ToString();
            chat.words = chatObj["words"].ToString();
            chat.time = Convert.ToInt64(chatObj["time"]);
            chat.headIconId = Convert.ToInt32(chatObj["headIcon"]);
            chat.vip = Convert.ToInt32(chatObj["vip"]);

            if (lastChatInList == null || lastChatInList != null && chat.time > lastChatInList.time)
            {
                chatList.Add(chat);
            }
        }

        // 聊天升序，排序下
        chatList.Sort(SortChatDataAscend);
    }

    /// <summary>
    /// The message is added locally without the time filter, and the re-sort places it by its
    /// timestamp even if it is older than the tail.
    /// </summary>
    public void AddPlayerSpeak(CommonChatData chat)
    {
        chatList.Add(chat);
        chatList.Sort(SortChatDataAscend);
    }

    /// <summary>
    /// A linear scan over the members, which needs ParseMemberList to have run first.
    /// </summary>
    public bool ContainsPlayer(int uid)
    {
        foreach (FamilyMember member in memberList)
        {
            if (member.uid == uid) return true;
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Compares the long times and returns a sign instead of subtracting them, so a large time
    /// difference cannot overflow the int result.
    /// </summary>
    private int SortChatDataAscend(CommonChatData chat1, CommonChatData chat2)
    {
        if (chat1.time > chat2.time) return 1;
        else if (chat1.time == chat2.time) return 0;
        else return -1;
    }

    /// <summary>
    /// Orders the owner first and everyone else by ascending uid; for example, uids 30 (owner), 5
    /// and 12 sort as 30, 5, 12.
    /// </summary>
    private int SortMember(FamilyMember member1, FamilyMember member2)
    {
        if (member1.role == FamilyRole.Owner) return -1;
        if (member2.role == FamilyRole.Owner) return 1;
        if (member1.uid > member2.uid) return 1;
        else if (member1.uid == member2.uid) return 0;
        else return -1;
    }
}
