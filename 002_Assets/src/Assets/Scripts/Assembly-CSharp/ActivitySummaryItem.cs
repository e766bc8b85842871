/*
 * One clickable entry per activity. Setting ActivityId picks the icon "activity_icon_<number>" and
 * the localized name "activity_name_<number>" from the enum's value, e.g. LoginReward uses
 * activity_icon_1001. Select and ShowDot only toggle their objects.
 */
using UnityEngine;

/// <summary>
/// One entry of the activity page's list of activities.
/// </summary>
public class ActivitySummaryItem : MonoBehaviour
{
	public UISprite iconSprite;
	public UILabel nameLabel;
	public GameObject selectedObject;
	public GameObject dot;
	public UISprite[] dynamicSprites;

	public event System.Action<ActivitySummaryItem> Event_OnClick;

	private ActivityId activityId;

	public UISprite[] DynamicSprites
	{
		get
		{
			return this.dynamicSprites;
		}
	}

	public ActivityId ActivityId
	{
		get
		{
			return this.activityId;
		}
		set
		{
			this.activityId = value;
			this.iconSprite.spriteName = "activity_icon_" + (int)value;
			this.nameLabel.text = LocalizationTool.GetText("activity_name_" + (int)value);
		}
	}

	public void Select(bool select)
	{
		this.selectedObject.SetActive(select);
	}

	public void ShowDot(bool show)
	{
		this.dot.SetActive(show);
	}

	/// <summary>
	/// Plays the press sound, then raises Event_OnClick with this entry if anyone has subscribed.
	/// </summary>
	public void ItemOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		if (this.Event_OnClick != null)
		{
			this.Event_OnClick(this);
		}
	}
}
