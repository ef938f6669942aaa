/*
 * Logs the outcome of each in-app purchase operation by overriding the three completion callbacks
 * of ICInAppPurchaseDelegate, keeping no state and taking no other action. Success branches print
 * the product identifier of every returned transaction or product. Null results get their own
 * message, and any state value outside the named cases falls through to a default log line.
 */
using UnityEngine;

public class CMyInAppPurchaseDelegate : ICInAppPurchaseDelegate
{
    public CMyInAppPurchaseDelegate()
    {
    }

    override public void SyncTransactionsComplete(SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions)
    {
        // The aliases STS_SUCCEEDED and STS_FAILURE share their values with ST_COMPLETE and
        // ST_FAILED, so they land in these same cases; only an integer cast to the enum outside 0
        // and 1 reaches default.
        switch (state)
        {
            case SyncTransactionsState.ST_COMPLETE:
                {
                    Debug.Log("SyncTransactions() succedded, productIdentifiers:");
                    // A null array is reported as having no transactions yet, while an empty array
                    // passes this check and logs only the header line.
                    if (transactions != null)
                    {
                        foreach (ICInAppPurchaseTransaction t in transactions)
                            Debug.Log(t.GetProductIdentifier());
                    }
                    else
                        Debug.Log("There is NOT any transaction yet");
                }
                break;

            case SyncTransactionsState.ST_FAILED:
                Debug.Log("SyncTransactions() failed");
                break;

            default:
                Debug.Log("SyncTransactions() returns weird code");
                break;

        }   // switch
    }

    override public void RequestProductDataComplete(RequestProductDataState state, ICInAppPurchaseProduct[] validProducts)
    {
        switch (state)
        {
            case RequestProductDataState.RPD_COMPLETE:
                {
                    Debug.Log("RequestProductData() succedded, productIdentifiers:");
                    // Same handling as the transaction list: null gets its own message, and an
                    // empty array prints nothing after the header.
                    if (validProducts != null)
                    {
                        foreach (ICInAppPurchaseProduct p in validProducts)
                            Debug.Log(p.GetProductIdentifier());
                    }
                    else
                        Debug.Log("There is NOT any valid product (huh?)");
                }
                break;

            case RequestProductDataState.RPD_TIMEDOUT:
                Debug.Log("RequestProductData() - time is out");
                break;

            case RequestProductDataState.RPD_FAILED:
                Debug.Log("RequestProductData() failed");
                break;

            default:
                Debug.Log("RequestProductData() returns weird code");
                break;

        }   // switch
    }

    override public void BuyProductComplete(BuyProductState state, ICInAppPurchaseTransaction transaction)
    {
        switch (state)
        {
            case BuyProductState.BP_COMPLETE:
                {
                    // A completed state that arrives with a null transaction is logged as an
                    // internal error instead of being dereferenced.
                    if (transaction != null)
                        Debug.Log("BuyProduct() succedded, productIdentifier: " + transaction.GetProductIdentifier());
                    else
                        Debug.Log("Internal IAP error? BuyProduct() succedded, but there is NOT transaction actually");
                }
                break;

            case BuyProductState.BP_CANCELLED:
                Debug.Log("BuyProduct() cancelled");
                break;

            case BuyProductState.BP_FAILED:
                Debug.Log("BuyProduct() failed");
                break;

            default:
                Debug.Log("BuyProduct() returns weird code");
                break;

        }   // switch
    }
}
