using UnityEngine;

// The game's own bridge to its iOS side (the Objective-C plug-in). The device side is stood in: on an
// iPhone each call is handed to DeviceCall, which only logs it. On the other platforms (this desktop)
// there is no native side: the calls do nothing and the queries answer as a desktop has it.
public static class iOSInterfaces
{
    private static bool OnDevice
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    public static void CallGameFullyLoaded()
    {
        if (OnDevice)
            DeviceCall("CallGameFullyLoaded");
    }

    public static string CallGetDeviceUID()
    {
        if (OnDevice)
            DeviceCall("CallGetDeviceUID");
        return SystemInfo.deviceUniqueIdentifier;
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

    // Stand-in for the native side: logs the call.
    private static void DeviceCall(string method, params object[] args)
    {
        Debug.Log("iOSInterfaces -> device : " + method + "(" + string.Join(", ", args) + ")");
    }
}
