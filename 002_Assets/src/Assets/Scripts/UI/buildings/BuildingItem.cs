/*
 * Shows one building tile: its image, its title with level, a construction hammer, and a
 * description filled from building data plus the skills of heroes assigned to it. Assigning
 * Building moves the event subscriptions from the old building to the new one and refreshes the
 * tile; later build, level, hero, VIP and impact events either rerun UpdateDescription or toggle
 * the hammer. For the army training house, hero training house and army academy, it adds a
 * UIButton that opens the matching screen or explains why it is unavailable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingItem : MonoBehaviour {
		
	public UISprite image;
	public GameObject hammerRot;
	public GameObject vfxObj;
	public GameObject vfxMine;//矿工
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public BuildingLevelUpVFX buildingLevelUpVFX;
	public UISprite[] dynamicSprites;

	private Building building;
	/// <summary>
	/// Heroes whose level-up events are currently subscribed, kept so that HeroChanged can
	/// unsubscribe the previous set.
	/// </summary>
	private List<Hero> heroForEventList = new List<Hero> ();

	public Building Building {
		get{ return building; }
		set{
			// Handlers come off the old building before the swap. The House also listens to VIP
			// changes, because its description uses VIP data.
			if(building != null){
				building.Event_BuildStart -= BuildingBuildStart;
				building.Event_LevelChanged -= BuildingLevelChanged;
				building.Event_Heros_Changed -= HeroChanged;
				building.Event_ProduceImpact_Changed -= OnImpactChanged;

				if(building.Id == BuildingId.House){
					Player.Instance.Event_VipLevelChanged -= Vipchanged;
				}
			}

			building = value;
			Refresh();

			if(building != null){
				building.Event_BuildStart += BuildingBuildStart;
				building.Event_LevelChanged += BuildingLevelChanged;
				building.Event_Heros_Changed += HeroChanged;

				if(building.Id == BuildingId.House){
					Player.Instance.Event_VipLevelChanged += Vipchanged;
				}

				// Subscribes to the current heroes' level events and fills the description.
				HeroChanged(null);

				// The mine effect is off by default and turned on again below only for IronField
				// and RockField.
				vfxMine.SetActive(false);

				// Only type 0 buildings subscribe to produce-impact changes.
				if(building.BuildingData.Type == 0){
					building.Event_ProduceImpact_Changed += OnImpactChanged;
				}

				// The click handler reads the Building property when it is clicked, so it checks
				// the level and build state at that moment. NoState is treated here as under
				// construction, the same state that shows the hammer.
				if(building.Id == BuildingId.ArmyTrainHouse){
					UIButton button = gameObject.AddComponent<UIButton>();
					button.tweenTarget = image.gameObject;
					EventDelegate.Add(button.onClick, delegate() {
						if((Building.Level > 0) && (Building.BuildState != BuildingState.NoState)){
							UISystem.Instance.armyTrainingUI.SetPageVisible(true);
						}
						else if(Building.BuildState == BuildingState.NoState){
							UISystem.ShowDialog(LocalizationTool.GetText("unavailable_in_construction"));
						}
						else if(Building.Level <= 0){
							UISystem.ShowDialog(LocalizationTool.GetText("unavailable_not_built"));
						}
					});
				}else if(building.Id == BuildingId.HeroTrainHouse){
					UIButton button = gameObject.AddComponent<UIButton>();
					button.tweenTarget = image.gameObject;
					EventDelegate.Add(button.onClick, delegate() {
						
						if((Building.Level > 0) && (Building.BuildState != BuildingState.NoState)){
							UISystem.Instance.heroTrainingUI.SetPageVisible(true);
						}
						else if(Building.BuildState == BuildingState.NoState){
							UISystem.ShowDialog(LocalizationTool.GetText("unavailable_in_construction"));
						}
						else if(Building.Level <= 0){
							UISystem.ShowDialog(LocalizationTool.GetText("unavailable_not_built"));
						}
					});
				}else if(building.Id == BuildingId.ArmyAcademy){
					UIButton button = gameObject.AddComponent<UIButton>();
					button.tweenTarget = image.gameObject;
					EventDelegate.Add(button.onClick, delegate() {
						if((Building.Level > 0) && (Building.BuildState != BuildingState.NoState)){
							UISystem.Instance.armyAcademyUI.SetPageVisible(true);
						}
						else if(Building.BuildState == BuildingState.NoState){
							UISystem.ShowDialog(LocalizationTool.GetText("unavailable_in_construction"));
						}
						else if(Building.Level <= 0){
							UISystem.ShowDialog(LocalizationTool.GetText("unavailable_not_built"));
						}
					});
				}else if(building.Id == BuildingId.IronField ||building.Id == BuildingId.RockField ){
					vfxMine.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Plays an effect only for ids that BuildingUI.vfxMatchDict maps to an effect; other buildings
	/// do nothing.
	/// </summary>
	public void PlayVFX(){
		if(BuildingUI.vfxMatchDict.ContainsKey(building.Id) == true){
			VFXManager.GetInstance().PlayBuildingVFX(BuildingUI.vfxMatchDict[building.Id],vfxObj.transform, Vector3.zero, false, 1f, 1f);
		}
	}

	void Start(){
		// The callback calls MakePixelPerfect again once the building atlas is provided, because
		// the sprite's size depends on the atlas it draws from.
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, gameObject, dynamicSprites, ()=>{
			image.MakePixelPerfect();
		});  
	}

	void SetHammerVisible(bool visible){
		hammerRot.SetActive(visible);
	}
	
	/// <summary>
	/// Level 0 shows the bare name; higher levels show the name followed by the level and the
	/// localized "level" text. The hammer shows only in NoState.
	/// </summary>
	public void Refresh(){
		image.spriteName = building.BuildingData.Image;
		image.MakePixelPerfect();
		
		if(building.Level == 0){
			titleLabel.text = building.NameText;
		}else{
			titleLabel.text = string.Format("{0} {1}{2}", building.NameText, building.Level, LocalizationTool.GetText("level"));
		}
		
		UpdateDescription();
		
		if(building.BuildState == BuildingState.NoState){
			SetHammerVisible(true);
		}else{
			SetHammerVisible(false);
		}
	}
	
	void BuildingBuildStart(Building building){
		SetHammerVisible(true);
	}
	
	/// <summary>
	/// A level change ends construction, so the hammer is hidden and the title is rebuilt with the
	/// new level.
	/// </summary>
	void BuildingLevelChanged(Building building){
		SetHammerVisible(false);
		
		titleLabel.text = string.Format("{0} {1}{2}", building.NameText, building.Level, LocalizationTool.GetText("level"));
		UpdateDescription();
	}
	
	void Vipchanged(){
		UpdateDescription();
	}
	
	/// <summary>
	/// Unsubscribes every previously tracked hero before subscribing the current ones, so a hero
	/// who stays assigned does not end up with two handlers.
	/// </summary>
	void HeroChanged(Hero whichHero){
		UpdateDescription();
		
		for(int i = 0;i < heroForEventList.Count;i ++){
			heroForEventList[i].Event_LevelChanged -= OnHeroLevelUp;
		}
		
		heroForEventList.Clear();
		
		for(int i = 0;i < Building.Heros.Count;i ++){
			Building.Heros[i].Event_LevelChanged += OnHeroLevelUp;
			heroForEventList.Add(Building.Heros[i]);
		}
	}

	public void LevelUpAnimation(){
		buildingLevelUpVFX.Play ();
	}
	
	/// <summary>
	/// Picks a format by data type and level effect. For effects 1 to 6 and the two training
	/// houses, it sums the values of unlocked skills from heroes whose impacted-building list
	/// contains the matching building, checking both effect slots. A bonus is added in
	/// [6699fa]...[-] colour markup only when the sum is above zero. Each branch passes the number
	/// of arguments its DescriptionText expects.
	/// </summary>
	void UpdateDescription () {
		string description = string.Empty;
		if(Building.BuildingData.Type == 1){
			description = string.Format(Building.DescriptionText, string.Empty, string.Empty,string.Empty);
		}else{
			// Effect 2 passes the total population limit, 1 plus the VIP PeoplePlus, and the
			// resident bonus; a sum of 5 yields "([6699fa]+5[-])".
			if(Building.BuildingLevelData.Effect == 2){
				int summation = 0;
				for(int k = 0; k < Building.Heros.Count; k++){
					if(Building.Heros[k].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.House))){			    		
						for(int h = 0; h < Building.Heros[k].ValidHeroSkillList.Count; h++){
							HeroSkill skill = Building.Heros[k].ValidHeroSkillList[h];
							if(!skill.IsLocked){
								if(skill.skillData.Effect1 == Convert.ToInt32(HeroSkillImpactId.HouseResidentPlus)){
									summation += Convert.ToInt32(skill.skillData.EffectValue1);
								}
								if(skill.skillData.Effect2 == Convert.ToInt32(HeroSkillImpactId.HouseResidentPlus)){
									summation += Convert.ToInt32(skill.skillData.EffectValue2);
								}
							}
						}
					}
				}

				description = string.Format(Building.DescriptionText, GameSystem.TotalPopulationLimit ,(1 + DataManager.GetVipData(Player.Vip).PeoplePlus) ,(summation >0 ? "([6699fa]+" + summation + "[-])" : string.Empty));
			}else if(Building.BuildingLevelData.Effect == 5) {
				float reduceRatio = 0f;
				for(int k = 0; k < Building.Heros.Count; k++){
					if(Building.Heros[k].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.MedicalHouse))){			    		
						for(int h = 0; h < Building.Heros[k].ValidHeroSkillList.Count; h++){
							HeroSkill skill = Building.Heros[k].ValidHeroSkillList[h];
							if(!skill.IsLocked){
								if(skill.skillData.Effect1 == Convert.ToInt32(HeroSkillImpactId.MedicalHouseReducePerSoldierConsumption)){
									reduceRatio += skill.skillData.EffectValue1;
								}
								if(skill.skillData.Effect2 == Convert.ToInt32(HeroSkillImpactId.MedicalHouseReducePerSoldierConsumption)){
									reduceRatio += skill.skillData.EffectValue2;
								}
							}
						}
					}
				}
				
				// Before the building is built, the placeholders get empty strings instead of
				// values.
				if(Building.Level > 0){
					// Percentages use {0:0}: an EffectValue of 0.15 shows "15%", and a ratio of
					// 0.05 shows "([6699fa]+5%[-])".
					description = string.Format(Building.DescriptionText, string.Format("{0:0}%",Building.BuildingLevelData.EffectValue * 100f), (reduceRatio >0 ? string.Format("([6699fa]+{0:0}%[-])",reduceRatio*100f) : string.Empty));
				}else{
					description = string.Format(Building.DescriptionText, string.Empty, string.Empty);
				}
			}else if(Building.BuildingLevelData.Effect == 3){
				float recoverRatio = 0f;
				for(int k = 0; k < Building.Heros.Count; k++){
					if(Building.Heros[k].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.Tower))){			    		
						for(int h = 0; h < Building.Heros[k].ValidHeroSkillList.Count; h++){
							HeroSkill skill = Building.Heros[k].ValidHeroSkillList[h];
							if(!skill.IsLocked){
								if(skill.skillData.Effect1 == Convert.ToInt32(HeroSkillImpactId.TowerHpRecoverRatePlus)){
									recoverRatio += skill.skillData.EffectValue1;
								}
								if(skill.skillData.Effect2 == Convert.ToInt32(HeroSkillImpactId.TowerHpRecoverRatePlus)){
									recoverRatio += skill.skillData.EffectValue2;
								}
							}
						}
					}
				}
				
				if(Building.Level > 0){
					description = string.Format(Building.DescriptionText, string.Format("{0:0}%",Building.BuildingLevelData.EffectValue * 100f), (recoverRatio >0 ? string.Format("([6699fa]+{0:0}%[-])",recoverRatio*100f) : string.Empty));
				}else{
					description = string.Format(Building.DescriptionText, string.Empty);
				}
			}else if(Building.BuildingLevelData.Effect == 4) {
				float recoverRatio = 0f;
				for(int k = 0; k < Building.Heros.Count; k++){
					if(Building.Heros[k].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.Wall))){			    		
						for(int h = 0; h < Building.Heros[k].ValidHeroSkillList.Count; h++){
							HeroSkill skill = Building.Heros[k].ValidHeroSkillList[h];
							if(!skill.IsLocked){
								if(skill.skillData.Effect1 == Convert.ToInt32(HeroSkillImpactId.WallHpRecoverRatePlus)){
									recoverRatio += skill.skillData.EffectValue1;
								}
								if(skill.skillData.Effect2 == Convert.ToInt32(HeroSkillImpactId.WallHpRecoverRatePlus)){
									recoverRatio += skill.skillData.EffectValue2;
								}
							}
						}
					}
				}
				
				if(Building.Level > 0){
					description = string.Format(Building.DescriptionText, string.Format("{0:0}%",Building.BuildingLevelData.EffectValue * 100f), (recoverRatio >0 ? string.Format("([6699fa]+{0:0}%[-])",recoverRatio*100f) : string.Empty));
				}else{
					description = string.Format(Building.DescriptionText, string.Empty);
				}
				
			}else if(Building.BuildingLevelData.Effect == 1) {
				float reduceRatio = 0f;
				for(int k = 0; k < Building.Heros.Count; k++){
					if(Building.Heros[k].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.StoreHouse))){			    		
						for(int h = 0; h < Building.Heros[k].ValidHeroSkillList.Count; h++){
							HeroSkill skill = Building.Heros[k].ValidHeroSkillList[h];
							if(!skill.IsLocked){
								if(skill.skillData.Effect1 == Convert.ToInt32(HeroSkillImpactId.StoreHouseReduceConsumptionSpeed)){
									reduceRatio += skill.skillData.EffectValue1;
								}
								if(skill.skillData.Effect2 == Convert.ToInt32(HeroSkillImpactId.StoreHouseReduceConsumptionSpeed)){
									reduceRatio += skill.skillData.EffectValue2;
								}
							}
						}
					}
				}
				
				if(Building.Level > 0){
					// Effect 1 shows the raw EffectValue, and its bonus is the ratio times that
					// value, rounded: a value of 200 and a ratio of 0.1 give "+20".
					description = string.Format(Building.DescriptionText, Building.BuildingLevelData.EffectValue,(reduceRatio >0 ? string.Format("([6699fa]+{0:0}[-])",reduceRatio*Building.BuildingLevelData.EffectValue) : string.Empty));
				}else{
					description = string.Format(Building.DescriptionText, string.Empty);
				}
			}else if(Building.BuildingLevelData.Effect == 6) {
				float reduceRatio = 0f;
				for(int k = 0; k < Building.Heros.Count; k++){
					if(Building.Heros[k].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.PostHouse))){			    		
						for(int h = 0; h < Building.Heros[k].ValidHeroSkillList.Count; h++){
							HeroSkill skill = Building.Heros[k].ValidHeroSkillList[h];
							if(!skill.IsLocked){
								if(skill.skillData.Effect1 == Convert.ToInt32(HeroSkillImpactId.PostHouseReduceTimeConsumption)){
									reduceRatio += skill.skillData.EffectValue1;
								}
								if(skill.skillData.Effect2 == Convert.ToInt32(HeroSkillImpactId.PostHouseReduceTimeConsumption)){
									reduceRatio += skill.skillData.EffectValue2;
								}
							}
						}
					}
				}
				
				if(Building.Level > 0){
					description = string.Format(Building.DescriptionText, string.Format("{0:0}%",Building.BuildingLevelData.EffectValue * 100f), (reduceRatio >0 ? string.Format("([6699fa]+{0:0}%[-])",reduceRatio*100f) : string.Empty));
				}else{
					description = string.Format(Building.DescriptionText, string.Empty);
				}
			}else if(Building.Id == BuildingId.ArmyTrainHouse){
				float reduceRatio = 0f;
				for(int k = 0; k < Building.Heros.Count; k++){
					if(Building.Heros[k].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.ArmyTrainHouse))){			    		
						for(int h = 0; h < Building.Heros[k].ValidHeroSkillList.Count; h++){
							HeroSkill skill = Building.Heros[k].ValidHeroSkillList[h];
							if(!skill.IsLocked){
								if(skill.skillData.Effect1 == Convert.ToInt32(HeroSkillImpactId.SoldierTrainingCostRatio)){
									reduceRatio += skill.skillData.EffectValue1;
								}
								if(skill.skillData.Effect2 == Convert.ToInt32(HeroSkillImpactId.SoldierTrainingCostRatio)){
									reduceRatio += skill.skillData.EffectValue2;
								}
							}
						}
					}
				}
				
				if(Building.Level > 0){
					// The bonus sentence comes from the localized "reduce_training_consuming_"
					// format, with the coloured percentage inserted.
					description = string.Format(Building.DescriptionText, (reduceRatio >0 ? string.Format(LocalizationTool.GetText("reduce_training_consuming_"),"[6699fa]" + string.Format("{0:0}%",reduceRatio*100f) + "[-]") : string.Empty));
				}else{
					description = string.Format(Building.DescriptionText, string.Empty);
				}
			}else if(Building.Id == BuildingId.HeroTrainHouse){
				float reduceRatio = 0f;
				for(int k = 0; k < Building.Heros.Count; k++){
					if(Building.Heros[k].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.HeroTrainHouse))){			    		
						for(int h = 0; h < Building.Heros[k].ValidHeroSkillList.Count; h++){
							HeroSkill skill = Building.Heros[k].ValidHeroSkillList[h];
							if(!skill.IsLocked){
								if(skill.skillData.Effect1 == Convert.ToInt32(HeroSkillImpactId.HeroTrainingCostRatio)){
									reduceRatio += skill.skillData.EffectValue1;
								}
								if(skill.skillData.Effect2 == Convert.ToInt32(HeroSkillImpactId.HeroTrainingCostRatio)){
									reduceRatio += skill.skillData.EffectValue2;
								}
							}
						}
					}
				}
				
				if(Building.Level > 0){
					description = string.Format(Building.DescriptionText, (reduceRatio >0 ? string.Format(LocalizationTool.GetText("reduce_training_consuming_"),"[6699fa]" + string.Format("{0:0}%",reduceRatio*100f) + "[-]") : string.Empty));
				}else{
					description = string.Format(Building.DescriptionText, string.Empty);
				}
			}else{
				// Any other building gets three empty arguments.
				description = string.Format(Building.DescriptionText, string.Empty, string.Empty,string.Empty);
			}
		}

		descriptionLabel.text = description;
	}
	
	void OnHeroLevelUp(Hero whichHero){
		UpdateDescription();
	}
	
	void OnImpactChanged(){
		UpdateDescription();
	}
}
