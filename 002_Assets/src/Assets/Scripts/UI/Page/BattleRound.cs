// One round of a battle report, as the server computed it: the two armies that met (ASID attacker, DSID defender),
// the army each side lost this round (AEMT, DEMT; None when none), the fights and skills in order, and the events.
public class BattleRound
{
    public SoldierId ASID;
    public SoldierId DSID;
    public SoldierId AEMT = SoldierId.None;
    public SoldierId DEMT = SoldierId.None;
    /// <summary>
    /// Only battle, skill and buff records land here, in server order; event records are merged
    /// into aEvents and dEvents instead.
    /// </summary>
    public FightSkillData[] fightDatas;
    public BattleEvents aEvents = new BattleEvents();
    public BattleEvents dEvents = new BattleEvents();
}
