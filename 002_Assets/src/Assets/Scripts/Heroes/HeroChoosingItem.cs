/*
 * Drives one hero card in a hero-picking list, drawing a hero's portrait, name, level, state,
 * skills and stats, and turning taps on the card into selection requests to the shared hero
 * choosing UI. Assigning HeroChoosingIntermediate moves every event subscription from the old hero
 * to the new one and then redraws the whole card through UpdateAll. RenewSortType reads the
 * storage type that UISystem.Instance.heroChoosingUI is filling and stores two delegates:
 * updateSortPropertyAction picks which stats the card shows, and tokenOnClickAction picks what a
 * tap does. Most redraw methods dereference HeroChoosingIntermediate.Hero, so they need a hero to
 * be assigned first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeroChoosingItem : MonoBehaviour
{
    public UITexture heroImageTexture;
    public UILabel heroNameLable;
    public UISprite heroSlotSprite;
    public UILabel heroLevelLabel1;
    public UILabel heroLevelLabel2;
    public UISprite heroSlotOutlineSprite;
    public GameObject evoOnceContent;
    public GameObject evoTwiceContent;
    public UISprite[] evoOnceSpriteArray;
    public UISprite[] evoTwiceSpriteArray;
    public UISprite evoBackgroundSprite;

    public UILabel propertyNameLabel1;
    public UILabel propertyValueLabel1;
    public UILabel propertyNameLabel2;
    public UILabel propertyValueLabel2;

    public UILabel heroStateValueLabel;

    public UISprite tokenSprite;

    public UISprite backgroundUnselectedSprite;
    public UISprite backgroundSelectedSprite;

    /// <summary>
    /// Skill slots filled in order by UpdateHeroSkill; it touches at least three entries, so the
    /// list must hold at least three items and no fewer than the hero's valid skill count.
    /// </summary>
    public List<HeroSkillItem> heroSkillItemList = new List<HeroSkillItem>();

    public GameObject content1;
    public GameObject content2;

    public UILabel content2NameLabel1;
    public UILabel content2ValueLabel1;

    public UILabel content2NameLabel2;
    public UILabel content2ValueLabel2;

    public UILabel content2NameLabel3;
    public UILabel content2ValueLabel3;

    public GameObject content2Cover;

    /// <summary>
    /// Set by Awake to the placeholder view and replaced by RenewSortType, so UpdateSortProperty
    /// always calls whichever stat layout matches the current storage type.
    /// </summary>
    private System.Action updateSortPropertyAction;

    private HeroChoosingIntermediate heroChoosingIntermediate;

	public HeroChoosingIntermediate HeroChoosingIntermediate
	{
		get
		{
			return heroChoosingIntermediate;
		}
		// The setter subscribes nine handlers in total: five on the hero, one on the intermediate
		// and three on the shared heroChoosingUI. It removes the same nine from the old value
		// before switching, so a reused card never redraws for a hero it no longer shows.
		set
		{
			// Remove eventhandle on HeroChoosingIntermediate
			if(heroChoosingIntermediate != null && heroChoosingIntermediate.Hero != null)
			{
				heroChoosingIntermediate.Hero.Event_LevelChanged -= UpdateSortProperty;
				heroChoosingIntermediate.Hero.Event_FinalPropertyChanged -= UpdateSortProperty;
				heroChoosingIntermediate.Hero.Event_StateChanged -= UpdateHeroState;
				heroChoosingIntermediate.Hero.Event_LevelChanged -= UpdateHeroLevel;
                heroChoosingIntermediate.Hero.Event_ELevelChanged -= UpdateHeroName;
				heroChoosingIntermediate.Event_SelectedState_Changed -= UpdateSelectedState;
                // These three handlers are removed only when the old intermediate and its hero
                // were both non-null, which is the same condition under which they were added.
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed -= RenewSortType;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed -= UpdateHeroStateColor;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed -= ResetAnimation;
            }

			heroChoosingIntermediate = value;

			// Add eventhandle on new HeroChoosingIntermediate
			if(heroChoosingIntermediate != null && heroChoosingIntermediate.Hero != null)
			{
                heroChoosingIntermediate.Hero.Event_LevelChanged += UpdateSortProperty;
                heroChoosingIntermediate.Hero.Event_FinalPropertyChanged += UpdateSortProperty;
                heroChoosingIntermediate.Hero.Event_StateChanged += UpdateHeroState;
                heroChoosingIntermediate.Hero.Event_LevelChanged += UpdateHeroLevel;
                heroChoosingIntermediate.Hero.Event_ELevelChanged += UpdateHeroName;
				heroChoosingIntermediate.Event_SelectedState_Changed += UpdateSelectedState;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed += RenewSortType;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed += UpdateHeroStateColor;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed += ResetAnimation;

                // UpdateAll runs only when a hero is present, so the card keeps its old visuals
                // when it is assigned null or an intermediate without a hero.
                UpdateAll();
            }
		}
	}

	/// <summary>
	/// Starts as a no-op so that a tap before RenewSortType has run does nothing beyond the button
	/// sound.
	/// </summary>
	private System.Action tokenOnClickAction = delegate {
	};

    private SortType sortType;

    public SortType SortType
    {
        get
        {
            return sortType;
        }
        set
        {
            sortType = value;
        }
    }

	void Awake()
	{
        // Set in Awake so UpdateSortProperty has a target even if it runs before RenewSortType has
        // seen a storage.
        updateSortPropertyAction = UpdateSortPropertyByNull;
	}

    public void UpdateHeroImage()
    {
		Hero.LoadHeroImageScalable(this.HeroChoosingIntermediate.Hero.SpriteNameText, heroImageTexture, true, 1f);
        // Quality is treated as 1-based when indexing the outline table; for example, Quality 3
        // reads index 2.
        heroSlotOutlineSprite.spriteName = Constant.qualityOutlineSpriteNameArray[this.HeroChoosingIntermediate.Hero.HeroData.Quality - 1];
        // ELevel 1 and 2 each show their own decoration group with sprites picked by quality; any
        // other ELevel hides the evolution background and both groups.
        if(this.HeroChoosingIntermediate.Hero.ELevel == 1)
        {
            evoBackgroundSprite.gameObject.SetActive(true);
            evoOnceContent.SetActive(true);
            evoTwiceContent.SetActive(false);
            for (int evoOnceSpriteArrayIterator = 0; evoOnceSpriteArrayIterator<evoOnceSpriteArray.Length;evoOnceSpriteArrayIterator++)
            {
                evoOnceSpriteArray[evoOnceSpriteArrayIterator].spriteName = Constant.evolutionOnceDecorationSpriteNameArray[this.HeroChoosingIntermediate.Hero.HeroData.Quality - 1];
            }
        }
        else if(this.HeroChoosingIntermediate.Hero.ELevel == 2)
        {
            evoBackgroundSprite.gameObject.SetActive(true);
            evoOnceContent.SetActive(false);
            evoTwiceContent.SetActive(true);
            for (int evoTwiceSpriteArrayIterator = 0; evoTwiceSpriteArrayIterator < evoTwiceSpriteArray.Length; evoTwiceSpriteArrayIterator++)
            {
                evoTwiceSpriteArray[evoTwiceSpriteArrayIterator].spriteName = Constant.evolutionTwiceDexorationSpriteNameArray[this.HeroChoosingIntermediate.Hero.HeroData.Quality - 1];
            }
        }
        else
        {
            evoBackgroundSprite.gameObject.SetActive(false);
            evoOnceContent.SetActive(false);
            evoTwiceContent.SetActive(false);
        }
    }

    public void UpdateHeroName(Hero whichHero)
    {
        UpdateHeroName();
    }

    public void UpdateHeroName()
    {
        heroNameLable.text = this.HeroChoosingIntermediate.Hero.NameText;
    }

    public void UpdateHeroState()
    {
        // A Free hero shows its own StateText. A hero in any other state is described through its
        // storage, and a non-free hero with no storage keeps whatever text the label already held.
        if (this.HeroChoosingIntermediate.Hero.State == HeroState.Free)
        {
            heroStateValueLabel.text = this.HeroChoosingIntermediate.Hero.StateText;
        }
        else if(this.HeroChoosingIntermediate.Hero.IHeroStorage != null)
        {
            switch(this.HeroChoosingIntermediate.Hero.IHeroStorage.HeroStorageType)
            {
                case HeroStorageType.building:
                    // The storage Id is cast to the building or soldier id enum and used to look
                    // up the display name in the game's tables.
                    heroStateValueLabel.text = GameSystem.Buildings[(BuildingId)this.HeroChoosingIntermediate.Hero.IHeroStorage.Id].NameText;
                    break;
                case HeroStorageType.invadeSoldier:
                    heroStateValueLabel.text = GameSystem.Soldiers[(SoldierId)this.HeroChoosingIntermediate.Hero.IHeroStorage.Id].NameText;
                    break;
                case HeroStorageType.familyTeam:
                    // The localization key is built from the state's integer value; for example, a
                    // state whose value is 3 becomes "hero_state_3".
                    heroStateValueLabel.text = LocalizationTool.GetText(string.Format("hero_state_{0}", Convert.ToInt32(this.HeroChoosingIntermediate.Hero.State)));
                    break;
				case HeroStorageType.attackCityPreparedSoldier:
				    heroStateValueLabel.text = LocalizationTool.GetText(string.Format("hero_state_{0}", Convert.ToInt32(this.HeroChoosingIntermediate.Hero.State))) + " " + GameSystem.Soldiers[(SoldierId)this.HeroChoosingIntermediate.Hero.IHeroStorage.Id].NameText;
					break;
				case HeroStorageType.attackCityDispatchedSoldier:
					heroStateValueLabel.text = LocalizationTool.GetText(string.Format("hero_state_{0}", Convert.ToInt32(this.HeroChoosingIntermediate.Hero.State)));
					break;
                default:
                    // Storage types without a case here, such as training or heroGroup, get this
                    // fixed literal rather than a localized key.
                    heroStateValueLabel.text = "失联中";
                    break;
            }
            // Wraps the text in the NGUI bold tag. This happens only in the storage branch, so the
            // Free text is not bold.
            heroStateValueLabel.text = string.Format("[b]{0}[/b]", heroStateValueLabel.text);
        }
    }

    public void UpdateHeroStateColor(IHeroStorage whichStorage)
    {
        // Compares the hero's storage with the one being edited by reference. Heroes already in
        // that storage get a green gradient, heroes in no storage get a yellow one, and heroes in
        // some other storage get an orange one.
        if(this.HeroChoosingIntermediate.Hero.IHeroStorage == whichStorage)
        {
            heroStateValueLabel.gradientTop = Constant.ColorByteToFloat(174, 255, 96, 255);
            heroStateValueLabel.gradientBottom = Constant.ColorByteToFloat(85, 195, 70, 255);
        }
        else if(this.HeroChoosingIntermediate.Hero.IHeroStorage == null)
        {
            heroStateValueLabel.gradientTop = Constant.ColorByteToFloat(250, 254, 150, 255);
            heroStateValueLabel.gradientBottom = Constant.ColorByteToFloat(202, 236, 14, 255);
        }
        else
        {
            heroStateValueLabel.gradientTop = Constant.ColorByteToFloat(254, 244, 150, 255);
            heroStateValueLabel.gradientBottom = Constant.ColorByteToFloat(236, 176, 14, 255);
        }
    }

    public void UpdateHeroState(Hero whichHero)
    {
        UpdateHeroState();
    }

    public void UpdateSelectedState()
    {
        // The token sprite and the selected background appear together, and the unselected
        // background is their opposite, so exactly one background is ever active.
        if (this.HeroChoosingIntermediate.IsSelected)
        {
            tokenSprite.gameObject.SetActive(true);
            backgroundUnselectedSprite.gameObject.SetActive(false);
            backgroundSelectedSprite.gameObject.SetActive(true);
        }
        else
        {
            tokenSprite.gameObject.SetActive(false);
            backgroundUnselectedSprite.gameObject.SetActive(true);
            backgroundSelectedSprite.gameObject.SetActive(false);
        }
    }

    public void UpdateSortProperty()
    {
        // Calls whichever layout delegate RenewSortType last chose; the overload taking a Hero
        // exists only to match the hero event signatures.
        updateSortPropertyAction();
    }

    public void UpdateSortProperty(Hero whichHero)
    {
        UpdateSortProperty();
    }

    public void UpdateHeroSkill()
    {
        // The counter is shared by both loops. The first loop shows one slot per valid skill, and
        // the second hides the rest up to three. For example, two skills show slots 0 and 1 and
        // hide slot 2, and a missing hero hides slots 0 to 2.
        int heroSkillIterator = 0;
        if(this.HeroChoosingIntermediate.Hero != null)
        {
            for (; heroSkillIterator < this.HeroChoosingIntermediate.Hero.ValidHeroSkillList.Count; heroSkillIterator++)
            {
                heroSkillItemList[heroSkillIterator].gameObject.SetActive(true);
                heroSkillItemList[heroSkillIterator].HeroSkill = this.HeroChoosingIntermediate.Hero.ValidHeroSkillList[heroSkillIterator];
                heroSkillItemList[heroSkillIterator].RefreshBG();
            }
        }
        for (; heroSkillIterator < 3; heroSkillIterator++)
        {
            heroSkillItemList[heroSkillIterator].gameObject.SetActive(false);
        }
    }

    public void UpdateHeroSkill(Hero whichHero)
    {
        UpdateHeroSkill();
    }

    public void UpdateHeroLevel()
    {
        // update base on character level
        heroLevelLabel1.text = string.Format("{0}{1}", this.HeroChoosingIntermediate.Hero.Level.ToString(), TextManager.GetText("level"));
        // Both labels get the same text: the level number followed by the localized "level"
        // suffix.
        heroLevelLabel2.text = string.Format("{0}{1}", this.HeroChoosingIntermediate.Hero.Level.ToString(), TextManager.GetText("level"));
    }

    public void UpdateHeroLevel(Hero whichHero)
    {
        UpdateHeroLevel();
    }

    public void UpdateAll()
    {
        // RenewSortType must run before UpdateSortProperty so the stat panel and the tap handler
        // match the storage being edited. It also runs before the color update, which compares
        // against the same storage.
        RenewSortType(UISystem.Instance.heroChoosingUI.IHeroStorage);
        UpdateHeroStateColor(UISystem.Instance.heroChoosingUI.IHeroStorage);
        UpdateHeroImage();
        UpdateHeroName();
        UpdateHeroLevel();
        UpdateHeroState();
        UpdateSelectedState();
        UpdateSortProperty();
        UpdateHeroSkill();
    }

    public void TokenOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Which handler runs depends on the storage type last seen by RenewSortType.
        tokenOnClickAction();
    }

    private void HandlerTokenOnClickForMultiSelection()
    {
        DoAnimation();
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Asks the shared UI to flip this hero's selection. The UI may refuse, for example when
        // limits apply, and IsSelected is read again after the call to learn the result.
        if(UISystem.Instance.heroChoosingUI.TrySelectOneMoreHero(this.HeroChoosingIntermediate, !this.HeroChoosingIntermediate.IsSelected))
        {
            if(this.HeroChoosingIntermediate.IsSelected)
            {
                // The tutorial advances only when a hero actually becomes selected during the
                // choose-hero step, not when one is deselected.
                if(TutorialManager.CurrentIndex == TutorialManager.Index_ChooseHero)
                {
                    TutorialManager.NextStep();
                }
            }
        }
        
    }

    private void HandlerTokenOnClickForTrainingSelection()
    {
        // This is the same level threshold that makes UpdateSortPropertyByAll show content2Cover.
        // Choosing the dialog's go-to-level-up button calls JumpToHeroDetail.
        if(this.HeroChoosingIntermediate.Hero.Level < Constant.HERO_START_TRAIN_LEVEL)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_level_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, JumpToHeroDetail, null, LocalizationTool.GetText("go_to_level_up"), string.Empty, true);
        }
        else
        {
            // Heroes whose storage is a family team are refused training with a message, even when
            // they meet the level threshold.
            if(this.HeroChoosingIntermediate.Hero.IHeroStorage != null && this.HeroChoosingIntermediate.Hero.IHeroStorage.HeroStorageType == HeroStorageType.familyTeam)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_not_train"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
            }
            else
            {
                UISystem.Instance.heroChoosingUI.SelectHeroForTraining(this.HeroChoosingIntermediate.Hero);
            }
            
        }
    }

    private void HandlerTokenOnClickForFamilyTeamSelection()
    {
        // Free heroes are selected straight away. Among non-free heroes, the listed states are
        // selectable, the two family-team progress states show a refusal message, and any other
        // state does nothing.
        if(this.HeroChoosingIntermediate.Hero.State != HeroState.Free)
        {
            if (this.HeroChoosingIntermediate.Hero.State == HeroState.Free || this.HeroChoosingIntermediate.Hero.State == HeroState.AttackCityPrepared || this.HeroChoosingIntermediate.Hero.State == HeroState.FamilyTeamIdle || this.HeroChoosingIntermediate.Hero.State == HeroState.InArmy || this.HeroChoosingIntermediate.Hero.State == HeroState.InBuilding)
            {
                UISystem.Instance.heroChoosingUI.SelectHeroForFamilyTeam(this.HeroChoosingIntermediate);
            }
            else if(this.HeroChoosingIntermediate.Hero.State == HeroState.FamilyTeamProcess)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_process_not_select"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
            }
            else if(this.HeroChoosingIntermediate.Hero.State == HeroState.FamilyTeamFinished)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_finished_not_select"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
            }
        }
        else
        {
            UISystem.Instance.heroChoosingUI.SelectHeroForFamilyTeam(this.HeroChoosingIntermediate);
        }
    }

    private void JumpToHeroDetail(bool flag)
    {
        // Called as the dialog's callback; only a true flag opens the hero detail page.
        if(flag == true)
        {
            UISystem.Instance.mainUI.ButtonHeroOnClick();

            // Quality 1 to 4 picks the C, B, A or S tab of the hero list. Other values leave the
            // tab unchanged before the detail page opens.
            switch(this.HeroChoosingIntermediate.Hero.HeroData.Quality)
            {
                case 1:
                    UISystem.Instance.heroUI.ButtonOnClick_C();
                    break;
                case 2:
                    UISystem.Instance.heroUI.ButtonOnClick_B();
                    break;
                case 3:
                    UISystem.Instance.heroUI.ButtonOnClick_A();
                    break;
                case 4:
                    UISystem.Instance.heroUI.ButtonOnClick_S();
                    break;
            }

            // Passes the hero list as it stands after the tab switch, together with this hero, to
            // the detail page.
            UISystem.Instance.heroDetailUI.SetContent(UISystem.Instance.heroUI.HeroList, this.HeroChoosingIntermediate.Hero);
            UISystem.Instance.heroDetailUI.SetPageVisible(true, 0, 0);

        }
    }

	private void DoAnimation()
	{
        // Needs a TweenScale on the same GameObject. Restarting it from the beginning makes
        // repeated taps replay the scale effect each time.
        TweenScale tweenScale = GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.PlayForward();
	}

    private void ResetAnimation(IHeroStorage whichStorage)
    {
        // Runs whenever heroChoosingUI reports a new storage. It resets the tween and re-enables
        // the component instead of calling PlayForward as DoAnimation does.
        TweenScale tweenScale = GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.enabled = true;
    }

    public void RenewSortType(IHeroStorage whichStorage)
    {
        // A null storage only resets the sort type to ByForce and leaves both delegates as they
        // were set before.
        if (whichStorage != null)
        {
            switch (whichStorage.HeroStorageType)
            {
				case HeroStorageType.invadeSoldier:
                case HeroStorageType.attackCityPreparedSoldier:
                    // Soldier storages and hero groups share the same choice: leadership and force
                    // are shown, and taps toggle multi-selection.
                    updateSortPropertyAction = UpdateSortPropertyByLeadership;
                    tokenOnClickAction = HandlerTokenOnClickForMultiSelection;
                    this.SortType = SortType.ByLeadership;
                    break;
                case HeroStorageType.building:
                    updateSortPropertyAction = UpdateSortPropertyByWisdom;
                    tokenOnClickAction = HandlerTokenOnClickForMultiSelection;
                    this.SortType = SortType.ByWisdom;
                    break;
                case HeroStorageType.training:
                    // Training shows base and bonus for all three stats, and taps go through the
                    // level and family-team checks.
                    updateSortPropertyAction = UpdateSortPropertyByAll;
                    tokenOnClickAction = HandlerTokenOnClickForTrainingSelection;
                    this.SortType = SortType.ByAll;
                    break;
                case HeroStorageType.familyTeam:
                    // Family teams reuse the three-stat layout without the level cover and report
                    // ByAll as the sort type.
                    updateSortPropertyAction = UpdateSortPropertyByFamily;
                    tokenOnClickAction = HandlerTokenOnClickForFamilyTeamSelection;
                    this.SortType = SortType.ByAll;
                    break;
                case HeroStorageType.heroGroup:
                    updateSortPropertyAction = UpdateSortPropertyByLeadership;
                    tokenOnClickAction = HandlerTokenOnClickForMultiSelection;
                    this.SortType = SortType.ByLeadership;
                    break;
                // Unknown storage types get the placeholder view and a no-op tap, with ByForce as
                // the sort type.
                default:
                    updateSortPropertyAction = UpdateSortPropertyByNull;
                    tokenOnClickAction = delegate
                    {
                    };
                    sortType = SortType.ByForce;
                    break;
            }
        }
        else
        {
            sortType = SortType.ByForce;
        }
    }

    public void HeroIconOnClick()
    {
        UISystem.ShowHeroDescDialog(HeroChoosingIntermediate.Hero, 1);
    }

    /// <summary>
    /// Shows only force in the first label pair. Nothing in this class assigns this method to
    /// updateSortPropertyAction.
    /// </summary>
    private void UpdateSortPropertyByForce()
    {
        content1.SetActive(true);
        content2.SetActive(false);

        propertyNameLabel1.text = LocalizationTool.GetText("force");
        propertyValueLabel1.text = this.HeroChoosingIntermediate.Hero.FinalForce.ToString();

    }

    private void UpdateSortPropertyByLeadership()
    {
        content1.SetActive(true);
        content2.SetActive(false);

        // The second label pair is re-enabled here because the Wisdom and Null layouts hide it.
        propertyNameLabel2.gameObject.SetActive(true);
        propertyValueLabel2.gameObject.SetActive(true);

        propertyNameLabel1.text = LocalizationTool.GetText("leadership");
        propertyValueLabel1.text = this.HeroChoosingIntermediate.Hero.FinalLeadership.ToString();
        propertyNameLabel2.text = LocalizationTool.GetText("force");
        propertyValueLabel2.text = this.HeroChoosingIntermediate.Hero.FinalForce.ToString();
    }

    private void UpdateSortPropertyByWisdom()
    {
        content1.SetActive(true);
        content2.SetActive(false);

        propertyNameLabel2.gameObject.SetActive(false);
        propertyValueLabel2.gameObject.SetActive(false);

        propertyNameLabel1.text = LocalizationTool.GetText("wisdom");
        propertyValueLabel1.text = this.HeroChoosingIntermediate.Hero.FinalWisdom.ToString();
    }

    private void UpdateSortPropertyByAll()
    {
        content1.SetActive(false);
        content2.SetActive(true);

        content2NameLabel1.text = LocalizationTool.GetText("force");
        // Uses NGUI color tags to show the base value in red and a positive bonus in green with a
        // plus sign. For example, base 50 with bonus 12 becomes "[aa0000]50[-][00aa00]+12[-]",
        // while a bonus of 0 or less leaves the green part empty.
        content2ValueLabel1.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", HeroChoosingIntermediate.Hero.BaseForce, HeroChoosingIntermediate.Hero.ChangedForce > 0 ? ("+" + HeroChoosingIntermediate.Hero.ChangedForce.ToString()) : string.Empty);

        content2NameLabel2.text = LocalizationTool.GetText("wisdom");
        content2ValueLabel2.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", HeroChoosingIntermediate.Hero.BaseWisdom, HeroChoosingIntermediate.Hero.ChangedWisdom > 0 ? ("+" + HeroChoosingIntermediate.Hero.ChangedWisdom.ToString()) : string.Empty);

        content2NameLabel3.text = LocalizationTool.GetText("leadership");
        content2ValueLabel3.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", HeroChoosingIntermediate.Hero.BaseLeadership, HeroChoosingIntermediate.Hero.ChangedLeadership > 0 ? ("+" + HeroChoosingIntermediate.Hero.ChangedLeadership.ToString()) : string.Empty);

        // The cover hides the stats of heroes below the training level, matching the refusal in
        // HandlerTokenOnClickForTrainingSelection.
        if(HeroChoosingIntermediate.Hero.Level<Constant.HERO_START_TRAIN_LEVEL)
        {
            content2Cover.SetActive(true);
        }
        else
        {
            content2Cover.SetActive(false);
        }
    }

    private void UpdateSortPropertyByFamily()
    {
        content1.SetActive(false);
        content2.SetActive(true);

        propertyNameLabel2.gameObject.SetActive(false);
        propertyValueLabel2.gameObject.SetActive(false);

        // The cover is cleared because the training layout may have left it active on this reused
        // card.
        content2Cover.SetActive(false);

        content2NameLabel1.text = LocalizationTool.GetText("force");
        content2ValueLabel1.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", HeroChoosingIntermediate.Hero.BaseForce, HeroChoosingIntermediate.Hero.ChangedForce > 0 ? ("+" + HeroChoosingIntermediate.Hero.ChangedForce.ToString()) : string.Empty);

        content2NameLabel2.text = LocalizationTool.GetText("wisdom");
        content2ValueLabel2.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", HeroChoosingIntermediate.Hero.BaseWisdom, HeroChoosingIntermediate.Hero.ChangedWisdom > 0 ? ("+" + HeroChoosingIntermediate.Hero.ChangedWisdom.ToString()) : string.Empty);

        content2NameLabel3.text = LocalizationTool.GetText("leadership");
        content2ValueLabel3.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", HeroChoosingIntermediate.Hero.BaseLeadership, HeroChoosingIntermediate.Hero.ChangedLeadership > 0 ? ("+" + HeroChoosingIntermediate.Hero.ChangedLeadership.ToString()) : string.Empty);
    }

    private void UpdateSortPropertyByNull()
    {
        content1.SetActive(true);
        content2.SetActive(false);

        propertyNameLabel2.gameObject.SetActive(false);
        propertyValueLabel2.gameObject.SetActive(false);

        // A placeholder that fills the first label pair with "Null" and "-" instead of stats; it
        // is shown until a known storage type selects a real layout.
        propertyNameLabel1.text = "Null";
        propertyValueLabel1.text = "-";
    }
}
