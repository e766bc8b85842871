/*
 * Shows a compact summary row for either a soldier or a hero, depending on the object assigned to
 * DataObject. Assigning a new object removes the handler on the previous one, fills the labels,
 * stars and skill items from the new one, and subscribes so that the number label follows
 * population or level changes. Other text properties simply pass through to the NGUI labels and
 * sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmySimpleInfoItem : MonoBehaviour {
	public UISprite iconSprite;
	public UILabel nameLabel;
	public UILabel numberLabel2;
	public UILabel numberLabel;
	public List<HeroSkillItem> heroSkillItemList = new List<HeroSkillItem>();
	public UITable subItemTable;
	public UISprite[] emptyStarSprites;
	public UISprite[] starSprites;
	
	public void Start()
	{
		Reset();
	}
	
	public void Reset()
	{
		
	}
	
	#region Get and Set of Text and SpriteName
	
	public string NameText
	{
		get
		{
			return nameLabel.text;
		}
		
		set
		{
			nameLabel.text = value;
		}
	}
	
	public string SpriteNameText
	{
		get
		{
			return iconSprite.spriteName;
		}
		
		set
		{
			// The sprite is first sized to its pixel size and then scaled to half of it.
			iconSprite.spriteName = value;
			iconSprite.MakePixelPerfect();
			iconSprite.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		}
	}
	
	public string NumberText
	{
		get
		{
			return numberLabel.text;
		}
		
		set
		{
			numberLabel.text = value;
		}
	}
	
	public string NumberText2
	{
		get
		{
			return numberLabel2.text;
		}
		
		set
		{
			numberLabel2.text = value;
		}
	}
	#endregion
	
	private object dataObject;
	//为item绑定数据
	public object DataObject
	{
		get
		{
			return dataObject;
		}
		
		// Objects that are neither Soldier nor Hero are stored but change no display and get no
		// subscription.
		set
		{
			if(dataObject != null)
			{
				if(dataObject is Soldier)
				{
					(dataObject as Soldier).Event_PopulationCountChanged -= PopulationCountChanged;
				}
				else if(dataObject is Hero)
				{
					(dataObject as Hero).Event_LevelChanged -= HeroLevelChanged;
				}
			}
			dataObject = value;
			if(dataObject != null)
			{
				if(dataObject is Soldier)
				{
					Soldier soldier = dataObject as Soldier;
					soldier.Event_PopulationCountChanged += PopulationCountChanged;
					this.nameLabel.text = string.Format("{0}{1}{2}", soldier.NameText, soldier.DisplayLevel, TextManager.GetText("level"));
					this.numberLabel.text = soldier.PopulationCount.ToString();
				}
				else if(dataObject is Hero)
				{
					Reset();
					Hero hero = dataObject as Hero;
					hero.Event_LevelChanged += HeroLevelChanged;
					this.iconSprite.spriteName = hero.HeroData.Image;
					this.nameLabel.text = hero.NameSimpleText;
					
					// The first ELevel stars are turned on and the rest are turned off. For
					// example, ELevel 3 with five stars lights stars 0–2. This relies on ELevel
					// not exceeding starSprites.Length.
					if(emptyStarSprites != null && starSprites != null)
					{
						int count = 0;
						for(; count < hero.ELevel; count++)
						{
							starSprites[count].gameObject.SetActive(true);
						}
						for(; count < starSprites.Length; count++)
						{
							starSprites[count].gameObject.SetActive(false);
						}
					}
					this.numberLabel.text = string.Format(LocalizationTool.GetText("hero_level_"), hero.Level);
					int count2 = 0;
					// Skill items are filled in order and the unused ones are hidden and cleared;
					// there must be at least as many items as valid skills.
					for(; count2 < hero.ValidHeroSkillList.Count; count2++)
					{
						heroSkillItemList[count2].gameObject.SetActive(true);
						heroSkillItemList[count2].HeroSkill = hero.ValidHeroSkillList[count2];
					}
					
					for(; count2 < heroSkillItemList.Count; count2++)
					{
						heroSkillItemList[count2].gameObject.SetActive(false);
						heroSkillItemList[count2].HeroSkill = null;
					}
					
				}
			}
		}
	}
	
	public void RepositionChild()
	{
		if(subItemTable != null)
		{
			// This flags the table so NGUI re-lays its children on its next update rather than
			// immediately.
			subItemTable.repositionNow = true;
		}
	}
	
	private void PopulationCountChanged(Population population)
	{
		this.numberLabel.text = population.PopulationCount.ToString();
	}
	
	private void HeroLevelChanged(Hero hero)
	{
		// After a level change the label uses the "level" text format, not the "hero_level_"
		// format used when the hero is first bound.
		this.numberLabel.text = string.Format("{0}{1}",hero.Level, LocalizationTool.GetText("level"));
	}
}
