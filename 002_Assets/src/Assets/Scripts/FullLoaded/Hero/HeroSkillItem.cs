/*
 * Shows one hero skill as a row with its name, an optional description and paired locked and
 * unlocked sprites. Assigning HeroSkill moves the subscriptions for skill unlocks and hero level
 * changes from the old skill to the new one, then redraws at once, so later unlocks and level
 * changes also redraw through Refresh. Start picks expanded or shrunk styling from
 * enableDescription. The lock and unlock switches read the same flag to choose the name colour, so
 * set the flag before either of them runs.
 */
using UnityEngine;

public class HeroSkillItem : MonoBehaviour {

    public UILabel skillNameLabel;

    public UILabel skillDescLabel;

    public UISprite lockedSprite1;
    public UISprite lockedSprite2;

    public UISprite unlockedSprite1;
    public UISprite unlockedSprite2;
    
    public UISprite backgroundSprite;


    /// <summary>
    /// Backing field. Set it through HeroSkill so the event handlers stay attached to the current
    /// skill and no other.
    /// </summary>
    private HeroSkill heroSkill;
    public HeroSkill HeroSkill {
        get { return heroSkill; }
        set {
            // Detaches from the previous skill first, so a reused row does not keep redrawing when
            // an old skill unlocks or its hero levels up.
            if (heroSkill != null) {
                heroSkill.Event_Skill_Unlocked -= Refresh;
                heroSkill.Hero.Event_ELevelChanged -= HeroELevelChanged;
            }


            heroSkill = value;
            if (heroSkill != null) {
                heroSkill.Event_Skill_Unlocked += Refresh;
                heroSkill.Hero.Event_ELevelChanged += HeroELevelChanged;
            }

            Refresh();
        }
    }

    public bool enableDescription = true;

    /// <summary>
    /// With no description label, description visibility and sprite colours stay as they were set
    /// in the editor.
    /// </summary>
    void Start () {
        if (skillDescLabel != null) {
            if (enableDescription) {
                SwitchToExpand();
            }
            else {
                SwitchToShrink();
            }
        }
	}

    /// <summary>
    /// Does nothing until a skill is assigned. The name and description are rebuilt from the skill,
    /// then the lock state decides which sprite pair is shown.
    /// </summary>
    void Refresh() {
        if (heroSkill == null) return;
        
        skillNameLabel.text = heroSkill.NameText;

        if (skillDescLabel != null) {
            // Colours use NGUI inline tags: [rrggbb] starts a colour and [-] ends it.
            skillDescLabel.text = string.Format("[432f17]{0}[-]", heroSkill.DescriptionText);

            if (heroSkill.IsLocked) {
                // The localised unlock text must hold a {0} placeholder, which receives the unlock
                // level derived from the skill's index.
                skillDescLabel.text += "[c17439]" +
                    string.Format( "\n" + LocalizationTool.GetText("skill_unlock_in_level_"), Constant.TranslateSkillIndexToUnlockedLevel(heroSkill.Index)) +
                        "[-]";
            }

            if (backgroundSprite != null) {
                // Row height is the description height plus 8, with a floor of 66. A 40-high label
                // gives 48, which is raised to 66; a 100-high label gives 108.
                int w = skillDescLabel.height + 8;
                if (w < 66)
                    w = 66;
                backgroundSprite.height = w;
                unlockedSprite1.height = w;
                lockedSprite1.height = w;
                unlockedSprite2.height = w;
                lockedSprite2.height = w;
            }
        }

        if (!heroSkill.IsLocked) {
            SwitchToUnlock();
        }
        else {
            SwitchToLock();
        }

    }

    /// <summary>
    /// Sizes the row from the name label alone, as height plus 12 with no minimum. It needs
    /// backgroundSprite and all four state sprites assigned.
    /// </summary>
    public void RefreshBG() {
        int w = skillNameLabel.height + 12;
        backgroundSprite.height = w;
        unlockedSprite1.height = w;
        lockedSprite1.height = w;
        unlockedSprite2.height = w;
        lockedSprite2.height = w;
    }

    public Color expandedLockedSpriteColor;
    public Color shrinkedLockedSpriteColor;
    public Color expandedUnlockedSpriteColor;
    public Color shrinkedUnlockedSpriteColor;

    public Color expandedUnlockedSkillNameColor;
    public Color shrinkedUnlockedSkillNameColor;

    public Color expandedLockedSkillNameColor;
    public Color shrinkedLockedSkillNameColor;

    /// <summary>
    /// Also callable from the inspector context menu. The name colour it picks depends on
    /// enableDescription.
    /// </summary>
    [ContextMenu("SwitchToLock")]
    void SwitchToLock() {

        unlockedSprite1.gameObject.SetActive(false);
        unlockedSprite2.gameObject.SetActive(false);
        lockedSprite1.gameObject.SetActive(true);
        lockedSprite2.gameObject.SetActive(true);

        if (enableDescription) {
            skillNameLabel.color = expandedLockedSkillNameColor;
        }
        else {
            skillNameLabel.color = shrinkedLockedSkillNameColor;
        }
    }

    [ContextMenu("SwitchToUnlock")]
    void SwitchToUnlock() {
        unlockedSprite2.gameObject.SetActive(true);
        unlockedSprite1.gameObject.SetActive(true);
        lockedSprite1.gameObject.SetActive(false);
        lockedSprite2.gameObject.SetActive(false);

        if (enableDescription) {
            skillNameLabel.color = expandedUnlockedSkillNameColor;
        }
        else {
            skillNameLabel.color = shrinkedUnlockedSkillNameColor;
        }
    }

    [ContextMenu("SwitchToExpand")]
    void SwitchToExpand() {
        skillDescLabel.gameObject.SetActive(true);
        skillDescLabel.color = Color.white;
        backgroundSprite.gameObject.SetActive(true);

        lockedSprite1.color = expandedLockedSpriteColor;
        lockedSprite2.color = expandedLockedSpriteColor;
        unlockedSprite1.color = expandedUnlockedSpriteColor;
        unlockedSprite2.color = expandedUnlockedSpriteColor;
    }

    [ContextMenu("SwitchToShrink")]
    void SwitchToShrink() {
        skillDescLabel.gameObject.SetActive(false);
        backgroundSprite.gameObject.SetActive(false);

        lockedSprite1.color = shrinkedLockedSpriteColor;
        lockedSprite2.color = shrinkedLockedSpriteColor;
        unlockedSprite1.color = shrinkedUnlockedSpriteColor;
        unlockedSprite2.color = shrinkedUnlockedSpriteColor;
    }


    /// <summary>
    /// The hero argument is ignored; any level change triggers a full redraw.
    /// </summary>
    void HeroELevelChanged(Hero hero) {
        Refresh();
    }
}
