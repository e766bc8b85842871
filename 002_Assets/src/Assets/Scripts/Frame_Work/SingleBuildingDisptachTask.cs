/*
 * Sends one building's wanted hero list. On success, it stores the returned heroes and speed on
 * the building named in the reply, then refreshes the other buildings the reply lists. Whatever
 * the code, the wanted list is then compared with that building's heroes, so a failed request is
 * measured against the unchanged building.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class SingleBuildingDisptachTask : BaseDispatchTask
{
    private BuildingId mBuildingId;
    private List<Hero> mHeroList = new List<Hero>();
    private Action<List<Hero>> mFinishCallback;

    public SingleBuildingDisptachTask(BuildingId buildingId, List<Hero> heroList)
    {
        mBuildingId = buildingId;
        if (heroList != null)
            mHeroList.AddRange(heroList);
    }

    public override void Run(Action<List<Hero>> finishCallback)
    {
        mFinishCallback = finishCallback;
        NetworkManager.DispatchHeroToBuilding(mHeroList, mBuildingId, DispatchHeroToBuildingCallback);
    }

    private void DispatchHeroToBuildingCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SingleBuildingDisptachTask.DispatchHeroToBuildingCallback --------------- with code:{0} data:{1}", code, data));

        Building building = GameSystem.Buildings[mBuildingId];
        if (code == NetworkManager.CODE_OK)
        {
            // The reply's bid may name a building other than mBuildingId, and the failures are
            // then taken against it.
            building = GameSystem.Buildings[(BuildingId)Convert.ToInt32(data["bid"])];
            building.SetHerosToList(ParseHeros(data["heroids"] as JsonArray));
            building.HeroImpact = Convert.ToInt32(data["exSpeed"]);
            RenewAffectedBuildings(data);
        }

        if (mFinishCallback != null)
            mFinishCallback(GetFailedHeros(mHeroList, building.Heros));
    }
}
