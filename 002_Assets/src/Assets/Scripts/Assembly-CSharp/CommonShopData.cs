/// <summary>
/// One shop slot built from a server shop entry. The callbacks overwrite every field, so these
/// defaults only hold for instances that are never parsed.
/// </summary>
public class CommonShopData
{
    // server data
    public int rid;
    public int num;
    public int price;
    public bool isCut;
    public int type = 1;        //默认为1，物品
    public int pos = 1;         //默认为1，位置合理
    public int currency = 1001;  //物品价格类型
    public bool canBuy = true;      //可否购买
}
