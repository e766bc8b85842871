/// <summary>
/// Build progress states; Constructing, BuildingState.NoState and BuildingStateId.Construction all
/// equal Building, and BuildingState.Locked is the int 0.
/// </summary>
public enum BuildState
{
    Preparing,
    Building,
    Built,
    Constructing = Building,
}

public static class BuildingState
{
    public const int Locked = 0;
    public const BuildState NoState = BuildState.Building;
}

public static class BuildingStateId
{
    public const BuildState Construction = BuildState.Building;
}
