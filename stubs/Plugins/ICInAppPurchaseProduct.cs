// Stands in for the in-app purchase plugin's product object (ICInAppPurchaseProduct),
// handed to ICInAppPurchaseDelegate by the CInAppPurchase stand-in.
public class ICInAppPurchaseProduct
{
    private string m_productIdentifier;
    private float m_price;
    private string m_title;
    private string m_currencySymbol;

    public ICInAppPurchaseProduct(string productIdentifier, float price, string title, string currencySymbol)
    {
        m_productIdentifier = productIdentifier;
        m_price = price;
        m_title = title;
        m_currencySymbol = currencySymbol;
    }

    public string GetProductIdentifier()
    {
        return m_productIdentifier;
    }

    public float GetPrice()
    {
        return m_price;
    }

    public string GetTitle()
    {
        return m_title;
    }

    public string GetCurrencySymbol()
    {
        return m_currencySymbol;
    }
}
