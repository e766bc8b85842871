/// <summary>
/// Numbered 1 to 4, so default(TeamEventType), which is 0, names no member.
/// </summary>
public enum TeamEventType
{
	army = 1,
	civilian = 2,
	package = 3,
	robber = 4,
}
