/// <summary>
/// Numbered kinds of resource; no member takes the value 8.
/// </summary>
public enum ResourceType
{
	RESOURCE_PASSIVE = 1,
	Equipment = 2,
	RESOURCE_ACT = 3,
	RESOURCE_RICH = 4,
	CityOccupy = 5,
	ConsumableCrystal = 6,
	ExclusiveResource = 7,
	Prop_ResourceProp = 9,
}
