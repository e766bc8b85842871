/// <summary>
/// Kinds of battle; the tutorial sets Tutorial and TutorialVSZhangJiaoAgain on the pre-battle page.
/// </summary>
public enum BattleType
{
	Tutorial,
	Invade,
	AttackRobber,
	AttackCity,
	PreAttackCity,
	PK,
	TutorialVSZhangJiaoAgain,
}
