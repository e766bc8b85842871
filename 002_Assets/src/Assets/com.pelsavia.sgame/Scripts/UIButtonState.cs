using UnityEngine;

/// <summary>
/// A button that stays pressed or released: its sprite shows which.
/// </summary>
public class UIButtonState : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string pressedSprite;

	bool mPress;

	public virtual bool Press
	{
		get { return mPress; }
		set
		{
			mPress = value;
			if (target != null)
			{
				target.spriteName = value ? pressedSprite : normalSprite;
			}
		}
	}
}
