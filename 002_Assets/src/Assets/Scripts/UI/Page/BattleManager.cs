/*
 * Holds a battle report the server computed, in static state, and replays it as text, HP bars,
 * skill effects and events on UISystem.Instance.battleUI. Init drops the report and calls Reset,
 * which rewinds to before the first round and reloads soldier counts from the battle page.
 * NextRound enters a round, ShowRoundStartSkill and CurrentRoundStartFight open it, and Fighting,
 * called each frame, shows one record per FIGHT_INTERVAL until it returns true. SkipBattle instead
 * shows every remaining record at once. The round index, record index, fight count and timer are
 * shared by all these methods, and every shown record is appended to strBuilder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using GOLib.ExtendType;

/// <summary>
/// The battle is computed by the server; this holds its report and plays it on the battle page, round by round.
/// </summary>
public static class BattleManager
{
    /// <summary>
    /// seconds between two fight records of a round
    /// </summary>
    public const float FIGHT_INTERVAL = 0.6f;

    /// <summary>
    /// Indexed by digit value 0 to 9; CHINESE_UNITS is indexed by place, 0 for ones up to 3 for
    /// thousands, so NumToChineseNum uses them only below 10000.
    /// </summary>
    private static readonly string[] CHINESE_DIGITS = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
    private static readonly string[] CHINESE_UNITS = { "", "十", "百", "千" };

    /// <summary>
    /// Decides which side is "mine": it picks ASID or DSID as my army, colours my side green, and
    /// picks the side that skill effects and events go to.
    /// </summary>
    public static bool iAmAttacker = true;
    public static bool battleWin;
    /// <summary>
    /// 0: both sides have force; 1: my force is zero; -1: the enemy's force is zero
    /// </summary>
    public static int zeroFightForce;

    /// <summary>
    /// May be null; BattleRounds then gives an empty array and BattleOver answers true.
    /// </summary>
    public static BattleRound[] battleRounds;
    /// <summary>
    /// Skills launched before the battle, shown by PreSkillMsgShow; null entries are skipped.
    /// </summary>
    public static FightSkillData[] preFightSkillDatas;
    /// <summary>
    /// Init clears these two instances instead of replacing them, so any reference kept to them
    /// stays valid.
    /// </summary>
    public static BattleEvents preAttackBattleEvents = new BattleEvents();
    public static BattleEvents preDefenceBattleEvents = new BattleEvents();

    /// <summary>
    /// All battle message text so far; each appended entry after the first starts on a new line.
    /// </summary>
    public static StringBuilder strBuilder = new StringBuilder();

    /// <summary>
    /// -1 before the first round; NextRound makes it 0.
    /// </summary>
    private static int currentRoundIndex = -1;
    /// <summary>
    /// Index in the current round's fightDatas of the next record to show.
    /// </summary>
    private static int currentFightIndex;
    /// <summary>
    /// Fight records (not skills) shown in this round; round events are keyed by this count.
    /// </summary>
    private static int currentFightCount;
    /// <summary>
    /// Seconds left before Fighting shows the next record.
    /// </summary>
    private static float fightTimer;

    /// <summary>
    /// Current counts per soldier id; the totals below are starting sums set only by
    /// InitSoldierCounts, so an HP bar is current sum over starting total. Example: 100 and 50 at
    /// the start, 60 and 30 later, give 90 / 150 = 0.6.
    /// </summary>
    private static Dictionary<SoldierId, int> mySoldierCounts = new Dictionary<SoldierId, int>();
    private static Dictionary<SoldierId, int> enemySoldierCounts = new Dictionary<SoldierId, int>();
    private static int myTotalSoldierCount;
    private static int enemyTotalSoldierCount;

    public static BattleRound[] BattleRounds
    {
        // A new empty array when there is no report, so callers can loop without a null check.
        get { return battleRounds != null ? battleRounds : new BattleRound[0]; }
    }

    public static void Init()
    {
        battleRounds = null;
        preFightSkillDatas = null;
        preAttackBattleEvents.events.Clear();
        preDefenceBattleEvents.events.Clear();
        battleWin = false;
        zeroFightForce = 0;
        Reset(true);
    }

    /// <summary>
    /// Back to before the first round; the battle messages are cleared too when clearMessage.
    /// </summary>
    public static void Reset(bool clearMessage)
    {
        currentRoundIndex = -1;
        currentFightIndex = 0;
        currentFightCount = 0;
        fightTimer = 0;

        if (clearMessage)
        {
            // Empties the builder but keeps its capacity.
            strBuilder.Length = 0;
        }

        // Counts restart from the battle page's starting values, so a replay after Reset(false)
        // keeps the text while the HP bars start full again.
        InitSoldierCounts();
    }

    public static BattleRound CurrentRound()
    {
        // Null before NextRound (index -1) and after the index passes the last round.
        if (battleRounds == null || currentRoundIndex < 0 || currentRoundIndex >= battleRounds.Length)
        {
            return null;
        }
        return battleRounds[currentRoundIndex];
    }

    public static bool BattleOver()
    {
        // True once the current round is the last one, not after it is played: with 3 rounds it is
        // true at index 2; with no rounds it is true at once.
        return battleRounds == null || currentRoundIndex >= battleRounds.Length - 1;
    }

    public static int NextRound()
    {
        // Not bounded: a call after the last round leaves CurrentRound null, and Fighting then
        // answers true.
        currentRoundIndex++;
        currentFightIndex = 0;
        currentFightCount = 0;
        fightTimer = 0;

        // The skip button appears only on entering the first round.
        if (currentRoundIndex == 0 && UISystem.Instance.battleUI != null)
        {
            UISystem.Instance.battleUI.ShowSkipButton();
        }

        // The title uses currentRoundIndex + 1, so round 0 reads as round one.
        AppendRoundTitle();
        RefreshBattleMessage();
        return currentRoundIndex;
    }

    /// <summary>
    /// The armies of the current round: mine and the enemy's.
    /// </summary>
    public static void GetCurrentBattleArmyId(out SoldierId mySoldierId, out SoldierId enemySoldierId)
    {
        BattleRound round = CurrentRound();
        if (round == null)
        {
            mySoldierId = SoldierId.None;
            enemySoldierId = SoldierId.None;
            return;
        }

        mySoldierId = iAmAttacker ? round.ASID : round.DSID;
        enemySoldierId = iAmAttacker ? round.DSID : round.ASID;
    }

    /// <summary>
    /// The armies lost in the current round, attacker's and defender's (None when not lost).
    /// </summary>
    public static void ArmysStatusAfterBattle(out SoldierId atkSoldierId, out SoldierId defSoldierId)
    {
        BattleRound round = CurrentRound();
        if (round == null)
        {
            atkSoldierId = SoldierId.None;
            defSoldierId = SoldierId.None;
            return;
        }

        // Attacker and defender, not mine and enemy: unlike GetCurrentBattleArmyId, iAmAttacker
        // does not swap them.
        atkSoldierId = round.AEMT;
        defSoldierId = round.DEMT;
    }

    /// <summary>
    /// Shows the skills launched before the first fight of the round; true when one was launched.
    /// </summary>
    public static bool ShowRoundStartSkill(this BattleRound round)
    {
        bool skillLaunched = false;
        if (round.fightDatas != null)
        {
            // Takes only the leading run of skill records from currentFightIndex; for [skill,
            // skill, fight] it shows two and leaves the index at 2. Skills not taken here are
            // later shown by Fighting one per interval.
            while (currentFightIndex < round.fightDatas.Length && round.fightDatas[currentFightIndex].dataType == FightDataType.skill)
            {
                if (ShowFightData(round, round.fightDatas[currentFightIndex], true))
                {
                    // A failed launch still writes its message but does not make the result true.
                    skillLaunched = true;
                }
                currentFightIndex++;
            }
        }

        RefreshBattleMessage();
        return skillLaunched;
    }

    /// <summary>
    /// True when every record of the round has been shown.
    /// </summary>
    public static bool RoundFinished(this BattleRound round)
    {
        // Uses the shared record index, so it answers correctly only for the current round.
        return IsRoundFinished(round);
    }

    public static void CurrentRoundStartFight()
    {
        // With the timer at zero the first Fighting call shows a record at once.
        fightTimer = 0;

        BattleRound round = CurrentRound();
        if (round != null)
        {
            // currentFightCount is 0 here, so events keyed 0 are the ones that happen before any
            // fight.
            ShowRoundEvents(round, currentFightCount, true);
        }
    }

    /// <summary>
    /// Plays the current round's records one by one; true when the round is over.
    /// </summary>
    public static bool Fighting()
    {
        BattleRound round = CurrentRound();
        if (round == null)
        {
            return true;
        }

        // Counts down by frame time; at 60 frames a second about 36 frames pass between two
        // records.
        fightTimer -= Time.deltaTime;
        if (fightTimer > 0)
        {
            return false;
        }

        // Checked only when the timer runs out, so true comes one interval after the last record
        // and that record stays on screen for it.
        if (IsRoundFinished(round))
        {
            return true;
        }

        ShowFightData(round, round.fightDatas[currentFightIndex], true);
        currentFightIndex++;
        fightTimer = FIGHT_INTERVAL;

        RefreshBattleMessage();
        return false;
    }

    /// <summary>
    /// Shows the rest of the report at once; returns the number of rounds.
    /// </summary>
    public static int SkipBattle()
    {
        if (battleRounds == null || battleRounds.Length == 0)
        {
            return 0;
        }

        // An unstarted battle enters round 0 here without NextRound, so the skip button is not
        // shown and no refresh happens until the end.
        if (currentRoundIndex < 0)
        {
            currentRoundIndex = 0;
            currentFightIndex = 0;
            currentFightCount = 0;
            AppendRoundTitle();
        }

        while (true)
        {
            BattleRound round = CurrentRound();
            while (!IsRoundFinished(round))
            {
                // No effects and no round events are shown, but messages, soldier counts and HP
                // bars still update.
                ShowFightData(round, round.fightDatas[currentFightIndex], false);
                currentFightIndex++;
            }

            // Checked after the current round is played out, so the last round is shown too.
            if (BattleOver())
            {
                break;
            }

            currentRoundIndex++;
            currentFightIndex = 0;
            currentFightCount = 0;
            AppendRoundTitle();
        }

        RefreshBattleMessage();
        // The full round count, however many rounds had already been played.
        return battleRounds.Length;
    }

    /// <summary>
    /// Shows the messages of the skills launched before the battle and the events they caused; true when there was one.
    /// </summary>
    public static bool PreSkillMsgShow()
    {
        bool msgShown = false;
        if (preFightSkillDatas != null)
        {
            for (int i = 0; i < preFightSkillDatas.Length; i++)
            {
                if (preFightSkillDatas[i] != null)
                {
                    // Only the message; skills before the battle play no effects here.
                    AppendSkillMessage(preFightSkillDatas[i]);
                    msgShown = true;
                }
            }
        }

        // Events are shown even when no skill message was, but the message refresh below waits for
        // a message.
        ShowEvents(preAttackBattleEvents, true);
        ShowEvents(preDefenceBattleEvents, false);

        if (msgShown)
        {
            RefreshBattleMessage();
        }
        return msgShown;
    }

    /// <summary>
    /// Counter relation of two army types: 1 when mine counters the enemy's, -1 when countered, 0 otherwise.
    /// The three types counter each other in a ring: 1 over 2, 2 over 3, 3 over 1.
    /// </summary>
    public static int Ke(ArmyType myType, ArmyType enemyType)
    {
        int my = (int)myType;
        int enemy = (int)enemyType;
        // Any type outside 1 to 3, or the same type on both sides, is neutral.
        if (my < 1 || my > 3 || enemy < 1 || enemy > 3 || my == enemy)
        {
            return 0;
        }
        // my % 3 + 1 is the type my type beats: 1 to 2, 2 to 3, 3 to 1. Example: my 3, enemy 1
        // gives 1; my 2, enemy 1 gives -1.
        return enemy == my % 3 + 1 ? 1 : -1;
    }

    public static string NumToChineseNum(int num)
    {
        if (num < 0)
        {
            return "负" + NumToChineseNum(-num);
        }
        if (num < 10)
        {
            return CHINESE_DIGITS[num];
        }
        if (num >= 10000)
        {
            // The part above 10000 is converted on its own and followed by 万; a low part below
            // 1000 needs a 零 before it: 10050 gives 一万零五十.
            string high = NumToChineseNum(num / 10000) + "万";
            int low = num % 10000;
            if (low == 0)
            {
                return high;
            }
            return high + (low < 1000 ? CHINESE_DIGITS[0] : string.Empty) + NumToChineseNum(low);
        }

        StringBuilder builder = new StringBuilder();
        string digits = num.ToString();
        // Zeros are held back and written once before the next non-zero digit, and trailing zeros
        // are dropped: 1005 gives 一千零五, 1200 gives 一千二百.
        bool pendingZero = false;
        for (int i = 0; i < digits.Length; i++)
        {
            int digit = digits[i] - '0';
            int unit = digits.Length - 1 - i;
            if (digit == 0)
            {
                pendingZero = true;
                continue;
            }
            if (pendingZero)
            {
                builder.Append(CHINESE_DIGITS[0]);
                pendingZero = false;
            }
            // 10..19 are read without the leading one
            if (!(digit == 1 && unit == 1 && i == 0))
            {
                builder.Append(CHINESE_DIGITS[digit]);
            }
            builder.Append(CHINESE_UNITS[unit]);
        }
        return builder.ToString();
    }

    #region Playing the records
    private static bool IsRoundFinished(BattleRound round)
    {
        // A round without records counts as finished.
        return round.fightDatas == null || currentFightIndex >= round.fightDatas.Length;
    }

    /// <summary>
    /// Shows one record of a round; true when it is a launched skill.
    /// </summary>
    private static bool ShowFightData(BattleRound round, FightSkillData data, bool showVFX)
    {
        if (data == null)
        {
            // A null record shows nothing and is not counted as a fight, though callers still step
            // past it.
            return false;
        }

        if (data.dataType == FightDataType.skill)
        {
            // Skill records do not raise currentFightCount, so round events follow fight records
            // only.
            AppendSkillMessage(data);
            if (showVFX && data.launchSuccess)
            {
                ShowSkillVFX(data);
            }
            return data.launchSuccess;
        }

        // FightType tells which side of the record is a soldier; for HeroToHero no soldier count
        // changes.
        bool attackerIsSoldier = data.fightType == FightType.SoldierToSoldier || data.fightType == FightType.SoldierToHero;
        bool defenderIsSoldier = data.fightType == FightType.SoldierToSoldier || data.fightType == FightType.HeroToSoldier;

        string attackerName = GetUnitName(true, attackerIsSoldier, data.attackId);
        string defenderName = GetUnitName(false, defenderIsSoldier, data.defenceId);
        strBuilder.Append("\n");
        strBuilder.Append(string.Format(LocalizationTool.GetText("battle_fight_msg_"), attackerName, defenderName, data.aLossNum, data.dLossNum));

        if (attackerIsSoldier)
        {
            // The record's new count replaces the stored one rather than subtracting the loss.
            SetSoldierCount(true, (SoldierId)data.attackId, data.aNewNum);
        }
        if (defenderIsSoldier)
        {
            SetSoldierCount(false, (SoldierId)data.defenceId, data.dNewNum);
        }
        RefreshHpBars();

        // Raised before the events are shown, so events keyed n follow the n-th fight of the
        // round.
        currentFightCount++;
        ShowRoundEvents(round, currentFightCount, showVFX);
        return false;
    }

    private static void AppendRoundTitle()
    {
        // A separating new line only when text already exists.
        if (strBuilder.Length > 0)
        {
            strBuilder.Append("\n");
        }
        strBuilder.Append(string.Format(LocalizationTool.GetText("battle_round_msg_"), NumToChineseNum(currentRoundIndex + 1)));

        BattleRound round = CurrentRound();
        if (round != null)
        {
            strBuilder.Append(string.Format(" {0} VS {1}",
                GetUnitName(true, true, (int)round.ASID), GetUnitName(false, true, (int)round.DSID)));
        }
    }

    private static void AppendSkillMessage(FightSkillData data)
    {
        bool attackerSkill = data.isMySkill;
        // isMySkill is passed where the attacker flag is expected, so the hero's name is green
        // when isMySkill equals iAmAttacker.
        string heroName = ColorByParty(attackerSkill, LocalizationTool.GetText(string.Format("hero_name_{0}", data.launchHeroId)));
        string skillName = LocalizationTool.GetText(string.Format("skill_name_{0}", data.id));

        if (strBuilder.Length > 0)
        {
            strBuilder.Append("\n");
        }
        strBuilder.Append(string.Format(LocalizationTool.GetText(data.launchSuccess ? "battle_skill_msg_" : "battle_skill_fail_msg_"), heroName, skillName));
    }

    private static void ShowSkillVFX(FightSkillData data)
    {
        if (data.effects == null || UISystem.Instance.battleUI == null)
        {
            return;
        }

        // the skill of the side on the left (mine) hits the right
        bool hitRight = data.isMySkill == iAmAttacker;
        for (int i = 0; i < data.effects.Length; i++)
        {
            int vfxId = data.effects[i].eId;
            // Only ids that SkillVFX defines, from rock upwards and other than armyBack, are
            // played.
            if (Enum.IsDefined(typeof(SkillVFX), vfxId) && vfxId >= (int)SkillVFX.rock && vfxId != (int)SkillVFX.armyBack)
            {
                UISystem.Instance.battleUI.ShowSkillVFX((SkillVFX)vfxId, true, hitRight);
            }
        }
    }

    private static void ShowRoundEvents(BattleRound round, int eventIndex, bool show)
    {
        if (!show || UISystem.Instance.battleUI == null)
        {
            return;
        }

        Dictionary<SoldierId, List<int>> events;
        // The first argument of ShowBattleEvent is true for my side: the attacker's events are
        // mine when iAmAttacker.
        if (round.aEvents != null && round.aEvents.events.TryGetValue(eventIndex, out events))
        {
            UISystem.Instance.battleUI.ShowBattleEvent(iAmAttacker, events);
        }
        if (round.dEvents != null && round.dEvents.events.TryGetValue(eventIndex, out events))
        {
            UISystem.Instance.battleUI.ShowBattleEvent(!iAmAttacker, events);
        }
    }

    private static void ShowEvents(BattleEvents battleEvents, bool attackerEvents)
    {
        if (battleEvents == null || UISystem.Instance.battleUI == null)
        {
            return;
        }

        List<int> keys = new List<int>(battleEvents.events.Keys);
        // Sorted so events play in key order; Dictionary enumeration order is not relied on.
        keys.Sort();
        for (int i = 0; i < keys.Count; i++)
        {
            UISystem.Instance.battleUI.ShowBattleEvent(attackerEvents == iAmAttacker, battleEvents.events[keys[i]]);
        }
    }

    private static void RefreshBattleMessage()
    {
        if (UISystem.Instance.battleUI != null)
        {
            UISystem.Instance.battleUI.RefreshBattleMessage();
        }
    }
    #endregion

    #region Names and soldier counts
    /// <summary>
    /// Name of a soldier or hero of the attacker (attackerParty) or the defender, in the colour of its side.
    /// </summary>
    private static string GetUnitName(bool attackerParty, bool isSoldier, int id)
    {
        string name;
        if (isSoldier)
        {
            // Soldier names are looked up in the army of the side they belong to, mine or the
            // enemy's.
            name = GetSoldierName(attackerParty == iAmAttacker, (SoldierId)id);
        }
        else
        {
            name = LocalizationTool.GetText(string.Format("hero_name_{0}", id));
        }
        return ColorByParty(attackerParty, name);
    }

    private static string GetSoldierName(bool mySide, SoldierId id)
    {
        // Lookup order: the pre-battle page's starting army for that side, then
        // GameSystem.Soldiers, then the localization key; the first match wins.
        List<Soldier> soldiers = null;
        if (UISystem.Instance.preBattleUI != null)
        {
            soldiers = mySide ? UISystem.Instance.preBattleUI.CurrentOriginMyArmys : UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys;
        }

        if (soldiers != null)
        {
            for (int i = 0; i < soldiers.Count; i++)
            {
                if (soldiers[i] != null && soldiers[i].Id == id)
                {
                    return soldiers[i].SimpleNameText;
                }
            }
        }

        Soldier soldier;
        if (GameSystem.Soldiers != null && GameSystem.Soldiers.TryGetValue(id, out soldier))
        {
            return soldier.SimpleNameText;
        }
        return LocalizationTool.GetText(string.Format("army_simple_name_{0}_0", (int)id));
    }

    private static string ColorByParty(bool attackerParty, string text)
    {
        // NGUI colour markup, green for my side and red for the enemy's; [-] ends the colour.
        return string.Format(attackerParty == iAmAttacker ? "[00ff00]{0}[-]" : "[ff0000]{0}[-]", text);
    }

    private static void InitSoldierCounts()
    {
        mySoldierCounts.Clear();
        enemySoldierCounts.Clear();
        myTotalSoldierCount = 0;
        enemyTotalSoldierCount = 0;

        // With no UISystem instance or battle page all counts and totals stay zero, and
        // RefreshHpBars then draws nothing.
        BattleUI battleUI = UISystem.Instance != null ? UISystem.Instance.battleUI : null;
        if (battleUI == null)
        {
            return;
        }

        foreach (KeyValuePair<SoldierId, Pair<int, int>> pair in battleUI.soldierCountChange)
        {
            // d1 of each pair becomes both the current count and part of the starting total.
            mySoldierCounts[pair.Key] = pair.Value.d1;
            myTotalSoldierCount += pair.Value.d1;
        }
        foreach (KeyValuePair<SoldierId, Pair<int, int>> pair in battleUI.enemySoldierCountChange)
        {
            enemySoldierCounts[pair.Key] = pair.Value.d1;
            enemyTotalSoldierCount += pair.Value.d1;
        }
    }

    private static void SetSoldierCount(bool attackerParty, SoldierId id, int count)
    {
        // The attacker flag is turned into mine or enemy; the indexer also adds an id not seen
        // before.
        Dictionary<SoldierId, int> counts = attackerParty == iAmAttacker ? mySoldierCounts : enemySoldierCounts;
        counts[id] = count;
    }

    private static void RefreshHpBars()
    {
        if (UISystem.Instance.battleUI == null)
        {
            return;
        }

        // A zero starting total skips the bar, so there is no division by zero.
        if (myTotalSoldierCount > 0)
        {
            UISystem.Instance.battleUI.RefreshHpBar(true, SumCounts(mySoldierCounts) / (float)myTotalSoldierCount);
        }
        if (enemyTotalSoldierCount > 0)
        {
            UISystem.Instance.battleUI.RefreshHpBar(false, SumCounts(enemySoldierCounts) / (float)enemyTotalSoldierCount);
        }
    }

    private static int SumCounts(Dictionary<SoldierId, int> counts)
    {
        int sum = 0;
        foreach (int count in counts.Values)
        {
            sum += count;
        }
        return sum;
    }
    #endregion
}
