/// <summary>
/// Task and hero enums with explicit, non-sequential values (such as 1 and 7, or 4 and 5) that must
/// stay fixed.
/// </summary>
public enum TaskState_Old
{
    Process = 1,
}

public enum TaskTypeMask
{
    MajorTask = 1,
    MinorTask = 2,
    DailyTask = 3,
}

public enum TaskTargetTypeMask
{
    BuildingLevel = 1,
    JoinFamily = 7,
}

public enum TaskPublisherTypeMask
{
    NPC = 1,
    Hero = 2,
    Soldier = 3,
    Worker = 4,
    CityOwner = 5,
}

public enum HeroQualityMask
{
    HeroGolden = 4,
    HeroRed = 5,
}
