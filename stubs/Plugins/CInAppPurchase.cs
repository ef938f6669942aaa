// Stands in for the in-app purchase plugin's managed front (CInAppPurchase) and its store.
// Like the plugin, it answers through the ICInAppPurchaseDelegate given to Init, at the next frame:
// no past transactions, product data for every identifier asked for, and every purchase as not paid.
// Only tests (assembly "Tests") may set Paid, to have purchases answered as paid.
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

public static class CInAppPurchase
{
    internal static bool Paid = false;

    private static ICInAppPurchaseDelegate m_delegate;

    public static void Init(ICInAppPurchaseDelegate purchaseDelegate, string storePublicKey, string listenerObjectName)
    {
        m_delegate = purchaseDelegate;
    }

    public static bool IsAvailable()
    {
        return m_delegate != null;
    }

    public static bool AllowsConcurrentOperations()
    {
        return false;
    }

    public static void SyncTransactions()
    {
        ICInAppPurchaseDelegate purchaseDelegate = m_delegate;
        Engine.Post(() => purchaseDelegate.SyncTransactionsComplete(ICInAppPurchaseDelegate.SyncTransactionsState.ST_COMPLETE, null));
    }

    public static void RequestProductData(string[] productIdentifiers, int timeoutMs)
    {
        ICInAppPurchaseProduct[] products = new ICInAppPurchaseProduct[productIdentifiers.Length];
        for (int i = 0; i < productIdentifiers.Length; i++)
            products[i] = new ICInAppPurchaseProduct(productIdentifiers[i], 0.99f, productIdentifiers[i], "$");

        ICInAppPurchaseDelegate purchaseDelegate = m_delegate;
        Engine.Post(() => purchaseDelegate.RequestProductDataComplete(ICInAppPurchaseDelegate.RequestProductDataState.RPD_COMPLETE, products));
    }

    public static void BuyProduct(string productIdentifier)
    {
        ICInAppPurchaseDelegate purchaseDelegate = m_delegate;
        if (Paid)
            Engine.Post(() => purchaseDelegate.BuyProductComplete(ICInAppPurchaseDelegate.BuyProductState.BP_COMPLETE, new ICInAppPurchaseTransaction(productIdentifier)));
        else
            Engine.Post(() => purchaseDelegate.BuyProductComplete(ICInAppPurchaseDelegate.BuyProductState.BP_FAILED, null));
    }
}
