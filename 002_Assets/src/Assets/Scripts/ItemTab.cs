/// <summary>
/// Item page tabs: two produce tabs, then four stock tabs.
/// </summary>
public enum ItemTab
{
	Produce_Equipment,
	Produce_Book,
	Stock_Equipment,
	Stock_Others,
	Stock_HeroSoul,
	Stock_Prop,
}
