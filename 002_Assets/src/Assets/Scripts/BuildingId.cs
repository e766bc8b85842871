/// <summary>
/// Numeric ids of building kinds in blocks of hundreds, from 1001 to 1308, with gaps inside each
/// block, and None as 0; BuildingType beside it has a single value, Normal.
/// </summary>
public enum BuildingId
{
	None = 0,
	House = 1001,
	Field = 1002,
	Mill = 1003,
	WoodField = 1004,
	RockField = 1005,
	MedicalHouse = 1006,
	HuntField = 1007,
	IronField = 1008,
	TailorHouse = 1009,
	SteelHouse = 1010,
	BuildingId_1011 = 1011,
	StoreHouse = 1101,
	HeroTrainHouse = 1102,
	ArmyTrainHouse = 1103,
	Wall = 1104,
	ArmyAcademy = 1105,
	BuildingId_1201 = 1201,
	BuildingId_1202 = 1202,
	BuildingId_1205 = 1205,
	BuildingId_1206 = 1206,
	BuildingId_1207 = 1207,
	BuildingId_1208 = 1208,
	Tower = 1209,
	PostHouse = 1301,
	BuildingId_1304 = 1304,
	BuildingId_1305 = 1305,
	BuildingId_1307 = 1307,
	BuildingId_1308 = 1308,
}

public enum BuildingType
{
	Normal = 0,
}
