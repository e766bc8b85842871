/// <summary>
/// Stages of a city attack, with Idle an alias of Close (0), and gates numbered 1 to 5.
/// </summary>
public enum AttackCityState
{
    Close = 0,
    NotOpen = 1,
    DeclareAndSendArmy = 2,
    PreWar = 3,
    InWar = 4,
    Result = 5,
    Idle = Close,
}

public enum GateId
{
    EastGate = 1,
    SouthGate = 2,
    WestGate = 3,
    NorthGate = 4,
    InnerCity = 5,
}
