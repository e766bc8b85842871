/*
 * Binds up to HeroMaxCount heroes to one soldier type for one HeroStorageType, and keeps two
 * derived values current: heroImpact, a per-mille bonus, and fightingPower. AddHero, RemoveHero
 * and SetHerosToList keep each hero's IHeroStorage and State in step with the list, then call
 * OnHerosChanged, which rewires hero event subscriptions and recomputes impact and then power.
 * Changes to the soldier's population, Level or ELevel recompute power directly, and each
 * recomputation raises its event only when the value differs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BaseSoldierStorage : IHeroStorage
{
	public Action Event_IsSelected_Changed;
	public Action<Hero> Event_Heros_Changed;
	public Action Event_PopulationCountChanged;
	public Action Event_FightingPower_Changed;
	public Action Event_HeroImpact_Changed;

	private Soldier soldier;
	private HeroStorageType heroStorageType;
	private List<Hero> heros = new List<Hero>();
	private List<Hero> heroListForImpactChangedEvent = new List<Hero>();
	private bool isSelected;
	private int heroImpact;
	private int fightingPower;

	private ArmyGroupItem armyGroupItem;
	public ArmyGroupItem ArmyGroupItem
	{
		get { return armyGroupItem; }
		set { armyGroupItem = value; }
	}

	private ArmyInfoItem armyInfoItem;
	public ArmyInfoItem ArmyInfoItem
	{
		get { return armyInfoItem; }
		set { armyInfoItem = value; }
	}

	public BaseSoldierStorage(Soldier pSoldier, HeroStorageType pHeroStorageType)
	{
		soldier = pSoldier;
		heroStorageType = pHeroStorageType;

		// Level and ELevel change the soldier's Final stats, so both recompute power; population
		// changes also relay Event_PopulationCountChanged.
		soldier.Event_PopulationCountChanged_NoParameter += OnPopulationCountChanged;
		soldier.Event_Level_Changed += RenewFightingPower;
		soldier.Event_ELevel_Changed += RenewFightingPower;
	}

	#region IHeroStorage
	public int MaxHeroCount
	{
		get { return soldier.HeroMaxCount; }
	}

	public IList<Hero> Heros
	{
		get { return heros.AsReadOnly(); }
	}

	public HeroStorageType HeroStorageType
	{
		get { return heroStorageType; }
	}

	public int Id
	{
		get { return Convert.ToInt32(soldier.Id); }
	}

	public void AddHero(Hero whichHero)
	{
		// Null and already-stored heroes are ignored silently; a full storage logs a warning and
		// leaves the hero where it was.
		if (whichHero == null || heros.Contains(whichHero))
		{
			return;
		}

		if (heros.Count >= MaxHeroCount)
		{
			Debug.LogWarning("BaseSoldierStorage.AddHero : already reach the max count of heros");
			return;
		}

		// The hero is first taken out of its previous storage through that storage's RemoveHero.
		if (whichHero.IHeroStorage != null)
		{
			whichHero.IHeroStorage.RemoveHero(whichHero);
		}

		heros.Add(whichHero);
		// The list stays sorted by ascending hero id after each add.
		heros.Sort(Sort);
		whichHero.IHeroStorage = this;
		whichHero.State = HeroStateInStorage;

		OnHerosChanged(whichHero);
	}

	public void RemoveHero(Hero whichHero)
	{
		if (heros.Remove(whichHero))
		{
			whichHero.IHeroStorage = null;
			whichHero.State = HeroState.Free;

			OnHerosChanged(whichHero);
		}
	}

	public void SetHerosToList(List<Hero> whichList)
	{
		if (whichList.Count > MaxHeroCount)
		{
			Debug.LogWarning("BaseSoldierStorage.SetHerosToList : the count of whichList exceeds the max count of heros");
			return;
		}

		// Both lists are copied before heros is cleared and other storages' RemoveHero calls run,
		// so the loops below read fixed lists.
		List<Hero> oldHeroList = new List<Hero>(heros);
		List<Hero> newHeroList = new List<Hero>(whichList);

		foreach (Hero hero in heros)
		{
			hero.IHeroStorage = null;
		}
		heros.Clear();

		foreach (Hero hero in newHeroList)
		{
			if (hero.IHeroStorage != null)
			{
				hero.IHeroStorage.RemoveHero(hero);
				hero.IHeroStorage = null;
			}

			heros.Add(hero);
			hero.IHeroStorage = this;
		}
		heros.Sort(Sort);

		// States are set after the list is rebuilt, with old heroes freed first, so a hero in both
		// lists ends in the in-storage state.
		for (int i = 0; i < oldHeroList.Count; i++)
		{
			oldHeroList[i].State = HeroState.Free;
		}
		for (int i = 0; i < newHeroList.Count; i++)
		{
			newHeroList[i].State = HeroStateInStorage;
		}

		// One change event covers the whole swap; it carries the highest-id hero, or null when the
		// new list is empty.
		OnHerosChanged(heros.Count > 0 ? heros[heros.Count - 1] : null);
	}

	public int Sort(Hero a, Hero b)
	{
		return Convert.ToInt32(a.Id) - Convert.ToInt32(b.Id);
	}
	#endregion

	public int PopulationCount
	{
		get { return soldier.PopulationCount; }
	}

	public int MaxSoldierCount
	{
		get { return soldier.MaxSoldierCount; }
	}

	public bool IsEmpty
	{
		get { return PopulationCount <= 0 && heros.Count == 0; }
	}

	public bool IsSelected
	{
		get { return isSelected; }
		set
		{
			if (isSelected != value)
			{
				isSelected = value;
				if (Event_IsSelected_Changed != null)
				{
					Event_IsSelected_Changed();
				}
			}
		}
	}

	// per mille bonus of the heroes on attack and defence
	public int HeroImpact
	{
		get { return heroImpact; }
	}

	public int FightingPower
	{
		get { return fightingPower; }
	}

	public void RenewFightingPower()
	{
		// The per-mille impact scales attack plus defence. For example, impact 150 and 10 soldiers
		// with attack 20, defence 10 and HP 50 give 10 × (30 × 1.15 + 50) = 845, and each hero
		// then adds its attack + defence + HP.
		float rate = 1f + heroImpact / 1000f;
		float soldierPower = PopulationCount * ((soldier.FinalAttack + soldier.FinalDefence) * rate + soldier.FinalHP);

		int heroPower = 0;
		for (int i = 0; i < heros.Count; i++)
		{
			heroPower += heros[i].Attack + heros[i].Defence + heros[i].HP;
		}

		int newFightingPower = Mathf.RoundToInt(soldierPower) + heroPower;
		if (newFightingPower != fightingPower)
		{
			fightingPower = newFightingPower;
			if (Event_FightingPower_Changed != null)
			{
				Event_FightingPower_Changed();
			}
		}
	}

	private HeroState HeroStateInStorage
	{
		// The attack-city storage marks its heroes AttackCityPrepared; every other storage type
		// marks them InArmy.
		get { return heroStorageType == HeroStorageType.attackCityPreparedSoldier ? HeroState.AttackCityPrepared : HeroState.InArmy; }
	}

	private void OnPopulationCountChanged()
	{
		RenewFightingPower();
		if (Event_PopulationCountChanged != null)
		{
			Event_PopulationCountChanged();
		}
	}

	private void OnHerosChanged(Hero whichHero)
	{
		// Unsubscribes every hero wired last time and then wires the current ones, so removed
		// heroes stop triggering recomputation and no hero is subscribed twice.
		for (int i = 0; i < heroListForImpactChangedEvent.Count; i++)
		{
			heroListForImpactChangedEvent[i].Event_FinalPropertyChanged -= RenewHeroImpact;
			heroListForImpactChangedEvent[i].Event_LevelChanged -= RenewHeroImpact;
			heroListForImpactChangedEvent[i].Event_ELevelChanged -= RenewHeroImpact;
		}
		heroListForImpactChangedEvent.Clear();

		for (int i = 0; i < heros.Count; i++)
		{
			heros[i].Event_FinalPropertyChanged += RenewHeroImpact;
			heros[i].Event_LevelChanged += RenewHeroImpact;
			heros[i].Event_ELevelChanged += RenewHeroImpact;
			heroListForImpactChangedEvent.Add(heros[i]);
		}

		RenewHeroImpact(whichHero);

		if (Event_Heros_Changed != null)
		{
			Event_Heros_Changed(whichHero);
		}
	}

	private void RenewHeroImpact(Hero whichHero)
	{
		int soldierId = Id;
		int impactSum = 0;
		for (int i = 0; i < heros.Count; i++)
		{
			// Each hero's FinalLeadership counts toward impact for any soldier; skills add only
			// for heroes whose skillImpactedSoldierIdList holds this soldier's id.
			impactSum += heros[i].FinalLeadership;

			if (!heros[i].skillImpactedSoldierIdList.Contains(soldierId))
			{
				continue;
			}

			for (int j = 0; j < heros[i].ValidHeroSkillList.Count; j++)
			{
				HeroSkill skill = heros[i].ValidHeroSkillList[j];
				if (skill.IsLocked)
				{
					continue;
				}

				for (int k = 0; k < skill.skillData.SoldierRestrictionArray.Length; k++)
				{
					if (skill.skillData.SoldierRestrictionArray[k] == soldierId)
					{
						// An unlocked skill restricted to this soldier adds EffectValue1 in per
						// mille, so 0.05 becomes 50; the break keeps each skill from adding more
						// than once.
						impactSum += Convert.ToInt32(skill.skillData.EffectValue1 * 1000f);
						break;
					}
				}
			}
		}

		if (impactSum != heroImpact)
		{
			heroImpact = impactSum;
			if (Event_HeroImpact_Changed != null)
			{
				Event_HeroImpact_Changed();
			}
		}

		// Power is recomputed even when impact is unchanged, because the hero stats it sums may
		// have moved.
		RenewFightingPower();
	}
}
