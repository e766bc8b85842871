/*
 * Drives the army training screen: it shows one selected soldier's level, stats, training cost and
 * progress, and lets the player start training or spend diamonds to finish it at once. Assigning
 * CurrentSoldier moves the soldier event subscriptions to the new soldier and redraws the screen
 * through UpdateAll, which chains the per-section update methods. While the soldier trains,
 * OnTrainStart adds UpdateSlider and UpdateCostLabel to the UpdateFunc delegate that Update runs
 * every frame, and OnTrainFinish removes them. Init fills the tip lists from localization and
 * hooks the city screen's slider to soldier events, and it has to run before UpdateTips reads
 * those lists. On the first visible opening, SetPageVisible selects a soldier that is already
 * training.
 */
using GOLib;
using GOLib.Tool;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArmyTrainingUI : BaseUI
{
    #region Public Members

    public UILabel titleLabel;
    /// <summary>
    /// Backing field for CurrentSoldier. It stays null until a soldier is chosen, and the update
    /// methods that read it check for null first.
    /// </summary>
    private Soldier currentSoldier;
    public UISprite soldierImageSprite;
    public UILabel soldierNameLabel;
    public UILabel soldierNameShadowLabel;

    public UILabel tipLabel1;
    public UILabel tipLabel2;
    public UISprite tipSprite;
    public UITexture tipTexture;

    public UILabel currentLevelLabel;
    public UILabel nextLevelLabel;

    public UILabel currentHPLabel;
    public UILabel nextHPLabel;
    public UILabel hpChangeLabel;

    public UILabel currentAttackLabel;
    public UILabel nextAttackLabel;
    public UILabel attackChangeLabel;

    public UILabel currentDefenceLabel;
    public UILabel nextDefenceLabel;
    public UILabel defenceChangeLabel;

    /// <summary>
    /// Shown only while the soldier's Level is below MaxSoldierLevel; hidden, with the next-level
    /// stat labels cleared, otherwise.
    /// </summary>
    public GameObject constantPropertyObject;

    public GameObject resourceContent;
    /// <summary>
    /// UpdateResources indexes these slots by position in the consume list, so this list needs at
    /// least as many items as that list; trailing slots get a null Resource.
    /// </summary>
    public List<RequiredResourceItem> requiredResourceItemList = new List<RequiredResourceItem>();

    public UILabel buttonTrainLabel;
    public UILabel buttonTrainGreyLabel;

    public UILabel buttonSpeedUpLabel;
    public UILabel speedUpCostLabel;
    public UISprite speedUpIcon;
    public UISprite buttonTrainSprite;
    public UISprite buttonTrainGreySprite;

    /// <summary>
    /// toggleObjectList is active when a soldier is selected and s_toggleObjectList when none is;
    /// TogglePage always sets the two lists to opposite states.
    /// </summary>
    public List<GameObject> toggleObjectList = new List<GameObject>();
    public List<GameObject> s_toggleObjectList = new List<GameObject>();

    public GameObject sliderContent;
    public UISlider slider;
    public UILabel timerLabel;

    /// <summary>
    /// Per-frame callbacks run by Update. They hold UpdateSlider and UpdateCostLabel only while the
    /// current soldier is training, and the delegate is null once both are removed.
    /// </summary>
    Action UpdateFunc;

    public UISprite xiaoChanNaughtyFaceSprite;
    public Transform helpTransform;
    #endregion

    #region Private Members


    /// <summary>
    /// Cleared after the first visible SetPageVisible call, so the automatic pick of a training
    /// soldier happens once per instance.
    /// </summary>
    bool isFirstOpen = true;

    /// <summary>
    /// Filled by Init from numbered localization keys. UpdateTips reads the initial list until a
    /// soldier has been selected and the normal list after that.
    /// </summary>
    List<string> tipTextForInitialList = new List<string>();
    List<string> tipTextForNormalList = new List<string>();
    /// <summary>
    /// Colour of the diamond cost label as set up in the scene, captured in Start so
    /// UpdateCostLabel can restore it after showing red.
    /// </summary>
    Color yuanbaoCostLabelColor;
    /// <summary>
    /// Set true the first time TogglePage(true) runs and never reset in this class, so every later
    /// TogglePage(true) call returns at once.
    /// </summary>
    bool isPageNormal;
    #endregion

    #region Instance

    public static ArmyTrainingUI instance = null;

    #endregion

    #region Property

    public Soldier CurrentSoldier
    {
        get
        {
            return currentSoldier;
        }
        set
        {
            // Unhook the previous soldier first; otherwise its training and level events would
            // keep redrawing this page after the switch.
            if (currentSoldier != null)
            {
                currentSoldier.Event_Training_Started -= OnTrainStart;
                currentSoldier.Event_Training_Finished -= OnTrainFinish;
                currentSoldier.Event_Level_Changed -= UpdateAll;
                currentSoldier.Event_ELevel_Changed -= UpdateAll;
            }
            currentSoldier = value;
            // A non-null soldier switches the page to its normal layout. Assigning null leaves the
            // layout as it is.
            if (currentSoldier != null)
            {
                currentSoldier.Event_Training_Started += OnTrainStart;
                currentSoldier.Event_Training_Finished += OnTrainFinish;
                currentSoldier.Event_Level_Changed += UpdateAll;
                currentSoldier.Event_ELevel_Changed += UpdateAll;

                TogglePage(true);
            }
            // Redraws even for null; sections that need a soldier then keep their last contents,
            // while the title and tips still refresh.
            UpdateAll();
        }
    }
    #endregion

    #region Function

    // Use this for initialization
    void Start()
    {

        // Registers this component with UISystem so other screens can reach it through
        // armyTrainingUI.
        UISystem.Instance.armyTrainingUI = this;

        // Must run before UpdateCostLabel first turns the label red, or the saved colour would be
        // red.
        yuanbaoCostLabelColor = speedUpCostLabel.color;
        pageGameObject.SetActive(false);
    }

    void Update()
    {
        if (this.UpdateFunc != null)
        {
            UpdateFunc();
        }
    }

    public void Init()
    {
        // Reads army_train_tip_1, _2 and so on until the first missing key, so the key numbers
        // must be continuous: a gap ends the list there. The 666 bound caps the loop.
        for (int i = 1; i < 666; i++)
        {
            if (LocalizationTool.HasKey("army_train_tip_" + i))
            {
                tipTextForNormalList.Add(LocalizationTool.GetText("army_train_tip_" + i));
            }
            else
            {
                break;
            }
        }
        // Same continuous numbering rule for the tips shown before any soldier is selected.
        for (int i = 1; i < 666; i++)
        {
            if (LocalizationTool.HasKey("army_train_tip_initial_" + i))
            {
                tipTextForInitialList.Add(LocalizationTool.GetText("army_train_tip_initial_" + i));
            }
            else
            {
                break;
            }
        }
        // Loads one fixed hero entry's image into tipTexture and hides the alternate tip sprite.
        ArtResManager.LoadHeroImage(DataManager.GetHeroDatas().dict[3014].Image, tipTexture);
        tipSprite.gameObject.SetActive(false);

        // For every soldier, starts the city screen's progress slider at once if it is already
        // training, and adds handlers that start or stop that slider on later training events.
        foreach (KeyValuePair<SoldierId, Soldier> kvp in GameSystem.Soldiers)
        {
            if (kvp.Value.IsTraining)
            {
                // The lambda lets the slider read progress back from the object it was given, by
                // casting it to Soldier.
                UISystem.Instance.cityUI.armyTrainSliderItem.StartSlider(kvp.Value, (obj) =>
                {
                    return (obj as Soldier).TrainingCompleteRate;
                });
            }

            kvp.Value.Event_Training_Started += () =>
            {
                UISystem.Instance.cityUI.armyTrainSliderItem.StartSlider(CurrentSoldier, (obj) =>
                {
                    return (obj as Soldier).TrainingCompleteRate;
                });
            };

            kvp.Value.Event_Training_Finished += () =>
            {
                UISystem.Instance.cityUI.armyTrainSliderItem.StopSlider();
            };
        }

        // Displayed costs depend on the training building's HeroImpact, so they are recomputed
        // when that building raises this event.
        GameSystem.Buildings[BuildingId.ArmyTrainHouse].Event_ProduceImpact_Changed += UpdateResources;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // The one-time help dialog shows until OnceHelpTipRecorder records it as shown; the
            // state is saved before the dialog opens.
            if (!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.armyTrain))
            {
                OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.armyTrain, true);
                UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_armyTrain"), LocalizationTool.GetText("once_help_title_armyTrain"), helpTransform);
            }
            // On the first opening, selects the first training soldier found in dictionary
            // enumeration order. If none is found, it clears the selection and shows the
            // choose-a-soldier layout.
            if (isFirstOpen)
            {
                var enumerator = GameSystem.Soldiers.GetEnumerator();
                bool flag = false;
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.Value.IsTraining)
                    {
                        CurrentSoldier = enumerator.Current.Value;
                        flag = true;
                        break;
                    }
                }
                if (flag == false)
                {
                    CurrentSoldier = null;
                    TogglePage(false);
                }
                isFirstOpen = false;
            }
            // Redraws on every opening, which also picks a new random tip.
            UpdateAll();
        }
    }

    /// <summary>
    /// true shows the soldier layout once; because isPageNormal then stays true, repeated true
    /// calls do nothing. false shows the selection layout and sets both name labels to the
    /// choose-army text.
    /// </summary>
    private void TogglePage(bool flag)
    {
        if (flag == true && isPageNormal == true)
        {
            return;
        }
        for (int i = 0; i < toggleObjectList.Count; i++)
        {
            toggleObjectList[i].SetActive(flag);
        }
        for (int i = 0; i < s_toggleObjectList.Count; i++)
        {
            s_toggleObjectList[i].SetActive(!flag);
        }
        if (flag == false)
        {
            soldierNameLabel.text = LocalizationTool.GetText("choose_army");
            soldierNameShadowLabel.text = LocalizationTool.GetText("choose_army");
            // Flips rather than sets the face sprite, so each false call inverts its current
            // active state.
            xiaoChanNaughtyFaceSprite.gameObject.SetActive(!xiaoChanNaughtyFaceSprite.gameObject.activeSelf);
        }
        else
        {
            isPageNormal = true;
        }
    }

    public void UpdateAll()
    {
        UpdateTitle();
        UpdateSoldierImage();
        UpdateSoldierName();
        UpdateTips();
        UpdateLevel();
        UpdateProperty();
        UpdateResources();
        // Choosing OnTrainStart or OnTrainFinish from IsTraining keeps the slider, resource panel
        // and per-frame updates in step with the soldier on every redraw.
        if (currentSoldier != null)
        {
            if (currentSoldier.IsTraining)
            {
                OnTrainStart();
            }
            else
            {
                OnTrainFinish();
            }
        }
        UpdateButtonInfo();
    }

    private void UpdateTitle()
    {
        // The localized title format receives the training building's level as its first argument.
        titleLabel.text = string.Format(LocalizationTool.GetText("army_train_title_"), GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level);
    }

    private void UpdateSoldierImage()
    {
        if (currentSoldier != null)
        {
            soldierImageSprite.spriteName = currentSoldier.SpriteNameText;
            soldierImageSprite.MakePixelPerfect();
        }
    }

    private void UpdateSoldierName()
    {
        if (currentSoldier != null)
        {
            soldierNameLabel.text = currentSoldier.NameText;
            soldierNameShadowLabel.text = currentSoldier.NameText;
        }
    }

    private void UpdateTips()
    {
        if (isPageNormal)
        {
            // rndNum is 1-based, so subtracting one turns it into a list index. The lists come
            // from Init, which has to run before this.
            var rndNum = RandomTool.IntRange(1, tipTextForNormalList.Count);
            tipLabel1.text = tipTextForNormalList[rndNum - 1];
        }
        else
        {
            var rndNum = RandomTool.IntRange(1, tipTextForInitialList.Count);
            tipLabel1.text = tipTextForInitialList[rndNum - 1];
        }

        // Shows the building level plus one; for example, building level 5 shows 6.
        tipLabel2.text = string.Format(LocalizationTool.GetText("army_train_max_level_is_"), GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level + 1);
    }

    private void UpdateLevel()
    {
        if (currentSoldier != null)
        {
            currentLevelLabel.text = string.Format("{0}{1}{2}", currentSoldier.NameText, currentSoldier.DisplayLevel.ToString(), TextManager.GetText("level"));
            // Three cases. If CheckSoldierLevel passes, the text shows DisplayLevel + 1. If Level
            // is still below the building level but ELevel is under 2, it asks for evolution.
            // Otherwise the current maximum is reached. Example: building level 5 and soldier
            // Level 5 fail both tests, so the max-level text appears.
            if (CheckSoldierLevel())
            {
                nextLevelLabel.text = string.Format("{0}{1}{2}", currentSoldier.NameText, (currentSoldier.DisplayLevel + 1).ToString(), TextManager.GetText("level"));
            }
            else if (currentSoldier.Level < GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level && currentSoldier.ELevel < 2)
            {
                nextLevelLabel.text = LocalizationTool.GetText("soldier_need_evolution");
            }
            else
            {
                nextLevelLabel.text = LocalizationTool.GetText("reach_current_max_level");
            }
        }
    }

    private void UpdateProperty()
    {
        if (currentSoldier != null)
        {
            // Current values show the Final stats, while the next values below are base stat plus
            // the next train data's bonus.
            currentAttackLabel.text = currentSoldier.FinalAttack.ToString();
            currentDefenceLabel.text = currentSoldier.FinalDefence.ToString();
            currentHPLabel.text = currentSoldier.FinalHP.ToString();

            if (currentSoldier.Level < currentSoldier.MaxSoldierLevel)
            {
                constantPropertyObject.SetActive(true);

                // Example: BaseAttack 100 and AttackPlus 12 show next 112 and change 12.
                nextAttackLabel.text = (currentSoldier.BaseAttack + currentSoldier.NextArmyTrainData.AttackPlus).ToString();
                attackChangeLabel.text = currentSoldier.NextArmyTrainData.AttackPlus.ToString();
                nextDefenceLabel.text = (currentSoldier.BaseDefence + currentSoldier.NextArmyTrainData.DefensePlus).ToString();
                defenceChangeLabel.text = currentSoldier.NextArmyTrainData.DefensePlus.ToString();
                nextHPLabel.text = (currentSoldier.BaseHP + currentSoldier.NextArmyTrainData.HPPlus).ToString();
                hpChangeLabel.text = currentSoldier.NextArmyTrainData.HPPlus.ToString();
            }
            else
            {
                // At or above MaxSoldierLevel there is no comparison to show, so the section is
                // hidden and its labels are emptied.
                constantPropertyObject.SetActive(false);
                nextAttackLabel.text = string.Empty;
                attackChangeLabel.text = string.Empty;
                nextDefenceLabel.text = string.Empty;
                defenceChangeLabel.text = string.Empty;
                nextHPLabel.text = string.Empty;
                hpChangeLabel.text = string.Empty;
            }
        }
    }

    private void UpdateResources()
    {
        if (currentSoldier != null)
        {
            // While training, the cost panel is hidden; OnTrainStart does the same.
            if (currentSoldier.IsTraining)
            {
                resourceContent.SetActive(false);
            }
            else
            {
                resourceContent.SetActive(true);

                // In each consume entry, d1 is cast to a ResourceId and d2 is the base amount
                // before the building's reduction.
                for (int i = 0; i < currentSoldier.CurrentArmyTrainData.ConsumeResourceList.Count; i++)
                {
                    requiredResourceItemList[i].Resource = GameSystem.Resources[(ResourceId)currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d1];
                    // HeroImpact is read in thousandths: cost = ceil(d2 × (1 − HeroImpact /
                    // 1000)). Example: d2 1000 with HeroImpact 150 gives 850; d2 7 gives
                    // ceil(5.95) = 6. An impact above 1000 would give a negative value, so it is
                    // clamped to 0. ButtonUpgradeOnClick repeats this formula.
                    int reduceNum = Mathf.CeilToInt(currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d2 * (1 - GameSystem.Buildings[BuildingId.ArmyTrainHouse].HeroImpact / 1000f));
                    if (reduceNum < 0)
                    {
                        reduceNum = 0;
                    }
                    requiredResourceItemList[i].RequiredAmount = reduceNum;
                }
                // Clears slots beyond the current consume list so they do not keep a previously
                // selected soldier's resource.
                for (int i = currentSoldier.CurrentArmyTrainData.ConsumeResourceList.Count; i < requiredResourceItemList.Count; i++)
                {
                    requiredResourceItemList[i].Resource = null;
                }
            }
        }
    }

    private void UpdateSlider()
    {
        if (currentSoldier == null)
            return;

        // Maps the rate into 0.001 to 1 so the bar never sits at exactly zero; a rate of 0.5 gives
        // 0.5005.
        slider.value = 0.001f + currentSoldier.TrainingCompleteRate * 0.999f;

        var t = currentSoldier.TrainingRemainingTime;
        // With whole seconds, 3725 splits into h 1, m 2, s 5 and shows 1:02:05; under an hour, 125
        // shows 02:05.
        var h = t / 3600;
        var m = t % 3600 / 60;
        var s = t % 60;
        if (h > 0)
        {
            timerLabel.text = string.Format("{0}:{1:00}:{2:00}", h, m, s);
        }
        else
        {
            timerLabel.text = string.Format("{0:00}:{1:00}", m, s);
        }
    }

    private void UpdateCostLabel()
    {
        if (currentSoldier != null)
        {
            // Runs every frame while training, so the cost text and its red warning follow the
            // current cost and diamond balance.
            speedUpCostLabel.text = currentSoldier.InstantFinishDiamondCost.ToString();

            if (GameSystem.GetResourceCount(ResourceId.Diamond) < currentSoldier.InstantFinishDiamondCost)
            {
                speedUpCostLabel.color = Color.red;
            }
            else
            {
                speedUpCostLabel.color = yuanbaoCostLabelColor;
            }
        }
    }

    private void UpdateButtonInfo()
    {
        if (currentSoldier != null)
        {
            // While training, the train sprite stays visible without either train label, and the
            // speed-up label, icon and diamond cost are shown.
            if (currentSoldier.IsTraining)
            {

                buttonTrainLabel.gameObject.SetActive(false);

                buttonTrainGreyLabel.gameObject.SetActive(false);

                buttonTrainSprite.gameObject.SetActive(true);

                buttonTrainGreySprite.gameObject.SetActive(false);

                buttonSpeedUpLabel.gameObject.SetActive(true);

                speedUpIcon.gameObject.SetActive(true);

                speedUpCostLabel.gameObject.SetActive(true);
            }
            else
            {
                // When idle, CheckSoldierLevel chooses between the grey and the normal train label
                // and sprite, and the speed-up parts are hidden.
                if (!CheckSoldierLevel())
                {
                    buttonTrainGreyLabel.gameObject.SetActive(true);
                    buttonTrainLabel.gameObject.SetActive(false);
                    buttonTrainGreySprite.gameObject.SetActive(true);
                    buttonTrainSprite.gameObject.SetActive(false);
                }
                else
                {
                    buttonTrainGreyLabel.gameObject.SetActive(false);
                    buttonTrainLabel.gameObject.SetActive(true);
                    buttonTrainGreySprite.gameObject.SetActive(false);
                    buttonTrainSprite.gameObject.SetActive(true);
                }
                buttonSpeedUpLabel.gameObject.SetActive(false);

                speedUpIcon.gameObject.SetActive(false);

                speedUpCostLabel.gameObject.SetActive(false);
            }
        }
    }

    private void OnTrainStart()
    {
        if (currentSoldier != null)
        {
            resourceContent.SetActive(false);
            sliderContent.SetActive(true);
            UpdateButtonInfo();
            // Removing before adding keeps each handler in the delegate at most once, even though
            // UpdateAll calls this on every redraw.
            this.UpdateFunc -= this.UpdateSlider;
            this.UpdateFunc -= this.UpdateCostLabel;
            this.UpdateFunc += this.UpdateSlider;
            this.UpdateFunc += this.UpdateCostLabel;
        }
    }

    private void OnTrainFinish()
    {
        if (currentSoldier != null)
        {
            resourceContent.SetActive(true);
            sliderContent.SetActive(false);
            UpdateButtonInfo();
            // Removing handlers that are absent has no effect, so UpdateAll may call this for a
            // soldier that never trained.
            this.UpdateFunc -= this.UpdateSlider;
            this.UpdateFunc -= this.UpdateCostLabel;
        }
    }

    private bool CheckSoldierLevel()
    {
        // Training is allowed only while Level is below both the training building's level and
        // MaxSoldierLevel. Callers must make sure currentSoldier is not null.
        return currentSoldier.Level < GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level && currentSoldier.Level < currentSoldier.MaxSoldierLevel;
    }

    public void ButtonUpgradeOnClick()
    {
        if (currentSoldier != null)
        {
            // The same button has two jobs: while training it spends diamonds to finish at once,
            // and otherwise it starts training.
            if (currentSoldier.IsTraining)
            {
                if (GameSystem.Resources[ResourceId.Diamond].ResourceCount >= currentSoldier.InstantFinishDiamondCost)
                {
                    SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_soldier_confirm);
                    currentSoldier.InstantFinishTraining();
                }
                else
                {
                    // Short of diamonds, the dialog offers a jump to the recharge screen.
                    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null,
                        ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty);
                }
            }
            else
            {

                // When the level check fails nothing happens here; the button is already shown
                // grey by UpdateButtonInfo.
                if (CheckSoldierLevel())
                {
                    bool isEnough = true;
                    Resource tempResource = null;
                    for (int i = 0; i < currentSoldier.CurrentArmyTrainData.ConsumeResourceList.Count; i++)
                    {
                        // Uses the same reduced-cost formula as UpdateResources so the check
                        // matches the displayed amounts. It stops at the first resource that is
                        // short, and that resource's name goes into the message.
                        int reduceNum = Mathf.CeilToInt(currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d2 * (1 - GameSystem.Buildings[BuildingId.ArmyTrainHouse].HeroImpact / 1000f));
                        if (GameSystem.Resources[(ResourceId)currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d1].ResourceCount < reduceNum)
                        {
                            isEnough = false;
                            tempResource = GameSystem.Resources[(ResourceId)currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d1];
                            break;
                        }
                    }
                    if (isEnough)
                    {
                        currentSoldier.StartTraining();
                        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_soldier_confirm);
                    }
                    else
                    {
                        // tempResource is always set here, because isEnough turns false only in
                        // the branch that assigns it.
                        string msgString = String.Format(LocalizationTool.GetText("resource_not_enough"), tempResource.NameText);

                        UISystem.ShowDialog(msgString, null, ConfirmStyle.Yes, XiaoChanStyle.naughty, MarketUI.JumpToMarket, null, LocalizationTool.GetText("jump_to"), string.Empty);
                        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
                    }
                }
            }
        }
    }

    public void SoldierImageOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Switching soldiers is blocked while the selected one trains. With no soldier selected,
        // or an idle one, the chooser opens.
        if (currentSoldier != null && currentSoldier.IsTraining)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("current_army_is_training"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
        else
        {
            UISystem.Instance.armyTrainChoosingUI.SetPageVisible(true);
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Hiding goes through SetPageVisible; the visible-only logic there is skipped for false.
        SetPageVisible(false);
    }

    public void ArmyTrainHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_army_train"), LocalizationTool.GetText("help_title_army_train"));
    }
    #endregion
}
