/// <summary>
/// Three values, SyncCount, SyncProduceRate and Custom, numbered 0, 1 and 2.
/// </summary>
public enum ResourceNumberType
{
	SyncCount,
	SyncProduceRate,
	Custom,
}
