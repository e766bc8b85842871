using UnityEngine;

/// <summary>
/// Closes (hides) the piece of UI it sits on.
/// </summary>
public class UIClose : MonoBehaviour
{
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
