/*
 * Holds one shared snapshot of a besieged city: its owner, the families that declared war on it,
 * its battle log, the troops at each gate, and which cities' daily rewards were already claimed.
 * GetCitySummeryFinish is the network callback that fills the snapshot. On a success code it
 * clears the lists, copies the response fields into the singleton, and pushes each part to
 * attackCityUI as it goes. InitACRewardData, HasDailyReward and GainDailyReward keep the
 * claimed-reward list separately from the siege data.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
using System.Text;
using UnityEngine;

public class CitySummary
{
    /// <summary>
    /// Taken from the request's "cityid" in msg, not from the response data.
    /// </summary>
    public int cityId;
    //城池主----------------------
    public int ownerServerId;
    /// <summary>
    /// A value above zero means a player family holds the city; zero or less sends
    /// GetCitySummeryFinish down the NPC-owner branch.
    /// </summary>
    public int ownerFamilyId;
    public string ownerFamilyName;
    public int icon;
    public int outline;
    public string iconStr;
    //----------------------------
    public int totalPKRound;
    public int warResult;           //战斗结果
    public int nRecall;             //城内可召回兵力 
    public int nRank;               //上次战果评价

    //宣战信息------------
    public List<DeclareWarFamily> declareFamilys = new List<DeclareWarFamily>();
    public List<AttackCityLogs> logs = new List<AttackCityLogs>();
    /// <summary>
    /// Seeded with GateId keys 1 through 4 when the singleton is first created; response entries
    /// then overwrite counts by gate number.
    /// </summary>
    public Dictionary<GateId, int> gateArmys = new Dictionary<GateId, int>(4);

    //日常奖励相关
    public List<int> dailyRewardRecivedCityIds = new List<int>(5);
    /// <summary>
    /// Wrapped in brackets at the start of the log text as a colour tag for the log label.
    /// </summary>
    public static string ac_log_common_color = "EEEEEE";

    private static CitySummary instance = null;
    public static CitySummary Instance
    {
        get
        {
            // Created lazily; the field is assigned before the loop, so the Instance reads inside
            // the loop return this new object instead of building another.
            if (instance == null)
            {

                instance = new CitySummary();
                for (int i = 1; i <= 4; i++)
                {
                    Instance.gateArmys.Add((GateId)i, 0);
                }
            }
            return instance;
        }
    }
    public void ClearDatas()
    {
        declareFamilys.Clear();
        logs.Clear();

        for (int c = 0; c < gateArmys.Count; ++c)
        {
            gateArmys[(GateId)c] = 0;
        }
    }
    //初始化每日奖励
    public void InitACRewardData(JsonArray datas)
    {
        // Replaces the whole list; each element must be an object with a "cityid" entry.
        dailyRewardRecivedCityIds.Clear();

        foreach (JsonObject joday in datas)
        {
            dailyRewardRecivedCityIds.Add(Convert.ToInt32(joday["cityid"]));
        }
    }
    //是否有每日奖励可领
    public bool HasDailyReward(int rewardCityId)
    {
        // With no family nothing is owned, so no reward is offered.
        if (Player.Family != null)
        {
            return Player.Family.OwnCityList.Contains(rewardCityId) && !dailyRewardRecivedCityIds.Contains(rewardCityId);
        }

        return false;
    }
    //领取每日奖励
    public void GainDailyReward(int rewardCityId)
    {
        // The Contains check stops the same city from being recorded twice.
        if (!dailyRewardRecivedCityIds.Contains(rewardCityId))
        {

            dailyRewardRecivedCityIds.Add(rewardCityId);
        }
    }

    /// <summary>
    /// Shared buffer, emptied at the start of each RefreshLogs call.
    /// </summary>
    public static StringBuilder strBuilder = new StringBuilder(1000);
    public void RefreshLogs(int currentRound)
    {
        // Passing -1 shows every log; any other value shows only logs with round at or below it.
        // For example, rounds 1, 2, 3 with currentRound 2 show the first two, kept in list order.
        strBuilder.Remove(0, strBuilder.Length);
        strBuilder.Append(string.Format("[{0}]", ac_log_common_color));
        for (int i = 0; i < logs.Count; i++)
        {
            if (currentRound == -1 || logs[i].round <= currentRound)
            {
                strBuilder.Append(logs[i].eventLog);
                strBuilder.AppendLine();
            }
        }
        UISystem.Instance.attackCityUI.cityLogsLabel.text = strBuilder.ToString();
        // Pinning the pivot to the top before ResetPosition scrolls the view back to the first
        // line.
        UISystem.Instance.attackCityUI.cityLogsScrollView.contentPivot = UIWidget.Pivot.Top;
        UISystem.Instance.attackCityUI.cityLogsScrollView.ResetPosition();
    }

    /// <summary>
    /// data is the server response and msg carries the request parameters; any code other than
    /// CODE_OK leaves the snapshot unchanged.
    /// </summary>
    public static void GetCitySummeryFinish(JsonObject data, JsonObject msg)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetCitySummeryFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // Clearing first keeps families and logs from piling up across responses; the owner
            // fields are not reset here, so they keep earlier values when "cityOwner" is absent.
            Instance.ClearDatas();
            Instance.cityId = Convert.ToInt32(msg["cityid"]);
            if (data.ContainsKey("cityOwner"))
            {
                JsonObject ownerFamily = data["cityOwner"] as JsonObject;
                Instance.ownerFamilyId = Convert.ToInt32(ownerFamily["teamid"]);
                if (Instance.ownerFamilyId > 0)
                {
                    Instance.ownerServerId = Convert.ToInt32(ownerFamily["serverid"]);
                    Instance.ownerFamilyName = ownerFamily["teamName"].ToString();
                    Instance.icon = Convert.ToInt32(ownerFamily["icon"]);
                    Instance.outline = Convert.ToInt32(ownerFamily["outline"]);
                    Instance.iconStr = ownerFamily["iconStr"].ToString();
                }
                else
                {
                    // NPC-held city: the name is the localized satrap hero name, and its first
                    // character serves as iconStr.
                    NPCCityData npcCity = DataManager.GetNPCCityData(Instance.cityId);
                    Instance.ownerFamilyName = LocalizationTool.GetText(string.Format("hero_name_{0}",npcCity.Satrap));
                    Instance.outline = 204;
                    Instance.iconStr = Instance.ownerFamilyName[0].ToString();
                }
            }

            JsonArray declareFamilyList = data["attackTeams"] as JsonArray;
            foreach (JsonObject jsonObj in declareFamilyList)
            {
                DeclareWarFamily family = new DeclareWarFamily();
                family.serverId = Convert.ToInt32(jsonObj["serverid"]);
                family.familyId = Convert.ToInt32(jsonObj["teamid"]);
                family.familyName = jsonObj["teamName"].ToString();
                Instance.declareFamilys.Add(family);
            }
            // Declaring families reach the UI before the logs are parsed.
            UISystem.Instance.attackCityUI.RefreshDeclareWarFamilys();

            JsonArray logList = data["logs"] as JsonArray;
            foreach (JsonObject jsonObj in logList)
            {
                AttackCityLogs actLog = new AttackCityLogs();
                actLog.type = Convert.ToInt32(jsonObj["type"]);
                actLog.side = Convert.ToInt32(jsonObj["side"]);
                actLog.round = Convert.ToInt32(jsonObj["round"]);
                actLog.eventLog = jsonObj["event"].ToString();
                Instance.logs.Add(actLog);
            }

            // The Result state shows the full log; otherwise logs are shown up to the round from
            // ComputeAcIndex, with a negative index clamped to 0.
            if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.Result)
            {
                Instance.RefreshLogs(-1);
            }
            else
            {
                int roundIndex = UISystem.Instance.attackCityUI.ComputeAcIndex();
                if (roundIndex < 0) roundIndex = 0;
                Instance.RefreshLogs(roundIndex);
            }

            JsonArray armyList = data["gateArmys"] as JsonArray;
            foreach (JsonObject jsonObj in armyList)
            {
                // The indexer assignment also adds a gate key that was not seeded.
                Instance.gateArmys[(GateId)Convert.ToInt32(jsonObj["gate"])] = Convert.ToInt32(jsonObj["num"]);
            }

            UISystem.Instance.attackCityUI.RefreshFlags();

            Instance.totalPKRound = Convert.ToInt32(data["pkround"]);
            Instance.warResult = Convert.ToInt32(data["winside"]);
            Instance.nRecall = Convert.ToInt32(data["nRecall"]);
            Instance.nRank = Convert.ToInt32(data["nRank"]);

            // Opens the page only when it is hidden and msg's familyUsed is 0.
            if (!UISystem.Instance.attackCityUI.IsVisible && Convert.ToInt32(msg["familyUsed"]) == 0)
            {
                UISystem.Instance.attackCityUI.ShowPage(Convert.ToInt32(msg["cityid"]));
            }
            // The recall button is hidden during PreWar and InWar; in other states it is shown
            // only when nRecall is above zero.
            if (Convert.ToInt32(msg["showRecall"]) != 0)
            {
              AttackCityUI actyUI = UISystem.Instance.attackCityUI;
              if (actyUI.AttackCityState == AttackCityState.PreWar || actyUI.AttackCityState == AttackCityState.InWar)
              {
                actyUI.buttonRecallArmy.SetActive(false);
              }
              else
              {
                actyUI.buttonRecallArmy.SetActive(Instance.nRecall > 0);
              }
            }
        }
    }
}
