/*
 * Shows one row per soldier type unlocked at the current city level, plus buttons that start union
 * battle, city attack, plunder (invade) and robber fights. Init builds the rows and hooks fighting
 * power, AP and city level events; later level-ups add rows for newly unlocked soldiers, which
 * fade in the next time the page is shown. The PK troop selection lives in two soldier-to-position
 * maps in GameSystem: NewPkSoldiers holds edits and normalPkSoldiers the last saved set. When they
 * differ, a save dialog offers to send the edits to the server or roll them back, and the page
 * becoming inactive closes that dialog.
 */
using UnityEngine;
using SimpleJson;
using System.Collections.Generic;
public class ArmyGroupUI : BaseUI {
	public UITable table;
	public UILabel totalFightingPowerNumberLabel;
	public UIButton unionBattleButton;
	public UIButton attackCityButton;
	public UIButton plunderCityButton;
	public UIButton trainButton;
	public UIShake invadeShake;
	public UIShake robberShake;
	public UILabel apLabel;
	GameObject armyGroupItemPrefab;
	/// <summary>
	/// Count of selected rows kept by TopTextOnChanged, clamped so it never goes below zero.
	/// </summary>
	int currentSelectedArmyCount = 0;
	public static ArmyGroupUI instance = null;
    /// <summary>
    /// Rows added since the page was last shown; SetPageVisible fades them in and then clears this
    /// list.
    /// </summary>
    List<ArmyGroupItem> newArmyItems = new List<ArmyGroupItem>();
    List<ArmyGroupItem> armyItemList = new List<ArmyGroupItem>(); 
    public List<ArmyGroupItem> ArmyItemList
    {
        get
        {
            return armyItemList;
        }
    }
	// Use this for initialization
	void Start () {
		UISystem.Instance.armyGroupUI = this;
		pageGameObject.SetActive(false);

        // Custom sort so the table lists rows by descending soldier id.
        table.sorting = UITable.Sorting.Custom;
        table.onCustomSort = SortBySoldierId_DESC;
        Event_CanBeInActive += HandleCanBeInActive;
	}
	
	public void ShowPage(bool show,bool attackCityMode = false)
    {
        SetPageVisible(show);
	}

    bool HandleCanBeInActive(BaseUI pageUI)
    {
        UISystem.CloseSaveDialog();
        return true;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if(visible)
        {
            RefreshArmyBattlePos();
            CheckButtonShakeNotify();
            table.Reposition();
            table.GetComponentInParent<UIScrollView>().ResetPosition();
            UISystem.Instance.mainUI.CheckHomeButtonShake();
            // Staggered fade delays: the first new row waits 0.2 s, then 0.35, 0.70, 1.05 s for
            // rows 1, 2, 3.
            int index = 0;
            foreach (ArmyGroupItem item in newArmyItems)
            {
                item.FadeInAnimation(index == 0 ? 0.2f : index * 0.35f);
                index++;
            }

            newArmyItems.Clear();

            SoundSystem.Instance.PlayBgmPrebattle();
        }
    }

    /// <summary>
    /// A live robber takes priority and silences the invade button; otherwise invade shakes only
    /// when the city level allows plunder (3 or more).
    /// </summary>
    public void CheckButtonShakeNotify()
    {
        bool isRobberAlive = GameSystem.HasRobberAlive();
        
        if(isRobberAlive)
        {
            robberShake.StartShake();
            invadeShake.StopShake();
        }
        else
        {
            robberShake.StopShake();
            if (CheckCityLevelMeetPlunderCity())
            {
                invadeShake.StartShake();
            }
            else
            {
                invadeShake.StopShake();
            }
        }
    }
	
	public void Init(){
        armyGroupItemPrefab = Resources.Load("Prefab/ArmyGroupItem") as GameObject;

        foreach (var kv in GameSystem.Soldiers)
        {
            // Soldiers missing from the unlock table or unlocked above the current city level get
            // no row.
            if (!GameSystem.soldierUnlockTable.ContainsKey(kv.Key)
                || GameSystem.soldierUnlockTable[kv.Key] > City.CityLevel)
            {
                // no show
            }
            else 
            {
                AddArmyGroupItemToTable(kv.Value);
            }
        }
        table.Reposition();
        Player.RenewTotalFightingPower();

        City.Instance.Event_LevelChanged += CityLevelChanged;

        UpdateAPLabel();
        Player.Instance.Event_APChanged += UpdateAPLabel;
        Player.Instance.Event_APLimitChanged += UpdateAPLabel;

        Player.Instance.Event_TotalFightingPowerChanged += UpdateTotalFightingPowerLabel;
        UpdateTotalFightingPowerLabel();

        GameSystem.AttackCityMode = false;
    }


	public  void TopTextOnChanged(bool flag){
		if (flag)
			currentSelectedArmyCount++;
		else
			currentSelectedArmyCount--;

		if(currentSelectedArmyCount < 0){
			currentSelectedArmyCount = 0;
		}
	}

    /// <summary>
    /// Names the row with the soldier id as prefix (id 12 gives "12_" plus the prefab name) and
    /// links it back onto the soldier's InvadeSoldierStorage, which AddNewArmyGroupItemForLevel and
    /// RefreshArmyBattlePos use to find it. Changes to fighting power, selection or heroes
    /// recompute the player's total fighting power.
    /// </summary>
    ArmyGroupItem AddArmyGroupItemToTable(Soldier whichSoldier)
    {
        GameObject go = NGUITools.AddChild(table.gameObject, armyGroupItemPrefab);
        go.name=System.Convert.ToInt32(whichSoldier.Id).ToString()+"_" + go.name;
        ArmyGroupItem temp = go.GetComponent<ArmyGroupItem>() as ArmyGroupItem;
        temp.Reset(whichSoldier);
        whichSoldier.InvadeSoldierStorage.ArmyGroupItem = temp;
        temp.SoldierStorage.Event_FightingPower_Changed += Player.RenewTotalFightingPower;
        temp.SoldierStorage.Event_IsSelected_Changed += Player.RenewTotalFightingPower;
        temp.SoldierStorage.Event_Heros_Changed += Player.RenewTotalFightingPower;
        temp.UpdateAll();
        armyItemList.Add(temp);
        return temp;
    }

    public void AddNewArmyGroupItemForLevel(int level)
    {
        foreach (var kv in GameSystem.soldierUnlockTable)
        {
            // Only soldiers unlocked at exactly this level and without a linked row are added, so
            // repeated calls for one level add no duplicate rows.
            if (kv.Value == level
                && GameSystem.Soldiers[kv.Key].InvadeSoldierStorage.ArmyGroupItem == null)
            {
                newArmyItems.Add(AddArmyGroupItemToTable(GameSystem.Soldiers[kv.Key]));
            }
        }

        table.Reposition();
    }

	public void CityLevelChanged()
    {
        AddNewArmyGroupItemForCurrentLevel();
        NewArmyUnlock();
    }

    public void AddNewArmyGroupItemForCurrentLevel()
    {
        AddNewArmyGroupItemForLevel(City.CityLevel);

        // Asks the table to reposition on its next update as well as the immediate reposition done
        // above.
        table.repositionNow = true;
    }

	public void NewArmyUnlock()
    {
    }

    public void UpdateTotalFightingPowerLabel()
    {
        totalFightingPowerNumberLabel.text = string.Format("{0}: {1}", TextManager.GetText("army_force_total"), Player.TotalFightingPower.ToString());
    }

	public void ButtonUnionBattleOnClick(){
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowDialog(LocalizationTool.GetText("union_battle_require"),string.Empty,ConfirmStyle.Yes,XiaoChanStyle.normal);
    }
	
	public void ButtonAttackCityOnClick(){
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.worldMapUI.EnterFromStateMap(true);
    }
	
	/// <summary>
	/// Checks run in order: city level, then having an army, then the protection prompt.
	/// </summary>
	public void ButtonPlunderCityOnClick(){
		if(!CheckCityLevelMeetPlunderCity()){
    		UISystem.ShowDialog(LocalizationTool.GetText("invade_need_town"),string.Empty,ConfirmStyle.Yes,XiaoChanStyle.normal);
			return ;
		}
        
        if (!GameSystem.Instance.CheckHasArmy())
        {
            return;
        }

        // If PK protection time remains, the player must confirm; a yes starts the search and
        // clears the protection time through ConfirmContinueInvade.
        if (Player.GetLeftOutPKTime().TotalSeconds > 0)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("invade_will_lose_protection"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, ConfirmContinueInvade);
        }
        else
        {
            ContinueInvade();
        }
	}

    public void ContinueInvade()
    {
        UISystem.Instance.preBattleUI.BattleType = BattleType.Invade;
        UISystem.Instance.preBattleUI.ButtonSearchOnClick();
    }

    public void ConfirmContinueInvade(bool result)
    {
        if (result)
        {
            ContinueInvade();
            Player.SetOutPKTime(0);
        }
    }

    public void ButtonAttackRobberOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (!GameSystem.Instance.CheckHasArmy())
        {
            return;
        }

        UISystem.Instance.preBattleUI.BattleType = BattleType.AttackRobber;

        UISystem.Instance.preBattleUI.ButtonSearchOnClick();

        // Advances the tutorial only when it is waiting at the enter-robber-attack step.
        if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterAttackRobber)
        {
            TutorialManager.NextStep();
        }
    }

	public void ButtonHeroGroupOnClick(){
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        UISystem.Instance.heroGroupUI.EnterMeFormInvadePage();
	}
	
	public bool CheckCityLevelMeetPlunderCity(){
        return City.CityLevel >= 3;
	}
	
	public bool CheckCityLevelMeetAttackCity(){
		return City.CityClass >= City.CLASS_4_AREA;
	}

    /// <summary>
    /// Descending by soldier id: for ids 3 and 7 it returns 7 - 3 = 4, which places the row for 7
    /// first.
    /// </summary>
    public static int SortBySoldierId_DESC(Transform a, Transform b)
    {
        int valueA = System.Convert.ToInt32(a.GetComponent<ArmyGroupItem>().Soldier.Id);
        int valueB = System.Convert.ToInt32(b.GetComponent<ArmyGroupItem>().Soldier.Id);

        return valueB - valueA;
    }

    void UpdateAPLabel()
    {
        // The AP limit is the base maximum plus the player's VIP bonus.
        apLabel.text = string.Format("{0}/{1}", Player.AP, Constant.AP_MAX + DataManager.GetVipData(Player.Vip).ApPlus);
    }

    /// <summary>
    /// The edits count as changed if the two maps differ in size, or any edited soldier is missing
    /// from the saved set or has a different position.
    /// </summary>
    public bool CheckPKArmyChanged()
    {
        if(GameSystem.NewPkSoldiers.Count != GameSystem.normalPkSoldiers.Count)
        {
            return true;
        }

        foreach(var pair in GameSystem.NewPkSoldiers)
        {
            if(!GameSystem.normalPkSoldiers.ContainsKey(pair.Key) || GameSystem.normalPkSoldiers[pair.Key] != GameSystem.NewPkSoldiers[pair.Key])
            {
                return true;
            }
        }

        return false;
    }

    public void UpdateSaveDialogStateForPkArmys()
    {
        bool showSaveDialog = CheckPKArmyChanged();

        if(showSaveDialog)
        {
            UISystem.ShowSaveDialog(ConfirmSaveDialog);
        }
        else
        {
            UISystem.Instance.saveDialog.Show(false);
        }
    }

    /// <summary>
    /// Writes each selected soldier's position onto its row label and stores the highest position
    /// in normalArmyBattlePos, which stays 0 when nothing is selected.
    /// </summary>
    public void RefreshArmyBattlePos()
    {
        int index = 0;

        foreach(var op in GameSystem.NewPkSoldiers.Keys)
        {
            if (GameSystem.Soldiers[op].InvadeSoldierStorage.ArmyGroupItem != null)
            {
                GameSystem.Soldiers[op].InvadeSoldierStorage.ArmyGroupItem.NumLabel = string.Format("{0}", GameSystem.NewPkSoldiers[op]);
            }
            
            if (GameSystem.NewPkSoldiers[op] > index)
            {
                index = GameSystem.NewPkSoldiers[op];
            }
        }

        GameSystem.normalArmyBattlePos = index;
    }

    void ConfirmSaveDialog(bool result)
    {
        if (result)
        {
            NetworkManager.SetPkArmys(GameSystem.NewPkSoldiers, HandleSetPkArmysFinish);
        }
        else
        {
            CancelSaveDialog();
        }
    }

    /// <summary>
    /// Rolls edits back: deselects every edited soldier, then copies the saved set into
    /// NewPkSoldiers and reselects those soldiers.
    /// </summary>
    void CancelSaveDialog()
    {
        foreach (var kv in GameSystem.NewPkSoldiers)
        {
            GameSystem.Soldiers[kv.Key].InvadeSoldierStorage.IsSelected = false;
        }

        GameSystem.NewPkSoldiers.Clear();
        
        foreach (var kv in GameSystem.normalPkSoldiers)
        {
            GameSystem.NewPkSoldiers.Add(kv.Key, kv.Value);
            GameSystem.Soldiers[kv.Key].InvadeSoldierStorage.IsSelected = true;
        }

        RefreshArmyBattlePos();
    }

    void HandleSetPkArmysFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("HandleSetPkArmysFinish --------------- with code:{0} data:{1}", code, data));

        // Only a CODE_OK reply copies the edits into the saved set; any other code leaves
        // normalPkSoldiers as it was.
        if (NetworkManager.CODE_OK == code)
        {
            GameSystem.normalPkSoldiers.Clear();

            foreach (var kv in GameSystem.NewPkSoldiers)
            {
                GameSystem.normalPkSoldiers.Add(kv.Key, kv.Value);
            }
        }
    }
}
