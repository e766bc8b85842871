/// <summary>
/// Keys of help tips, valued 0 to 7 in declared order.
/// </summary>
public enum OnceHelpTipKey
{
    armyTrain,
    family,
    heroTrain,
    invade,
    tournament,
    vassal,
    robber,
    attackCity,
}
