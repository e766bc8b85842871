/// <summary>
/// What an AdjustNumberControl reports to its owner.
/// </summary>
public enum AlertMsg
{
	None,
	NoAlert = None,
	AdjustNumberUpgraded,
	AdjustNumberResumed,
	InputReachLowerLimitAndDoNothing,
	InputReachUpperLimitAndDoNothing,
	OutputReachLowerLimitAndDoNothing,
	OutputReachUpperLimitAndDoNothing,
}
