/*
 * Holds one player's profile as the client shows it, along with the family role enum it uses.
 * Parse copies fields from a server profile response into the instance, and Reset puts the
 * instance back to placeholder values.
 */
using System;
using SimpleJson;

/// <summary>
/// 公会权限等级
/// </summary>
public enum FamilyRole
{
	/// <summary>
	/// Members take the values 0 to 3 in order. The last three names are aliases with the same
	/// values, so a server role of 2 parses as Deputy, which equals ViceOwner.
	/// </summary>
	Free,
	Common,
	Deputy,
	Chief,
	Member = Common,
	ViceOwner = Deputy,
	Owner = Chief
}

public class PlayerInfo
{
    public PlayerInfo() { }

    // 玩家信息
    public int playerId;
    public int playerIconId;
    public string playerName;
    public string playerIconSpriteName;
    public int provinceAreaId;
    public int cityAreaId;
    public string cityName;
    public int cityLevel;
    public int population;
    public int subCityCount;
    public int buildingRank;
    public int buildingValue;
    public int herosRank;
    public int herosValue;
    public int fightingRank;
    public int fightingValue;
    public int vip;

    public FamilyRole familyRole;
    public string playerFamilyName;
    public int playerFamilyId;

    public bool isNPC;

    /// <summary>
    /// Strings get placeholder text rather than empty values, numbers go to 0 and the role goes to
    /// Free.
    /// </summary>
    public void Reset()
    {
        playerId = 0;
        playerIconId = 0;
        playerName = "null";
        playerIconSpriteName = "worker_1000";
        provinceAreaId = 0;
        cityAreaId = 0;
        cityName = "null";
        cityLevel = 0;
        population = 0;
        subCityCount = 0;
        buildingRank = 0;
        buildingValue = 0;
        herosRank = 0;
        herosValue = 0;
        fightingRank = 0;
        fightingValue = 0;
        vip = 0;
        isNPC = false;
        playerFamilyName = string.Empty;
        playerFamilyId = 0;
        familyRole = FamilyRole.Free;
    }

    /// <summary>
    /// Reads "uid", "houseLevel" and "rank" from the top-level object and every other field from
    /// its "player" object.
    /// </summary>
    public void Parse(JsonObject data)
    {
        JsonObject player = data["player"] as JsonObject;

        playerId = Convert.ToInt32(data["uid"]);
        playerName = Convert.ToString(player["nick"]);
        cityLevel = Convert.ToInt32(player["cityLevel"]);
        playerIconId = Convert.ToInt32(player["headIcon"]);
        cityAreaId = Convert.ToInt32(player["cityNO"]);
        vip = Convert.ToInt32(player["vip"]);
        // Without a "role" key the previous role is kept, so call Reset first if it should default
        // to Free.
        if (player.ContainsKey("role"))
        {
            familyRole = (FamilyRole)Convert.ToInt32(player["role"]);
        }
        subCityCount = Convert.ToInt32(player["subNum"]);
        // Population is not sent directly. It is the effect value of the House level given by
        // "houseLevel", looked up in the building level table.
        var houseData = DataManager.GetBuildingLevelDatas(Convert.ToInt32(BuildingId.House)).dict[Convert.ToInt32(data["houseLevel"])];
        population = Convert.ToInt32(houseData.EffectValue);

        playerFamilyId = Convert.ToInt32(player["teamid"]);
        playerFamilyName = Convert.ToString(player["teamName"]);

        // Each rank entry is routed by "rtype": 1 is fighting, 2 is building and 3 is heroes.
        // Other types are ignored, and types missing from the array keep their earlier values.
        JsonArray rank = data["rank"] as JsonArray;
        for (int i = 0; i < rank.Count; i++)
        {
            JsonObject entry = rank[i] as JsonObject;
            int rankType = Convert.ToInt32(entry["rtype"]);
            switch (rankType)
            {
                case 1:
                    fightingRank = Convert.ToInt32(entry["rnow"]);
                    fightingValue = Convert.ToInt32(entry["rval"]);
                    break;
                case 2:
                    buildingRank = Convert.ToInt32(entry["rnow"]);
                    buildingValue = Convert.ToInt32(entry["rval"]);
                    break;
                case 3:
                    herosRank = Convert.ToInt32(entry["rnow"]);
                    herosValue = Convert.ToInt32(entry["rval"]);
                    break;
                default:
                    break;
            }
        }
    }
}
