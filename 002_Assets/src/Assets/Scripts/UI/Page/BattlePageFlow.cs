// What the battle page shows: the fight, then its result, then the end (only the finish button).
public enum BattlePageFlow
{
    Battle,
    Result,
    /// <summary>
    /// End is also the value the page holds before any battle has started.
    /// </summary>
    End,
}
