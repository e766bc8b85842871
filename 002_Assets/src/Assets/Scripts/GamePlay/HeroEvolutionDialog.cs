/*
 * Previews a one-step hero evolution. SetContent builds a second Hero with the same id and level
 * but one evolution level higher. UpdateAll compares the two by stars, base stats, the evolved
 * hero's skills and the gold and hero-soul cost. Skill rows are pooled between a used list under
 * the table and a recycled list under the recycle transform. The evolve button either starts the
 * evolution, hiding the page when it completes, or explains what is required.
 */
using UnityEngine;
using GOLib.Common;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

public class HeroEvolutionDialog : FixedDialog 
{
	public GameObject[] beforeStarObjectArray;
	public GameObject[] afterStarObjectArray;
	
	public UILabel beforeForceLabel;
	public UILabel afterForceLabel;
	public UILabel beforeLeadershipLabel;
	public UILabel afterLeadershipLabel;
	public UILabel beforeWisdomLabel;
	public UILabel afterWisdomLabel;
	
	public UITable skillTable;
	
	public RequiredResourceItem herosoulResourceItem;
	public RequiredResourceItem goldResourceItem;
	
	public UISprite backgroundSprite;
	
	public Transform recycle;
	
	bool mInited;
	
	Hero mHero;
	Hero mEvolvedHero;
	
	GameObject skillItemPrefab;
	
	int mEmptyBackgroundHeight = 552;
	int skillItemHeight = 70;
	List<HeroSkillItem> mUsedSkillItemList = new List<HeroSkillItem>();
	List<HeroSkillItem> mRecycledSkillItemList = new List<HeroSkillItem>();
	
	public void SetContent(Hero whichHero)
	{
		// The prefab is loaded only while the cached field is null, so later calls reuse it.
		if(!mInited && skillItemPrefab == null)
		{
			skillItemPrefab = Resources.Load("Prefab/HeroSkillItem") as GameObject;
		}
		
		mHero = null;
		mEvolvedHero = null;
		
		if(whichHero != null)
		{
			mHero = whichHero;
			// At the maximum level nothing is refreshed or shown. mEvolvedHero stays null, so the
			// evolve button does nothing.
			if(mHero.ELevel < Constant.MAX_EVOLVE_LEVEL)
			{
				mEvolvedHero = new Hero(mHero.Id, mHero.Level, true);
				mEvolvedHero.ELevel = mHero.ELevel + 1;
				UpdateAll();
				SetPageVisible(true, 0, 0);
			}
		}
	}
	
	void UpdateAll()
	{
		UpdateStars();
		UpdareProperty();
		UpdateSkill();
		UpdateConsume();
	}
	
	void UpdateStars()
	{
		if(mHero != null && mEvolvedHero != null)
		{
			// Star i is lit when the level exceeds i. For example, level 2 lights slots 0 and 1
			// before evolving and slots 0 to 2 after.
			for (int i = 0; i < 5; i++)
			{
				beforeStarObjectArray[i].SetActive(mHero.ELevel > i);
				afterStarObjectArray[i].SetActive(mEvolvedHero.ELevel > i);
			}
		}
	}
	
	void UpdareProperty()
	{
		if(mHero != null && mEvolvedHero != null)
		{
			beforeForceLabel.text = mHero.BaseForce.ToString();
			afterForceLabel.text = mEvolvedHero.BaseForce.ToString();
			beforeLeadershipLabel.text = mHero.BaseLeadership.ToString();
			afterLeadershipLabel.text = mEvolvedHero.BaseLeadership.ToString();
			beforeWisdomLabel.text = mHero.BaseWisdom.ToString();
			afterWisdomLabel.text = mEvolvedHero.BaseWisdom.ToString();
		}
	}

	void UpdateSkill()
	{
		if(mEvolvedHero != null)
		{
			// Resizes the pool to one row per skill. For example, 3 skills with 5 rows in use
			// gives -2, so two rows are recycled.
			int difference = mEvolvedHero.ValidHeroSkillList.Count - mUsedSkillItemList.Count;
			if(difference > 0)
			{
				for (int i = 0; i < difference; i++)
				{
					AddSkillItem();
				}
			}
			else
			{
				for (int i = 0; i < -difference; i++)
				{
					RecycleSkillItem();
				}
			}
			
			for (int i = 0; i < mEvolvedHero.ValidHeroSkillList.Count; i++)
			{
				// Rows are filled in list order after resizing, so it does not matter which rows
				// were recycled.
				mUsedSkillItemList[i].HeroSkill = mEvolvedHero.ValidHeroSkillList[i];
				mUsedSkillItemList[i].gameObject.name = string.Format("lv_{0}", mEvolvedHero.ValidHeroSkillList[i].Unlockedlevel);
			}
		}
		
		skillTable.repositionNow = true;
		// The background is 552 plus 70 per skill, so three skills give 762.
		backgroundSprite.height = mEmptyBackgroundHeight + skillItemHeight * mEvolvedHero.ValidHeroSkillList.Count;
	}
	
	void UpdateConsume()
	{
		if(mHero != null)
		{
			HeroEvolutionData whichEvolution = mHero.HeroEvolutionData;
			if(whichEvolution != null)
			{
				goldResourceItem.Resource = GameSystem.Resources[ResourceId.Gold];
				goldResourceItem.RequiredAmount = whichEvolution.Money;
				
				herosoulResourceItem.Resource = mHero.HeroSoul.Resource;
				herosoulResourceItem.RequiredAmount = whichEvolution.ConsumeCount;
			}
		}
	}
	
	void AddSkillItem()
	{
		// Reuses the oldest recycled row first. A new prefab instance is created only when none is
		// waiting.
		if(mRecycledSkillItemList.Count > 0)
		{
			HeroSkillItem usedSkillItem = mRecycledSkillItemList[0];
			usedSkillItem.transform.parent = skillTable.transform;
			mRecycledSkillItemList.RemoveAt(0);
			mUsedSkillItemList.Add(usedSkillItem);
		}
		else
		{
			GameObject newSkillItemObject = NGUITools.AddChild(skillTable.gameObject, skillItemPrefab);
			HeroSkillItem newHeroSkillItem = newSkillItemObject.GetComponent<HeroSkillItem>();
			mUsedSkillItemList.Add(newHeroSkillItem);
		}
	}
	
	void RecycleSkillItem()
	{
		if(mUsedSkillItemList.Count > 0)
		{
			HeroSkillItem usedSkillItem = mUsedSkillItemList[0];
			usedSkillItem.transform.parent = recycle;
			mUsedSkillItemList.RemoveAt(0);
			mRecycledSkillItemList.Add(usedSkillItem);
		}
	}
	
	public void ButtonEvolveOnClick()
	{
		if(mHero != null && mEvolvedHero != null)
		{
			HeroEvolutionData whichEvolution = mHero.HeroEvolutionData;
			if(whichEvolution != null)
			{
				if(mHero.CanEvolve())
				{
					mHero.Evolve(delegate {SetPageVisible(false, 0, 0);});
				}
				else if(TutorialManager.TutorialFinish)
				{
					// During the tutorial a failed check shows nothing. Otherwise the message
					// lists the soul count and the gold required.
					string contentText = string.Format(LocalizationTool.GetText("evolution_require_"), mHero.HeroEvolutionData.ConsumeCount, mHero.HeroEvolutionData.Money);
					UISystem.ShowDialog(contentText, null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
				}
			}
		}
	}
}
