/// <summary>
/// Kinds of item, numbered upward from Resource = 1.
/// </summary>
public enum ItemType
{
    Resource = 1,
    YuanBao,
    Prop,
    Hero,
    Soldier,
    AP,
    VIP,
    VipExp,
    HeroSoul,
    Contribution,
}
