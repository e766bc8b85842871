/// <summary>
/// Kinds of player information; values run 0 to 5 in declaration order.
/// </summary>
public enum PlayerInfoType
{
    mine,
    subCity,
    rankInfo,
    familyEnemy,
    family,
    upperCity,
}
