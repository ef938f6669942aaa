/// <summary>
/// Callback delegate for InAppPurchase
/// </summary>
public class ICInAppPurchaseDelegate
{

    public enum SyncTransactionsState
    {
        ST_COMPLETE,		///< complete the operation
        ST_FAILED,			///< failed
        STS_SUCCEEDED = ST_COMPLETE,
        STS_FAILURE = ST_FAILED,
    };  // enum SyncTransactionsState

    /// <summary>
    /// Indicates if SyncTransactions() is complete
    /// </summary>
    /// <param name="state">ST_COMPLETE if it is complete, ST_FAILED if it is failed</param>
    /// <param name="transactions">all transactions the user made in past from the time the app is installed (currently ICS version doesn't support it)</param>
    virtual public void SyncTransactionsComplete(SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions)
    {
    }

    public enum RequestProductDataState
    {
        RPD_COMPLETE,		///< complete to get product data
        RPD_TIMEDOUT,		///< given time is out without a response
        RPD_FAILED,			///< failed
        RPDS_SUCCEEDED = RPD_COMPLETE,
        RPDS_TIMEOUT = RPD_TIMEDOUT,
        RPDS_FAILURE = RPD_FAILED,
    };  // enum RequestProductDataState

    /// <summary>
    /// Indicates if RequestProductData() is complete
    /// </summary>
    /// <param name="state">RPD_COMPLETE if it is complete, RPD_TIMEDOUT if it is timeout and RPD_FAILED if it is failed</param>
    /// <param name="validProducts">valid products that game has sent earlier</param>
    virtual public void RequestProductDataComplete(RequestProductDataState state, ICInAppPurchaseProduct[] validProducts)
    {
    }

    public enum BuyProductState
    {
        BP_COMPLETE,		///< complete to buy a product
        BP_CANCELLED,		///< customer cancelled to buy
        BP_FAILED,			///< failed
        BPS_SUCCEEDED = BP_COMPLETE,
        BPS_CANCELLED = BP_CANCELLED,
        BPS_FAILURE = BP_FAILED,
    };  // enum BuyProductState

    /// <summary>
    /// Indicates if BuyProduct() is complete
    /// </summary>
    /// <param name="state">BP_COMPLETE if it is complete, BP_CANCELLED if customer cancelled to buy and BP_FAILED if it is failed</param>
    /// <param name="transaction"></param>
    virtual public void BuyProductComplete(BuyProductState state, ICInAppPurchaseTransaction transaction)
    {
    }

};  // class ICInAppPurchaseDelegate
