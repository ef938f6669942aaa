// Stands in for the Tapjoy plugin's featured-app record (TapjoyFeaturedAppInfo): the fields
// TapjoyInterface copies from the featured-app object and reads back.
public struct TapjoyFeaturedAppInfo
{
    public int amount;
    public int maxTimesToDisplayThisApp;
    public string cost;
    public string storeId;
    public string name;
    public string description;
    public string iconURL;
    public string redirectURL;
    public string fullScreenAdURL;
}
