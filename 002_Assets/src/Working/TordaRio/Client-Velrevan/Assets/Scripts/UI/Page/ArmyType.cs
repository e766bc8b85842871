public enum ArmyType
{
}
