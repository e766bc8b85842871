using UnityEngine;

// Stand-in for the App Store in-app purchase (iOS payment). The store is not reached from here: no
// products come back and every purchase answers unpaid.
public class IAPManager
{
    private static IAPManager instance;

    public static IAPManager GetInstance()
    {
        if (instance == null)
        {
            instance = new IAPManager();
        }
        return instance;
    }

    public void RequestProducts()
    {
        Debug.Log("IAPManager.RequestProducts : the store is not reached, no products");
    }

    // Whether the purchase was paid.
    public bool StartPurchase(NewRechargeData rechargeData)
    {
        Debug.Log(string.Format("IAPManager.StartPurchase : {0} ({1}) unpaid", rechargeData.ID, rechargeData.Price));
        return false;
    }
}
