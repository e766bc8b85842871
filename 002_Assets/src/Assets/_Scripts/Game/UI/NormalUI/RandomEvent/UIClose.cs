using UnityEngine;

/// <summary>
/// Closes (hides) a piece of UI: the target, or the object it sits on.
/// </summary>
public class UIClose : MonoBehaviour
{
	public GameObject target;

	public void Close()
	{
		(target != null ? target : gameObject).SetActive(false);
	}
}
