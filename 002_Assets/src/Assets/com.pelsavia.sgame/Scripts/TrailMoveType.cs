/// <summary>
/// Two trail movement modes; MoveOutIn is 0, MoveIn is 1.
/// </summary>
public enum TrailMoveType
{
	MoveOutIn,
	MoveIn,
}
