/// <summary>
/// Holds one construct type id as a compile-time int constant.
/// </summary>
public static class ConstructType
{
    public const int AttackCityMoveg = 2;
}
