/*
 * Forwards Unity's enable, disable and destroy callbacks to optional delegates, so other code can
 * react when this object is toggled or destroyed.
 */
using UnityEngine;

public class ParticleActiveListener:MonoBehaviour
{
	public System.Action<bool> Event_ActiveState_Changed;
	public System.Action Event_Destroyed;

	void OnEnable()
	{
		if (Event_ActiveState_Changed != null)
		{
			Event_ActiveState_Changed(true);
		}
	}

	void OnDisable()
	{
		if (Event_ActiveState_Changed != null)
		{
			Event_ActiveState_Changed(false);
		}
	}

	void OnDestroy()
	{
		if (Event_Destroyed != null)
		{
			Event_Destroyed();
		}
	}
}
