/// <summary>
/// Worker kinds; None is 0, the default of an unset value.
/// </summary>
public enum WorkerId
{
	None = 0,
	Civilian = 1,
}
