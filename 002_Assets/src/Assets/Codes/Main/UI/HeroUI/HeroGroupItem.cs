/*
 * Card for one hero group. Reset stores the group, titles the card from its storage, shows the
 * storage soldier's sprite when that id is found, and fills the member slots in order, clearing
 * the rest. A click opens hero choosing for this group.
 */
using UnityEngine;

public class HeroGroupItem : MonoBehaviour 
{	
	public System.Collections.Generic.List<HeroGroupMemberItem> memberItemList;
	public UILabel nameLabel;
	public UISprite soldierSprite;
	
	HeroGroup mHeroGroup;
	public HeroGroup HeroGroup
	{
		get{ return mHeroGroup; }	
	}
	
	public void Reset(HeroGroup pHeroGroup)
	{
		mHeroGroup = pHeroGroup;
		
		// A null group leaves the card's labels and slots as they were.
		if(mHeroGroup != null)
		{
			switch(mHeroGroup.heroStorageType)
			{
				case HeroStorageType.invadeSoldier:
				case HeroStorageType.attackCityPreparedSoldier:
					nameLabel.text = GameSystem.Soldiers[(SoldierId)mHeroGroup.storageId].NameText;
					break;
				case HeroStorageType.building:
					nameLabel.text = GameSystem.Soldiers[(SoldierId)mHeroGroup.storageId].NameText;
					break;
				default:
					nameLabel.text = string.Empty;
					break;				
			}
			
			Soldier soldier = null;
			// The sprite only changes when the storage id resolves to a soldier; otherwise the
			// previous sprite stays.
			if(GameSystem.Soldiers.TryGetValue((SoldierId)mHeroGroup.storageId, out soldier))
			{
				soldierSprite.spriteName = soldier.SpriteNameText;
				soldierSprite.MakePixelPerfect();
				soldierSprite.transform.localScale *= 1.2f;
			}
			
			
			// i carries over between the loops: with 2 heroes and 3 slots, slots 0 and 1 get
			// heroes and slot 2 is reset with id 0.
			int i = 0;
			for(; i < mHeroGroup.heroIdList.Count; i++)
			{
				memberItemList[i].Reset(mHeroGroup.heroIdList[i]);
			}
			for(; i < memberItemList.Count; i++)
			{
				memberItemList[i].Reset((HeroId)0);
			}
		}
	}
	
	public void ItemOnClick()
	{		
		HeroGroupStorage  heroStorage = new HeroGroupStorage(mHeroGroup);
		Debug.Log("this.name: " + this.name);
		UISystem.Instance.heroChoosingUI.EnterMeWithStorage(heroStorage);
	}
}
