/*
 * Shows one soldier slot before a battle. The soldier id picks the icon sprite, and EnableArmy
 * toggles a mask, the click collider and a localized label for an empty slot.
 */
using UnityEngine;

public class PreBattleArmyItem : MonoBehaviour
{
	public UISprite armyIcon;
	public UILabel numLabel;
	public UISprite armyMask;

	SoldierId soldierId;
	public SoldierId SoldierId
	{
		get
		{
			return soldierId;
		}
		set
		{
			// Setting the same id again does nothing. An id of zero or less is stored but leaves
			// the old icon showing.
			if(soldierId != value)
			{
				soldierId = value;
				if(soldierId > 0)
				{
					armyIcon.spriteName = GameSystem.Soldiers[soldierId].SpriteNameText;
				}
			}
		}
	}

	public string NumberText
	{
		get
		{
			return numLabel.text;
		}
		set
		{
			numLabel.text = value;
		}
	}

	public bool EnableArmy
	{
		set
		{
			armyMask.gameObject.SetActive(!value);
			GetComponent<BoxCollider2D>().enabled = value;
			if(!value)
				numLabel.text = LocalizationTool.GetText("no_soldier_no_hero");
			else
				numLabel.text = string.Empty;
		}
	}
}
