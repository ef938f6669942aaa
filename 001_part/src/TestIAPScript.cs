/*
 * Unity test script that, on Start, initialises in-app purchasing with CMyInAppPurchaseDelegate.
 * Only if the service reports itself available does it sync past transactions, request data for
 * three product identifiers and buy one product, logging each step.
 */
using UnityEngine;

public class TestIAPScript : MonoBehaviour
{
    void Start()
	{
		Debug.Log("Test_UnityIAP.Start");

		CInAppPurchase.Init(new CMyInAppPurchaseDelegate(), "YOUR_STORE_PUBLIC_KEY", "IAPListener");

		if (CInAppPurchase.IsAvailable())
		{
			Debug.Log("InAppPurchase is available");

			if (CInAppPurchase.AllowsConcurrentOperations())
				Debug.Log("ConcurrentOperations are allowed");
			else
				Debug.Log("ConcurrentOperations are NOT allowed");

			CInAppPurchase.SyncTransactions();

			// The delegate's RequestProductDataComplete logs whichever of these identifiers come
			// back as valid products.
			string[] validProductIdentifiers = new string[] { "com.zenmetor.bounty.SOFT_CASH_01", "com.zenmetor.bounty.SOFT_CASH_WRONG_ITEM", "com.zenmetor.bounty.SOFT_CASH_02" };
			CInAppPurchase.RequestProductData(validProductIdentifiers, 30000);

			CInAppPurchase.BuyProduct("android.test.purchased");
		}
		else
		{
			Debug.Log("InAppPurchase is NOT available");
		}

    }

	// Update is called once per frame
	void Update () 
	{
	
	}
}
