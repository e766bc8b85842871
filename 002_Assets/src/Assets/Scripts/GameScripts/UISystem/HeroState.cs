/// <summary>
/// States a hero can be in; values run from 0 with Free first.
/// </summary>
public enum HeroState
{
    Free,
    InBuilding,
    InArmy,
    AttackCityPrepared,
    AttackCityDispatched,
    FamilyTeamIdle,
    FamilyTeamProcess,
    FamilyTeamFinished,
}
