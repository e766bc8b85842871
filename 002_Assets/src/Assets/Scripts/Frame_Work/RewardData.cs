/*
 * Reward containers: RewardData is one item type, id and amount, and RewardDataObject groups these
 * with hero-soul conversion entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardData
{
    public ItemType type;
    public int id;
    public int num;
    public RewardData(ItemType pType, int pId, int pNum)
    {
        type = pType;
        id = pId;
        num = pNum;
    }
}

public class ConvertedHeroSoulData
{
    public HeroId heroId;
    public int count;
}

public class RewardDataObject
{
    public List<RewardData> rewardList = new List<RewardData>();
    public List<ConvertedHeroSoulData> convertedHeroSoulList = new List<ConvertedHeroSoulData>();
}
