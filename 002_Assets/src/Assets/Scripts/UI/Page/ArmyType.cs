/// <summary>
/// Army type whose values 1 to 3 BattleManager.Ke compares as a counter ring.
/// </summary>
public enum ArmyType
{
}
