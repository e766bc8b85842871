/*
 * Models one game hero. It keeps an encrypted level and evolution level, and from those it
 * rebuilds costs, skills, names and combat stats out of DataManager tables. Upgrade, evolve and
 * train requests go through NetworkManager, and the matching Handle/Callback methods write the
 * server's reply back into the hero, resources and soul count. Property setters raise events in a
 * fixed order, and Init hooks the stat recalculation onto two of them. Static tables map training
 * limits to levels and sprite names to hero data. A small rollback helper at the end re-dispatches
 * a hero to the storage it was taken from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;
using GOLib.Tool;
using SLGSanGuo.DataClass;

using SLGSanGuo.Citys;

/// <summary>
/// Train sends these names to the server as text, and HeroTrainCallback matches "force", "leader"
/// and "wisdom" in the reply; leadership is an alias with the same value as leader.
/// </summary>
public enum PropertyType
{
    invalid,//无效的属性值
    force,
    wisdom,
    leader,
    leadership = leader
}

public class Hero : Population
{
    /// <summary>
    /// Created lazily on first access and then shared. It uses HeroId.Unknow at level 1 with isTemp
    /// true, so its ELevel starts at 0.
    /// </summary>
    private static Hero unknownHero;
    public static Hero UnknownHero
    {
        get
        {
            if (unknownHero == null)
            {
                //从配置表里读取数据
                unknownHero = new Hero(HeroId.Unknow,1,true);
            }

            return unknownHero;
        }
    }

    /// <summary>
    /// Invoked only after a null check, because these start empty and outside code subscribes to
    /// them.
    /// </summary>
    public System.Action<Hero> Event_Gain;              //武将被获得
    public System.Action<Hero> Event_Lose;               //武将丢失
    public System.Action<Hero> Event_LevelChanged;       //武将等级改变
    public System.Action<Hero> Event_ELevelChanged;      //武将进化等级发生改变
    public System.Action<Hero> Event_StateChanged;       //武将状态改变
    public System.Action<Hero> Event_HasNotifyChanged;   //武将“是否通知”标志位改变
    /// <summary>
    /// Starts as a no-op lambda so the Final* setters can invoke it without a null check; Init adds
    /// RenewHeroAttackAndDefenceAndHP to it.
    /// </summary>
    public System.Action<Hero> Event_FinalPropertyChanged = (Hero h) => { };    //武将最终属性
    public System.Action<bool> Event_FinalPropertyUpgraded = (bool a) => { };    //武将最终属性提升
    /// <summary>
    /// Static and no-op by default; UpdateHeroTrainData invokes it without checking for null.
    /// </summary>
    public static System.Action Event_CurrentHeroTrainData_Changed = () => { }; //会影响currentHeroTrainData的事件

    /// <summary>
    /// Replaced by UpdateHeroTrainData using the target building's level.
    /// </summary>
    public static HeroTrainData currentHeroTrainData; //当前武将资质培养配置数据，会随着君主殿ui的改变而改变
    /// <summary>
    /// Keyed by level and filled by InitHeroTrainDatas from the DataManager train table.
    /// </summary>
    public static Dictionary<int, HeroTrainData> levelToHeroTrainDataDict; //记录关卡到资质培养配置数据的映射
    /// <summary>
    /// Reverse of levelToHeroTrainDataDict (limit to level), read by
    /// GetHeroTrainDataForAdditiveProperty after TranslatePropertyToLimit.
    /// </summary>
    public static Dictionary<int, int> maxPropertyToLevelDict = new Dictionary<int, int>();//记录最大资质到关卡的映射，用来帮助通过资质获得当前培养数据
    /// <summary>
    /// Static, so the counts are shared by every hero; the Gained setter adds to them on gain and
    /// subtracts on loss.
    /// </summary>
    public static Dictionary<int, int> qualityNumberDict = new Dictionary<int, int>();   //记录该等级下武将的数量
    /// <summary>
    /// Filled by InitHeroSpriteNameToHeroDataDict and read by the three LoadHeroImage methods to
    /// find layout offsets.
    /// </summary>
    public static Dictionary<string, HeroData> heroSpriteNameToHeroDataDict = new Dictionary<string, HeroData>();//记录武将英雄的SpriteName与HeroData的map
    private HeroId id;
    private HeroSoul heroSoul;
    private HeroData heroData;

    public HeroId Id
    {
        get { return id; }
        set { id = value; }
    }

    /// <summary>
    /// Held only in SecurityTool's encrypted form; every read decrypts and every write encrypts.
    /// </summary>
    private int level = SecurityTool.EncryptInt(0);
   
    public int Level
    {
        get { return SecurityTool.DecryptInt(level); }
        // Reloads heroData by Id on every set, so Id must be assigned first. Upgrade cost is the
        // table count times quality: a count of 100 at quality 3 gives 300. If the hero id has no
        // data, the method only logs, and skills, cost and the event are left untouched.
        set 
        {
            level = SecurityTool.EncryptInt(value);
            heroData = DataManager.GetHeroData((int)Id);
            if (heroData != null)
            {
                // Level here is read back through the getter, so it is the value just stored;
                // levels outside 1..MAX_HERO_LEVEL keep the previous upgrade cost.
                if (Level > 0&&Level <= Constant.MAX_HERO_LEVEL)
                {
                    HeroUpgradeData upgradeData = DataManager.GetHeroUpgradeData(Level);
                    upgradeConsumeResourceId = (ResourceId)upgradeData.ConsumeResource;
                    upgradeConsumeResourceCount = upgradeData.ConsumeResourceCount*heroData.Quality;
                }

                CheckSkillLockState();

                if (Event_LevelChanged != null)
                {
                    Event_LevelChanged(this);
                }
            }
            else
            {
                Debug.Log("Invalide hero id:" + (int)Id);
            }
        }
    }

    /// <summary>
    /// -1 means not yet evolved or gained; Gain raises it to at least 0.
    /// </summary>
    private int eLevel = SecurityTool.EncryptInt(-1);

    public int ELevel
    {
        get { return SecurityTool.DecryptInt(eLevel); }
        // Order matters: the evolution data is reloaded before names and skills, because BaseForce
        // and the others read heroEvolutionData. CheckSkillChanged rebuilds the impacted id lists
        // from skills already unlocked. CheckSkillLockState then passes OnSkillUnLocked as the
        // callback, which can append to those lists.
        set
        { 
            eLevel = SecurityTool.EncryptInt(value);
            heroEvolutionData = DataManager.GetHeroEvolutionData(this);
            UpdateNameText();
            InitHeroSkills();
            CheckSkillChanged();
            CheckSkillLockState();

            if (Event_ELevelChanged != null)
            {
                Event_ELevelChanged(this);
            }
        }
    }

    private int hp;
    private int attack;
    private int defence;
    public HeroSoul HeroSoul
    {
        get { return heroSoul; }
        set { heroSoul = value; }
    }
    public HeroData HeroData
    {
        get { return heroData; }
    }
    public HeroEvolutionData HeroEvolutionData
    {
        get { return heroEvolutionData; }
    }

    private HeroEvolutionData heroEvolutionData;

    private HeroState state = HeroState.Free;
    public HeroState State
    {
        get { return state; }
        set
        {
            state = value;
            // Text comes from the localization key hero_state_ followed by the numeric state.
            stateText = LocalizationTool.GetText(string.Format("hero_state_{0}",(int)state));

            if (Event_StateChanged != null)
            {
                Event_StateChanged(this);
            }
        }
    }

    private bool gained = false;
    public bool Gained
    {
        get { return gained; }

        // Every assignment resets State to Free and raises Event_StateChanged, even when the value
        // does not change. heroData must be non-null because its Quality is read.
        set
        {
            bool lastGainedValue = gained;
            gained = value;
            State = HeroState.Free;

            if (!qualityNumberDict.ContainsKey(heroData.Quality))
            {
                qualityNumberDict.Add(heroData.Quality,0);
            }

            // Counts and events change only on a real transition; assigning the same value twice
            // neither counts twice nor raises Gain or Lose again.
            if (gained && !lastGainedValue)
            {
                //获得
                qualityNumberDict[heroData.Quality]++;
                // Golden quality heroes also notify the Player's hire event before this hero's own
                // Event_Gain.
                if (heroData.Quality == (int)HeroQualityMask.HeroGolden && Player.Instance.Event_HireFamousHero != null)
                {
                    Player.Instance.Event_HireFamousHero(this);
                }

                if (Event_Gain != null)
                {
                    Event_Gain(this);
                }
            }
            else if (!gained && lastGainedValue)
            {
                //失去
                if (qualityNumberDict[heroData.Quality] > 0)
                {
                    qualityNumberDict[heroData.Quality]--;
                }

                if (Event_Lose != null)
                {
                    Event_Lose(this);
                }
            }
        }
    }

    private bool hasNotifty = false;
    public bool HasNofity
    {
        get { return hasNotifty; }

        set
        {
            hasNotifty = value;
            if (Event_HasNotifyChanged != null)
            {
                Event_HasNotifyChanged(this);
            }
        }
    }

    private ResourceId upgradeConsumeResourceId;
    public ResourceId UpgradeConsumeResourceId
    {
        get { return upgradeConsumeResourceId; }
    }

    private int upgradeConsumeResourceCount;
    public int UpgradeConsumeResourceCount
    {
        get { return upgradeConsumeResourceCount; }
    }

    public int HP
    {
        get { return hp; }
        // Negative values are clamped to 0, so damage can subtract past zero safely.
        set 
        { 
            hp = value;
            if (hp < 0)
            {
                hp = 0;
            }
        }
    }

    /// <summary>
    /// Attack, Defence and the HP base value are recalculated only in
    /// RenewHeroAttackAndDefenceAndHP.
    /// </summary>
    public int Attack
    {
        get { return attack; }
    }

    public int Defence
    {
        get { return defence; }
    }

    private int nation;
    public int Nation
    {
        get { return nation; }
        set { nation = value; }
    }

    /// <summary>
    /// One HeroSkill per slot. InitHeroSkills reuses existing objects and only appends, so the list
    /// never shrinks.
    /// </summary>
    private List<HeroSkill> heroSkillList = new List<HeroSkill>();
    private List<HeroSkill> validHeroSkillList = new List<HeroSkill>();//技能Id不为0的为有效技能

    public List<HeroSkill> ValidHeroSkillList
    {
        get { return validHeroSkillList; }
    }

    /// <summary>
    /// Not de-duplicated: CheckSkillChanged clears and refills these lists, but OnSkillUnLocked
    /// appends with AddRange.
    /// </summary>
    public List<int> skillImpactedBuildingIdList = new List<int>();//受技能影响的建筑id列表
    public List<int> skillImpactedSoldierIdList = new List<int>();//受技能影响的兵种id列表

    private string nameText;
    public string NameSimpleText
    {
        get { return nameSimpleText; }
    }
    public string NameText
    {
        get { return nameText; }
    }
    private string nameTextE0;
    public string NameTextE0
    {
        get { return nameTextE0; }
    }
    private string nameTextE1;
    public string NameTextE1
    {
        get { return nameTextE1; }
    }
    private string nameTextE2;
    public string NameTextE2
    {
        get { return nameTextE2; }
    }
    private string nameSimpleText;

    private string spriteNameText;
    public string SpriteNameText
    {
        get { return spriteNameText; }
    }

    private string qualitySpriteNameText;
    public string QualitySpriteNameText
    {
        get { return qualitySpriteNameText; }
    }

    private string storyText;//英雄背景故事
    public string StoryText
    {
        get { return storyText; }
    }

    private string stateText;//当前状态文本表达
    public string StateText
    {
        get { return stateText; }
    }

    private int mFinalForce;
    public int FinalForce
    {
        get { return mFinalForce; }
        // Each Final* setter raises Event_FinalPropertyChanged, so assigning any of them
        // recalculates attack, defence and HP through the handler Init adds.
        set
        {
            mFinalForce = value;
            Event_FinalPropertyChanged(this);
        }
    }
    private int mFinalWisdom;
    public int FinalWisdom
    {
        get { return mFinalWisdom; }
        set
        {
            mFinalWisdom = value;
            Event_FinalPropertyChanged(this);
        }
    }
    private int mFinalLeadership;
    public int FinalLeadership
    {
        get { return mFinalLeadership; }
        set
        {
            mFinalLeadership = value;
            Event_FinalPropertyChanged(this);
        }
    }
    private int mBaseForce;
    public int BaseForce
    {
        // Rounded up after scaling once ELevel is above 0: a raw 80 with ratio 1.5 gives 120. At
        // ELevel 0 or -1 the raw table value is returned.
        get
        {
            return ELevel > 0 ? Mathf.CeilToInt(heroEvolutionData.Ratio * mBaseForce) : mBaseForce;
        }
    }
    private int mBaseWisdom;
    public int BaseWisdom
    {
        get
        {
            return ELevel > 0 ? Mathf.CeilToInt(heroEvolutionData.Ratio * mBaseWisdom) : mBaseWisdom;
        }
    }
    private int mBaseLeadership;
    public int BaseLeadership
    {
        get
        {
            return ELevel > 0 ? Mathf.CeilToInt(heroEvolutionData.Ratio * mBaseLeadership) : mBaseLeadership;
        }
    }

    /// <summary>
    /// The Changed* values are the trained bonus over the current base; evolving raises the base,
    /// which is why HandleHeroEvolveFinish saves them first.
    /// </summary>
    public int ChangedForce
    {
        get { return FinalForce - BaseForce; }
    }
    public int ChangedLeadership
    {
        get { return FinalLeadership - BaseLeadership; }
    }
    public int ChangedWisdom
    {
        get { return FinalWisdom - BaseWisdom; }
    }

    private IHeroStorage iHeroStorage;

    public IHeroStorage IHeroStorage
    {
        get { return iHeroStorage; }
        set { iHeroStorage = value; }
    }

    public bool IsLevelMax
    {
        // Compares against DataManager.GetHeroMaxLevel(), not the Constant.MAX_HERO_LEVEL used by
        // the Level setter.
        get { return Level >= DataManager.GetHeroMaxLevel(); }
    }

    public bool IsELevelMax
    {
        get { return ELevel >= Constant.MAX_EVOLVE_LEVEL; }
    }

	public HeroChoosingIntermediate heroChoosingIntermediate;

    public string Owner { get; set; }
    public Hero(HeroId _id,int _level,bool isTemp)
    {
        Init(_id,_level, isTemp);
    }

    /// <summary>
    /// Id is set first because the Level setter loads heroData by Id; heroData must exist or the
    /// later heroData.Image read throws.
    /// </summary>
    public void Init(HeroId _id,int _level,bool isTemp)
    {
        Id = _id;
        Level = _level;
       
        UpdateNameText();
        
        spriteNameText = heroData.Image;

        storyText = LocalizationTool.GetText(string.Format("hero_story_{0}", (int)id));

        qualitySpriteNameText = string.Format("hero_quality_{0}", heroData.Quality);

        //以下这些属性初始时都会保持一致
        Nation = heroData.Nation;
        // Stats are written to the backing fields directly, so no property-changed event fires
        // before the handlers are attached below.
        mBaseForce = HeroData.Force;
        mBaseWisdom = HeroData.Wisdom;
        mBaseLeadership = HeroData.Leadership;
        mFinalForce = mBaseForce;
        mFinalWisdom = mBaseWisdom;
        mFinalLeadership = mBaseLeadership;

        // Runs the Level setter a second time with the same value, repeating its cost lookup, lock
        // check and event.
        Level = _level;

        // Temporary heroes start at evolution level 0, the others at -1 until gained; the ELevel
        // setter already builds the skill list once.
        if(isTemp)
        {
            ELevel = 0;
        }
        else
        {
            ELevel = -1;
        }
        InitHeroSkills();

        heroSoul = new HeroSoul(this,0);
        
        // Attached only after all initial assignments, so the earlier Level events do not trigger
        // a recalculation; each call to Init adds these handlers again.
        Event_FinalPropertyChanged += RenewHeroAttackAndDefenceAndHP;
        Event_LevelChanged += RenewHeroAttackAndDefenceAndHP;
        RenewHeroAttackAndDefenceAndHP();

        
    }

    /// <summary>
    /// ELevel -1 uses the level-0 skill list. Extra slots beyond the new list's count keep their
    /// previous ids. With a list of [101, 0, 205] the hero has three slots and two valid skills.
    /// </summary>
    private void InitHeroSkills()
    {
        int levelToUse = ELevel < 0 ? 0 : ELevel;

        List<int> skillIdList = heroData.SkillList[levelToUse];

        for (int i = 0; i < skillIdList.Count; i++)
        {
            if (i >= heroSkillList.Count)
            {
                HeroSkill heroSkill = new HeroSkill(this, i, skillIdList[i]);
                heroSkillList.Add(heroSkill);
            }
            else
            {
                HeroSkill heroSkill = heroSkillList[i];
                heroSkill.ChangeSkillId(skillIdList[i]);
            }
        }

        validHeroSkillList.Clear();
        for (int i = 0; i < heroSkillList.Count; i++)
        {
            // Skill id 0 marks an empty slot, which is left out of validHeroSkillList but keeps
            // its place in heroSkillList.
            if (heroSkillList[i].skillId == 0)
            {
                continue;
            }
            validHeroSkillList.Add(heroSkillList[i]);
        }
    }

    /// <summary>
    /// Callback for HeroSkill.CheckLockingForLevel; adds the newly unlocked skill's building and
    /// soldier restrictions to the impacted id lists.
    /// </summary>
    private void OnSkillUnLocked(SkillData data)
    {
        if(data.BuildingRestrictionArray.Length>0)
        {
            skillImpactedBuildingIdList.AddRange(data.BuildingRestrictionArray);
        }
       
        if (data.SoldierRestrictionArray.Length > 0)
        {
            skillImpactedSoldierIdList.AddRange(data.SoldierRestrictionArray);
        }
    }

    /// <summary>
    /// Rebuilds both impacted lists from scratch, using only skills not currently locked.
    /// </summary>
    private void CheckSkillChanged()
    {
            skillImpactedBuildingIdList.Clear();
            skillImpactedSoldierIdList.Clear();
            for (int i = 0; i < heroSkillList.Count; i++)
            {
                if (!heroSkillList[i].IsLocked)
                {
                    if (heroSkillList[i].skillData.BuildingRestrictionArray.Length > 0)
                    {
                        skillImpactedBuildingIdList.AddRange(heroSkillList[i].skillData.BuildingRestrictionArray);
                    }
                    if (heroSkillList[i].skillData.SoldierRestrictionArray.Length > 0)
                    {
                        skillImpactedSoldierIdList.AddRange(heroSkillList[i].skillData.SoldierRestrictionArray);
                    }
                }
            }
    }

    /// <summary>
    /// Uses the current decrypted Level for every skill slot.
    /// </summary>
    private void CheckSkillLockState()
    {
        for (int i = 0; i < heroSkillList.Count; i++)
        {
            heroSkillList[i].CheckLockingForLevel(Level, OnSkillUnLocked);
        }
    }

    /// <summary>
    /// Does nothing if the hero is already gained. needNotify true leaves HasNofity false. Gained
    /// is set last so Gain listeners see the new level and evolution level.
    /// </summary>
    public void Gain(int _level,bool needNotify = false)
    {
        if (!Gained)
        {
            HasNofity = !needNotify;
            Level = _level;
            if (ELevel < 0)//如果没有进化，就将英雄进化等级设为0
            {
                ELevel = 0;
            }

            Gained = true;
        }
    }

    /// <summary>
    /// The return value is only the local check; the level changes later, when
    /// HandleHeroUpgradeFinish receives the server's reply.
    /// </summary>
    public bool Upgrade()
    {
        bool canUpgrade = CanUpgrade();
        if (canUpgrade)
        {
            NetworkManager.HeroUpgrade(Id, HandleHeroUpgradeFinish);
        }
        return canUpgrade;
    }

    public bool Evolve(System.Action callback = null)
    {
        bool canEvolve = CanEvolve();
        if (canEvolve)
        {
            // The callback runs after the reply is handled whatever its code, not only on success.
            NetworkManager.HeroEvolve(id,(data)=> {
                HandleHeroEvolveFinish(data);
                //成功后回调
                if (callback != null)
                {
                    callback();
                }
            }
            );

        }
        return canEvolve;
    }

    public bool CanUpgrade()
    {
        if (Gained == false)
        {
            return false;
        }
        HeroUpgradeData upgradeData = DataManager.GetHeroUpgradeData(Level);
        // Uses the quality-scaled cost cached by the Level setter against the stock of the table's
        // resource: a cost of 300 with 250 in stock returns false.
        if (IsLevelMax || upgradeConsumeResourceCount > GameSystem.Resources[(ResourceId)upgradeData.ConsumeResource].ResourceCount)
        {
            return false;
        }

        return true;
    }

    public bool CanEvolve()
    {
        // Needs gold at least the evolution money and soul count at least ConsumeCount; Gained is
        // not checked here.
        if (IsELevelMax || heroEvolutionData.Money > GameSystem.Resources[ResourceId.Gold].ResourceCount||
            heroSoul.Count<heroEvolutionData.ConsumeCount)
        {
            return false;
        }

        return true;
    }

    public bool CanGain()
    {
        // Gaining uses the same soul ConsumeCount as the current evolution data and is refused
        // once the hero is gained.
        if ( Gained || heroSoul == null || heroEvolutionData.ConsumeCount > heroSoul.Count)
        {
            return false;
        }

        return true;
    }

    public void Train(PropertyType whichProperty)
    {
        // Always requests a single training step for the named property.
        NetworkManager.HeroTrain(Id, whichProperty.ToString(), 1, HeroTrainCallback);
    }

    public void HandleHeroUpgradeFinish(JsonObject data)
    {

        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HandleHeroUpgradeFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            object outValue;
            // Resource counts in "res" are absolute values, so they replace the local counts
            // instead of being subtracted.
            if (data.TryGetValue("res", out outValue))
            {
                JsonArray resourceArray = data["res"] as JsonArray;
                foreach (JsonObject obj in resourceArray)
                {
                    ResourceId rid = (ResourceId)Convert.ToInt32(obj["rid"]);
                    GameSystem.SetResourceCount(rid, Convert.ToInt32(obj["num"]));
                }
            }

            // Going through the Level setter refreshes the next cost and skill locks and raises
            // Event_LevelChanged, which recalculates stats.
            Level = Convert.ToInt32(data["level"]);

			Activity.SetDataDirty(1007, true);

            // The tutorial advances only while it is on the upgrade step and the hero has reached
            // level 10.
            if (TutorialManager.CurrentIndex == TutorialManager.Index_UpgradeHero && Level >= 10)//根据策划的需求，武将等级达到10的时候，教程向下进行
            {
                TutorialManager.NextStep();
            }
            
        }
    }

    //进化
    public void HandleHeroEvolveFinish(JsonObject data)
    {

        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HandleHeroEvolveFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // Saved before ELevel changes, because the base values depend on the evolution ratio.
            // With base 80 and final 90 the bonus is 10; after a ratio of 1.5 the base is 120 and
            // final becomes 130.
            int tempChangedForce = ChangedForce;
            int tempChangedWisdom = ChangedWisdom;
            int tempChangedLeadership = ChangedLeadership;

            ELevel = Convert.ToInt32(data["star"]);
            // A star of 0 means the client and server disagree. Gain(1, true) acts only if the
            // hero is not yet gained, and ELevel is then forced back to 0.
            if (ELevel == 0)
            {
                //客户端服务器数据不一致
                Gain(1,true);
                ELevel = 0;
            }
            else
            {
                FinalForce = BaseForce + tempChangedForce;
                FinalWisdom = BaseWisdom + tempChangedWisdom;
                FinalLeadership = BaseLeadership + tempChangedLeadership;

                InitHeroSkills();
            }

            // Soul count and gold are taken as absolute values from the reply.
            heroSoul.Count = Convert.ToInt32(data["spiritNum"]);

            int result = Convert.ToInt32(data["goldNum"]);
            GameSystem.SetResourceCount(ResourceId.Gold, result);
        }
    }

    public void HeroTrainCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HeroTrainCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // rids and newNums are read as parallel arrays with the same index, and each count
            // replaces the stored one.
            JsonArray newNums = data["newNums"] as JsonArray;
            JsonArray rids = data["rids"] as JsonArray;
            for (int i = 0; i < rids.Count; i++)
            {
                GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(rids[i]), Convert.ToInt32(newNums[i]));
            }


            string studyParam = Convert.ToString(data["studyParam"]);
            // studyval is the new total bonus for the property, not an increment. The event
            // reports true only when it differs from the current Changed value; then Final = Base
            // + studyval fires the stat recalculation. Unknown property names are ignored.
            int studyValue = Convert.ToInt32(data["studyval"]);
            switch (studyParam)
            {
                case "force":
                    if(ChangedForce == studyValue)
                    {
                        Event_FinalPropertyUpgraded(false);
                    }
                    else
                    {
                        Event_FinalPropertyUpgraded(true);
                    }
                    FinalForce = BaseForce + studyValue;
                    break;
                case "leader":
                    if (ChangedLeadership == studyValue)
                    {
                        Event_FinalPropertyUpgraded(false);
                    }
                    else
                    {
                        Event_FinalPropertyUpgraded(true);
                    }
                    FinalLeadership = BaseLeadership + studyValue;
                    break;
                case "wisdom":
                    if (ChangedWisdom == studyValue)
                    {
                        Event_FinalPropertyUpgraded(false);
                    }
                    else
                    {
                        Event_FinalPropertyUpgraded(true);
                    }
                    FinalWisdom = BaseWisdom + studyValue;
                    break;
            }
        }
    }

    public static void UpdateHeroTrainData(Building targetBuilding)
    {
        // A null building leaves currentHeroTrainData unchanged and raises no event.
        if (targetBuilding != null)
        {
            
            currentHeroTrainData = DataManager.GetHeroTrainData(targetBuilding.Level);
            Event_CurrentHeroTrainData_Changed();
        }
    }

    private void RenewHeroAttackAndDefenceAndHP()
    {
        //此处前两个数相等
        float tempHP = (Level + 25) * (Level + 25) * (FinalForce / 125.0f) * (FinalForce / 125.0f) * 0.5f;
        // Depends only on Level and FinalForce. At level 5 with force 100: 30·30·0.8·0.8·0.5 =
        // 288, so attack 288, hp 720 and defence 115 after rounding.
        attack = Mathf.RoundToInt(tempHP);
        hp = Mathf.RoundToInt(tempHP * 2.5f);
        defence = Mathf.RoundToInt(tempHP * 0.4f);

    }

    /// <summary>
    /// 做一个重载，参数为了满足事件，实际不需要其中的参数
    /// </summary>
    /// <param name="a"></param>
    private void RenewHeroAttackAndDefenceAndHP(Hero a)
    {
        // Lets Event_FinalPropertyChanged and Event_LevelChanged call the recalculation; the hero
        // argument is ignored.
        RenewHeroAttackAndDefenceAndHP();
    }

    public static void InitHeroTrainDatas()
    {
        Debug.Log("Init Hero Train Datas");
        // Must run before GetHeroTrainDataForAdditiveProperty. Dictionary.Add throws if two rows
        // share a limit or if this runs twice without clearing maxPropertyToLevelDict.
        levelToHeroTrainDataDict = DataManager.GetHeroTrainDatas().dict;
       
        foreach (KeyValuePair<int,HeroTrainData> keyValuePair in levelToHeroTrainDataDict)
        {
            maxPropertyToLevelDict.Add(keyValuePair.Value.limit, keyValuePair.Value.Level);
        }
        Debug.Log("Finish init hero train data.");

    }

    //通过有加值的属性返回合适的资质(TrainValue)数据，这样就可以查询武将能否继续培养
    public static HeroTrainData GetHeroTrainDataForAdditiveProperty(int additivePropertyValue)
    {
        // A value of 37 becomes limit 38, then that limit's level, then the train data for that
        // level; KeyNotFoundException follows if the table has no row with that limit.
        int limit = TranslatePropertyToLimit(additivePropertyValue);
        return levelToHeroTrainDataDict[maxPropertyToLevelDict[limit]];
    }

    //将属性按照表中所记录的value转化为limit，用来查表
    private static int TranslatePropertyToLimit(int value)
    {
        // Negatives map to 2. Values 0–80 round up to the next even number (37 → 38, 80 → 80, 0 →
        // 0), and anything above 80 maps to 80.
        if (value < 0)
        {
            return 2;
        }
        if (value < 81)
        {
            return value + (value & 1);
        }

        return 80;
    }

    void UpdateNameText()
    {
        // Both branches read the same localization key, so nameText does not change with evolution
        // level.
        if (ELevel <= 0)
        {
            nameText = LocalizationTool.GetText(string.Format("hero_name_{0}", (int)id));
        }
        else
        {
            nameText = LocalizationTool.GetText(string.Format("hero_name_{0}", (int)id));
        }
        SetNameTexts();

    }
     void SetNameTexts()
    {
        // Uses TextManager rather than LocalizationTool. All three evolution names get the same
        // text, and the simple name is the part before the first '·', or the whole name if there
        // is none.
        nameTextE0 = TextManager.GetText(string.Format("hero_name_{0}", (int)id));
        nameTextE1 = nameTextE0;
        nameTextE2 = nameTextE0;
        nameSimpleText = nameTextE0.Split('·')[0];//只返回第一个词
    }

    //初始化heroSpriteNameToHeroDataDict
    public static void InitHeroSpriteNameToHeroDataDict()
    {
        HeroDatas heroDatas = DataManager.GetHeroDatas();

        // When several heroes share an image, the first one kept wins; calling this again adds
        // only images not yet present.
        foreach (KeyValuePair<int,HeroData> pair in heroDatas.dict)
        {
            if (!heroSpriteNameToHeroDataDict.ContainsKey(pair.Value.Image))
            {
                heroSpriteNameToHeroDataDict.Add(pair.Value.Image, pair.Value);
            }
           
        }
    }

    //加载英雄图片
    public static void LoadHeroImageScalable(string spriteName, UITexture texture, bool needOriginPixcel = false, float scale = 1)
    {
        // An empty sprite name loads nothing and leaves the texture unchanged.
        if (!string.IsNullOrEmpty(spriteName))
        {
            HeroData heroData;
            heroSpriteNameToHeroDataDict.TryGetValue(spriteName, out heroData);

            if (heroData != null)
            {
                ArtResManager.LoadHeroImage(spriteName, texture, needOriginPixcel, scale);
                Rect uvRectTemp = new Rect();
                // Table values are in thousandths: LOffsetX 100 and LScale 800 give a UV rect
                // starting at x 0.1, 0.8 wide and high. Unknown sprites get the full 0..1 rect.
                uvRectTemp.x = heroData.LOffsetX / 1000.0f;
                uvRectTemp.y = heroData.LOffsetY / 1000.0f;
                uvRectTemp.width = heroData.LScale / 1000.0f;
                uvRectTemp.height = heroData.LScale / 1000.0f;
                texture.uvRect = uvRectTemp;
            }
            else
            {
                ArtResManager.LoadHeroImage(spriteName, texture, needOriginPixcel, scale);
                Rect uvRectTemp = new Rect();
                uvRectTemp.x = 0;
                uvRectTemp.y = 0;
                uvRectTemp.width = 1;
                uvRectTemp.height = 1;
                texture.uvRect = uvRectTemp;
            }
        }
    }

    public static void LoadHeroImagePositioned(string spriteName, UITexture texture, bool needOriginPixcel = false, float scale = 1)
    {
        if (!string.IsNullOrEmpty(spriteName))
        {
            HeroData heroData;
            heroSpriteNameToHeroDataDict.TryGetValue(spriteName, out heroData);

            if (heroData != null)
            {
                ArtResManager.LoadHeroImage(spriteName, texture, needOriginPixcel, scale);
                // TOffsetX and TOffsetY are used as raw local position units; unknown sprites are
                // placed at the origin.
                texture.transform.localPosition = new Vector3(heroData.TOffsetX, heroData.TOffsetY, 0);
            }
            else
            {
                ArtResManager.LoadHeroImage(spriteName, texture, needOriginPixcel, scale);
                texture.transform.localPosition = Vector3.zero;
            }
        }
    }

    public static void LoadHeroImageForHeroSoul(string spriteName, UITexture texture, ref Material material, bool needOriginPixcel = false, float scale = 1)
    {
        // The caller's material is copied from the texture once and then reused through ref on
        // later calls. If the texture or its material is null, no image is loaded at all.
        if (material == null && texture != null && texture.material != null)
        {
            material = new Material(texture.material);
            material.CopyPropertiesFromMaterial(texture.material);
            material.shader = texture.shader;
        }

        if (!string.IsNullOrEmpty(spriteName)&&material!=null)
        {
            HeroData heroData;
            heroSpriteNameToHeroDataDict.TryGetValue(spriteName, out heroData);

            if (heroData != null)
            {
                ArtResManager.LoadHeroImage(spriteName, texture, needOriginPixcel, scale);
                
                // Fixed 1.1 scale with an offset of LOffset/1000 times LScale/3000: LOffsetX 300
                // and LScale 900 give 0.3 · 0.3 = 0.09. Unknown sprites load the image but keep
                // the texture's current material.
                Vector2 scaleToSet = new Vector2(1.1f, 1.1f);
                Vector2 offsetToSet = new Vector2(((float)heroData.LOffsetX / 1000f * (float)heroData.LScale / 3000f), ((float)heroData.LOffsetY / 1000f * (float)heroData.LScale / 3000f));

                material.SetTextureScale("_MainTex", scaleToSet);
                material.SetTextureOffset("_MainTex", offsetToSet);
                texture.material = material;
            }
            else
            {
                ArtResManager.LoadHeroImage(spriteName, texture, needOriginPixcel, scale);
            }
        }

    }

}

/// <summary>
/// Remembers a hero and the storage it came from, so the hero can be sent back by re-dispatching
/// that storage's current heroes plus this one.
/// </summary>
public class FamlyTeamHeroDispatchRollback
{
    public Hero hero;
    public IHeroStorage oldHeroStorage;

    List<Hero> mHeroList = new List<Hero>();

    public void Rollback()
    {
        // Acts only when both fields are set and the old storage still has a free slot. Only
        // building and invadeSoldier storages send a request. The fields are cleared afterwards in
        // every case.
        if(hero != null && oldHeroStorage != null && oldHeroStorage.MaxHeroCount > oldHeroStorage.Heros.Count)
        {
            mHeroList.Clear();
            mHeroList.AddRange(oldHeroStorage.Heros);
            mHeroList.Add(hero);
            switch(oldHeroStorage.HeroStorageType)
            {
                case HeroStorageType.building:
                    NetworkManager.DispatchHeroToBuilding(mHeroList, (BuildingId)oldHeroStorage.Id, DispatchToBuildingCallback);
                    break;
                case HeroStorageType.familyTeam:
                    break;
                case HeroStorageType.invadeSoldier:
                    NetworkManager.DispatchHeroToSoldier(mHeroList, (SoldierId)oldHeroStorage.Id, DispatchToSoldierCallback);
                    break; 
                case HeroStorageType.attackCityPreparedSoldier:
                    break;
            }
        }
        Clear();
    }

    public void Clear()
    {
        hero = null;
        oldHeroStorage = null;
        mHeroList.Clear();
    }

    /// <summary>
    /// Server replies are forwarded to the hero choosing UI, which handles the actual reassignment.
    /// </summary>
    static void DispatchToBuildingCallback(JsonObject data)
    {
        UISystem.Instance.heroChoosingUI.DispatchHeroToBuildingCallback(data);
    }

    static void DispatchToSoldierCallback(JsonObject data)
    {
        UISystem.Instance.heroChoosingUI.DispatchHeroToSoldierCallback(data);
    }
}
