/// <summary>
/// Activity ids; None is zero, and the others run from 1001 to 1011.
/// </summary>
public enum ActivityId
{
	None = 0,
	LoginReward = 1001,
	DailyTask = 1002,
	ExchangeCode = 1003,
	ChiBaoZi = 1004,
	CityLevelUp = 1005,
	GrowFund = 1006,
	HeroLevelUp = 1007,
	OnlineReward = 1008,
	YBReward = 1009,
	MonthCardGroupPurchase = 1010,
	MonthCheckIn = 1011,
}
