/// <summary>
/// Two market kinds; Normal is 0, the default value.
/// </summary>
public enum MarketType
{
	Normal,
	Medal,
}
