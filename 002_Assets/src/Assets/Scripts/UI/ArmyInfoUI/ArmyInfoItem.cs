/*
 * Drives one army entry in the army info UI: it shows a soldier type's stats, heroes, required
 * resources and population, and lets the player change the soldier count. Reset binds the item to
 * a soldier and to one of its storages, chosen by usedType. It moves the event subscriptions over
 * from the previous soldier so that each Update method redraws its labels when the model changes,
 * then UpdateAll draws everything once. InitAdjustNumberControl sets up an AdjustNumberControl
 * with the required resources and civilians as inputs and the soldier's population as output; its
 * transform and alert events feed RecordAndChangeSoldierPopulationCount and AlertMsgHandler. The
 * adjust step is static, so a change reported by one item's control reaches every subscribed item
 * through AdjustFactor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ArmyInfoItem : MonoBehaviour
{
	private const float PRESSED_START_TIME = 0.3f;
	private const float COUNT_INVERVAL = 0.07f;

	public UILabel topTitleLabel;
	public UILabel fightingPowerLabel;
	public UILabel civilianNumberLabel;
	public UILabel maxSoldierCountLabel;
	public UILabel heroImpactAttackLabel;
	public UILabel heroImpactDefenceLabel;
	public UITexture[] heroImageTextures = new UITexture[4];
	public UISprite[] heroSlotSprites = new UISprite[4];
	public UISprite[] heroSlotLockSprites = new UISprite[4];
	public	UISprite soldierImageSprite;
	public UILabel soldierHPLabel;
	public UILabel soldierAttackLabel;
	public UILabel soldierDefenceLabel;
	public UILabel soldierDescriptionLabel;
	public UILabel soldierNumberLabel;
	public UILabel soldierMaxNumberLabel;

	public UIGrid heroGrid;

	public UIGrid resourceGrid;
	public UISprite[] resourceIconSprite = new UISprite[4];
	public UILabel[] resourceNameLabel = new UILabel[4];
	public UILabel[] resourceAmountLabel = new UILabel[4];

	public List<Transform> heroSlotList = new List<Transform>();
	public TweenScale adjustNumberLabelTween;

	public UILabel resNotEnoughText;
	/// <summary>
	/// Seconds left before the not-enough message is hidden; a value of zero or below means no
	/// countdown is running.
	/// </summary>
	private float resNotEnoughTimer = -1.0f;

	public UIEventTrigger soldierEventTrigger;
	public UIEventTrigger civilianEventTrigger;
	
	private Soldier soldier;
	public Soldier Soldier
	{
		get
		{
			return soldier;
		}
	}
	
	private BaseSoldierStorage soldierStorage;
	public BaseSoldierStorage SoldierStorage
	{
		get
		{
			return soldierStorage;
		}
	}
	
	/// <summary>
	/// Old subscriptions are removed while soldier and soldierStorage still hold the previous
	/// values; reversing this order would leave the old soldier's events calling into this item.
	/// usedType 0 selects InvadeSoldierStorage and 1 selects AttackCityPreparedSoldierStorage; any
	/// other value keeps the storage from the previous call.
	/// </summary>
	public void Reset(Soldier pSoldier, int usedType)
	{
		if(soldier != null)
		{
			if(soldierStorage != null)
			{
				soldierStorage.Event_Heros_Changed -= UpdateHerosInfo;
				soldierStorage.Event_FightingPower_Changed -= UpdateFightingPower;
				soldierStorage.Event_HeroImpact_Changed -= UpdateHeroImpact;
				soldierStorage.Event_Heros_Changed -= UpdateAutoChooseHeroButton;
				soldier.Event_HeroMaxCount_Changed -= UpdateAutoChooseHeroButton;
				soldier.Event_PopulationCountChanged_NoParameter -= UpdateAutoAddSoldierButton;
				soldier.Event_MaxSoldierCount_Changed -= UpdateAutoAddSoldierButton;
			}
			
			soldier.Event_PopulationCountChanged_NoParameter -= UpdateSoldierNumber;
			soldier.Event_PopulationCountChanged_NoParameter -= UpdateFightingPower;
			soldier.Event_MaxSoldierCount_Changed -= UpdateMaxSoldierCount;
			soldier.Event_HeroMaxCount_Changed -= UpdateHerosInfo;
			City.Instance.Event_LevelChanged -= UpdateSoldierNumber;
			soldier.Event_Level_Changed -= UpdateSoldierProperty;
			soldier.Event_ELevel_Changed -= UpdateAll;
			GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged_NoParameter -= UpdateCivilianNumber;
			Player.Instance.Event_VipLevelChanged -= UpdateSoldierNumber;
			for(int count = 0; count < soldier.requiredResourceId.Count; count++)
			{
				GameSystem.Resources[soldier.requiredResourceId[count]].Event_CountChanged -= UpdateSoldierRelatedResource;
			}
			GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged_NoParameter -= UpdateSoldierRelatedResource;
		}
		
		// A null pSoldier only clears the binding: nothing is subscribed and nothing is redrawn.
		soldier = pSoldier;
		
		if(pSoldier != null)
		{
			if(usedType == 0)
			{
				soldierStorage = pSoldier.InvadeSoldierStorage;
			}
			else if(usedType == 1)
			{
				soldierStorage = pSoldier.AttackCityPreparedSoldierStorage;
			}
			
			if(soldierStorage != null)
			{
				soldierStorage.Event_Heros_Changed += UpdateHerosInfo;
				soldierStorage.Event_FightingPower_Changed += UpdateFightingPower;
				soldierStorage.Event_HeroImpact_Changed += UpdateHeroImpact;
				soldierStorage.Event_Heros_Changed += UpdateAutoChooseHeroButton;
				soldier.Event_HeroMaxCount_Changed += UpdateAutoChooseHeroButton;
				soldier.Event_PopulationCountChanged_NoParameter += UpdateAutoAddSoldierButton;
				soldier.Event_MaxSoldierCount_Changed += UpdateAutoAddSoldierButton;
			}
		
			soldier.Event_PopulationCountChanged_NoParameter += UpdateSoldierNumber;
			soldier.Event_PopulationCountChanged_NoParameter += UpdateFightingPower;
			soldier.Event_MaxSoldierCount_Changed += UpdateMaxSoldierCount;

			City.Instance.Event_LevelChanged += UpdateSoldierNumber;
			soldier.Event_HeroMaxCount_Changed += UpdateHerosInfo;
			soldier.Event_Level_Changed += this.UpdateSoldierProperty;
			soldier.Event_ELevel_Changed += this.UpdateAll;
			
			GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged_NoParameter += UpdateCivilianNumber;
			Player.Instance.Event_VipLevelChanged += UpdateSoldierNumber;
			
			for(int count = 0; count < soldier.requiredResourceId.Count; count++)
			{
				GameSystem.Resources[soldier.requiredResourceId[count]].Event_CountChanged += UpdateSoldierRelatedResource;
			}
			GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged_NoParameter += UpdateSoldierRelatedResource;
			
			InitAdjustNumberControl();
			Event_AdjustFactorChanged += AdjustFactorChanged;
			UpdateAll();
		}
	}
	
	#region AdjustFactor static
	/// <summary>
	/// Shared by every item; 0 means the step has not yet been loaded from PlayerProfile (see
	/// InitAdjustNumberControl).
	/// </summary>
	private static int adjustFactor = 0;
	private static int oldAdjustFactor = 0;
	public static int OldAdjustFactor
	{
		get
		{
			return oldAdjustFactor;
		}
		
		set
		{
			oldAdjustFactor = value;
		}
	}
	
	private static System.Action<int> Event_AdjustFactorChanged = null;
	public static int AdjustFactor
	{
		get
		{
			return adjustFactor;
		}
		
		// The event runs before the field is assigned, so a handler that reads AdjustFactor during
		// the callback still sees the previous value; the new value arrives as the argument.
		// Setting the same value fires nothing.
		set
		{
			if(adjustFactor != value)
			{
				if(Event_AdjustFactorChanged != null)
				{
					Event_AdjustFactorChanged(value);
				}
			}
			adjustFactor = value;
		}
	}
	#endregion
	
	public void AdjustFactorChanged(int factor)
	{
		adjustNumberControl.AdjustNumber = factor;
	}
	
	public AdjustNumberControl adjustNumberControl;
	
	public void InitAdjustNumberControl()
	{
		// The saved step is loaded once for all items; later items reuse the static value.
		if(adjustFactor == 0)
		{
			adjustFactor = PlayerProfile.LoadArmyAdjustFactor();
			oldAdjustFactor = adjustFactor;
		}
		adjustNumberControl.AdjustNumber = adjustFactor;
		
		adjustNumberControl.inputList.Clear();
		adjustNumberControl.outputList.Clear();
		
		// The Event_Alert and Event_Transformed fields are assigned here rather than added to,
		// which drops any handlers left by an earlier call, so a repeated Reset does not stack the
		// += handlers below. For Upgraded and Resumed alerts, obj carries the new step, and
		// AdjustFactor then pushes that step to every item.
		adjustNumberControl.Event_Alert = delegate(AlertMsg msg, object obj)
		{
			if(msg == AlertMsg.AdjustNumberUpgraded || 
				msg == AlertMsg.AdjustNumberResumed)
			{
				ArmyInfoItem.AdjustFactor = Convert.ToInt32(obj);
			}
		};
		
		adjustNumberControl.Event_Transformed = delegate(int amount)
		{
		
		};
		
		if(Soldier != null)
		{
			for(int count = 0; count < Soldier.requiredResourceId.Count; count++)
			{
				// Each required resource becomes an input whose rate is the amount of that
				// resource needed per soldier, read from the same index in requiredResourceAmount.
				AdjustUnit adjustUnit = new AdjustUnit();
				adjustUnit.unitObject = GameSystem.Resources[Soldier.requiredResourceId[count]];
				adjustUnit.getCurrentAmount = delegate(object obj)
				{
					return (obj as Resource).ResourceCount;
				};
				
				adjustUnit.getLowerLimit = delegate(object obj)
				{
					return 0;
				};
				
				adjustUnit.rate = Soldier.requiredResourceAmount[count];
				
				adjustNumberControl.inputList.Add(adjustUnit);
			}
			
			// Idle civilians form one more input with no rate set; the soldier's own population is
			// the single output. Every lower limit is 0.
			AdjustUnit adjustUnit2 = new AdjustUnit();
			adjustUnit2.unitObject = GameSystem.Workers[WorkerId.Civilian];
			adjustUnit2.getCurrentAmount = delegate(object obj)
			{
				return (obj as Worker).PopulationCount;
			};
			
			adjustUnit2.getLowerLimit = delegate(object obj)
			{
				return 0;
			};
			
			adjustNumberControl.inputList.Add(adjustUnit2);
			
			AdjustUnit adjustUnit3 = new AdjustUnit();
			adjustUnit3.unitObject = Soldier;
			adjustUnit3.getCurrentAmount = delegate(object obj)
			{
				return (obj as Soldier).PopulationCount;
			};
			
			adjustUnit3.getLowerLimit = delegate(object obj)
			{
				return 0;
			};
			
			adjustNumberControl.outputList.Add(adjustUnit3);
			
			adjustNumberControl.Event_Transformed += RecordAndChangeSoldierPopulationCount;
			
			adjustNumberControl.Event_Alert += AlertMsgHandler;
		}
		
	}
	
	/// <summary>
	/// The soldier count change is handed to armyInfoUI, which records it. The sound plays only for
	/// a non-zero amount. During the tutorial step identified by Index_AddZhuanJia, reaching a
	/// ValidCount of 5 advances the tutorial and stops the control's buttons.
	/// </summary>
	public void RecordAndChangeSoldierPopulationCount(int amount)
	{
		UISystem.Instance.armyInfoUI.RecordAndChangeSoldierPopulationCount(this.Soldier, amount);
		if(amount != 0)
		{
			SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_number_change);
		}
		if(TutorialManager.CurrentIndex == TutorialManager.Index_AddZhuanJia && Soldier.ValidCount >= 5)
		{
			TutorialManager.NextStep();
			adjustNumberControl.StopButtonResponse();
		}
	}
	
	public void AlertMsgHandler(AlertMsg msg, object eventObject)
	{
		if(msg == AlertMsg.None)
			return;
		if(msg == AlertMsg.AdjustNumberResumed)
			return;
		else if(msg == AlertMsg.AdjustNumberUpgraded)
		{
			adjustNumberLabelTween.ResetToBeginning();
			adjustNumberLabelTween.PlayForward();
		}
		else if(msg == AlertMsg.InputReachLowerLimitAndDoNothing)
		{
			for(int count = 0; count < Soldier.requiredResourceId.Count; count++)
			{
				if(GameSystem.Resources[Soldier.requiredResourceId[count]] == eventObject)
				{
					notEnoughResource = eventObject as Resource;
					ShowResNotEnough(false);
					return;
				}
			}
			if(GameSystem.Workers[WorkerId.Civilian] == eventObject)
			{
				ShowResNotEnough(true);
				return;
			}
		}
		else if(msg == AlertMsg.OutputReachUpperLimitAndDoNothing)
		{
		}
		else if(msg == AlertMsg.InputReachUpperLimitAndDoNothing)
		{
			if(eventObject == GameSystem.Workers[WorkerId.Civilian])
			{
				UISystem.ShowDialog("喵~已达空闲人口上限╰(￣▽￣)╮", string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
			}
		}
		else if(msg == AlertMsg.OutputReachLowerLimitAndDoNothing)
		{
		}
	}
	
	private void Start()
	{
		resNotEnoughText.gameObject.SetActive(false);
	}
	
	private void Update()
	{
		// Counts down from 3.6 seconds and hides the text on the frame the timer drops below zero;
		// with the timer at -1 nothing happens.
		if(resNotEnoughTimer > 0)
		{
			resNotEnoughTimer -= Time.deltaTime;
			if(resNotEnoughTimer < 0)
			{
				resNotEnoughText.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Restarts the text's alpha tween and a 3.6-second timer, so a repeated alert shows its full
	/// duration again.
	/// </summary>
	public void ShowResNotEnough(bool peopleNotEnough)
	{
		if(peopleNotEnough)
		{
			resNotEnoughText.text = string.Format("{0}{1}", LocalizationTool.GetText("worker_name_1000"), LocalizationTool.GetText("not_enough"));
		}
		else
		{
			resNotEnoughText.text = string.Format("{0}{1}", LocalizationTool.GetText("equipment"), LocalizationTool.GetText("not_enough"));
		}
		resNotEnoughText.gameObject.SetActive(true);
		resNotEnoughText.GetComponent<TweenAlpha>().ResetToBeginning();
		resNotEnoughTimer = 3.6f;
	}
	
	public void ShowNotEnoughAlert(string content)
	{
		resNotEnoughText.text = content;
		resNotEnoughText.gameObject.SetActive(true);
		resNotEnoughText.GetComponent<TweenAlpha>().ResetToBeginning();
		resNotEnoughTimer = 3.6f;
	}
	
	/// <summary>
	/// The result argument is ignored. The method goes back to the main UI, opens the building page
	/// centred on the civilians' building, and resets the pending soldier count through armyInfoUI.
	/// </summary>
	private void ConfirmJumpToWorkerBuilding(bool result)
	{
		UISystem.PopPageStopAt(UISystem.Instance.mainUI);
		
		UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
		Worker workerCivilian = GameSystem.Workers[WorkerId.Civilian];
		UISystem.Instance.buildingUI.CenterOnBuildingItem(workerCivilian.Building);
		UISystem.Instance.armyInfoUI.ResumeSoldierPopulationCount();
		UISystem.CloseSaveDialog();
	}
	
	/// <summary>
	/// Opens the workshop at the resource that AlertMsgHandler last reported as running out.
	/// </summary>
	private void ConfirmJumpToWorkShop(bool result)
	{
		UISystem.PopPageStopAt(UISystem.Instance.mainUI);
		
		UISystem.Instance.workshopUI.SetPageVisible(true, 0, 0);
		UISystem.Instance.workshopUI.JumpToSpecificItem(notEnoughResource);
		UISystem.Instance.armyInfoUI.ResumeSoldierPopulationCount();
		UISystem.CloseSaveDialog();
	}
	
	private Resource notEnoughResource = null;
	
	/// <summary>
	/// Picks a power of ten so that the idle civilians, minus one and divided by the factor, leave
	/// at most two digits. For example, 1500 civilians gives 1499, then 149 (factor 10), then 14
	/// (factor 100), so the result is 100. With 100 or fewer civilians the result is 1.
	/// </summary>
	public int GetCurrentSuitableAdjustNumber()
	{
		int civilianAmount = GameSystem.Workers[WorkerId.Civilian].PopulationCount - 1;
		int factor = 1;
		while(civilianAmount > 99)
		{
			civilianAmount = civilianAmount / 10;
			if(factor < 214748364)
			{
				factor = factor * 10;
			}
		}
		return factor;
	}
	
	public void SetAdjustNumberSuitable()
	{		
		adjustNumberControl.AdjustNumber = ArmyInfoItem.AdjustFactor;
	}
	
	public void UpdateSoldierImage()
	{
		soldierImageSprite.spriteName = Soldier.SpriteNameText;
		soldierImageSprite.MakePixelPerfect();
	}
	
	public void UpdateSoldierTitle()
	{
		topTitleLabel.text = Soldier.NameText;
	}
	
	public void UpdateSoldierProperty()
	{
		soldierHPLabel.text = Soldier.FinalHP.ToString();
		soldierAttackLabel.text = Soldier.FinalAttack.ToString();
		soldierDefenceLabel.text = Soldier.FinalDefence.ToString();
	}
	
	public void UpdateSoldierDescription()
	{
		soldierDescriptionLabel.text = LocalizationTool.GetText("army_description_" + Convert.ToInt32(Soldier.Id).ToString());
	}
	
	public void UpdateSoldierRelatedResource()
	{
		UpdateSoldierRelatedResource(null);
	}
	
	/// <summary>
	/// whichResource is ignored; every slot is redrawn. Up to four required resources fill the
	/// first slots, civilians take the next free slot, and the remaining slots are hidden. For
	/// example, with two resources, slots 0–1 show resources, slot 2 shows civilians, and slot 3 is
	/// hidden.
	/// </summary>
	public void UpdateSoldierRelatedResource(Resource whichResource)
	{
		int count = 0;
		for(count = 0; count < 4 && count < Soldier.requiredResourceId.Count; count++)
		{
			Resource resouce = GameSystem.Resources[Soldier.requiredResourceId[count]];
			
			resourceAmountLabel[count].text = resouce.ResourceCount.ToString();
			resourceAmountLabel[count].gameObject.SetActive(true);
			
			resourceIconSprite[count].spriteName = resouce.SpriteNameText;
			resourceIconSprite[count].gameObject.SetActive(true);
		}
		
		if(count < 4)//人口
		{
			resourceAmountLabel[count].text = GameSystem.Workers[WorkerId.Civilian].PopulationCount.ToString();
			resourceAmountLabel[count].gameObject.SetActive(true);
			
			resourceIconSprite[count].spriteName = string.Format("resource_{0}", Convert.ToInt32(ResourceId.Civilian));
			resourceIconSprite[count].gameObject.SetActive(true);
			
			count++;
		}
		
		for(; count < 4; count++)
		{
			resourceAmountLabel[count].gameObject.SetActive(false);
			resourceIconSprite[count].gameObject.SetActive(false);
		}
		
		resourceGrid.Reposition();
	}
	
	public void UpdateSoldierNumber()
	{
		soldierNumberLabel.text = string.Format("{0}", Soldier.PopulationCount);
		// The maximum comes from the bound storage rather than from the soldier, so this needs a
		// storage chosen in Reset.
		soldierMaxNumberLabel.text = SoldierStorage.MaxSoldierCount.ToString();
	}
	
	public void UpdateFightingPower()
	{
		fightingPowerLabel.text = LocalizationTool.GetText("army_force") + ":  " + soldierStorage.FightingPower.ToString();
	}
	
	/// <summary>
	/// Slots holding heroes show the hero image. Empty slots below HeroMaxCount are shown as open,
	/// and the slots from HeroMaxCount up to 4 are shown as locked. For example, with 1 hero and a
	/// maximum of 3, slot 0 shows the image, slots 1–2 are open and slot 3 is locked. The loops
	/// index the slot arrays up to 4.
	/// </summary>
	public void UpdateHerosInfo(Hero whichHero)
	{
		int count = 0;
		
		foreach(Hero hero in soldierStorage.Heros)
		{
			Hero.LoadHeroImageScalable(hero.SpriteNameText, heroImageTextures[count], false, 1.0f);
			heroImageTextures[count].gameObject.SetActive(true);
			heroSlotLockSprites[count].gameObject.SetActive(false);
			
			count++;
		}
		
		for(; count < Soldier.HeroMaxCount; count++)
		{
			heroImageTextures[count].gameObject.SetActive(false);
			heroSlotLockSprites[count].gameObject.SetActive(false);
		}
		
		for(; count < 4; count++)
		{
			heroImageTextures[count].gameObject.SetActive(false);
			heroSlotLockSprites[count].gameObject.SetActive(true);
		}
		
		heroGrid.Reposition();
	}
	
	public void UpdateHerosInfo()
	{
		UpdateHerosInfo(null);
	}
	
	public void UpdateHeroImpact()
	{
		// HeroImpact is in tenths of a percent, so 125 is shown as "12.5%"; attack and defence
		// show the same value.
		heroImpactAttackLabel.text = string.Format("{0:0.0}%", soldierStorage.HeroImpact / 10f);
		heroImpactDefenceLabel.text = string.Format("{0:0.0}%", soldierStorage.HeroImpact / 10f);
	}
	
	public void UpdateCivilianNumber()
	{
		civilianNumberLabel.text = GameSystem.Workers[WorkerId.Civilian].PopulationCount.ToString();
	}
	
	public void UpdateMaxSoldierCount()
	{
		maxSoldierCountLabel.text = string.Format(LocalizationTool.GetText("max_soldier_count_"), Soldier.MaxSoldierCount);
	}
	
	/// <summary>
	/// Redraws every part of the item; Reset calls it after binding, and it also runs whenever the
	/// soldier's ELevel changes.
	/// </summary>
	public void UpdateAll()
	{
		UpdateSoldierImage();
		UpdateSoldierTitle();
		UpdateSoldierProperty();
		UpdateSoldierDescription();
		UpdateSoldierRelatedResource(null);
		UpdateSoldierNumber();
		UpdateFightingPower();
		UpdateHerosInfo(null);
		UpdateHeroImpact();
		UpdateCivilianNumber();
		UpdateMaxSoldierCount();
		UpdateAutoChooseHeroButton();
		UpdateAutoAddSoldierButton();
	}
	
	public void ButtonChooseHeroOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.Instance.heroChoosingUI.EnterMeWithStorage(SoldierStorage);
		if(TutorialManager.CurrentIndex == TutorialManager.Index_EnterChooseHero)
		{
			TutorialManager.NextStep();
			UISystem.Instance.armyInfoUI.gridPanel.GetComponent<UIScrollView>().enabled = true;
		}
	}
	
	public void ButtonAutoChooseHeroOnClick()
	{
		if(SoldierStorage.Heros.Count < SoldierStorage.MaxHeroCount)
		{
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
			UISystem.Instance.heroChoosingUI.AutoChooseHeroForStorage(SoldierStorage);
		}
	}
	
	public void ButtonAutoAddSoldierOnClick()
	{
		// Works only while the storage has room. The pending count is reset and the save dialog is
		// closed before the auto-add dialog opens.
		if(SoldierStorage.PopulationCount < SoldierStorage.MaxSoldierCount)
		{
			UISystem.Instance.armyInfoUI.ResumeSoldierPopulationCount();
			UISystem.CloseSaveDialog();
			UISystem.Instance.armyInfoUI.ShowAutoAddSoldierDialog(Soldier.Id);
		}
	}
	
	/// <summary>
	/// Returns the slot just after the last hero. For example, 2 heroes with a maximum of 3 gives
	/// heroSlotList[2]. It returns null when every allowed slot is filled or no soldier is bound.
	/// </summary>
	private Transform GetCurrentEffectLiuGuangTransform()
	{
		if(Soldier == null)
		{
			return null;
		}
		
		int number = soldierStorage.Heros.Count;
		if(number >= Soldier.HeroMaxCount)
		{
			return null;
		}
		return heroSlotList[number];
	}
	
	private Transform currentEffect;
	
	/// <summary>
	/// Each call adds another pair of subscriptions, so every Play needs a matching
	/// StopEffectLiuGuang on the same soldier and storage.
	/// </summary>
	public void PlayEffectLiuGuang(Transform effect)
	{
		currentEffect = effect;
		
		UpdateEffectLiuGuang();
		
		if(!effect.gameObject.activeSelf)
		{
			effect.gameObject.SetActive(true);
		}
		
		soldierStorage.Event_Heros_Changed += UpdateEffectLiuGuang;
		this.Soldier.Event_HeroMaxCount_Changed += UpdateEffectLiuGuang;
	}
	
	public void StopEffectLiuGuang()
	{
		soldierStorage.Event_Heros_Changed -= UpdateEffectLiuGuang;
		this.Soldier.Event_HeroMaxCount_Changed -= UpdateEffectLiuGuang;
		currentEffect = null;
	}
	
	/// <summary>
	/// When there is no free slot, the effect is hidden but keeps its last parent.
	/// </summary>
	private void UpdateEffectLiuGuang()
	{
		Transform tempTransform = GetCurrentEffectLiuGuangTransform();
		if(tempTransform != null && currentEffect != null)
		{
			currentEffect.parent = tempTransform;
			currentEffect.localPosition = new Vector3(0, 0, 0);
			currentEffect.gameObject.SetActive(true);
		}
		else if(tempTransform == null && currentEffect != null)
		{
			currentEffect.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Adapts the Hero-typed Event_Heros_Changed signature to the parameterless update.
	/// </summary>
	private void UpdateEffectLiuGuang(Hero whichHero)
	{
		UpdateEffectLiuGuang();
	}
	
	public UIButtonStateEx autoChooseHeroButton;
	public UIButtonStateEx autoAddSoldierButton;
	public void UpdateAutoChooseHeroButton()
	{
		// The button is marked pressable only while more heroes can be added, matching the check
		// in ButtonAutoChooseHeroOnClick.
		autoChooseHeroButton.Press = SoldierStorage.Heros.Count < SoldierStorage.MaxHeroCount;
	}
	
	public void UpdateAutoChooseHeroButton(Hero whichHero)
	{
		UpdateAutoChooseHeroButton();
	}
	
	public void UpdateAutoAddSoldierButton()
	{
		autoAddSoldierButton.Press = SoldierStorage.PopulationCount < SoldierStorage.MaxSoldierCount;
	}
}
