/*
 * Base of the tasks that DispatchTaskChain runs. Each subclass sends one request and reports,
 * through Run's callback, the heroes whose placement differs from what it asked for. The static
 * helpers turn server replies into game state and build that report.
 */
using System;
using System.Collections.Generic;

public abstract class BaseDispatchTask
{
    /// <summary>
    /// Sends the dispatch request; finishCallback gets the heroes that did not end up where they were meant to be.
    /// </summary>
    public abstract void Run(Action<List<Hero>> finishCallback);

    /// <summary>
    /// Gives both sides of the mismatch: first the wanted heroes missing from the result, then the
    /// result heroes that were not wanted. For example, wanted [A, B] and result [B, C] give [A,
    /// C], and an exact match gives an empty list.
    /// </summary>
    protected static List<Hero> GetFailedHeros(IList<Hero> wantedHeros, IList<Hero> resultHeros)
    {
        List<Hero> failedHeros = new List<Hero>();
        for (int i = 0; i < wantedHeros.Count; i++)
        {
            if (!resultHeros.Contains(wantedHeros[i]))
                failedHeros.Add(wantedHeros[i]);
        }
        for (int i = 0; i < resultHeros.Count; i++)
        {
            if (!wantedHeros.Contains(resultHeros[i]))
                failedHeros.Add(resultHeros[i]);
        }
        return failedHeros;
    }

    protected static void RenewAffectedBuildings(SimpleJson.JsonObject data)
    {
        SimpleJson.JsonArray buildingArray = data.ContainsKey("affectedBuilding") ? data["affectedBuilding"] as SimpleJson.JsonArray : null;
        // A reply without an affectedBuilding array changes nothing.
        if (buildingArray == null)
            return;

        for (int i = 0; i < buildingArray.Count; i++)
        {
            SimpleJson.JsonObject building = buildingArray[i] as SimpleJson.JsonObject;
            GameSystem.Buildings[(BuildingId)Convert.ToInt32(building["bid"])].HeroImpact = Convert.ToInt32(building["exSpeed"]);
        }
    }

    protected static List<Hero> ParseHeros(SimpleJson.JsonArray heroIds)
    {
        List<Hero> heroList = new List<Hero>();
        for (int i = 0; i < heroIds.Count; i++)
        {
            heroList.Add(GameSystem.Heros[(HeroId)Convert.ToInt32(heroIds[i])]);
        }
        return heroList;
    }
}
