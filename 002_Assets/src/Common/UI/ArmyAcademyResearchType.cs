/// <summary>
/// Five research states; locked is 0, the default.
/// </summary>
public enum ArmyAcademyResearchType
{
    locked,
    notAvailable,
    available,
    process,
    finished,
}
