using System;

/// <summary>
/// One side of an AdjustNumberControl's exchange: a thing (unitObject), how much of it there is, its limits,
/// and how many of it one step takes or gives (rate).
/// </summary>
public class AdjustUnit
{
	public object unitObject;
	public Func<object, int> getCurrentAmount;
	public Func<object, int> getLowerLimit;
	public Func<object, int> getUpperLimit;
	public int rate = 1;
}
