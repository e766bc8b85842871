/*
 * Builds a family member from a server JSON object, converting uid, nick, role, cityLevel and
 * headIcon to their field types.
 */
using System;
using SimpleJson;

public class FamilyMember
{
    public int uid;
    public string name;
    public FamilyRole role;
    public int cityLevel;
    public int headIcon;
    public long lastLoginTime;

    public static FamilyMember Parse(JsonObject data)
    {
        FamilyMember member = new FamilyMember();
        member.uid = Convert.ToInt32(data["uid"]);
        member.name = Convert.ToString(data["nick"]);
        member.role = (FamilyRole)Convert.ToInt32(data["role"]);
        member.cityLevel = Convert.ToInt32(data["cityLevel"]);
        member.headIcon = Convert.ToInt32(data["headIcon"]);
        // loginTime is optional; when it is absent, lastLoginTime stays 0.
        if (data.ContainsKey("loginTime"))
        {
            member.lastLoginTime = Convert.ToInt64(data["loginTime"]);
        }
        return member;
    }
}
