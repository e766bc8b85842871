using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The + / - control that exchanges inputs for outputs: a step of + takes rate x AdjustNumber of each input and gives
/// as many outputs, a step of - gives them back. A step is cut short to what the limits allow; when nothing is
/// allowed, the owner is told which unit stopped it (Event_Alert) and nothing happens. The owner does the exchange
/// itself on Event_Transformed (the signed amount). Holding a button repeats its step; the x button raises the
/// step tenfold, up to maxAdjustNumber, then back to 1.
/// </summary>
public class AdjustNumberControl : MonoBehaviour
{
	public UILabel adjustNumberLabel;
	public int maxAdjustNumber = 100;
	public float repeatDelay = 0.5f;
	public float repeatInterval = 0.1f;

	public List<AdjustUnit> inputList = new List<AdjustUnit>();
	public List<AdjustUnit> outputList = new List<AdjustUnit>();

	public Action<int> Event_Transformed;
	public Action<AlertMsg, object> Event_Alert;

	int mAdjustNumber = 1;
	int mPressDirection;
	float mPressTimer;
	bool mSwallowClick;

	public int AdjustNumber
	{
		get { return mAdjustNumber; }
		set
		{
			mAdjustNumber = Mathf.Max(value, 1);
			if (adjustNumberLabel != null)
			{
				adjustNumberLabel.text = "x" + mAdjustNumber;
			}
		}
	}

	public void IncreaseOnClick()
	{
		Click(1);
	}

	public void DecreaseOnClick()
	{
		Click(-1);
	}

	public void IncreaseOnPress(bool isPressed)
	{
		Press(isPressed, 1);
	}

	public void DecreaseOnPress(bool isPressed)
	{
		Press(isPressed, -1);
	}

	public void AdjustNumberOnClick()
	{
		if (AdjustNumber * 10 > maxAdjustNumber)
		{
			AdjustNumber = 1;
			Alert(AlertMsg.AdjustNumberResumed, AdjustNumber);
		}
		else
		{
			AdjustNumber = AdjustNumber * 10;
			Alert(AlertMsg.AdjustNumberUpgraded, AdjustNumber);
		}
	}

	/// <summary>
	/// Ends the held button's repeating, and the click its release would make.
	/// </summary>
	public void StopButtonResponse()
	{
		if (mPressDirection != 0)
		{
			mPressDirection = 0;
			mSwallowClick = true;
		}
	}

	void Click(int direction)
	{
		if (mSwallowClick)
		{
			mSwallowClick = false;
			return;
		}
		DoTransform(direction);
	}

	void Press(bool isPressed, int direction)
	{
		if (isPressed)
		{
			mPressDirection = direction;
			mPressTimer = repeatDelay;
			mSwallowClick = false;
		}
		else
		{
			mPressDirection = 0;
		}
	}

	void Update()
	{
		if (mPressDirection == 0)
		{
			return;
		}
		mPressTimer -= RealTime.deltaTime;
		if (mPressTimer <= 0f)
		{
			mPressTimer = repeatInterval;
			mSwallowClick = true;
			if (!DoTransform(mPressDirection))
			{
				mPressDirection = 0;
			}
		}
	}

	bool DoTransform(int direction)
	{
		int amount = AdjustNumber;
		AlertMsg stopMsg = AlertMsg.None;
		object stopObject = null;

		foreach (AdjustUnit unit in inputList)
		{
			int allowed = direction > 0 ? AllowedBelow(unit) : AllowedAbove(unit);
			if (allowed < amount)
			{
				amount = allowed;
				stopMsg = direction > 0 ? AlertMsg.InputReachLowerLimitAndDoNothing : AlertMsg.InputReachUpperLimitAndDoNothing;
				stopObject = unit.unitObject;
			}
		}

		foreach (AdjustUnit unit in outputList)
		{
			int allowed = direction > 0 ? AllowedAbove(unit) : AllowedBelow(unit);
			if (allowed < amount)
			{
				amount = allowed;
				stopMsg = direction > 0 ? AlertMsg.OutputReachUpperLimitAndDoNothing : AlertMsg.OutputReachLowerLimitAndDoNothing;
				stopObject = unit.unitObject;
			}
		}

		if (amount <= 0)
		{
			Alert(stopMsg, stopObject);
			return false;
		}

		if (Event_Transformed != null)
		{
			Event_Transformed(direction * amount);
		}
		return true;
	}

	// How many steps the unit can go down before its lower limit.
	static int AllowedBelow(AdjustUnit unit)
	{
		if (unit.getLowerLimit == null || unit.rate <= 0)
		{
			return int.MaxValue;
		}
		return (CurrentAmount(unit) - unit.getLowerLimit(unit.unitObject)) / unit.rate;
	}

	// How many steps the unit can go up before its upper limit.
	static int AllowedAbove(AdjustUnit unit)
	{
		if (unit.getUpperLimit == null || unit.rate <= 0)
		{
			return int.MaxValue;
		}
		return (unit.getUpperLimit(unit.unitObject) - CurrentAmount(unit)) / unit.rate;
	}

	static int CurrentAmount(AdjustUnit unit)
	{
		return unit.getCurrentAmount != null ? unit.getCurrentAmount(unit.unitObject) : 0;
	}

	void Alert(AlertMsg msg, object obj)
	{
		if (Event_Alert != null)
		{
			Event_Alert(msg, obj);
		}
	}
}
