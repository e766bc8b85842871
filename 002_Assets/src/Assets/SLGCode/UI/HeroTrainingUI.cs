/*
 * Drives the hero training page, where the player picks a hero and one of three attributes (force,
 * wisdom, leadership) and spends resources to try to raise it. Setting CurrentHero subscribes the
 * page to that hero's events, and setting SelectedProterty re-caches the chosen attribute's gained
 * value. Both then redraw the labels, cost slots and button state. Every cost and availability
 * check looks up the HeroTrainData for the next point of the selected attribute. It compares that
 * data's Level against Hero.currentHeroTrainData and its HeroLevel against the hero's level. The
 * page starts in an initial "choose hero" layout and switches once to the normal layout when a
 * hero is first assigned.
 */
using UnityEngine;
using System.Collections;
using SLGSanGuo.DataClass;
using System.Collections.Generic;
using GOLib;
using GOLib.Tool;

public class HeroTrainingUI : BaseUI{
    public UILabel titleLabel;
    public UISprite heroImageSprite;
	
	public UITexture heroImageTexture;
	
    public UILabel heroNameLabel,heroNameShadowLabel,heroLevelLabel;
    public UILabel tipLabel1,tipLabel2;
	
	public UITexture tipTexture;
	public UISprite tipSprite;
	
    public UILabel baseForceLabel,changeForceLabel,rateForceLabel;
    public UISprite selectForceSprite;
    public UILabel warningForceLabel; 
    public UILabel baseWisdomLabel,changeWisdomLabel,rateWisdomLabel;
    public UISprite selectWisdomSprite;
    public UILabel warningWisdomLabel;
    public UILabel baseLeadershipLabel,changeLeadershipLabel,rateLeadershipLabel;
    public UISprite selectLeadershipSprite;
    public UILabel warningLeadershipLabel;

    public List<RequiredResourceItem> requiredResourceItemList = new List<RequiredResourceItem>();
    public GameObject resourceContent;

    public UILabel buttonTrainLabel,buttonTrainGreyLabel;
    public UISprite buttonBackgroundSprite,buttonBackgroundGreySprite;

    public List<GameObject> toggleObjectList = new List<GameObject>();
    public List<GameObject> s_toggleObjectList = new List<GameObject>();

    public UISprite xiaoChanNaughtyFaceSprite;
    public TextRiseUpVFX textRiseUpVFX;

    public TweenScale forceTween, leadershipTween, wisdomTween;
    
    public Transform helpTransform;

    public static HeroTrainingUI instance = null;
    
    /// <summary>
    /// Backing field for SelectedProterty; internal code that must not trigger the setter's redraw
    /// chain reads this directly.
    /// </summary>
    PropertyType selectedProterty;
    public PropertyType SelectedProterty
    {
        get
        {
            return selectedProterty;
        }
        // RenewSelectedProperty must run first so selectedPropertyChangedValue matches the new
        // attribute before UpdateResources and UpdateButtonStyle read it.
        set
        {
            selectedProterty = value;
            RenewSelectedProperty();
            UpdateResources();
            UpdateProperty();
            UpdateButtonStyle();
        }
    }

    /// <summary>
    /// Cached gained amount of the selected attribute; the next training step is looked up for this
    /// value plus one, and it is only refreshed by RenewSelectedProperty.
    /// </summary>
    int selectedPropertyChangedValue;

    Hero currentHero;
    public Hero CurrentHero
    {
        get
        {
            return currentHero;
        }
        // Detaching the three handlers from the previous hero keeps its later events from
        // redrawing the page after another hero (or null) is assigned.
        set
        {
            if (currentHero != null)
            {
                currentHero.Event_FinalPropertyChanged -= OnHeroFinalPropertyChange;
                currentHero.Event_LevelChanged -= OnHeroLevelChange;
                currentHero.Event_FinalPropertyUpgraded -= PlayPropertyUpgradedAnimation;
            }

            currentHero = value;

            if (currentHero != null)
            {

                currentHero.Event_FinalPropertyChanged += OnHeroFinalPropertyChange;
                currentHero.Event_LevelChanged += OnHeroLevelChange;
                currentHero.Event_FinalPropertyUpgraded += PlayPropertyUpgradedAnimation;

                // Switches to the normal layout the first time a hero is set; later calls return
                // early because isPageNormal stays true.
                TogglePage(true);

            }

            // With a null hero, UpdateAll leaves the page showing placeholders ("--", empty level,
            // hidden costs, grey button).
            UpdateAll();

        }
    }
    
    /// <summary>
    /// Stays true until the page is first shown, so the initial layout and default force selection
    /// are applied exactly once.
    /// </summary>
    bool isFirstOpen=true;
    List<string> tipTextForNormalList = new List<string>(),tipTextForInitialList=new List<string>();
	
	TrainingStorage mTrainingStorage = new TrainingStorage();
	
	/// <summary>
	/// Storage stub passed to the hero chooser so it can tell it was opened from training; it
	/// reports the training storage type, and its other members return zero, null or do nothing.
	/// </summary>
	class TrainingStorage : IHeroStorage
	{
		public int MaxHeroCount{get{return 0;}}
		public IList<Hero> Heros{get{return null;}}
		public HeroStorageType HeroStorageType{get{return global::HeroStorageType.training;}}
		public int Id{get{return 0;}}
		public void AddHero(Hero whichHero){}
		public void RemoveHero(Hero whichHero) {}
		public void SetHerosToList(List<Hero> whichList) {}
		public int Sort(Hero  a , Hero b) {return 0;}
	}
    
    void Start ()
    {
        UISystem.Instance.heroTrainingUI = this;
        pageGameObject.SetActive(false);
        tipSprite.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Set once TogglePage(true) runs and never cleared in this class; it also picks which tip list
    /// UpdateTips draws from.
    /// </summary>
    bool isPageNormal=false;
    
    /// <summary>
    /// Collects localized tips from consecutively numbered keys, stopping at the first missing
    /// number or at 665, then hooks the page to training-data and building-impact changes.
    /// </summary>
    public void Init()
    {
        int indexInitial = 1;
        while (indexInitial < 666)
        {
            if (LocalizationTool.HasKey("hero_train_tip_" + indexInitial.ToString()))
            {
                tipTextForNormalList.Add(LocalizationTool.GetText("hero_train_tip_" + indexInitial.ToString()));
            }
            else
            {
                break;
            }

            indexInitial++;
        }


        int index = 1;
        while (index < 666)
        {
            if (LocalizationTool.HasKey("hero_train_tip_initial_" + index.ToString()))
            {
                tipTextForInitialList.Add(LocalizationTool.GetText("hero_train_tip_initial_" + index.ToString()));
            }
            else
            {
                break;
            }

            index++;
        }


        // Static event, so tips refresh on any change to the shared current training data, not
        // only the shown hero's.
        Hero.Event_CurrentHeroTrainData_Changed += UpdateTips;

		ArtResManager.LoadHeroImage(DataManager.GetHeroDatas().dict[3014].Image, tipTexture, true, 1f);
		// The building's impact scales every resource cost, so a change re-runs UpdateResources.
		GameSystem.Buildings[BuildingId.HeroTrainHouse].Event_ProduceImpact_Changed+= UpdateResources;

	}

    /// <summary>
    /// When shown, first marks the one-time help tip as seen, then shows it, so it never appears a
    /// second time.
    /// </summary>
    public override void SetPageVisible(bool visible,int popStackCount=0,int changeVisibleCount=0)
    {
        base.SetPageVisible(visible, popStackCount,changeVisibleCount);

        if (visible)
        {
            if (!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.heroTrain))
            {
                OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.heroTrain, true);
                UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_heroTrain"), LocalizationTool.GetText("once_help_title_heroTrain"), helpTransform);
            }

            if (isFirstOpen)
            {
                // The first opening shows the initial layout and selects force by default;
                // ButtonForceOnClick goes through the SelectedProterty setter, so its redraw also
                // runs here.
                TogglePage(false);

                ButtonForceOnClick(); 
                isFirstOpen = false;
                                
            }
            UpdateAll();
        }
    }
       

    /// <summary>
    /// flag false shows the initial "choose hero" layout and flag true shows the normal one; the
    /// two object lists are always set to opposite states.
    /// </summary>
    void TogglePage(bool flag)
    {
        if (flag && isPageNormal) { return; }

        for (int i = 0; i < toggleObjectList.Count; i++)
        {
            toggleObjectList[i].SetActive(flag);
        }

        for (int i = 0; i < s_toggleObjectList.Count; i++)
        {
            s_toggleObjectList[i].SetActive(!flag);
        }

        if (!flag)
        {
            //如果是历练初始状态
            heroNameLabel.text = LocalizationTool.GetText("choose_hero");
            heroNameShadowLabel.text = LocalizationTool.GetText("choose_hero");

            // Flips the sprite's current active state rather than setting a fixed value, so each
            // call in the initial layout toggles it.
            xiaoChanNaughtyFaceSprite.gameObject.SetActive(!xiaoChanNaughtyFaceSprite.gameObject.activeSelf);
        }
        else
        {
            isPageNormal = true;
        }
    }

    public void UpdateAll()
    {
        RenewSelectedProperty();
        UpdateTitle();
        UpdateHeroImage();
        UpdateHeroName();
        UpdateTips();
        UpdateHeroLevel();
        UpdateProperty();
        UpdateResources();
        UpdateButtonStyle();
    }

    void UpdateTitle()
    {
        titleLabel.text = string.Format(LocalizationTool.GetText("hero_train_title_"), GameSystem.Buildings[BuildingId.HeroTrainHouse].Level);
    }

    void UpdateHeroImage()
    {
		if (currentHero != null)
		{
			heroImageTexture.gameObject.SetActive(true);
			Hero.LoadHeroImageScalable(currentHero.SpriteNameText, heroImageTexture, true, 1f);
		}
		else
		{
			heroImageTexture.gameObject.SetActive(false);
		}
    }

    void UpdateHeroName()
    {
		if (currentHero != null)
		{
			heroNameLabel.text = currentHero.NameText;
			heroNameShadowLabel.text = currentHero.NameText;
		}
    }
    void UpdateHeroLevel()
    {
        if (currentHero != null)
        {
            heroLevelLabel.text = string.Format("{0}{1}", currentHero.Level.ToString(), TextManager.GetText("level")); 
        }
		else
		{
			heroLevelLabel.text = string.Empty;
		}
    }

    /// <summary>
    /// Picks a random tip from the list matching the current layout, then shows the current
    /// training limit when training data exists. RandomTool.IntRange(1, Count) is shifted down by
    /// one to index the list.
    /// </summary>
    void UpdateTips()
    {
        if (isPageNormal)
        {
            int index1 = RandomTool.IntRange(1, tipTextForNormalList.Count);
            tipLabel1.text = tipTextForNormalList[index1 - 1];
        }
        else
        {
            int index2 = RandomTool.IntRange(1, tipTextForInitialList.Count);
            tipLabel1.text = tipTextForInitialList[index2 - 1];
        }

        if (Hero.currentHeroTrainData != null)
        {
            tipLabel2.text = string.Format(LocalizationTool.GetText("current_property_max_is_"), Hero.currentHeroTrainData.limit);

        }
    }


    /// <summary>
    /// For each attribute, looks up the training step for its next point (gained + 1). If that step
    /// needs a higher level than Hero.currentHeroTrainData, a warning replaces the rate. Warning or
    /// rate is only made visible for the selected attribute.
    /// </summary>
    void UpdateProperty()
    {

        if (currentHero != null)
        {
            // The shown success rate is 100 minus the largest gained value of the three
            // attributes, and it is shared by all of them. For example, force +12, leadership +30
            // and wisdom +7 give temp 30 and a rate of 70 on every label.
            int temp = currentHero.ChangedForce > currentHero.ChangedLeadership ? currentHero.ChangedForce : currentHero.ChangedLeadership;
            temp = temp > currentHero.ChangedWisdom ? temp : currentHero.ChangedWisdom;

            HeroTrainData trainDataForForce = Hero.GetHeroTrainDataForAdditiveProperty(currentHero.ChangedForce + 1);
            if (Hero.currentHeroTrainData.Level < trainDataForForce.Level)
            {
                warningForceLabel.gameObject.SetActive(SelectedProterty == PropertyType.force);
                rateForceLabel.gameObject.SetActive(false);
                warningForceLabel.text = LocalizationTool.GetText("hero_building_level_not_enough");

            }
            else
            {
                warningForceLabel.gameObject.SetActive(false);
                rateForceLabel.gameObject.SetActive(SelectedProterty == PropertyType.force);
                                
                rateForceLabel.text = string.Format(LocalizationTool.GetText("hero_train_rate_is_"),100- temp);
            }
           
            HeroTrainData trainDataForWisdom = Hero.GetHeroTrainDataForAdditiveProperty(currentHero.ChangedWisdom + 1);
            if (Hero.currentHeroTrainData.Level < trainDataForWisdom.Level)
            {
                warningWisdomLabel.gameObject.SetActive(SelectedProterty == PropertyType.wisdom);
                rateWisdomLabel.gameObject.SetActive(false);
                warningWisdomLabel.text = LocalizationTool.GetText("hero_building_level_not_enough");

            }
            else
            {
                warningWisdomLabel.gameObject.SetActive(false);
                rateWisdomLabel.gameObject.SetActive(SelectedProterty == PropertyType.wisdom);
                rateWisdomLabel.text = string.Format(LocalizationTool.GetText("hero_train_rate_is_"), 100 - temp);
            }

            HeroTrainData trainDataForLeadership = Hero.GetHeroTrainDataForAdditiveProperty(currentHero.ChangedLeadership + 1);
            if (Hero.currentHeroTrainData.Level < trainDataForLeadership.Level)
            {
                warningLeadershipLabel.gameObject.SetActive(SelectedProterty == PropertyType.leader);
                rateLeadershipLabel.gameObject.SetActive(false);
                warningLeadershipLabel.text = LocalizationTool.GetText("hero_building_level_not_enough");

            }
            else
            {
                warningLeadershipLabel.gameObject.SetActive(false);
                rateLeadershipLabel.gameObject.SetActive(SelectedProterty == PropertyType.leader);                
                rateLeadershipLabel.text = string.Format(LocalizationTool.GetText("hero_train_rate_is_"),  100- temp);
            }

            baseWisdomLabel.text = currentHero.BaseWisdom.ToString();
            changeWisdomLabel.text = "+" + currentHero.ChangedWisdom.ToString();
            baseLeadershipLabel.text = currentHero.BaseLeadership.ToString();
            changeLeadershipLabel.text = "+" + currentHero.ChangedLeadership.ToString();
            baseForceLabel.text = currentHero.BaseForce.ToString();
            changeForceLabel.text = "+" + currentHero.ChangedForce.ToString();
        }
        else
        {
            warningForceLabel.gameObject.SetActive(false);
            warningLeadershipLabel.gameObject.SetActive(false);
            warningWisdomLabel.gameObject.SetActive(false);
            rateForceLabel.gameObject.SetActive(false);
            rateLeadershipLabel.gameObject.SetActive(false);
            rateWisdomLabel.gameObject.SetActive(false);


            baseWisdomLabel.text = "--";
            baseForceLabel.text = "--";
            baseLeadershipLabel.text ="--";
            changeWisdomLabel.text = string.Empty;
            changeLeadershipLabel.text = string.Empty;
            changeForceLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Fills one RequiredResourceItem slot per consumed resource of the next step of the selected
    /// attribute, then clears the rest. The slot list must be at least as long as the step's
    /// ConsumeResourceList.
    /// </summary>
    void UpdateResources()
    {
        if (currentHero != null)
        {
            resourceContent.SetActive(true);

            int currentPropertyGainedValue = selectedPropertyChangedValue;
            int trainedValue = currentPropertyGainedValue + 1;
            HeroTrainData trainData = Hero.GetHeroTrainDataForAdditiveProperty(trainedValue);
             
            for (int i=0;i<trainData.ConsumeResourceList.Count;i++)
            {
                requiredResourceItemList[i].Resource = GameSystem.Resources[(ResourceId)trainData.ConsumeResourceList[i].d1];

                // The cost is the base amount d2 reduced by HeroImpact in thousandths, rounded up.
                // For example, d2 200 with HeroImpact 150 gives ceil(200 × 0.85) = 170. An impact
                // above 1000 would go negative, which the next line clamps to 0.
                int result = Mathf.CeilToInt(trainData.ConsumeResourceList[i].d2 * (1f - GameSystem.Buildings[BuildingId.HeroTrainHouse].HeroImpact / 1000f) );
                if (result < 0) { result = 0; } 

                requiredResourceItemList[i].RequiredAmount = result;
            }

            //把剩余的 清空
            for (int i = trainData.ConsumeResourceList.Count; i < requiredResourceItemList.Count; i++)
            {
                requiredResourceItemList[i].Resource = null;
            }
            
        }
        else
        {
            resourceContent.SetActive(false);
        }

    }

    /// <summary>
    /// The button is grey when the training building's level or the hero's level is below what the
    /// selected attribute's next step requires. These are the same two conditions that make
    /// ButtonUpgradeOnClick return early.
    /// </summary>
    void UpdateButtonStyle()
    {
        if (currentHero != null)
        {
            HeroTrainData trainDataForForce = Hero.GetHeroTrainDataForAdditiveProperty(selectedPropertyChangedValue + 1);

            if (Hero.currentHeroTrainData.Level < trainDataForForce.Level || currentHero.Level<trainDataForForce.HeroLevel)
            {
                buttonBackgroundGreySprite.gameObject.SetActive(true);
                buttonTrainGreyLabel.gameObject.SetActive(true);
                buttonBackgroundSprite.gameObject.SetActive(false);
                buttonTrainLabel.gameObject.SetActive(false);
            }
            else
            {
                buttonBackgroundGreySprite.gameObject.SetActive(false);
                buttonTrainGreyLabel.gameObject.SetActive(false);
                buttonBackgroundSprite.gameObject.SetActive(true);
                buttonTrainLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            buttonBackgroundGreySprite.gameObject.SetActive(true);
            buttonTrainGreyLabel.gameObject.SetActive(true);
            buttonBackgroundSprite.gameObject.SetActive(false);
            buttonTrainLabel.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Copies the selected attribute's gained amount into selectedPropertyChangedValue; with no
    /// hero the old value is kept.
    /// </summary>
    void RenewSelectedProperty()
    {
        if (currentHero != null)
        {
            switch (selectedProterty)
            {
                case PropertyType.force:
                    selectedPropertyChangedValue = currentHero.ChangedForce;
                    break;
                case PropertyType.wisdom:
                    selectedPropertyChangedValue = currentHero.ChangedWisdom;
                    break;
                case PropertyType.leader:
                    selectedPropertyChangedValue = currentHero.ChangedLeadership;
                    break;
            }


        }
    }


    /// <summary>
    /// UpdateProperty does not read the cached value, so it can run before RenewSelectedProperty.
    /// UpdateResources and UpdateButtonStyle need the refreshed value.
    /// </summary>
    void OnHeroFinalPropertyChange(Hero whichHero)
    {
        UpdateProperty();
        RenewSelectedProperty();
        UpdateResources();
        UpdateButtonStyle();
    }

    void OnHeroLevelChange(Hero whichHero)
    {
        UpdateHeroLevel();
        UpdateButtonStyle();
    }

    /// <summary>
    /// Repeats the button-style level checks and then checks every resource cost with the same
    /// discount formula, returning silently on any shortfall. Only then does it call Train. The
    /// outcome reaches the page through the hero events subscribed in CurrentHero.
    /// </summary>
    public void ButtonUpgradeOnClick()
    {
        if (currentHero != null)
        {
            HeroTrainData heroTrainData = Hero.GetHeroTrainDataForAdditiveProperty(selectedPropertyChangedValue + 1);

            if (Hero.currentHeroTrainData.Level < heroTrainData.Level || currentHero.Level < heroTrainData.HeroLevel)
            {
                return;
            }

            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

            for (int i = 0; i < heroTrainData.ConsumeResourceList.Count; i++)
            {
                int result = Mathf.CeilToInt(heroTrainData.ConsumeResourceList[i].d2 * (1f - GameSystem.Buildings[BuildingId.HeroTrainHouse].HeroImpact / 1000f));

                if (GameSystem.Resources[(ResourceId)heroTrainData.ConsumeResourceList[i].d1].ResourceCount < result)
                {
                    return;
                }
            }

            currentHero.Train(selectedProterty);
        }
    }

    public void ButtonForceOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        selectForceSprite.gameObject.SetActive(true);
        selectLeadershipSprite.gameObject.SetActive(false);
        selectWisdomSprite.gameObject.SetActive(false);

        SelectedProterty = PropertyType.force;
    }

    public void ButtonWisdomOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        selectForceSprite.gameObject.SetActive(false);
        selectLeadershipSprite.gameObject.SetActive(false);
        selectWisdomSprite.gameObject.SetActive(true);

        SelectedProterty = PropertyType.wisdom;
    }

    public void ButtonLeadershipOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        selectForceSprite.gameObject.SetActive(false);
        selectLeadershipSprite.gameObject.SetActive(true);
        selectWisdomSprite.gameObject.SetActive(false);

        SelectedProterty = PropertyType.leader;
    }

    public void HeroImageOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.heroChoosingUI.EnterMeWithStorage(mTrainingStorage);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    /// <summary>
    /// Handler for the hero's upgrade event: shows the success or failure text. On success it pops
    /// the label of the attribute selected now and plays the matching sound.
    /// </summary>
    void PlayPropertyUpgradedAnimation(bool success)
    {
        PlayTextAnimation(success);
        if (success)
        {
            switch (selectedProterty)
            {
                case PropertyType.force:
                    LabelAnimation(forceTween);
                    break;
                case PropertyType.leader:
                    LabelAnimation(leadershipTween);
                    break;
                case PropertyType.wisdom:
                    LabelAnimation(wisdomTween);
                    break;
            }
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_gain_hero);
        }
        else
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_gain_nothing);
        }
    }

    void PlayTextAnimation(bool success)
    {
        if (success)
        {
            textRiseUpVFX.PlayTextAnimation(LocalizationTool.GetText("hero_train_success"), TextRiseUpVFX.PositiveColor);
        }
        else
        {
            textRiseUpVFX.PlayTextAnimation(LocalizationTool.GetText("hero_train_fail"), TextRiseUpVFX.NegativeColor);
        }
    }

    /// <summary>
    /// Rewinds the tween before reconfiguring it so repeated successes replay the pop from scale
    /// 1.3 back to 1 over 0.4 seconds.
    /// </summary>
    void LabelAnimation(TweenScale ts)
    {
        ts.ResetToBeginning();
        ts.from = new Vector3(1.3f, 1.3f, 1f);
        ts.to = new Vector3(1f, 1f, 1f);
        ts.duration = 0.4f;
        ts.method = UITweener.Method.EaseOutBack;
        ts.PlayForward();
    }

    public void HeroTrainHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_hero_train"), LocalizationTool.GetText("help_title_hero_train"));
    }
}
