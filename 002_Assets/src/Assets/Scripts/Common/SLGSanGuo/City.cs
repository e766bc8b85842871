/*
 * Keeps the player's city state in one lazily created instance that is reached through static
 * properties: the level (stored through SecurityTool), class, sub-city count and list, plus level
 * data and localized texts that the setters refresh. An upgrade runs in two steps. Upgrade checks
 * the top level and the required building levels, then sends a request to NetworkManager.
 * CityLevelUpFinish then applies the reply: limits, newly unlocked soldiers (possibly added to the
 * PK army), the new class and level, a delayed UI popup, activity flags and tutorial steps.
 * Setting CityLevel raises Event_LevelChanged, which each Building subscribes to so it can
 * recompute its hero slots.
 */
using GOLib.ExtendType;
using GOLib.Tool;
using SimpleJson;
using SLGSanGuo.DataClass;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubCity
{
    public string name;
    public int level;
    public int playerId;
    public int tbid;

}

public class City
{
    public static int CLASS_1_VILLAGE = 2;
    public static int CLASS_2_TOWN = 4;
    public static int CLASS_3_CITY = 7;
    public static int CLASS_4_AREA = 10;
    public static int CLASS_5_STATE = 13; 
    
    /// <summary>
    /// Created on first access to Instance; every static property below reads and writes through
    /// this one object.
    /// </summary>
    private static City instance;
    public static City Instance
    {
        get
        {
            if (instance == null)
                instance = new City();
            return instance;
        }
    }

    /// <summary>
    /// Held in SecurityTool's encoded form and read through DecryptInt, so CityLevel reads 0 until
    /// it is first set.
    /// </summary>
    private int cityLevel = SecurityTool.EncryptInt(0);
    private int cityClass;
    private int subCityCount;
    private List<SubCity> subCitys;
    /// <summary>
    /// Stays null until CityLevel is first set; CityLevelData, SubCityLimit, CheckUpgrade and
    /// GetNeedBuildingLevel all dereference it.
    /// </summary>
    private CityLevelData cityLevelData;
    private string cityNameText;
    private string cityClassText;

    public System.Action Event_LevelChanged;
    public System.Action Event_SubCityCountChanged;


    public City()
    {

    }

    #region 属性

    public static int CityLevel
    {
        get { return SecurityTool.DecryptInt(City.Instance.cityLevel); }
        set
        {
            // The encoded value is stored first so that the CityLevel getter used on the next two
            // lines returns the new level. The event fires last so listeners see the refreshed
            // data and name text.
            City.Instance.cityLevel = SecurityTool.EncryptInt(value);
            City.Instance.cityLevelData = DataManager.GetCityLevelData(CityLevel);
            City.Instance.cityNameText = GetCityLevelNameText(CityLevel);

            if (City.Instance.Event_LevelChanged != null)
                City.Instance.Event_LevelChanged();
        }
    }

    public static int CityClass
    {
        get { return City.Instance.cityClass; }
        set
        {
            // Refreshes the class text only; unlike CityLevel, no event is raised.
            City.Instance.cityClass = value;
            City.Instance.cityClassText = GetCityClassText(City.Instance.cityClass);
        }
    }

    public static int SubCityCount
    {
        get { return City.Instance.subCityCount; }
        set
        {
            City.Instance.subCityCount = value;
            // The list is created once, with the first count as its capacity hint. Later count
            // changes neither resize nor clear it, and it starts empty.
            if (City.Instance.subCitys == null)
                City.Instance.subCitys = new List<SubCity>(SubCityCount);

            if (City.Instance.Event_SubCityCountChanged != null)
                City.Instance.Event_SubCityCountChanged();
        }
    }

    public static List<SubCity> SubCitys
    {
        get { return City.Instance.subCitys; }
    }

    public static CityLevelData CityLevelData
    {
        get { return City.Instance.cityLevelData; }
    }

    public static string CityNameText
    {
        get { return City.Instance.cityNameText; }
    }

    public static string CityClassText
    {
        get { return City.Instance.cityClassText; }
    }

    public static int SubCityLimit
    {
        get
        {
            // Base limit for the current level plus the VIP bonus, e.g. SubcityLimit 3 and SubPlus
            // 1 give 4. CityLevel must have been set first, or cityLevelData is null.
            return City.Instance.cityLevelData.SubcityLimit + DataManager.GetVipData(Player.Vip).SubPlus;
        }
    }

    #endregion

    /// <summary>
    /// 获取城市等级的文本信息
    /// </summary>
    /// <param name="classLevel"> 城市等级 </param>
    /// <returns></returns>
    public static string GetCityClassText(int classLevel)
    {
        return LocalizationTool.GetText(string.Format("city_details_level_class_{0}", classLevel));
    }

    /// <summary>
    /// 获取城市等级的文本信息
    /// </summary>
    /// <param name="cityLevel"> 城市等级 </param>
    /// <returns></returns>
    public static string GetCityLevelNameText(int cityLevel)
    {
        // The level is appended to a fixed key, e.g. level 3 looks up "city_details_level_class_3"
        // above and "city_level_name_3" here.
        return LocalizationTool.GetText(string.Format("city_level_name_{0}", cityLevel));
    }

    /// <summary>
    /// 检查城市等级是否可以升级
    /// </summary>
    public static bool CheckUpgrade()
    {
        List<CityLevelData> cityLevelDatas = DataManager.GetCityLevelDatas().list;
        // The last entry of the level table is taken as the highest level. For example, if it has
        // Level 30, a city at 30 returns false without checking any buildings.
        if (CityLevel < cityLevelDatas[cityLevelDatas.Count - 1].Level)
        {
            bool result = true;
            // &= keeps checking every requirement instead of stopping at the first failure, and
            // the result is true only if all of them pass; an empty list gives true.
            for (int i = 0; i < CityLevelData.NeedBuildingList.Count; i++)
            {
                result &= CheckUpgradeRequire(CityLevelData.NeedBuildingList[i].d1, CityLevelData.NeedBuildingList[i].d2);
            }
            return result;
        }
        return false;
    }

    /// <summary>
    /// 城市等级升级
    /// </summary>
    public static void Upgrade ()
	{
        if (City.CheckUpgrade())
        {
            // Only sends the request; level, class and soldiers change later in CityLevelUpFinish
            // when the server answers.
            NetworkManager.CityLevelUp(City.Instance.CityLevelUpFinish);
        }
    }

    /// <summary>
    /// 获得城市升级需要的建筑的等级
    /// </summary>
    /// <param name="buildingId"> 建筑编号 </param>
    /// <returns></returns>
    public static int GetNeedBuildingLevel(int buildingId)
    {
        // Returns the level from the first requirement naming this building, or 0 when the current
        // level does not require it.
        for (int i = 0; i < CityLevelData.NeedBuildingList.Count; i++)
        {
            if (CityLevelData.NeedBuildingList[i].d1 == buildingId)
                return CityLevelData.NeedBuildingList[i].d2;
        }
        return 0;
    }

    public static bool CheckUpgradeRequire(int needBuildingId, int needBuildingLevel)
    {
        // A requirement id of 0 passes without any lookup; otherwise the building's current level
        // must reach the required level, e.g. level 4 against 3 passes.
        if (needBuildingId == 0 || GameSystem.Buildings[(BuildingId)needBuildingId].Level >= needBuildingLevel)
            return true;
        return false;
    }


    void CityLevelUpFinish(JsonObject data)
    {
        // Nothing is applied unless the code equals CODE_OK.
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("CityLevelUpFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            //上限
            JsonObject upperData = data["upper"] as JsonObject;
            Player.InitSyncUpperData(upperData);

            //解锁的新兵
            string newSoldierStr = data["newSoldier"].ToString();
			// newSoldier is a comma-separated id list, e.g. "3,5" unlocks soldiers 3 and 5;
			// entries that convert to SoldierId.None are skipped.
			string[] array = newSoldierStr.Split(new Char[]{','});
			foreach( string newSoldierJson in array )
			{
                SoldierId newSoldierId = (SoldierId)Convert.ToInt32(newSoldierJson);
            	Debug.Log("unlock soldier id: "+newSoldierId);
                if (newSoldierId != SoldierId.None)
                {
                    GameSystem.Soldiers[newSoldierId].Unlocked = true;

                    //自动为升级而解锁的新兵安排上阵
                    if (!GameSystem.normalPkSoldiers.ContainsKey(newSoldierId) && GameSystem.GetUnlockedArmyCount() <= Constant.PK_ARMY_MAX_COUNT)
                    {
                        // 出征提示
                        GameSystem.Soldiers[newSoldierId].InvadeSoldierStorage.IsSelected = true;

                        // Reached only for a soldier not yet in the PK set while the unlocked
                        // count is within PK_ARMY_MAX_COUNT. The position counter is incremented
                        // first, so the soldier takes the next slot (e.g. 2 becomes 3). It is
                        // recorded in both dictionaries, then the whole set is sent with no
                        // callback.
                        GameSystem.normalArmyBattlePos++;
                        GameSystem.normalPkSoldiers.Add(newSoldierId, GameSystem.normalArmyBattlePos);

                        GameSystem.NewPkSoldiers.Add(newSoldierId, GameSystem.normalArmyBattlePos);

                        NetworkManager.SetPkArmys(GameSystem.normalPkSoldiers, null);
                    }
                }	
			}
			

			//city data
			CityClass = Convert.ToInt32(data["class"]);
            // Class is set before level, so CityClassText is already current when the CityLevel
            // setter raises Event_LevelChanged.
            CityLevel = Convert.ToInt32(data["cityLevel"]);

            GOLib.Tool.CoroutineTool.DoCoroutine(ShowCityLevelUpContent(), null);
            Activity.SetDataDirty(1005, true);
            Activity.SetDataDirty(1006, true);
            Activity.SetDataDirty(1002, true);
          
            // Either of the two upgrade tutorial indices advances the tutorial by one step.
            if (TutorialManager.CurrentIndex == TutorialManager.Index_UpgradeCity)
            {
                TutorialManager.NextStep();
            }
            else if(TutorialManager.CurrentIndex == TutorialManager.Index_ConfirmUpgradeCityAgain)
            {
                TutorialManager.NextStep();
            }

            Player.SubmitUserInfoToAGame(2, false);
        }
    }

    IEnumerator ShowCityLevelUpContent()
    {
        // Waits 0.7 seconds, then shows the popup using the CityLevel value at that moment.
        yield return new WaitForSeconds(.7f);
        UISystem.Instance.cityLevelUpUI.ShowCityLevelUpContent(CityLevel, false);
    }

}
