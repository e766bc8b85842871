/// <summary>
/// Four leader values, Leader0 through Leader3, numbered zero to three.
/// </summary>
public enum ACArmyLeader
{
    Leader0 = 0,
    Leader1 = 1,
    Leader2 = 2,
    Leader3 = 3,
}
