/// <summary>
/// Plain data holders for a family declaring war and for entries in a city attack log.
/// </summary>
public class DeclareWarFamily
{
    public int serverId;
    public int familyId;
    public string familyName;
}

public class AttackCityLogs
{
    public int type;
    public int side;
    public int round;
    public string eventLog;
}
