/*
 * Provides static helpers: localized formatting of a timestamp and of a duration, an MD5 hex
 * digest of a UTF-8 string, and a device identifier cached after its first lookup.
 */
using System;
using System.Text;
using UnityEngine;
using SLGSanGuo.DataClass;
public class CommonTools
{

    static private string deviceUID = null;
    public static string TimeToFormat(long ms, bool showSecond = false)
    {
        string rst = string.Empty;
        // An unspecified-kind DateTime is treated as UTC by ToLocalTime, so ms counts from the
        // Unix epoch shown in local time.
        DateTime dt = new System.DateTime(1970, 1, 1).ToLocalTime();
        DateTime TimeShow = dt.AddMilliseconds((double)ms);
        rst = string.Format("{0}{1}{2}", rst, TimeShow.Month, LocalizationTool.GetText("month"));
        rst = string.Format("{0}{1}{2}", rst, TimeShow.Day, LocalizationTool.GetText("day"));
        rst = string.Format("{0} ", rst);
        rst = string.Format("{0}{1}{2}", rst, TimeShow.Hour, LocalizationTool.GetText("hour"));
        rst = string.Format("{0}{1}{2}", rst, TimeShow.Minute, LocalizationTool.GetText("minute"));
        // The year is never included; the output is month, day, a space, hour and minute.
        if (showSecond)
        {
            rst = string.Format("{0}{1}{2}", rst, TimeShow.Second, LocalizationTool.GetText("second"));
        }
        return rst;
    }


    public static string TimeToFormat2(long intervalMS,bool showSecond = false, bool showZero = true)
    {
        string rst = string.Empty;

        // Seconds are used from here on; leftover milliseconds are dropped.
        intervalMS /= 1000;
        int day = (int)(intervalMS / (3600 * 24));
        int hour = (int)(intervalMS % (3600 * 24)) / 3600;
        // Example: 90061000 ms gives 90061 s, which is 1 day, 1 hour, 1 minute and 1 second.
        int minute = (int)((intervalMS % (3600 * 24) % 3600) / 60);
        int second = (int)(intervalMS % 60);
        // Once any unit is printed, every smaller unit is printed even when zero; for example, one
        // hour with showZero false prints 1 hour 0 minutes.
        bool hasOut = false;
        if (day > 0 || showZero)
        {
            rst = string.Format("{0}{1}{2}", rst, day, LocalizationTool.GetText("tian"));
            hasOut = true;
        }
        if (hour > 0 || showZero || hasOut)
        {
            rst = string.Format("{0}{1}{2}", rst, hour, LocalizationTool.GetText("xiaoshi"));
            hasOut = true;
        }
        if (minute > 0 || showZero || hasOut)
        {
            rst = string.Format("{0}{1}{2}", rst, minute, LocalizationTool.GetText("minute"));
            hasOut = true;
        }
        if (showSecond)
        {
            if (second > 0 || showZero || hasOut)
            {
                rst = string.Format("{0}{1}{2}", rst, second, LocalizationTool.GetText("second"));

            }
        }

        return rst;
    }

    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = string.Empty;

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so 0x0A becomes "0a", and 16 bytes give
            // 32 characters.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');

        }

        return hashString.PadLeft(32, '0');
    }

    public static string GetDeviceUID()
    {
        // The lookup runs once; later calls return the cached value.
        if (deviceUID == null)
        {

            // On iOS the identifier comes from the native iOSInterfaces call rather than Unity's
            // SystemInfo.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                deviceUID = iOSInterfaces.CallGetDeviceUID();
            }
            else
            {
                deviceUID = SystemInfo.deviceUniqueIdentifier;
            }

        }
        return deviceUID;
    }
}
