/// <summary>
/// Hero ids; NULL is another name for NONE, both 0.
/// </summary>
public enum HeroId
{
	NONE = 0,
	NULL = NONE,
	Unknow = 1000,
	DaFaNiZhang = 1001,
}
