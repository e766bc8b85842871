/// <summary>
/// Plain record of one server: ids, name, address, port and status.
/// </summary>
public class ServerData
{
    public int  areaId;
    public int    serverId;
    public string serverName;
    public string host;
    public int    port;
    public int    status;
    public string statusStr;
}
