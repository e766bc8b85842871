/*
 * Plain data records for leaderboard rows. ACRankingData is a flat record for the attack-city
 * list. RankingData is the abstract base for six concrete kinds: single and family versions of
 * building, heros and fighting. Each family kind inherits its ContentName label from the matching
 * single kind and differs only in returning 1 from ReankingType. RankingUI uses Clone to make list
 * rows of the same kind as the player's own entry.
 */
using UnityEngine;
using SimpleJson;


public class ACRankingData
{
    public int koUid;
    public int ranking;
    public int playerId;
    public string playerName;
    public int playerIcon;
    public int serverid;
    public int teamid;
    public int nkill;
}

public abstract class RankingData
{
	public int ranking;
    public int rankingChange;
	/// <summary>
	/// Starts as true, so a freshly created or cloned entry counts as new until a caller sets the
	/// flag from rank data.
	/// </summary>
	public bool isNew = true;
	public int playerId;
    public int cityLevel;
	public string playerName;
    public int playerIcon;
	public int contentValue;
    public int outlineId;
	public string iconString;

    protected RankingData()
    {
    }

	public virtual string ContentName   
	{
		get { return "null"; }
	}
	
	public virtual int ReankingType	
	{
		get { return 0; }
	}

    /// <summary>
    /// Each implementation builds a new default instance of its own concrete type and copies no
    /// fields, so callers must fill every value they need.
    /// </summary>
    public abstract RankingData Clone();
}

public class RankingSingleBuilding : RankingData
{
	public RankingSingleBuilding() : base() {} 
	
	/// <summary>
	/// Static, so it is shared by every instance and by the family subclass that inherits
	/// ContentName; RankingUI.Init overwrites it with localized text.
	/// </summary>
	public static string labelName = "繁荣度";
	public override string ContentName	{ get { return labelName; }}

    public override RankingData Clone()
    {
        return new RankingSingleBuilding();
    }
}

public class RankingSingleHeros : RankingData
{
	public RankingSingleHeros() : base() {} 
	public static string labelName = "名将数";
	public override string ContentName	{ get { return labelName; }}

    public override RankingData Clone()
	{
        return new RankingSingleHeros();
	}
}

public class RankingSingleFighting : RankingData
{
	public RankingSingleFighting() : base() {} 
	public static string labelName = "胜利数";
	public override string ContentName	{ get { return labelName; }}

    public override RankingData Clone()
	{
        return new RankingSingleFighting();
	}
}

public class RankingFamilyBuilding : RankingSingleBuilding
{
	public RankingFamilyBuilding() : base() {} 
	/// <summary>
	/// Only this override separates the family kind from its single base; ContentName and Clone's
	/// concrete type carry the rest.
	/// </summary>
	public override int ReankingType	{ get { return 1; }}

    public override RankingData Clone()
    {
        return new RankingFamilyBuilding();
    }
}

public class RankingFamilyHeros : RankingSingleHeros
{
	public RankingFamilyHeros() : base() {} 
	public override int ReankingType	{ get { return 1; }}

    public override RankingData Clone()
    {
        return new RankingFamilyHeros();
    }
}

public class RankingFamilyFighting : RankingSingleFighting
{
	public RankingFamilyFighting() : base() {} 
	public override int ReankingType	{ get { return 1; }}

    public override RankingData Clone()
    {
        return new RankingFamilyFighting();
    }
}
