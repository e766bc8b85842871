/*
 * Sends the wanted heroes of one soldier type's invade storage. On success, it replaces the heroes
 * of the storage the reply names, then refreshes the affected buildings. The wanted list is then
 * compared with that storage's heroes, whatever the reply code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class SingleInvadeSoldierDispatchTask : BaseDispatchTask
{
    private SoldierId mSoldierId;
    private List<Hero> mHeroList = new List<Hero>();
    private Action<List<Hero>> mFinishCallback;

    public SingleInvadeSoldierDispatchTask(SoldierId soldierId, List<Hero> heroList)
    {
        mSoldierId = soldierId;
        if (heroList != null)
            mHeroList.AddRange(heroList);
    }

    public override void Run(Action<List<Hero>> finishCallback)
    {
        mFinishCallback = finishCallback;
        NetworkManager.DispatchHeroToSoldier(mHeroList, mSoldierId, DispatchHeroToSoldierCallback);
    }

    private void DispatchHeroToSoldierCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SingleInvadeSoldierDispatchTask.DispatchHeroToSoldierCallback --------------- with code:{0} data:{1}", code, data));

        BaseSoldierStorage storage = GameSystem.Soldiers[mSoldierId].InvadeSoldierStorage;
        if (code == NetworkManager.CODE_OK)
        {
            // The reply's armyid picks the storage, which may differ from mSoldierId, and the
            // failures are measured against it.
            storage = GameSystem.Soldiers[(SoldierId)Convert.ToInt32(data["armyid"])].InvadeSoldierStorage;
            storage.SetHerosToList(ParseHeros(data["heroids"] as JsonArray));
            RenewAffectedBuildings(data);
        }

        if (mFinishCallback != null)
            mFinishCallback(GetFailedHeros(mHeroList, storage.Heros));
    }
}
