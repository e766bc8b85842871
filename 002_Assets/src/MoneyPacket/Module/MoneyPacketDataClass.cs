using System.Collections.Generic;

/// <summary>
/// One red packet and its receivers. The total claim count defaults to 20 until it is set.
/// </summary>
public class MoneyPacketGiver
{
    /// <summary>
    /// 流水ID
    /// </summary>
    public int packetId;
    /// <summary>
    /// 是否自己已经抢过了
    /// </summary>
    public bool isSlefReceived;
    /// <summary>
    /// 是否可以继续抢
    /// </summary>
    public bool canReceived;
    /// <summary>
    /// 总共被领取的次数
    /// </summary>
    public int receivedMoneyPacketCount;
    /// <summary>
    /// 总共可领取的次数
    /// </summary>
    public int totalMoneyPacketCount = 20;
    /// <summary>
    /// 领取玩家的信息
    /// </summary>
    public List<MoneyPacketReceiver> receiverList = new List<MoneyPacketReceiver>();
    /// <summary>
    /// 发红包的玩家的信息
    /// </summary>
    public int playerId;
    public string playerName;
    public long time;
    public int headIconId;
    public int vipLevel;

    public void SortReceiverList()
    {
        this.receiverList.Sort(SortByTime);
    }

    /// <summary>
    /// Sorts newest first by comparing b to a. Receive times 10, 30, 20 become 30, 20, 10.
    /// </summary>
    private static int SortByTime(MoneyPacketReceiver a, MoneyPacketReceiver b)
    {
        return b.ReceivedTime.CompareTo(a.ReceivedTime);
    }
}

public class MoneyPacketReceiver
{
    public int playerId;
    public string playerName;
    public long ReceivedTime;
    public int headIconId;
    public int vipLevel;
    /// <summary>
    /// 领取金钱数量
    /// </summary>
    public int gainedMoneyAmount;
}
