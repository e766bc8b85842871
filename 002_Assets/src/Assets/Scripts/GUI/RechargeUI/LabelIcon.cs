/// <summary>
/// The corner label of a recharge item.
/// </summary>
public enum LabelIcon
{
	/// <summary>
	/// None is the zero value, so a default LabelIcon shows no label.
	/// </summary>
	None,
	Double,
	LimitTime,
	FirstPay,
}
