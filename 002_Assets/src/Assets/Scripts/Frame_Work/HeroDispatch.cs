/*
 * Plans and carries out moving groups of heroes into storages such as buildings, soldier units and
 * the family team. DispatchGroup takes the full hero list each storage should end with. It sorts
 * each hero through DiapatchPossibility into four cases: stays where it is, can move, must first
 * be freed, or cannot move. If any hero cannot move, it asks the player to confirm.
 * DispatchGroupProcess then runs two task chains in order: the first rewrites the storages that
 * must give up freed heroes, and the second writes the target lists. The heroes each phase failed
 * on are passed to finishCallback. GetHeroNames builds the name list shown in the confirmation
 * dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroDispatch
{
	public HeroDispatch()
	{

	}

    /// <summary>
    /// heroStorageToHeroDict maps each storage to the complete hero list it should hold afterwards.
    /// finishCallback receives the heroes that failed to be freed and the heroes that failed to be
    /// dispatched. If the player answers no in the dialog, finishCallback is never called.
    /// </summary>
    public static void DispatchGroup(Dictionary<IHeroStorage, List<Hero>> heroStorageToHeroDict, System.Action<List<Hero>, List<Hero>> finishCallback)
    {
        List<Hero> heroFailLandingList = new List<Hero>();

        List<Hero> heroFailList = new List<Hero>();
        // Working copy with fresh lists, so dropping unmovable heroes never changes the caller's
        // lists. Its lists are what the second phase writes into each storage.
        Dictionary<IHeroStorage, List<Hero>> tHeroStorageToHeroDict = new Dictionary<IHeroStorage, List<Hero>>();
        // Storages that must give up heroes, each mapped to the heroes it keeps once those heroes
        // are freed.
        Dictionary<IHeroStorage, List<Hero>> tAfterFreeSetHeroStorageToHeroDict = new Dictionary<IHeroStorage, List<Hero>>();

        foreach(KeyValuePair<IHeroStorage, List<Hero>> kvp in heroStorageToHeroDict)
        {
            List<Hero> heroList = new List<Hero>();
            heroList.AddRange(kvp.Value);
            tHeroStorageToHeroDict.Add(kvp.Key, heroList);
        }

        // Reused as a set for each storage in turn: it starts as the heroes the storage holds now
        // and ends as those missing from its new list.
        Dictionary<Hero, bool> clearedLastDictHeroSet = new Dictionary<Hero, bool>();
        // 先检查武将可能性
        if (heroStorageToHeroDict != null)
        {
            IList<Hero> herosInStorage;
            foreach (KeyValuePair<IHeroStorage, List<Hero>> kvp in heroStorageToHeroDict)
            {
                herosInStorage = kvp.Key.Heros;
                List<Hero> heroList = kvp.Value;
                clearedLastDictHeroSet.Clear();

                for(int i=0; i<herosInStorage.Count; i++)
                {
                    clearedLastDictHeroSet.Add(herosInStorage[i], true);
                }

                for (int i = 0; i < heroList.Count; i++)
                {
                    Hero hero = heroList[i];
                    // A hero already in this storage stays there without a check. It is struck
                    // from the set so it is not freed below.
                    if (clearedLastDictHeroSet.ContainsKey(hero))
                    {
                        clearedLastDictHeroSet.Remove(hero);
                        continue;
                    }
                    switch (DiapatchPossibility(hero, kvp.Key))
                    {
                        case HerpDispatchPossibility.dispatchable:
                            break;
                        case HerpDispatchPossibility.needSetFree:
                            // The hero can move only after leaving its old storage, so that old
                            // storage is rewritten in the first phase.
                            heroFailLandingList.Add(hero);
                            break;
                        case HerpDispatchPossibility.undispatchable:
                            // kvp.Value[i] is the same hero as hero. Dropping it from the working
                            // copy lets the rest of the group go ahead without it.
                            heroFailList.Add(kvp.Value[i]);
                            tHeroStorageToHeroDict[kvp.Key].Remove(kvp.Value[i]);
                            break;
                    }
                }

                // 处理清空上阵的情况
                foreach (KeyValuePair<Hero, bool> clearHeroKVP in clearedLastDictHeroSet)
                {
                    // Heroes left out of this storage's new list are freed, unless their own
                    // storage is one of the targets, because the second phase rewrites that
                    // storage's contents anyway.
                    if (clearHeroKVP.Key.IHeroStorage != null 
                        && tHeroStorageToHeroDict.ContainsKey(clearHeroKVP.Key.IHeroStorage))
                        continue;
                    heroFailLandingList.Add(clearHeroKVP.Key);
                }
            }
        }

        // 下野的武将从所在仓库移除，看是否需要再加回去
        for(int i=0; i<heroFailLandingList.Count; i++)
        {
            // 输入参数里为空的，说明该武将原本不在输入列表里，但却下野了
            if (heroFailLandingList[i].IHeroStorage != null)
            {
                // The first freed hero from a storage seeds a copy of that storage's current
                // heroes, and each freed hero is then removed from it. For example, a storage
                // holding A, B and C with B and C freed ends as [A].
                if (!tAfterFreeSetHeroStorageToHeroDict.ContainsKey(heroFailLandingList[i].IHeroStorage))
                {
                    List<Hero> heroList = new List<Hero>();
                    heroList.AddRange(heroFailLandingList[i].IHeroStorage.Heros);
                    tAfterFreeSetHeroStorageToHeroDict.Add(heroFailLandingList[i].IHeroStorage, heroList);
                }
                tAfterFreeSetHeroStorageToHeroDict[heroFailLandingList[i].IHeroStorage].Remove(heroFailLandingList[i]);
            }
        }

        List<Hero> heroFailInFreeSetList = new List<Hero>();
        List<Hero> heroFailInDispatchList = new List<Hero>();

        if (heroStorageToHeroDict != null)
        {
            if (heroFailList.Count > 0)
            {
                // Shows the names of the heroes that cannot move. Only a yes answer runs the
                // dispatch, and it runs without those heroes.
                UISystem.ShowDialog(string.Format(LocalizationTool.GetText("confirm_dispatch_group_"), GetHeroNames(heroFailList)),
                    null,
                    ConfirmStyle.YesNo, 
                    XiaoChanStyle.auto,
                    (flag) => 
                    {
                        if (flag)
                            DispatchGroupProcess(tHeroStorageToHeroDict, tAfterFreeSetHeroStorageToHeroDict, heroFailInFreeSetList, heroFailInDispatchList, finishCallback);
                    },
                    null,
                    string.Empty,
                    string.Empty,
                    true);
            }
            else
            {
                DispatchGroupProcess(tHeroStorageToHeroDict, tAfterFreeSetHeroStorageToHeroDict, heroFailInFreeSetList, heroFailInDispatchList, finishCallback);
            }

        }
    }


    private static void DispatchGroupProcess(Dictionary<IHeroStorage, List<Hero>> pHeroStorageToHeroDict, Dictionary<IHeroStorage, List<Hero>> pAfterFreeSetHeroStorageToHeroDict,
                                             List<Hero> heroFailInFreeSetList, List<Hero> heroFailInDispatchList,
                                             System.Action<List<Hero>, List<Hero>> finishCallback)
    {
        // One chain serves both phases, and ClearAndReset empties it before each phase is built.
        DispatchTaskChain taskChain = new DispatchTaskChain();
        taskChain.ClearAndReset();

        if (pAfterFreeSetHeroStorageToHeroDict != null)
        {
            Dictionary<SoldierId, List<Hero>> prepareLeadingTroopDict = new Dictionary<SoldierId, List<Hero>>();
            foreach (KeyValuePair<IHeroStorage, List<Hero>> kvp in pAfterFreeSetHeroStorageToHeroDict)
            {
                // Storage types other than these four get no task. All prepared attack-city
                // soldier entries are gathered into one combined task instead of one task each.
                switch (kvp.Key.HeroStorageType)
                {
                    case HeroStorageType.building:
                        taskChain.AddDispatchTask(new SingleBuildingDisptachTask((BuildingId)kvp.Key.Id, kvp.Value));
                        break;
                    case HeroStorageType.invadeSoldier:
                        taskChain.AddDispatchTask(new SingleInvadeSoldierDispatchTask((SoldierId)kvp.Key.Id, kvp.Value));
                        break;
                    case HeroStorageType.familyTeam:
                        taskChain.AddDispatchTask(new SingleFamilyTeamDispatchTask(kvp.Value));
                        break;
                    case HeroStorageType.attackCityPreparedSoldier:
                        // The task gets its own copy of the hero list rather than the dictionary's
                        // list.
                        List<Hero> heroListTemp = new List<Hero>();
                        for (int i = 0; i < kvp.Value.Count; i++)
                        {
                            heroListTemp.Add(kvp.Value[i]);
                        }
                        prepareLeadingTroopDict.Add((SoldierId)kvp.Key.Id,  heroListTemp);
                        break;
                }
            }

            if (prepareLeadingTroopDict.Count > 0)
            {
                taskChain.AddDispatchTask(new SingleAttackCitySoldierDispatchTask(prepareLeadingTroopDict));
            }
        }

        // First phase done. The returned heroes are counted as not freed. Each one is also removed
        // from its current storage's target list, and because the second-phase tasks are built
        // after this, that storage is written without it.
        taskChain.Run((List<Hero> herolist) =>
            {
                if (herolist != null && herolist.Count > 0)
                {
                    heroFailInFreeSetList.AddRange(herolist);
                    for (int i = 0; i < herolist.Count; i++)
                    {
                        if (herolist[i].IHeroStorage != null && pHeroStorageToHeroDict.ContainsKey(herolist[i].IHeroStorage))
                            pHeroStorageToHeroDict[herolist[i].IHeroStorage].Remove(herolist[i]);
                    }
                }

                // 重头

                taskChain.ClearAndReset();

                // Second phase: build tasks from the target lists in the same way as the first
                // phase.
                if (pHeroStorageToHeroDict != null)
                {
                    Dictionary<SoldierId, List<Hero>> prepareLeadingTroopDict = new Dictionary<SoldierId, List<Hero>>();
                    foreach (KeyValuePair<IHeroStorage, List<Hero>> kvp in pHeroStorageToHeroDict)
                    {
                        switch (kvp.Key.HeroStorageType)
                        {
                            case HeroStorageType.building:
                                taskChain.AddDispatchTask(new SingleBuildingDisptachTask((BuildingId)kvp.Key.Id, kvp.Value));
                                break;
                            case HeroStorageType.invadeSoldier:
                                taskChain.AddDispatchTask(new SingleInvadeSoldierDispatchTask((SoldierId)kvp.Key.Id, kvp.Value));
                                break;
                            case HeroStorageType.familyTeam:
                                taskChain.AddDispatchTask(new SingleFamilyTeamDispatchTask(kvp.Value));
                                break;
                            case HeroStorageType.attackCityPreparedSoldier:
                                List<Hero> heroListTemp = new List<Hero>();
                                for (int i = 0; i < kvp.Value.Count; i++)
                                {
                                    heroListTemp.Add(kvp.Value[i]);
                                }
                                prepareLeadingTroopDict.Add((SoldierId)kvp.Key.Id, heroListTemp);
                                break;
                        }
                    }

                    if (prepareLeadingTroopDict.Count > 0)
                    {
                        taskChain.AddDispatchTask(new SingleAttackCitySoldierDispatchTask(prepareLeadingTroopDict));
                    }
                }

                // Second phase done. finishCallback fires only here, after both chains have run,
                // and both lists start empty on each call.
                taskChain.Run((List<Hero> herolist2) =>
                    {
                        if (herolist2 != null && herolist2.Count > 0)
                        {
                            heroFailInDispatchList.AddRange(herolist2);
                        }
                        
                        if (finishCallback != null)
                        {
                            finishCallback(heroFailInFreeSetList, heroFailInDispatchList);
                        }
                    });
            });
    }

    /// <summary>
    /// Decides from the hero's current storage whether it may enter newStorage. A hero with no
    /// storage or in training can always move. Building and invade-soldier heroes move freely
    /// between those two types. Prepared attack-city heroes move freely only to another prepared
    /// attack-city storage. For example, a building hero sent to the family team gives needSetFree.
    /// </summary>
    public static HerpDispatchPossibility DiapatchPossibility(Hero hero, IHeroStorage newStorage)
    {
        if (hero == null)
            return HerpDispatchPossibility.undispatchable;

        IHeroStorage oldStorage = hero.IHeroStorage;

        if(oldStorage == null)
        {
            return HerpDispatchPossibility.dispatchable;
        }
        else
        {
            switch (oldStorage.HeroStorageType)
            {
                case HeroStorageType.attackCityDispatchedSoldier:
                    return HerpDispatchPossibility.undispatchable;
                case HeroStorageType.attackCityPreparedSoldier:
                    return newStorage == null || newStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier ? HerpDispatchPossibility.dispatchable : HerpDispatchPossibility.needSetFree;
                case HeroStorageType.building:
                    return newStorage == null || newStorage.HeroStorageType == HeroStorageType.building || newStorage.HeroStorageType == HeroStorageType.invadeSoldier ? HerpDispatchPossibility.dispatchable : HerpDispatchPossibility.needSetFree;
                case HeroStorageType.familyTeam:
                    // Family team heroes can only be freed while idle. In any other state they
                    // cannot move at all.
                    return hero.State == HeroState.FamilyTeamIdle ? HerpDispatchPossibility.needSetFree : HerpDispatchPossibility.undispatchable;
                case HeroStorageType.invadeSoldier:
                    return newStorage == null || newStorage.HeroStorageType == HeroStorageType.building || newStorage.HeroStorageType == HeroStorageType.invadeSoldier ? HerpDispatchPossibility.dispatchable : HerpDispatchPossibility.needSetFree;
                case HeroStorageType.training:
                    return HerpDispatchPossibility.dispatchable;
            }
        }

        // Any other current storage type, such as heroGroup, blocks the move.
        return HerpDispatchPossibility.undispatchable;
    }

    /// <summary>
    /// Joins the display names with "、", so heroes A, B and C give "A、B、C". A null or empty list
    /// gives an empty string.
    /// </summary>
    public static string GetHeroNames(List<Hero> heroList)
    {
        if (heroList != null && heroList.Count > 0)
        {
            string temp = heroList[0].NameText;
            for (int i = 1; i < heroList.Count; i++)
            {
                temp += "、";
                temp += heroList[i].NameText;
            }
            return temp;
        }
        return string.Empty;
    }
}
