/*
 * Reference-counted blocking mask for network waits. Each ShowMask(true) adds one, each hide
 * removes one without going below zero, and ClearMask(true) resets the count to zero. After each
 * update the page is active only while the count is positive. The static instance is set in Start,
 * so ShowMask called earlier only logs a warning.
 */
using UnityEngine;

public class NetworkWaitingMask : MonoBehaviour
{
	public GameObject pageObject;
	
	public static NetworkWaitingMask instance;
	
	int requestCount;
	
	public static int RequestCount
	{
		get
		{
			return Instance.requestCount;
		}
	}
	
	public static NetworkWaitingMask Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Start ()
	{
		instance = this;
		pageObject.SetActive(false);
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	public bool IsShowing()
	{
		return requestCount > 0;
	}
	
	public static void ClearMask(bool clear)
	{
		Instance.UpdateNetworkWaitingMask(false, clear);
	}
	
	public static void ShowMask(bool show, string requestKey)
	{
		if(Instance != null)
		{
			Instance.UpdateNetworkWaitingMask(show, false, requestKey);
		}
		else
		{
			Debug.LogWarning("NetworkMask is NULL!!!");
		}
	}
	
	public void UpdateNetworkWaitingMask(bool show, bool clear = false, string requestKey = "")
	{
		// Clear takes precedence over show, and ClearMask(false) acts as a single hide.
		if(clear)
		{
			requestCount = 0;
		}
		else if(show)
		{
			requestCount++;
		}
		else
		{
			if(requestCount > 0)
			{
				requestCount--;
			}
		}
		
		if(requestCount > 0)
		{
			if(!pageObject.activeSelf)
			{
				pageObject.SetActive(true);
			}
		}
		else
		{
			if(pageObject.activeSelf)
			{
				pageObject.SetActive(false);
			}
		}
	}
}
