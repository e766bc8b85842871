/*
 * Keeps a one-slot hero container for the guild team, following the IHeroStorage contract. When a
 * hero is added it is first detached from its previous storage, then gets a back-reference to this
 * storage and the FamilyTeamIdle state. When it is removed it returns to Free, and both changes
 * raise Event_Hero_Changed. FamilyTeam holds a team's members and generates a pseudo-random set of
 * team events seeded from teamId, so the same id reproduces the same events. FamilyTeamMember
 * links a player and hero to a team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FamilyTeamStorage : IHeroStorage {

    public Action<Hero> Event_Hero_Changed;

    /// <summary>
    /// Every hero held here has its IHeroStorage pointing at this storage.
    /// </summary>
    private List<Hero> mHeroList;

    public FamilyTeamStorage()
    {
        mHeroList = new List<Hero>();
    }

    /// <summary>
    /// The hero in the single slot, or null when the storage is empty.
    /// </summary>
    public Hero CurrentHero
    {
        get
        {
            if (mHeroList.Count > 0)
            {
                return mHeroList[0];
            }
            return null;
        }
    }

    public int MaxHeroCount
    {
        get
        {
            return 1;
        }
    }

    public IList<Hero> Heros
    {
        get
        {
            // A read-only wrapper, so callers must go through AddHero and RemoveHero, which keep
            // the back-references and states consistent.
            return mHeroList.AsReadOnly();
        }
    }

    public HeroStorageType HeroStorageType
    {
        get {
            return global::HeroStorageType.familyTeam;
        }
    }
        

    public int Id
    {
        get {
            return 0;
        }
    }

    public void AddHero(Hero whichHero)
    {
        // A full slot and a null hero both fall to the same warning, and nothing changes.
        if (mHeroList.Count < this.MaxHeroCount && whichHero != null)
        {
            // The hero is detached from its previous storage first so that it is never listed in
            // two storages at once.
            if (null != whichHero.IHeroStorage)
            {
                whichHero.IHeroStorage.RemoveHero(whichHero);
                whichHero.IHeroStorage = null;
            }
            mHeroList.Add(whichHero);
            whichHero.IHeroStorage = this;
            whichHero.State = HeroState.FamilyTeamIdle;

            if (Event_Hero_Changed != null)
            {
                Event_Hero_Changed(whichHero);
            }
        }
        else
        {
            Debug.LogWarning("FamilyTeamStorage.AddHero : already reach the max count of mHeroList");
        }
    }

    public void RemoveHero(Hero whichHero)
    {
        // Removing a hero that is not held here does nothing and raises no event.
        if (mHeroList.Contains(whichHero))
        {
            mHeroList.Remove(whichHero);
            whichHero.IHeroStorage = null;
            whichHero.State = HeroState.Free;
            if (Event_Hero_Changed != null)
            {
                Event_Hero_Changed(whichHero);
            }
        }
    }

    public void SetHerosToList(List<Hero> whichList)
    {
        // Oversized lists are rejected before anything changes, so a failed call leaves the
        // current hero in place.
        if (whichList.Count > this.MaxHeroCount)
        {
            Debug.LogWarning("FamilyTeamStorage.SetHerosToList : mHeroList hasn't enough space to cache, so stopped");
            return;
        }

        // Snapshots are taken before the clear so that states can be assigned after the relinking
        // is finished.
        List<Hero> oldList = new List<Hero>();
        oldList.AddRange(mHeroList);

        List<Hero> newList = new List<Hero>();
        if( null != whichList )
        {
            newList.AddRange(whichList);
        }
          

        // Current heroes are unlinked without RemoveHero, so no per-hero event fires here.
        foreach (Hero hero in mHeroList)
        {
            if (null != hero.IHeroStorage)
            {
                hero.IHeroStorage = null;
            }
        }

        mHeroList.Clear();

        foreach (Hero hero in whichList)
        {
            if (null != hero.IHeroStorage)
            {
                // A hero already held here had its reference nulled above, so only heroes that
                // belong to other storages get removed from them.
                hero.IHeroStorage.RemoveHero(hero);
                hero.IHeroStorage = null;
            }

            mHeroList.Add(hero);
            hero.IHeroStorage = this;
        }

        // Old heroes are freed before the new ones are marked idle, so a hero present in both
        // lists ends as FamilyTeamIdle.
        for (int i = 0; i < oldList.Count; i++)
        {
            var hero = oldList[i];
            hero.State = HeroState.Free;
        }

        for (int i = 0; i < newList.Count; i++)
        {
            var hero = newList[i];
            hero.State = HeroState.FamilyTeamIdle;
        }

        oldList.Clear();
        newList.Clear();
        oldList = null;
        newList = null;

        if (Event_Hero_Changed == null)
        {
            return;
        }

        // A single event is raised for the whole replacement, carrying the last hero, or null when
        // the list was emptied.
        if (mHeroList.Count > 0)
        {
            Event_Hero_Changed(mHeroList[mHeroList.Count - 1]);
        }
        else
        {
            Event_Hero_Changed(null);
        }
    }

    public int Sort(Hero a,Hero b)
    {
        // Reports every pair as equal.
        return 0;
    }
}

public class TeamEvent
{
    public TeamEventType teamEventType;
    public int value;
}

public class FamilyTeam
{
    /// <summary>
    /// The number of event slots per team, and the exclusive upper bound used when drawing an event
    /// type.
    /// </summary>
    public const int Max_Event_Num = 9;
    public const int Max_EventType_Num = 5;
    public long teamId;
    public FamilyTeamState familyTeamState;
    public int index;
    public int teamScore;
    public List<FamilyTeamMember> familyMemberList = new List<FamilyTeamMember>();
    public List<TeamEvent> teamEventList = new List<TeamEvent>();
    /// <summary>
    /// Set after the first generation so that later calls return early.
    /// </summary>
    bool hasTeamEvents = false;

    public void GenerateTeamEvents()
    {
        if (teamId == 0 || hasTeamEvents) return;
        // The seed is the last five decimal digits of teamId; for example, 1234567 gives 34567,
        // and the same id replays the same draws.
        int seed = Convert.ToInt32(teamId % 100000L);
        System.Random random = new System.Random(seed);
        // Picks 2 to 7 slots, since the upper bound is exclusive.
        int randomCount = random.Next(2, 8);
        List<int> idList = new List<int>();
        List<int> selectIdList = new List<int>();
        for (int i = 0; i < Max_Event_Num; i++)
            idList.Add(i);
        int randInt;
        int curCount;
        int randIndex;
        // Draws without replacement: the position is randInt modulo the remaining count and is
        // mapped to an id, which is then removed. For example, with ids 0 to 8 and randInt 20, 20
        // % 9 = 2 selects id 2 and leaves eight ids.
        while (selectIdList.Count < randomCount)
        {
            randInt = random.Next();
            curCount = idList.Count;
            randIndex = randInt % curCount;
            randIndex = idList[randIndex];
            idList.Remove(randIndex);
            selectIdList.Add(randIndex);
        }

        // The slots are filled with blank events so that any index from 0 to 8 can be addressed.
        if (teamEventList.Count < Max_Event_Num)
        {
            for (int i = 0; i < Max_Event_Num; i++)
            {
                TeamEvent te = new TeamEvent();
                teamEventList.Add(te);
            }
        }

        for (int i = 0; i < selectIdList.Count; i++)
        {
            // The type falls in 1 to 4 and the value in 1 to 9; slots that are not chosen keep the
            // default type and a value of 0.
            teamEventList[selectIdList[i]].teamEventType = (TeamEventType)random.Next(1, Max_EventType_Num);
            teamEventList[selectIdList[i]].value = random.Next(1, 10);
        }

        hasTeamEvents = true;
    }
}

public class FamilyTeamMember
{
    public Hero playerHero;
    public int playerId;
    public string playerName;
    public FamilyTeamState familyTeamState;
    public long teamId;
    public int teamScore;   
    public int playerScore;
    public FamilyTeam familyTeam;
}
