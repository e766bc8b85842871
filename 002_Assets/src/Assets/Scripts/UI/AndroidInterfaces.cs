using UnityEngine;

// The game's own bridge to its Android side (the Java activity and the channel SDK behind it). The device
// side is stood in: on Android each call is handed to DeviceCall, which only logs it. On the other
// platforms (this desktop) there is no Java side: the calls do nothing and the queries answer as a
// desktop has it (no channel, no exit box, no WeChat, no payment SDK).
public static class AndroidInterfaces
{
	private static bool OnDevice
	{
		get { return Application.platform == RuntimePlatform.Android; }
	}

	public static void CallStartSplashActivity()
	{
		if (OnDevice)
			DeviceCall("CallStartSplashActivity");
	}

	// The Java side copies the bundles out of the package, then reports to AssetManager.
	public static void CallStartCopyAssetBundles(bool firstTime)
	{
		if (OnDevice)
			DeviceCall("CallStartCopyAssetBundles", firstTime);
	}

	// The SDK answers through UISystem.CheckExitBoxCallback.
	public static void CallCheckHasExitBox()
	{
		if (OnDevice)
			DeviceCall("CallCheckHasExitBox");
	}

	public static string CallGetChannel()
	{
		if (OnDevice)
			DeviceCall("CallGetChannel");
		return string.Empty;
	}

	public static void CallSoundSystemInitfinish()
	{
		if (OnDevice)
			DeviceCall("CallSoundSystemInitfinish");
	}

	public static void CallSubmitUserInfo(string userInfo)
	{
		if (OnDevice)
			DeviceCall("CallSubmitUserInfo", userInfo);
	}

	public static void SendUserInfo(string userInfo)
	{
		if (OnDevice)
			DeviceCall("SendUserInfo", userInfo);
	}

	public static void CallQuitGame()
	{
		if (OnDevice)
			DeviceCall("CallQuitGame");
	}

	// Payment through the channel SDK: nothing pays here.
	public static void CallSdkPay(string uid, string productName, string price, string orderId, string notifyUrl)
	{
		if (OnDevice)
			DeviceCall("CallSdkPay", uid, productName, price, orderId, notifyUrl);
		else
			Debug.Log("AndroidInterfaces.CallSdkPay : no payment SDK on " + Application.platform + ", order " + orderId + " stays unpaid");
	}

	public static bool CallIsWXInstalled()
	{
		if (OnDevice)
			DeviceCall("CallIsWXInstalled");
		return false;
	}

	public static void CallShareWebpageToWX(string url, string title, string description)
	{
		if (OnDevice)
			DeviceCall("CallShareWebpageToWX", url, title, description);
	}

	// Stand-in for the Java side: logs the call.
	private static void DeviceCall(string method, params object[] args)
	{
		Debug.Log("AndroidInterfaces -> device : " + method + "(" + string.Join(", ", args) + ")");
	}
}
