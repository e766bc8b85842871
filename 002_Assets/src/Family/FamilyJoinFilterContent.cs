/*
 * Lets the player step through a fixed list of required city levels for a family join filter,
 * wrapping at either end, and shows the chosen level's localized text. FilterCase is the index
 * into that list. Init wires an adjust-number control to it and must run before the label is
 * meaningful.
 */
using UnityEngine;

public class FamilyJoinFilterContent : MonoBehaviour 
{
	public AdjustNumberControl adjustNumberContontrol;
	public UILabel requireCityLevelLabel;

	private int[] requireCityLevelArray = new int[] 
	{
		1,
		2,
		3,
		4,
		5,
		6,
		7,
		8,
		9,
		100,
	};

	private int mFilterCase;
	public int FilterCase
	{
		get
		{
			return mFilterCase;
		}

		set
		{
			mFilterCase = value;
			UpdateFilterCase();
		}
	}

	public int RequiredCityLevel
	{
		get
		{
			// An out-of-range index yields 0, which looks up the key require_city_level_0.
			if (FilterCase >= 0 && FilterCase < requireCityLevelArray.Length)
			{
				return requireCityLevelArray[FilterCase];
			}
			return 0;
		}

		set
		{
			bool isSearched = false;
			for (int i = 0; i < requireCityLevelArray.Length; i++)
			{
				if (requireCityLevelArray[i] == value)
				{
					FilterCase = i;
					isSearched = true;
					break;
				}
			}
			if (!isSearched)
			{
				FilterCase = 0;
			}
		}
	}

	public void Init()
	{
		InitAdjustNumberControl();
		UpdateFilterCase();
	}

	private void InitAdjustNumberControl()
	{
		AdjustUnit input = new AdjustUnit();
		input.getCurrentAmount = (a) =>
		{
			return FilterCase;
		};
		input.getLowerLimit = (a) =>
		{
			return -10;
		};
		AdjustUnit output = new AdjustUnit();
		output.getCurrentAmount = (a) =>
		{
			return 0;
		};
		output.getLowerLimit = (a) =>
		{
			return -10;
		};

		adjustNumberContontrol.inputList.Add(input);
		adjustNumberContontrol.outputList.Add(output);
		adjustNumberContontrol.Event_Transformed += OnTransform;
		adjustNumberContontrol.Event_Alert += OnAlert;
	}

	void OnTransform(int changedNumber)
	{
		FilterCase += changedNumber;
		// Wraps the index. With ten entries, 9 + 1 = 10 goes to 0 and 0 - 1 = -1 goes to 9. The
		// setter refreshes the label on both assignments.
		if (FilterCase > requireCityLevelArray.Length - 1)
		{
			FilterCase = 0;
		}
		else if (FilterCase < 0)
		{
			FilterCase = requireCityLevelArray.Length - 1;
		}
	}

	void OnAlert(AlertMsg msg, object msgObj)
	{

	}

	void UpdateFilterCase()
	{
		requireCityLevelLabel.text = LocalizationTool.GetText("require_city_level_" + RequiredCityLevel);
	}
}
