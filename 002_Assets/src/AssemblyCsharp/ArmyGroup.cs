/*
 * Holds up to five heroes, a soldier and a UI item for one army group. It raises events when the
 * hero list or the selection changes. EVENT_Heros_CHANGED and EVENT_IsSelected_CHANGED are invoked
 * with no null check, so they must be subscribed before use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArmyGroup
{
	private const int ARMY_GROUP_SIZE = 5;

	ArmyGroupItem armyGroupItem;
	public ArmyGroup()
	{
	}

	public Action<bool> EVENT_IsSelected_CHANGED;
	public Action EVENT_Soldier_CHANGED;
	public Action EVENT_SoldierNumber_CHANGED;

	bool isSelected;
	/// <summary>
	/// isSelected是武将分配部队界面中用到的状态
	/// </summary>
	public bool IsSelected
	{
		get
		{
			return isSelected;
		}
		set
		{
			isSelected = value;
			EVENT_IsSelected_CHANGED(value);
		}
	}

	public void AddHero(HeroId whichId)
	{
		// When the group already has five heroes, the add is ignored and no event is raised.
		if (heros.Count < ARMY_GROUP_SIZE)
		{
			heros.Add(GameSystem.Heros[whichId]);
			EVENT_Heros_CHANGED();
		}
	}

	public void AddHero(Hero whichHero)
	{
		if (heros.Count < ARMY_GROUP_SIZE)
		{
			heros.Add(whichHero);
			EVENT_Heros_CHANGED();
		}
	}

	public void RemoveHero(HeroId whichId)
	{
		// The event fires only when the hero was actually in the list.
		if (heros.Remove(GameSystem.Heros[whichId]))
			EVENT_Heros_CHANGED();
	}

	public void RemoveHero(Hero whichHero)
	{
		if (heros.Remove(whichHero))
			EVENT_Heros_CHANGED();
	}


	Soldier soldier;
	List<Hero> heros = new List<Hero>(ARMY_GROUP_SIZE);

	public List<Hero> Heros
	{
		get { return heros; }
	}
	public Action EVENT_Heros_CHANGED;

	public ArmyGroupItem ArmyGroupItem 
    {
		get
		{
			return armyGroupItem;
		}
		set
		{
			armyGroupItem = value;
		}
	}

	public void Update()
	{
	}
}
