/// <summary>
/// Army ids; None (0) marks no army, as in a round's AEMT and DEMT.
/// </summary>
public enum SoldierId
{
    None = 0,
    ZhuanJia = 1,
}
