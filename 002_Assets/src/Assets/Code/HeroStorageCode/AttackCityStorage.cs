/*
 * Holds the heroes dispatched to attack a city. Adding a hero pulls it out of the storage it was
 * in, sets its back-reference and its state, and raises Event_Hero_Changed. SetHerosToList
 * replaces the whole set and raises the event once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;  
/// <summary> 
/// attackCity 
/// 
///派遣出征部队 
/// 
/// 出征倒计时 
/// </summary> 
public class AttackCityStorage : IHeroStorage
{
    /// <summary>
    /// Raised with the hero that changed, or with null after a bulk set that leaves the list empty.
    /// </summary>
    public Action<Hero> Event_Hero_Changed;

    #region fields
    private List<Hero> mHeroList ;
    #endregion

    #region init
    public AttackCityStorage()
    {
        mHeroList = new List<Hero>();
    }
    #endregion

    #region IHeroStorage
    /// <summary>
    /// Fixed cap of 999, checked by AddHero and SetHerosToList.
    /// </summary>
    public int MaxHeroCount
    {
        get
        {
            return 999;
        }
    }

    public IList<Hero> Heros
    {
        get
        {
            // Read-only wrapper over the live list: callers see later changes but cannot edit it.
            return mHeroList.AsReadOnly();
        }
    }

    public HeroStorageType HeroStorageType
    {
        get {
            return HeroStorageType.attackCityDispatchedSoldier;
        }
    }

    public int Id
    {
        get {
            // Every instance reports Id 0.
            return 0;
        }
    }

    #endregion

    #region IHeroStorage methods

    public void AddHero(Hero whichHero)
    {
        if (mHeroList.Count < MaxHeroCount)
        {
            // Removing from the old storage first also covers a hero already stored here: it is
            // removed and then added back once, so no duplicate entry appears.
            if (whichHero.IHeroStorage != null)
            {
                whichHero.IHeroStorage.RemoveHero(whichHero);
                whichHero.IHeroStorage = null;
            }

            mHeroList.Add(whichHero);
            whichHero.IHeroStorage = this;
            whichHero.State = HeroState.AttackCityDispatched;

            if (Event_Hero_Changed != null)
            {
                Event_Hero_Changed(whichHero);
            }
        }
        else
        {
            Debug.LogWarning("AttackCityStorage.AddHero : already reach the max count of mHeroList");
            return;
        }
    }

    public void RemoveHero(Hero whichHero)
    {
        if (mHeroList.Contains(whichHero))
        {
            mHeroList.Remove(whichHero);
            whichHero.IHeroStorage = null;
            // The back-reference is cleared and the state reset to Free before the event fires.
            whichHero.State = HeroState.Free;

            if (Event_Hero_Changed != null)
            {
                Event_Hero_Changed(whichHero);
            }
        }
    }

    public void SetHerosToList(List<Hero> whichList)
    {
        if (whichList.Count > MaxHeroCount)
        {
            Debug.LogWarning("AttackCityStorage.SetHerosToList : mHeroList hasn't enough space to store, so stopped");
            return;
        }

        List<Hero> mOldHeroList = new List<Hero>();
        mOldHeroList.AddRange(mHeroList);

        List<Hero> nNewHeroList = new List<Hero>();
        if (whichList != null)
        {
            nNewHeroList.AddRange(whichList);
        }

        foreach (var whichHero in mHeroList)
        {
            // Old heroes are detached only by clearing the reference, so RemoveHero and its event
            // do not run for them.
            if (whichHero.IHeroStorage != null)
            {
                whichHero.IHeroStorage = null;
            }
        }

        mHeroList.Clear();

        foreach (var whichHero in whichList)
        {
            if (whichHero.IHeroStorage != null)
            {
                whichHero.IHeroStorage.RemoveHero(whichHero);
                whichHero.IHeroStorage = null;
            }

            mHeroList.Add(whichHero);
            whichHero.IHeroStorage = this;
        }

        // change state
        for (int i = 0; i < mOldHeroList.Count; i++)
        {
            // Old heroes are set Free before new ones are set Dispatched, so a hero in both lists
            // ends Dispatched: old {A,B} and new {B,C} leave A Free and B and C Dispatched.
            mOldHeroList[i].State = HeroState.Free;
        }
        for (int i = 0; i < nNewHeroList.Count; i++)
        {
            nNewHeroList[i].State = HeroState.AttackCityDispatched;
        }

        mOldHeroList.Clear();
        nNewHeroList.Clear();
        mOldHeroList = null;
        nNewHeroList = null;

        if (Event_Hero_Changed != null)
        {
            // One event covers the whole change and carries the last hero added.
            if (mHeroList.Count > 0)
                Event_Hero_Changed(mHeroList[mHeroList.Count - 1]);
            else
                Event_Hero_Changed(null);
        }
    }
    #endregion

    /// <summary>
    /// Reports every pair of heroes as equal.
    /// </summary>
    public int Sort(Hero a, Hero b)
    {
        return 0;
    }
}
