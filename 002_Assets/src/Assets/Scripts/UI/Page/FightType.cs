/// <summary>
/// Record kinds and fighter pairs; BattleManager reads soldier sides from FightType.
/// </summary>
public enum FightDataType
{
    fight,
    skill,
}

public enum FightType
{
    SoldierToSoldier,
    HeroToSoldier,
    SoldierToHero,
    HeroToHero,
}
