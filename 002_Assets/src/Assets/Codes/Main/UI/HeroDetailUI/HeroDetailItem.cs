/*
 * Drives one hero's detail panel: stats, level, state, skill list, story, soul progress, evolution
 * stars and the upgrade and evolve buttons. Assigning Hero unhooks the previous hero's events and
 * the shared resource events, redraws everything through Refresh, then hooks the new hero. An
 * ungained hero listens only for being gained, and HeroGained attaches the remaining handlers and
 * redraws. Each later event redraws just its own sections. Skill rows are pooled between rebuilds,
 * and Update hides the resource warning after its timer and resets the skill scroll view on a
 * frame after a rebuild.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroDetailItem : MonoBehaviour 
{
	public UILabel heroNameLabel;
	public HeroChessmanItem heroChessmanItem;
	public GameObject levelObj;
	public UILabel heroStateLabel;
	
	public UILabel forceLabel;
	public UILabel leadershipLabel;
	public UILabel wisdomLabel;
	public UILabel levelLabel;
	public UILabel hpLabel;
	public UILabel attackLabel;
	public UILabel defenceLabel;

	public GameObject upgradeRegion;
	public UISprite consumeResourceSprite;
	public UILabel consumeResourceCountLabel;
	public UILabel resNotEnoughText;
	public UIScale upgradeButtonScale;
	
	public UISprite skillRegionBackground;
	public UITable skillTable;
	public UIScrollView skillScrollView;
	public UILabel heroStoryLabel;
	public UILabel gouyuSumLabel;
	
	public Transform recycle;
	/// <summary>
	/// Skill rows currently in the table. On each rebuild they all move to recycledItemQueue, and
	/// queued rows are reused before any new row is instantiated.
	/// </summary>
	List<HeroSkillItem> heroSkillItemList = new List<HeroSkillItem>(3);
	Queue<HeroSkillItem> recycledItemQueue = new Queue<HeroSkillItem>(3);
	
	public UISprite sliderHighlightSprite;
	public UISprite sliderForgroundSprite;
	
	public GameObject evolutionButton;
	public GameObject[] stars;
	public UILabel soulSummaryLabel;
	public UISlider soulSldier;
	public UISprite soulSliderBg;
	public UISprite soulSliderFg;
	public UILabel evolveResNotEnoughText;
	public UILabel evolveButtonLabel;
	public UIScale evolveButtonScale;
	public GameObject eyeAnimationContent;

	Hero hero;
	GameObject skillItemPrefab;
	/// <summary>
	/// Seconds left before resNotEnoughText hides; zero or below means no countdown is running.
	/// </summary>
	float resNotEnoughTimer = -1;
	/// <summary>
	/// Set by RefreshSkillAndStory so that Update resets the scroll view on a later frame, after
	/// the table has been repositioned.
	/// </summary>
	bool needResetPosition;

	public Hero Hero 
	{ 
		get { return hero; }			
		set 
		{
			// Reassigning the same hero does nothing, so its handlers are not attached a second
			// time.
			if (hero != value)
			{
				if (hero != null)
				{
					hero.Event_LevelChanged -= LevelChanged;
					hero.Event_ELevelChanged -= ELevelChanged;
					hero.Event_StateChanged -= StateChanged;
					hero.Event_Gain -= HeroGained;
					hero.Event_FinalPropertyChanged -= FinalPropertyChanged;
					
					if (hero.HeroSoul != null)
					{
						hero.HeroSoul.Event_Count_Changed -= HeroSoulChanged;
					}
				
					GameSystem.Resources[ResourceId.GouYu].Event_CountChanged -=ResourceChanged;
					GameSystem.Resources[ResourceId.Gold].Event_Unlocked -= ResourceChanged;
				}
				
				hero = value;
				// Setting null unhooks everything, but Refresh skips its body, so the labels keep
				// the previous hero's content.
				Refresh();

				if (hero != null)
				{
					if (hero.HeroSoul != null)
					{
						hero.HeroSoul.Event_Count_Changed += HeroSoulChanged;
					}
					
					if (hero.Gained)
					{
						evolveButtonLabel.text = TextManager.GetText("evolve");
						hero.Event_LevelChanged += LevelChanged;
						hero.Event_ELevelChanged += ELevelChanged;
						hero.Event_StateChanged += StateChanged;
						hero.Event_FinalPropertyChanged += FinalPropertyChanged;
						// GouYu count changes and Gold unlocking both route to ResourceChanged,
						// which tells them apart by resource id.
						GameSystem.Resources[ResourceId.GouYu].Event_CountChanged +=ResourceChanged;
						GameSystem.Resources[ResourceId.Gold].Event_Unlocked += ResourceChanged;
						upgradeRegion.SetActive(true);
					}
					else
					{
						// Only Event_Gain is hooked here; HeroGained adds the other handlers once
						// the hero is obtained.
						hero.Event_Gain += HeroGained;
						evolveButtonLabel.text = TextManager.GetText("summon");
						
						upgradeRegion.SetActive(false);											
						if (hero.State == HeroState.Free)
						{
							heroStateLabel.color = Constant.ColorByteToFloat(255, 245, 153, 255);
						}
						// This is written after Refresh, so it overrides the state text that
						// RefreshHeroState just set. A gained hero keeps the RefreshHeroState
						// text.
						heroStateLabel.text = TextManager.GetText("not_gain_yet");
					}  
				}
			}
		}
	}
		
	void Start()
	{
		resNotEnoughText.gameObject.SetActive(false);
	}

	public void HandlePanelDepth(int depth)
	{
		// Sets the depth of the UIPanel on the skill scroll view, which orders its drawing against
		// other panels.
		skillScrollView.GetComponent<UIPanel>().depth = depth;
	}
	
	protected void Update() 
	{
		// The timer counts down only while positive. On the frame it drops below zero the warning
		// hides, and the negative value stops further ticks.
		if (resNotEnoughTimer > 0)
		{
			resNotEnoughTimer -= Time.deltaTime;
			if (resNotEnoughTimer < 0)
			{
				resNotEnoughText.gameObject.SetActive(false);
			}
		}
		
		if (needResetPosition)
		{
			skillScrollView.ResetPosition();
			needResetPosition = false;
		}
	}
	
	public void Refresh()
	{
		if (hero != null)
		{
			// Buttons at max level are hidden here; the scale checks further down only start or
			// stop their pulse.
			upgradeButtonScale.gameObject.SetActive(!hero.IsLevelMax);
			evolveButtonScale.gameObject.SetActive(!hero.IsELevelMax);
			
			heroChessmanItem.Reset(hero);
			heroNameLabel.text = hero.NameText;
			
			RefreshBaseParams();
			RefreshSkillAndStory();
			RefreshHeroState();
			
			CheckUpgradeButtonScale();
			CheckEvolveButtonScale();
			RefreshConsumeResourceCountLabelColor();
			RefreshGouYUCount();
			RefreshSoul();
			RefreshStars();
			RefreshEyeAnimation();
		}
	}
	
	void RefreshSkillAndStory()
	{
		if (skillItemPrefab == null)
		{
			// The prefab is loaded on first use and cached for later rebuilds.
			skillItemPrefab = Resources.Load("Prefab/HeroSkillItem") as GameObject;
		}
		
		// Every current row is reparented under recycle and queued, so a hero with fewer skills
		// leaves its spare rows out of the table rather than destroying them.
		foreach(HeroSkillItem heroSkillItem in heroSkillItemList)
		{
			recycledItemQueue.Enqueue(heroSkillItem);
			heroSkillItem.transform.parent = recycle;
		}
		heroSkillItemList.Clear();
						
		List<HeroSkill> skillList = hero.ValidHeroSkillList;			
		for(int i = 0; i < skillList.Count; i++)
		{					
			HeroSkillItem heroSkillItem = null;
			if (recycledItemQueue.Count > 0) 
			{
				heroSkillItem = recycledItemQueue.Dequeue();
				heroSkillItem.transform.parent = skillTable.transform;
			} 
			else 
			{
				GameObject newSkillObj = NGUITools.AddChild(skillTable.gameObject, skillItemPrefab);
				heroSkillItem = newSkillObj.GetComponent<HeroSkillItem>();
			}
				
			// Rows are named from 1 (1.HeroSkillItem, 2.HeroSkillItem, ...) so that name order
			// matches skill order when the table sorts by name.
			heroSkillItem.name = string.Format("{0}.HeroSkillItem", i + 1);
			heroSkillItem.HeroSkill = this.Hero.ValidHeroSkillList[i];
			heroSkillItemList.Add(heroSkillItem);
		}
		
		skillTable.Reposition();
		// Besides the immediate Reposition, repositionNow asks the table to lay out again on its
		// next update.
		skillTable.repositionNow = true;
		needResetPosition = true;		
		
		
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(skillTable.transform, true);
		// The background grows with the table: a measured height of 180.7 becomes 180 after the
		// cast, giving a height of 220.
		skillRegionBackground.height = (int)bounds.size.y + 40;		
		heroStoryLabel.text = hero.StoryText;		

	}
	
	public void RefreshBaseParams()
	{
		// Uses NGUI colour markup: the base value in one colour, then a "+" bonus in another
		// colour only when the change is positive. Base 80 with change 5 renders 80+5; a change of
		// 0 or below shows just 80.
		forceLabel.text = string.Format("[bb2424]{0}[-][009900]{1}[-]", this.Hero.BaseForce, (this.Hero.ChangedForce > 0)? "+" + this.Hero.ChangedForce.ToString(): string.Empty);
		leadershipLabel.text = string.Format("[bb2424]{0}[-][009900]{1}[-]", this.Hero.BaseLeadership, (this.Hero.ChangedLeadership > 0)? "+" + this.Hero.ChangedLeadership.ToString(): string.Empty);
		wisdomLabel.text = string.Format("[bb2424]{0}[-][009900]{1}[-]", this.Hero.BaseWisdom, (this.Hero.ChangedWisdom > 0)? "+" + this.Hero.ChangedWisdom.ToString(): string.Empty);
		
		levelObj.SetActive(hero.Gained);
		// The level number is written for gained or owned heroes, but levelObj is visible only
		// when the hero is gained.
		if(hero.Gained || !string.IsNullOrEmpty(hero.Owner))
		{		
			levelLabel.text = string.Format("{0}",  hero.Level);
		}
		hpLabel.text = hero.HP.ToString();
		attackLabel.text = hero.Attack.ToString();
		defenceLabel.text = hero.Defence.ToString();
		
		if (hero.Gained)
		{
			// The upgrade cost icon and amount come from the hero's own consume resource id.
			Resource resource = GameSystem.Resources[hero.UpgradeConsumeResourceId];
			consumeResourceSprite.spriteName = resource.SpriteNameText;
			consumeResourceCountLabel.text = hero.UpgradeConsumeResourceCount.ToString();
		}
	}
	
	public void RefreshConsumeResourceCountLabelColor()
	{
		// The label turns red when GouYu stock is below the upgrade cost: stock 30 against cost 50
		// is red, and 50 against 50 is white.
		if (GameSystem.Resources[ResourceId.GouYu].ResourceCount < hero.UpgradeConsumeResourceCount)
		{
			consumeResourceCountLabel.color = Color.red;
		}
		else
		{
			consumeResourceCountLabel.color = Color.white;	
		}
		
	}
	public void RefreshHeroState()
	{
		heroStateLabel.color = Constant.ColorByteToFloat(255, 245, 153, 255);
		
		// 武将驿站
		if (hero.IHeroStorage != null && hero.IHeroStorage.Id != 0 && hero.Gained)
		{
			// A storage with a nonzero id on a gained hero takes priority over the owner text and
			// the plain state text.
			switch(hero.IHeroStorage.HeroStorageType)
			{
				case HeroStorageType.building:
				// The storage id is cast to a BuildingId or a SoldierId, depending on the storage
				// type, and indexes the matching registry directly.
				heroStateLabel.text = GameSystem.Buildings[(BuildingId)hero.IHeroStorage.Id].NameText;
				break;
				case HeroStorageType.invadeSoldier: // 侵略军中武将显示军队名
				heroStateLabel.text = GameSystem.Soldiers[(SoldierId)hero.IHeroStorage.Id].NameText;
				break;
				case HeroStorageType.attackCityPreparedSoldier:
				heroStateLabel.text = this.Hero.StateText + " " + GameSystem.Soldiers[(SoldierId)hero.IHeroStorage.Id].NameText;
				break;
				default:
				heroStateLabel.text = this.Hero.StateText;
				break;
			}
		}
		else if(!string.IsNullOrEmpty(hero.Owner))
		{
			// A hero outside storage but with an owner shows the localized belongs-to text, filled
			// with the owner name.
			heroStateLabel.text = string.Format(LocalizationTool.GetText("hero_belong_to_"), hero.Owner);
		}
		else 
		{
			if (hero.State == HeroState.Free)
			{
				heroStateLabel.color = Constant.ColorByteToFloat(255, 245, 153, 255);
			}
			heroStateLabel.text = this.Hero.StateText;
		}	
	}

	void LevelChanged(Hero _hero)
	{
		RefreshBaseParams();
		// A level change redraws the stats and upgrade controls only; reaching max level hides the
		// upgrade button.
		upgradeButtonScale.gameObject.SetActive(!_hero.IsLevelMax);
		CheckUpgradeButtonScale();
	}
	
	void ELevelChanged(Hero _hero)
	{
		// Redraws the sections tied to evolution; base stats are left to FinalPropertyChanged.
		heroNameLabel.text = hero.NameText;
		RefreshSoul();
		evolveButtonScale.gameObject.SetActive(!_hero.IsELevelMax);
		CheckEvolveButtonScale();
		RefreshStars();
		RefreshSkillAndStory();
	}
	
	void RefreshStars()
	{
		for(int i = 0; i< stars.Length; i++)
		{
			// Star i lights when i is below ELevel. ELevel 2 with five stars lights the first two,
			// and ELevel 0 or below lights none.
			if (i < hero.ELevel)
			{
				stars[i].SetActive(true);
			}	
			else	
			{
				stars[i].SetActive(false);
			}
		}
	}
			
	void StateChanged(Hero whichHero)
	{
		RefreshHeroState();
	}
	
	void HeroGained(Hero whichHero)
	{
		evolveButtonLabel.text = TextManager.GetText("evolve");
		// Attaches the handlers that the Hero setter skipped for an ungained hero. Event_Gain
		// itself stays hooked until the setter swaps heroes.
		whichHero.Event_ELevelChanged += this.ELevelChanged;
		whichHero.Event_LevelChanged += LevelChanged;
		whichHero.Event_StateChanged += StateChanged;
		whichHero.Event_FinalPropertyChanged += FinalPropertyChanged;
		GameSystem.Resources[ResourceId.GouYu].Event_CountChanged +=ResourceChanged;
		GameSystem.Resources[ResourceId.Gold].Event_Unlocked += ResourceChanged;
		Refresh();
		upgradeRegion.SetActive(true);		
	}
	
	void FinalPropertyChanged(Hero whichHero)
	{
		RefreshBaseParams();
	}

	void HeroSoulChanged(HeroSoul heroSoul)
	{
		RefreshSoul();		
		CheckEvolveButtonScale();
	}
	
	public void ResourceChanged(Resource whichResource)
	{		
		// A GouYu change updates the cost colour and the stock count; any other resource, here
		// Gold unlocking, refreshes the soul section.
		if (whichResource.Id == ResourceId.GouYu)
		{
			RefreshConsumeResourceCountLabelColor();			
			RefreshGouYUCount();
		}
		else
		{
			RefreshSoul();
		}
	}
	
	public void ButtonUpgradeOnClick()
	{		
		// When Upgrade succeeds, the level-up pop plays both on the owning detail UI and on this
		// item's labels.
		if (hero.Upgrade())
		{
			UISystem.Instance.heroDetailUI.HeroLevelUpAnimation();
			HeroLevelUpAnimation();
		}
		else if(TutorialManager.TutorialFinish && hero.Gained)
		{
			// Outside the tutorial, a failed upgrade on a gained hero opens a dialog naming GouYu
			// as missing, with a jump to the market.
			string dialogText = string.Format(LocalizationTool.GetText("resource_not_enough"), GameSystem.Resources[ResourceId.GouYu].NameText);
			UISystem.ShowDialog(dialogText, null, ConfirmStyle.Yes, XiaoChanStyle.naughty, MarketUI.JumpToMarket, null, LocalizationTool.GetText("jump_to"), string.Empty,  true);			
		}
	}
	
	public void ButtonEvolveOnClick()
	{
		if (Hero.ELevel < Constant.MAX_EVOLVE_LEVEL)
		{
			// A negative evolve level is the not-yet-gained case, which goes through a gold-cost
			// confirmation that calls ConfirmEvolveHero. Other levels open the evolution dialog.
			if (hero.ELevel < 0)
			{
				UISystem.ShowGoldCostDialog(LocalizationTool.GetText("confirm_gain_hero"), null, hero.HeroEvolutionData.Money, ConfirmStyle.Yes, ConfirmEvolveHero, null, string.Empty, string.Empty);
			}
			else
			{
				UISystem.ShowHeroEvolutionDialog(Hero);
			}
		}
	}
	
	void ConfirmEvolveHero(bool result)
	{
		if (result)
		{
			// A cancelled dialog does nothing. When the requirements aren't met, a dialog lists
			// the required consume count and money, except during the tutorial.
			if (Hero.CanEvolve())
			{
				hero.Evolve(null);
			}
			else if (TutorialManager.TutorialFinish)
			{
				string dialogText = string.Format(LocalizationTool.GetText("evolution_require_"), Hero.HeroEvolutionData.ConsumeCount, Hero.HeroEvolutionData.Money);
				UISystem.ShowDialog(dialogText, null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty,  true);
			}
		}
	}
	
	
	void CheckUpgradeButtonScale()
	{
		if (hero.Gained && hero.CanUpgrade())
		{
			upgradeButtonScale.StartScale();
		}
		else
		{
			upgradeButtonScale.StopScale();
		}
	}
	
	void CheckEvolveButtonScale()
	{
		// The evolve button pulses when a gained hero can evolve or when the hero can be gained;
		// otherwise the pulse stops.
		if (hero.Gained && hero.CanEvolve())
		{
			evolveButtonScale.StartScale();				
		}
		else if(hero.CanGain())
		{		
			evolveButtonScale.StartScale();
		}
		else
		{
			evolveButtonScale.StopScale();
		}
	}
	
	public void HeroLevelUpAnimation()
	{
		LabelAnimation(hpLabel.gameObject);
		LabelAnimation(attackLabel.gameObject);
		LabelAnimation(defenceLabel.gameObject);
	}
	
	void LabelAnimation(GameObject go)
	{
		// Each label needs a TweenScale component. ResetToBeginning lets repeated level-ups
		// restart the pop from 1.3x down to 1x over 0.4 seconds.
		TweenScale ts = go.GetComponent<TweenScale>();
		ts.ResetToBeginning();
		ts.from = new Vector3(1.3f, 1.3f, 1f);
		ts.to = new Vector3(1f, 1f, 1f);
		ts.duration = 0.4f;
		ts.method = UITweener.Method.EaseOutBack;
		ts.PlayForward();
	}
	
	void RefreshGouYUCount()
	{
		gouyuSumLabel.text = LocalizationTool.GetText("stock") + GameSystem.GetResourceCount(ResourceId.GouYu);
	}
	
	void RefreshSoul()
	{
		// A hero without soul data leaves the slider and summary untouched.
		if (hero.HeroSoul == null)
		{
			return;
		}
		
		// At max evolve level the bar is full and shows the max text instead of a count.
		if (hero.IsELevelMax)
		{
			soulSldier.value = 1;
			// The highlight takes the foreground's right edge (drawRegion.z), so it covers the
			// same filled width as the bar.
			sliderHighlightSprite.drawRegion = new Vector4(sliderHighlightSprite.drawRegion.x,
															sliderHighlightSprite.drawRegion.y,
															sliderForgroundSprite.drawRegion.z,
															sliderHighlightSprite.drawRegion.w);
			soulSummaryLabel.text = TextManager.GetText("hero_evolve_level_max");
		}
		else
		{
			soulSummaryLabel.text = string.Format("{0}/{1}", hero.HeroSoul.Count, hero.HeroEvolutionData.ConsumeCount);
			// Progress is the count over the required amount, as a float: 15 of 30 gives 0.5.
			soulSldier.value = hero.HeroSoul.Count * 1f / hero.HeroEvolutionData.ConsumeCount;
			sliderHighlightSprite.drawRegion = new Vector4(sliderHighlightSprite.drawRegion.x,
															sliderHighlightSprite.drawRegion.y,
															sliderForgroundSprite.drawRegion.z,
															sliderHighlightSprite.drawRegion.w);	
		}
	}
	
	void RefreshEyeAnimation()
	{
		// The eye animation shows for one specific hero id only.
		eyeAnimationContent.SetActive(Hero != null && Hero.Id == HeroId.DaFaNiZhang);
	}
}
