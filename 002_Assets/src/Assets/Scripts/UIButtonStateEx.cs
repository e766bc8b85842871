using UnityEngine;

/// <summary>
/// A button state that also shows one of two objects (a tab's pressed look and its released look).
/// </summary>
public class UIButtonStateEx : UIButtonState
{
	public GameObject normalObject;
	public GameObject pressedObject;

	public override bool Press
	{
		get { return base.Press; }
		set
		{
			base.Press = value;
			if (normalObject != null)
			{
				normalObject.SetActive(!value);
			}
			if (pressedObject != null)
			{
				pressedObject.SetActive(value);
			}
		}
	}
}
