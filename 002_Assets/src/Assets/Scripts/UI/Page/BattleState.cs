/// <summary>
/// Steps of a battle round, in the order they are declared.
/// </summary>
public enum BattleState
{
    None,
    RoundReady,
    StandOut,
    LaunchSkill,
    EnterBattleField,
    Battle,
    ExitBattleField,
}
