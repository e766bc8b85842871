/*
 * Holds one robber group's data (rewards, soldiers, army positions); constructing an undefeated
 * boss raises a flag shared by all instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class Robber {
	
	public int id;
	
	public string name;
	public bool isBoss;
	public int leaderHeroId;
	public ResourceId rewardId1;
	public int rewardCount1;
	public ResourceId rewardId2;
	public int rewardCount2;
	public bool defeated;
	
	/// <summary>
	/// Static, so shared by every Robber; the constructor only ever sets it to true, never back to
	/// false.
	/// </summary>
	public static bool hasBoss = false;
	
	public int quality = 1;
	public int totalSoldierCount;
	public int totalForce;
	public List<Soldier> soldiers;
	
	public List<Soldier> originSoldiers;
	
	/// <summary>
	/// The 5 is initial capacity only; the list starts empty.
	/// </summary>
	public List<int> armyPos = new List<int>(5);
	
	public List<Resource> ress;
	
	public Robber( bool isBoss = false, bool defeated = false) {
		this.isBoss = isBoss;
		this.defeated = defeated;
		if(isBoss && !this.defeated){
			hasBoss = true;
		}
		
		
		this.soldiers = new List<Soldier>();
		
		this.originSoldiers = new List<Soldier>();
		
		this.ress = new List<Resource>();
		
	}
	
	
}
