using UnityEngine;

// Stand-in for the DataEye analytics SDK: each report is logged, nothing is sent.
public static class DataEyeTools
{
    public static void onChargeSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
    {
        Debug.Log(string.Format("DataEyeTools.onChargeSuccess : order {0} iap {1} {2} {3} {4}", orderId, iapId, currencyAmount, currencyType, paymentType));
    }
}
