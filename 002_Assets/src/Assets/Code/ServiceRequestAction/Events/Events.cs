/*
 * Plain data classes for fight playback: loss and gain counts per fight, skill launches with their
 * effects, and battle events grouped by step and soldier.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FightData
{
    public FightDataType dataType;
    public FightType fightType;
    public int attackId;
    public int defenceId;
    public int aLossNum;
    public int aNewNum;
    public int dLossNum;
    public int dNewNum;
}


public class SkillEffectData
{
    public int eId;
    public int state;
    public int range;
    public int ValueType;
    /// <summary>
    /// Starts at int.MaxValue converted to float, so an unassigned value reads as 2147483648.
    /// </summary>
    public float effectValue = int.MaxValue;
    public int aSId;
    public int dSId;
    public int aHId;
    public int dHId;
}

public class FightSkillData : FightData
{
    public int id;
    public bool isMySkill;
    public int launchHeroId;
    public int launchSoldierId;
    public bool launchSuccess;
    public SkillEffectData[] effects;
    public int launchIndex;
    /// <summary>
    /// Holds int.MaxValue until a value is assigned.
    /// </summary>
    public int xParam = int.MaxValue;
}

/*
event_series = {
    0 : {
            a_hero : {
                0 : [x1, x2, x3, ...],
                1 : [x1, x5, ...],
                ...
            }
            d_hero : {...}
        },
    1 : {
            a_hero : {...},
            d_hero : {...}
        },
    ...
}
*/
public class BattleEvents
{
    /// <summary>
    /// Outer key is the series index; the inner key is the SoldierId whose int entries are listed,
    /// as sketched above.
    /// </summary>
    public Dictionary<int, Dictionary<SoldierId, List<int>>> events = new Dictionary<int, Dictionary<SoldierId, List<int>>>();
}
