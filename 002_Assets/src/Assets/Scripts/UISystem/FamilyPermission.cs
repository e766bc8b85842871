/// <summary>
/// Rights a family member may hold, and a family team's three stages.
/// </summary>
public enum FamilyPermission
{
    setting,
    announce,
    slogan,
    mail,
    declareWar,
    levelUp,
    dismiss,
    kickMember,
    appoint,
}

public enum FamilyTeamState
{
    Ready,
    Process,
    Finished,
}
