/*
 * Keeps a player summary panel in step with game state. Init subscribes each refresh method to
 * change events on the GameSystem, City and Player singletons, then calls every refresh once so
 * the panel is filled before any event fires. Each refresh reads the current value from static
 * members and writes it to one label or item, so the refreshes can run in any order and as often
 * as events arrive.
 */
using SimpleJson;
using UnityEngine;

public class PlayerInfoContent : MonoBehaviour
{
	public HeadIconForScaleItem myHeadIconItem;
    public VipItem vipItem;

    public UILabel heroInfoLabel;
	public UILabel vassalInfoLabel;
	public UILabel populationLabel;
	public UILabel apInfoLabel;
	public UILabel buildingInfoLabel;
	public UILabel fightInfoLabel;
	
	/// <summary>
	/// Call Init only once. A second call adds every handler again, so each event would then
	/// refresh its label twice. No handler is removed in this class.
	/// </summary>
	public void Init()
	{
		GameSystem.Instance.Event_TotalOwnedBuildingLevelChanged += UpdateBuildingInfo;
		GameSystem.Instance.Event_OwnedHeroCountChanged += UpdateHeroInfoInfo;
		City.Instance.Event_SubCityCountChanged += UpdateVassalInfo;
		// UpdateVassalInfo is hooked to three events (sub-city count, city level and VIP level),
		// so the count/limit label is redrawn whenever any of them changes.
		City.Instance.Event_LevelChanged += UpdateVassalInfo;
		Player.Instance.Event_VipLevelChanged += UpdateVassalInfo;
		GameSystem.Instance.Event_TotalPopulationChanged += UpdatePopulationInfo;
		Player.Instance.Event_APChanged += UpdateApInfo;
		Player.Instance.Event_APLimitChanged += UpdateApInfo;
		Player.Instance.Event_TotalFightingPowerChanged += UpdateFightInfo;
		Player.Instance.Event_MyHeadIconChanged += UpdateHeadIcon;
        Player.Instance.Event_VipLevelChanged += UpdateVipInfo;

		UpdateBuildingInfo();
		UpdateHeroInfoInfo();
		UpdateVassalInfo();
		UpdatePopulationInfo();
		UpdateApInfo();
		UpdateFightInfo();
		UpdateHeadIcon();
        UpdateVipInfo();
	}

	public void UpdateBuildingInfo()
	{
		buildingInfoLabel.text = GameSystem.TotalOwnedBuildingLevel.ToString();
	}

	public void UpdateHeroInfoInfo()
	{
		// The label shows owned/total, so 3 heroes owned of 12 available reads "3/12".
		heroInfoLabel.text = string.Format("{0}/{1}", GameSystem.CurrentOwnedHeroCount, GameSystem.TotalAvailableHeroCount);
	}

	public void UpdateVassalInfo()
	{
		vassalInfoLabel.text = string.Format("{0}/{1}", City.SubCityCount, City.SubCityLimit);
	}

	public void UpdatePopulationInfo()
	{
		populationLabel.text = GameSystem.TotalPopulation.ToString();
	}

	public void UpdateApInfo()
	{
		apInfoLabel.text = string.Format("{0}/{1}", Player.AP, Player.AP_Limit);
	}

	public void UpdateFightInfo()
	{
		fightInfoLabel.text = Player.TotalFightingPower.ToString();
	}

	public void UpdateHeadIcon()
	{
		myHeadIconItem.HeadIconId = Player.HeadIconId;
	}

    public void UpdateVipInfo()
    {
        vipItem.VipLevel = Player.Vip;
    }

}
