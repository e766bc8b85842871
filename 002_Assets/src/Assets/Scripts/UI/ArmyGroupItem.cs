/*
 * A list entry that shows one Soldier and one of its storages, subscribes to their change events
 * and redraws labels, figure sprites and hero slots when they fire. Reset must be called to bind
 * data; it unhooks old handlers before hooking new ones and then calls UpdateAll. TokenOnClick
 * toggles the soldier in the shared GameSystem.NewPkSoldiers map of battle positions, renumbers
 * the others on removal and then refreshes the attack-city or army-group screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArmyGroupItem : MonoBehaviour
{
	/// <summary>
	/// Ten figure slots; SoldierNumberUpdate shows the first N of them according to population.
	/// </summary>
	public UISprite[] soldierImageSprites = new UISprite[10];

	public UISprite tokenImageSprite;

	public UILabel numLabel;

	public UISprite soldierIconSprite;

	public UILabel soldierNameLabel;

	public UILabel soldierNumberLabel;

	public UILabel soldierLevelLabel;

	public UISprite soldierIcon;

	/// <summary>
	/// Four hero slots; HerosImageUpdate fills them in order and locks the ones past HeroMaxCount.
	/// </summary>
	public UITexture[] heroTextures = new UITexture[4];

	public UISprite[] heroSlotLockSprites = new UISprite[4];

	public UIGrid gridUp;

	public UIGrid gridDown;

	public TweenPosition bodyPositionTween;

	private Soldier soldier;

	private BaseSoldierStorage soldierStorage;

	public BaseSoldierStorage SoldierStorage => soldierStorage;

	public Soldier Soldier => soldier;

	public string NumLabel
	{
		get
		{
			return numLabel.text;
		}
		set
		{
			numLabel.text = value;
		}
	}

	protected void Start()
	{
	}

	/// <summary>
	/// usedType 0 binds InvadeSoldierStorage and 1 binds AttackCityPreparedSoldierStorage; any
	/// other value keeps the previous storage. Unsubscribing first stops a reused item from also
	/// reacting to its former soldier.
	/// </summary>
	public void Reset(Soldier pSoldier, int usedType = 0)
	{
		if (soldierStorage != null)
		{
			soldierStorage.Event_IsSelected_Changed -= SelectedStateUpdate;
			soldierStorage.Event_Heros_Changed -= HerosAndTotalFightingPowerUpdate;
			soldierStorage.Event_PopulationCountChanged -= SoldierNumberUpdate;
		}
		if (soldier != null)
		{
			// Removal matches because delegate equality compares target and method, so a fresh
			// Action over the same method removes the one combined earlier.
			soldier.Event_Level_Changed = (Action)Delegate.Remove(soldier.Event_Level_Changed, new Action(SoldierLevelUpdate));
			soldier.Event_MaxSoldierCount_Changed -= SoldierNumberUpdate;
			soldier.Event_ELevel_Changed = (Action)Delegate.Remove(soldier.Event_ELevel_Changed, new Action(UpdateAll));
			soldier.Event_HeroMaxCount_Changed -= HerosImageUpdate;
		}
		soldier = pSoldier;
		if (pSoldier != null)
		{
			switch (usedType)
			{
			case 0:
				soldierStorage = soldier.InvadeSoldierStorage;
				break;
			case 1:
				soldierStorage = soldier.AttackCityPreparedSoldierStorage;
				break;
			}
			if (soldierStorage != null)
			{
				soldierStorage.Event_IsSelected_Changed += SelectedStateUpdate;
				soldierStorage.Event_Heros_Changed += HerosAndTotalFightingPowerUpdate;
				soldierStorage.Event_PopulationCountChanged += SoldierNumberUpdate;
			}
			soldier.Event_Level_Changed = (Action)Delegate.Combine(soldier.Event_Level_Changed, new Action(SoldierLevelUpdate));
			soldier.Event_MaxSoldierCount_Changed += SoldierNumberUpdate;
			soldier.Event_ELevel_Changed = (Action)Delegate.Combine(soldier.Event_ELevel_Changed, new Action(UpdateAll));
			soldier.Event_HeroMaxCount_Changed += HerosImageUpdate;
		}
		// One full redraw, so the item matches the new data before any event fires.
		UpdateAll();
	}

	public void SelectedStateUpdate()
	{
		// The count label and token are visible only while the storage is selected.
		numLabel.gameObject.SetActive(soldierStorage.IsSelected);
		tokenImageSprite.gameObject.SetActive(soldierStorage.IsSelected);
	}

	public void SoldierNameUpdate()
	{
		soldierNameLabel.text = Soldier.NameText;
		if (soldier.SoldierData != null)
		{
			soldierIcon.spriteName = $"soldier_type_{soldier.SoldierData.ArmyType}";
		}
	}

	public void SoldierNumberUpdate()
	{
		if (SoldierStorage.PopulationCount <= 0)
		{
			soldierNumberLabel.text = string.Empty;
		}
		else
		{
			soldierNumberLabel.text = $"{SoldierStorage.PopulationCount}/{SoldierStorage.MaxSoldierCount}";
		}
		// Figure count: 1 to 99 gives pop/20+1, so 45 gives 3; 100 or more gives 5+(pop-100)/80,
		// capped at 10, so 340 gives 8. Zero or below shows none.
		int num = 0;
		if (SoldierStorage.PopulationCount > 0 && SoldierStorage.PopulationCount < 100)
		{
			num = SoldierStorage.PopulationCount / 20 + 1;
		}
		else if (SoldierStorage.PopulationCount >= 100)
		{
			num = 5 + (SoldierStorage.PopulationCount - 100) / 80;
			if (num > 10)
			{
				num = 10;
			}
		}
		int i;
		for (i = 0; i < num; i++)
		{
			soldierImageSprites[i].gameObject.SetActive(true);
		}
		// i carries over, so every slot past num is hidden.
		for (; i < 10; i++)
		{
			soldierImageSprites[i].gameObject.SetActive(false);
		}
	}

	public void SoldierImageUpdate()
	{
		soldierIconSprite.spriteName = Soldier.SpriteNameText;
		for (int i = 0; i < soldierImageSprites.Length; i++)
		{
			soldierImageSprites[i].spriteName = Soldier.SpriteNameText;
		}
		// All figures are sized from the first sprite's atlas data. Height is fixed at 53 and
		// width keeps the aspect ratio with integer division, so a 40x80 sprite gets width 26.
		UISpriteData atlasSprite = soldierImageSprites[0].GetAtlasSprite();
		if (atlasSprite != null)
		{
			int height = 53;
			int width = atlasSprite.width * 53 / atlasSprite.height;
			for (int j = 0; j < soldierImageSprites.Length; j++)
			{
				soldierImageSprites[j].height = height;
				soldierImageSprites[j].width = width;
			}
		}
	}

	public void SoldierLevelUpdate()
	{
		soldierLevelLabel.text = $"{Soldier.DisplayLevel}{TextManager.GetText("level")}";
	}

	public void HerosImageUpdate()
	{
		HerosImageUpdate(null);
	}

	public void HerosImageUpdate(Hero whichHero)
	{
		// i runs through three passes: slots holding a hero show its image, empty slots up to
		// HeroMaxCount show nothing, and the rest up to 4 show a lock.
		int i;
		for (i = 0; i < soldierStorage.Heros.Count; i++)
		{
			Hero.LoadHeroImageScalable(soldierStorage.Heros[i].SpriteNameText, heroTextures[i]);
			heroTextures[i].gameObject.SetActive(value: true);
			heroSlotLockSprites[i].gameObject.SetActive(value: false);
		}
		for (; i < Soldier.HeroMaxCount; i++)
		{
			heroTextures[i].gameObject.SetActive(value: false);
			heroSlotLockSprites[i].gameObject.SetActive(value: false);
		}
		for (; i < 4; i++)
		{
			heroTextures[i].gameObject.SetActive(value: false);
			heroSlotLockSprites[i].gameObject.SetActive(value: true);
		}
	}

	public void TokenOnClick()
	{
		// Clicks do nothing until the tutorial is finished.
		if (!TutorialManager.TutorialFinish)
		{
			return;
		}
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (!soldierStorage.IsSelected)
		{
			// Selecting raises ArmyBattlePos, which stops at 5, and stores the soldier at that
			// position.
			if (GameSystem.NewPkSoldiers.Count < Constant.PK_ARMY_MAX_COUNT)
			{
				if (GameSystem.ArmyBattlePos < 5)
				{
					GameSystem.ArmyBattlePos++;
				}
				GameSystem.NewPkSoldiers.Add(Soldier.Id, GameSystem.ArmyBattlePos);
				soldierStorage.IsSelected = !soldierStorage.IsSelected;
			}
			else
			{
				UISystem.ShowDialog(LocalizationTool.GetText("army_exceed_limit"), string.Empty, ConfirmStyle.Yes);
			}
		}
		else
		{
			// The soldier's stored position is read before removal. The counter then drops, and
			// for positions below 5 the later soldiers shift down. With positions 1, 2 and 3,
			// removing 2 sets the counter to 2 and moves 3 to 2.
			int num = GameSystem.NewPkSoldiers[Soldier.Id];
			GameSystem.NewPkSoldiers.Remove(Soldier.Id);
			if (GameSystem.ArmyBattlePos > 0)
			{
				GameSystem.ArmyBattlePos--;
			}
			if (num < 5)
			{
				AdjustArmyBattlePos(num);
			}
			soldierStorage.IsSelected = !soldierStorage.IsSelected;
		}
		if (GameSystem.AttackCityMode)
		{
			UISystem.Instance.attackCityUI.RefreshArmyBattlePos();
			UISystem.Instance.attackCityUI.UpdateSaveDialogStateForPkArmys();
		}
		else
		{
			UISystem.Instance.armyGroupUI.RefreshArmyBattlePos();
			UISystem.Instance.armyGroupUI.UpdateSaveDialogStateForPkArmys();
		}
	}

	public void AdjustArmyBattlePos(int removedPos)
	{
		// Keys are gathered before any value changes, so the dictionary is not modified while it
		// is being enumerated.
		List<SoldierId> list = new List<SoldierId>();
		foreach (KeyValuePair<SoldierId, int> newPkSoldier in GameSystem.NewPkSoldiers)
		{
			if (newPkSoldier.Value > removedPos)
			{
				list.Add(newPkSoldier.Key);
			}
		}
		foreach (SoldierId item in list)
		{
			GameSystem.NewPkSoldiers[item]--;
		}
	}

	public void ButtonEnterArmyInfoOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Mode 0 is passed from attack-city mode, which also hides the send-troops bar; mode 1 is
		// passed otherwise.
		if (GameSystem.AttackCityMode)
		{
			UISystem.Instance.attackCityUI.ShowPageBottomArmyPageSendTroopsBar(show: false);
			UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(this, 0);
		}
		else
		{
			UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(this, 1);
		}
		// Opening the info page advances the tutorial when it is waiting at this step.
		if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoZhuanJia)
		{
			TutorialManager.NextStep();
		}
	}

	public void HerosAndTotalFightingPowerUpdate(Hero whichHero)
	{
		// whichHero is ignored; every slot is redrawn.
		HerosImageUpdate(null);
	}

	public void UpdateAll()
	{
		SelectedStateUpdate();
		SoldierNameUpdate();
		SoldierNumberUpdate();
		SoldierImageUpdate();
		SoldierLevelUpdate();
		HerosImageUpdate(null);
	}

	public void FadeInAnimation(float delay)
	{
		// Rewinding first lets the slide replay with the new delay even after it has already
		// played.
		bodyPositionTween.ResetToBeginning();
		bodyPositionTween.delay = delay;
		bodyPositionTween.PlayForward();
	}
}
