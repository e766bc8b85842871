/*
 * Sends the full attack-city troop setup, with one entry per soldier in GameSystem.Soldiers. Each
 * entry carries the prepared count, the position from newAttackCityPkSoldiers (0 if absent) and
 * the heroes. After the reply goes to the attack city UI, each listed soldier's wanted heroes are
 * compared with its prepared storage.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

public class SingleAttackCitySoldierDispatchTask : BaseDispatchTask
{
    private Dictionary<SoldierId, List<Hero>> mSoldierToHerosDict = new Dictionary<SoldierId, List<Hero>>();
    private Action<List<Hero>> mFinishCallback;

    public SingleAttackCitySoldierDispatchTask(Dictionary<SoldierId, List<Hero>> soldierToHerosDict)
    {
        if (soldierToHerosDict != null)
        {
            foreach (KeyValuePair<SoldierId, List<Hero>> pair in soldierToHerosDict)
            {
                // Each list is copied, so the caller may change its own lists after building the
                // task.
                mSoldierToHerosDict.Add(pair.Key, new List<Hero>(pair.Value));
            }
        }
    }

    public override void Run(Action<List<Hero>> finishCallback)
    {
        mFinishCallback = finishCallback;

        List<SetPreTroopData> troopDatas = new List<SetPreTroopData>();
        foreach (KeyValuePair<SoldierId, Soldier> pair in GameSystem.Soldiers)
        {
            SetPreTroopData troopData = new SetPreTroopData();
            troopData.sid = Convert.ToInt32(pair.Key);
            troopData.num = pair.Value.AttackCityPreparedSoldierStorage.PopulationCount;
            if (GameSystem.newAttackCityPkSoldiers.ContainsKey(pair.Key))
                troopData.pos = GameSystem.newAttackCityPkSoldiers[pair.Key];
            else
                troopData.pos = 0;

            // Soldiers without an entry resend their current prepared heroes.
            if (mSoldierToHerosDict.ContainsKey(pair.Key))
                troopData.heros.AddRange(mSoldierToHerosDict[pair.Key]);
            else
                troopData.heros.AddRange(pair.Value.AttackCityPreparedSoldierStorage.Heros);

            troopDatas.Add(troopData);
        }

        NetworkManager.SetAtkCityArmys(troopDatas, SetAtkCityArmysCallback);
    }

    private void SetAtkCityArmysCallback(JsonObject data)
    {
        UISystem.Instance.attackCityUI.SetAtkCityArmysFinish(data);

        List<Hero> failedHeros = new List<Hero>();
        foreach (KeyValuePair<SoldierId, List<Hero>> pair in mSoldierToHerosDict)
        {
            // Results are concatenated without removing duplicates, which DispatchTaskChain then
            // merges, and only soldiers in the dictionary are checked.
            failedHeros.AddRange(GetFailedHeros(pair.Value, GameSystem.Soldiers[pair.Key].AttackCityPreparedSoldierStorage.Heros));
        }

        if (mFinishCallback != null)
            mFinishCallback(failedHeros);
    }
}
