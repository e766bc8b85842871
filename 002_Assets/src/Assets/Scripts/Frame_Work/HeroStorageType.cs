/// <summary>
/// Two enums: the kinds of hero storage, and HerpDispatchPossibility's three values.
/// </summary>
public enum HeroStorageType
{
    building,
    invadeSoldier,
    attackCityPreparedSoldier,
    attackCityDispatchedSoldier,
    familyTeam,
    training,
    heroGroup,
}

public enum HerpDispatchPossibility
{
    dispatchable,
    needSetFree,
    undispatchable,
}
