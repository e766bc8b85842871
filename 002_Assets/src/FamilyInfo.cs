/*
 * Holds one family's display data as plain public fields: its name, declaration, icon, owner,
 * level, member counts, city count, and its rank and value in three categories. The class does no
 * parsing of its own; other code fills the fields and can clear them with Reset.
 */
using SimpleJson;

public class FamilyInfo
{
    public FamilyInfo() { }

    // 公会额外信息
    public int familyId;
    public string familyName;
    public string familyDeclaration;
    public int familyIconId;
    public int familyIconOutlineId;
    public string familyIconString;
    public string familyOwner;
    public int familyLevel;
    public int familyMemberCount;
    public int familyMemberMaxCount;

    public int cityCount;
    public int buildingRank;
    public int buildingValue;
    public int herosRank;
    public int herosValue;
    public int fightingRank;
    public int fightingValue;

    /// <summary>
    /// Returns every field to its empty state, with strings set to string.Empty and numbers set to
    /// 0, so the instance can be reused for another family.
    /// </summary>
    public void Reset()
    {
        familyId = 0;
        familyName = string.Empty;
        familyDeclaration = string.Empty;
        familyIconId = 0;
        familyIconOutlineId = 0;
        familyIconString = string.Empty;
        familyOwner = string.Empty;
        familyLevel = 0;
        familyMemberCount = 0;
        familyMemberMaxCount = 0;
        cityCount = 0;
        buildingRank = 0;
        buildingValue = 0;
        herosRank = 0;
        herosValue = 0;
        fightingRank = 0;
        fightingValue = 0;
    }
}
