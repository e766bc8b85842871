/// <summary>
/// Hero sort orders; values run from 0 with ByAll last.
/// </summary>
public enum SortType
{
    ByForce,
    ByWisdom,
    ByLeadership,
    ByAll,
}
