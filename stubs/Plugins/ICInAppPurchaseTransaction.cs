// Stands in for the in-app purchase plugin's transaction object (ICInAppPurchaseTransaction),
// handed to ICInAppPurchaseDelegate by the CInAppPurchase stand-in.
public class ICInAppPurchaseTransaction
{
    private string m_productIdentifier;

    public ICInAppPurchaseTransaction(string productIdentifier)
    {
        m_productIdentifier = productIdentifier;
    }

    public string GetProductIdentifier()
    {
        return m_productIdentifier;
    }
}
