/// <summary>
/// Static atlas names; StaticFontEnum below lists the font names.
/// </summary>
public enum StaticAtlasEnum
{
	Battle,
	Main,
	MainGray,
	Person,
	Resource,
	StableUse,
	VIP,
}

public enum StaticFontEnum
{
	FZL2JW,
	LTCHJ,
	LTHJ,
}
