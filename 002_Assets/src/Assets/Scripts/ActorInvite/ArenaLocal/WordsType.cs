/// <summary>
/// Kinds of words, numbered zero to five in declared order.
/// </summary>
public enum WordsType
{
    buy,
    click,
    count,
    idle,
    rap,
    refresh,
}
