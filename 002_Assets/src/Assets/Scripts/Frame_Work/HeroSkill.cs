/*
 * Represents one skill slot of a hero. The slot index maps to a hero level through
 * Constant.TranslateSkillIndexToUnlockedLevel. CheckLockingForLevel compares a hero level against
 * that level and fires the unlock callback and Event_Skill_Unlocked once. ChangeSkillId swaps the
 * skill data and text and re-arms that one-time unlock.
 */
using System;
using UnityEngine;
using SLGSanGuo.DataClass;

public class HeroSkill
{
    public Hero hero;

    public int skillId;
    public SkillData skillData;
    
    public bool IsLocked { get { return islocked; } }
    public System.Action Event_Skill_Unlocked;
    public System.Action Event_Skill_Id_Changed;
    bool islocked = true;
    bool isUnLockedCallbackExcuted = false;

    public Hero Hero { get { return hero; } }
    int unlockedLevel;
    int index;
    public int Index
    {
        get { return index; }
        set { index = value; unlockedLevel = Constant.TranslateSkillIndexToUnlockedLevel(Index); }
    }
    public int Unlockedlevel { get { return unlockedLevel; } }

    string nameText;
    public string NameText {get {return nameText;}}
    string descriptionText;
    public string DescriptionText {get {return descriptionText;}}

    public HeroSkill(Hero hero, int index, int skillId)
    {
        this.hero = hero;
        // Sets the field rather than Index, so Unlockedlevel reads 0 until the setter or
        // CheckLockingForLevel runs.
        this.index = index;
        this.skillId = skillId;
        skillData = DataManager.GetSkillData(skillId);
        RefreshText();
    }

    /// <summary>
    /// Unlocked when level is at least the unlock level, for example level 10 against 10. The lock
    /// state is recomputed on every call. The one-time flag is set only when a callback is given,
    /// so a call with null still leaves the unlock to fire later.
    /// </summary>
    public void CheckLockingForLevel(int level, System.Action<SkillData> UnLockedCallback)
    {
        unlockedLevel = Constant.TranslateSkillIndexToUnlockedLevel(Index);
        bool b = false;
        b = level >= unlockedLevel;
        islocked = !b;
        if (b && !isUnLockedCallbackExcuted && UnLockedCallback != null)
        {
            UnLockedCallback(skillData);
            isUnLockedCallbackExcuted = true;
            if (Event_Skill_Unlocked != null)
                Event_Skill_Unlocked();
        }
    }

    public void RefreshText()
    {
        nameText = LocalizationTool.GetText(string.Format("skill_name_{0}", skillId));
        descriptionText = LocalizationTool.GetText(string.Format("skill_description_{0}", skillId));
    }

    public void ChangeSkillId(int newId)
    {
        skillId = newId;
        skillData = DataManager.GetSkillData(newId);
        // Re-arms the unlock so the next qualifying CheckLockingForLevel reports the new skill.
        isUnLockedCallbackExcuted = false;

        RefreshText();

        if (Event_Skill_Id_Changed != null)
            Event_Skill_Id_Changed();
    }
}
