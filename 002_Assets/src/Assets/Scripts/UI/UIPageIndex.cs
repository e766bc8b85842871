/// <summary>
/// Page targets numbered from 1; Task.Jump casts TaskData.Jump to this type.
/// </summary>
public enum UIPageIndex
{
	Building = 1,
	Hero,
	Training,
	Workshop,
	Vassal,
	CityDetail,
	Family,
}
