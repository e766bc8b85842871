using System.Collections.Generic;

/// <summary>
/// List and dict are separate collections. Nothing here keeps them in step, so callers adding or
/// removing an entry must update both.
/// </summary>
public class NewRechargeDatas
{
    public bool isDataUpdated;
    public List<NewRechargeData> list = new List<NewRechargeData>();
    public Dictionary<int, NewRechargeData> dict = new Dictionary<int, NewRechargeData>();
}

public class NewRechargeData
{
    /// <summary>
    /// 如果有对应的礼包类型的话，就把耶可包的ID放在这里
    /// </summary>
    public int DailyGiftID;
    /// <summary>
    /// 购买后得到的钻石数量(1,1)
    /// </summary>
    public int Gifts;
    /// <summary>
    /// 礼包ID
    /// </summary>
    public int ID;
    /// <summary>
    /// 礼包图片名称
    /// </summary>
    public string Image;
    /// <summary>
    /// 限时额外赠送钻石数量 
    /// </summary>
    public int LimitTimeReward;
    /// <summary>
    /// 名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 全部的额外赠送数量
    /// </summary>
    public int Number;
    /// <summary>
    /// 过期额外赠送钻石数量
    /// </summary>
    public int OverTimeReward;
    /// <summary>
    /// 价格文本
    /// </summary>
    public string Price;
    /// <summary>
    /// 返利倍数
    /// </summary>
    public int Rebate;
    /// <summary>
    /// 首充返利钻石
    /// </summary>
    public int Reward;
    /// <summary>
    /// 充值的规则，是返利的支付类型，代表玩家充值换算的
    /// 货币类型 根据币种兑换汇率不同而不同
    /// </summary>
    public int Rule;
    /// <summary>
    /// 礼包类型
    /// </summary>
    public int Type;

    public string ProductId;

    public string PriceName;

    /// <summary>
    /// Copies every field from the source. A null source leaves this instance unchanged. Any new
    /// field must be added here too, or it will not be copied.
    /// </summary>
    public void CopyData(NewRechargeData from)
    {
        if (from != null)
        {
            this.DailyGiftID = from.DailyGiftID;
            this.Gifts = from.Gifts;
            this.ID = from.ID;
            this.Image = from.Image;
            this.LimitTimeReward = from.LimitTimeReward;
            this.Name = from.Name;
            this.Number = from.Number;
            this.OverTimeReward = from.OverTimeReward;
            this.Price = from.Price;
            this.Rebate = from.Rebate;
            this.Reward = from.Reward;
            this.Rule = from.Rule;
            this.Type = from.Type;
            this.ProductId = from.ProductId;
            this.PriceName = from.PriceName;
        }
    }
}
