/// <summary>
/// Holds one player's ranking entry: placement, kill count, two reward amounts and whether the
/// reward has already been claimed.
/// </summary>
public class SelfRankData
{
    public int rank = 0;                         //名次
    public int kill = 0;                         //击杀
    public int rewardCount1 = 0;                          //奖励数量1
    public int rewardCount2 = 0;                          //奖励数量2
    public bool rewardIsRecv = false;                      //奖励已领取
}
