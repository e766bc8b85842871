/*
 * Presents a HeroGroup as an IHeroStorage that can only be read. Reset turns the group's hero ids
 * into heroes from GameSystem.Heros and, for the two soldier storage types, finds the real soldier
 * storage whose capacity it reports. Type is always heroGroup and Id is the group's storageId.
 * AddHero, RemoveHero and SetHerosToList do nothing and Sort ranks every pair as equal, so the
 * object only reports contents.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroGroupStorage : IHeroStorage
{
    HeroGroup mHeroGroup;
    IHeroStorage mHeroStorage;
    List<Hero> mHeroList = new List<Hero>();

    public HeroGroupStorage(HeroGroup pHeroGroup)
    {
        Reset(pHeroGroup);
    }
    #region IHeroStorage 成员

    int IHeroStorage.MaxHeroCount
    {
        // Gives 0 for building groups, for a null group and when the soldier id is not found,
        // since no backing storage is set in those cases.
        get { return mHeroStorage != null ? mHeroStorage.MaxHeroCount : 0; }
    }

    IList<Hero> IHeroStorage.Heros
    {
        get { return mHeroList.AsReadOnly(); }
    }

    HeroStorageType IHeroStorage.HeroStorageType
    {
        get { return HeroStorageType.heroGroup; }
    }

    int IHeroStorage.Id
    {
        get { return mHeroGroup != null? mHeroGroup.storageId : 0; }
    }

    void IHeroStorage.AddHero(Hero whichHero)
    {

    }

    void IHeroStorage.RemoveHero(Hero whichHero)
    {

    }

    void IHeroStorage.SetHerosToList(List<Hero> whichList)
    {

    }

    int IHeroStorage.Sort(Hero a, Hero b)
    {
        return 0;
    }

    #endregion

    public void Reset(HeroGroup pHeroGroup)
    {
        mHeroGroup = pHeroGroup;
        mHeroStorage = null;
        // Clears previous state so that one instance can be pointed at another group.
        mHeroList.Clear();

        Soldier soldier = null;
        if (mHeroGroup != null)
        {
            switch (mHeroGroup.heroStorageType)
            {
                case HeroStorageType.invadeSoldier:
                    if (GameSystem.Soldiers.TryGetValue((SoldierId)mHeroGroup.storageId, out soldier))
                        mHeroStorage = soldier.InvadeSoldierStorage;
                    break;
                case HeroStorageType.attackCityPreparedSoldier:
                    if (GameSystem.Soldiers.TryGetValue((SoldierId)mHeroGroup.storageId, out soldier))
                        mHeroStorage = soldier.AttackCityPreparedSoldierStorage;
                    break;
                case HeroStorageType.building:
                    break;
            }
            // Ids missing from GameSystem.Heros are skipped, and the rest keep their order.
            for (int i = 0; i < mHeroGroup.heroIdList.Count; i++)
            {
                if (GameSystem.Heros.ContainsKey(mHeroGroup.heroIdList[i]))
                {
                    mHeroList.Add(GameSystem.Heros[mHeroGroup.heroIdList[i]]);
                }
            }
        }
    }
}
