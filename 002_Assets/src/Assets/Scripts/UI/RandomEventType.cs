/// <summary>
/// Random event kinds numbered from 1: FindHero 1 through FindHeroSoul 13.
/// </summary>
public enum RandomEventType
{
    FindHero = 1,
    FindResource,
    FindDoubleResource,
    FindRobber,
    Nothing,
    CrazyCollect,
    FinishBuild,
    ShopDiscount,
    KillRobber,
    GetTask,
    GetProp,
    SecretShopShow,
    FindHeroSoul,
}
