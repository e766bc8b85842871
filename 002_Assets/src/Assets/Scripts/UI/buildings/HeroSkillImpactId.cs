/// <summary>
/// Hero skill effects on buildings and training, numbered 1 (HouseResidentPlus) to 8.
/// </summary>
public enum HeroSkillImpactId
{
	HouseResidentPlus = 1,
	MedicalHouseReducePerSoldierConsumption,
	TowerHpRecoverRatePlus,
	WallHpRecoverRatePlus,
	StoreHouseReduceConsumptionSpeed,
	PostHouseReduceTimeConsumption,
	SoldierTrainingCostRatio,
	HeroTrainingCostRatio,
}
