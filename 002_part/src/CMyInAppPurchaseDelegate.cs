/*
 * Receives completion callbacks from the in-app purchase layer and turns them into ShopMenu calls
 * through its singleton instance. Sync results are only logged. A successful product request
 * builds one IAPInfo per returned product, appends each to ShopMenu's valid list and then asks the
 * menu to populate once. A timeout or failure on that request falls back to CheckProductsInIAP
 * instead. Purchase results either report the bought identifier and show the success popup, or
 * show the failure popup; unknown states of any callback are only logged.
 */
using UnityEngine;

public class CMyInAppPurchaseDelegate : ICInAppPurchaseDelegate
{
   public override void SyncTransactionsComplete (ICInAppPurchaseDelegate.SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions)
   {
      switch (state)
      {
      case SyncTransactionsState.STS_SUCCEEDED:
         
         Debug.Log("SyncTransactions() succedded, productIdentifiers:");

         // A success with a null array is reported as no transactions yet rather than as a
         // failure.
         if (transactions != null)
         {
            foreach (ICInAppPurchaseTransaction transaction in transactions)
               {
               Debug.Log(transaction.GetProductIdentifier());
            }
            
         }
         else
         {
            Debug.Log("There is NOT any transaction yet");            
         }
         
         break;
         
      case SyncTransactionsState.STS_FAILURE:
         Debug.Log("SyncTransactions() failed");         
         break;
         
      default:
         Debug.Log("SyncTransactions() returns weird code");         
         break;
      }
   }   
   
   public override void RequestProductDataComplete(ICInAppPurchaseDelegate.RequestProductDataState state, ICInAppPurchaseProduct[] validProducts)
   {
      switch (state)
      {
      case RequestProductDataState.RPDS_SUCCEEDED:
            
         Debug.Log("RequestProductData() succedded, productIdentifiers:");
            
         if (validProducts != null)
         {

            // Each product becomes one IAPInfo carrying the store's price, title and identifier
            // before any overrides below.
            foreach (ICInAppPurchaseProduct product in validProducts)
            {
               Debug.Log(product.GetProductIdentifier());
               IAPInfo iapInfo = new IAPInfo();
               iapInfo._cost = product.GetPrice();
               iapInfo._description = product.GetTitle();
               iapInfo._iapId = product.GetProductIdentifier();
               //manually create products names
               if (string.Compare(iapInfo._iapId, "com.zenmetor.circus.NOTEPAD")==0)
               {
                  iapInfo._description = "Pack";
                  iapInfo._cost = -1;               
               }
               else            
               if (string.Compare(iapInfo._iapId, "com.zenmetor.circus.ROLL_OF_TICKETS")==0)
               {
                  iapInfo._description = "Roll";
                  iapInfo._cost = -1;               
               }
               else            
               if (string.Compare(iapInfo._iapId, "com.zenmetor.circus.CHEST_OF_TICKETS")==0)
               {
                  iapInfo._description = "Chest";
                  iapInfo._cost = -1;               
               }
               else            
               if (string.Compare(iapInfo._iapId, "com.zenmetor.circus.WHEELBARROW_OF_TICKETS")==0)
               {
                  iapInfo._description = "Wheelbarrow";
                  iapInfo._cost = -1;               
               }
               else            
               if (string.Compare(iapInfo._iapId, "com.zenmetor.circus.TRUCK_FULL_OF_TICKETS")==0)
               {
                  iapInfo._description = "Truck";
                  iapInfo._cost = -1;               
               }
               
               // The currency symbol is copied for every product, including the ones whose cost
               // was overridden above.
               iapInfo._currencySymbol = product.GetCurrencySymbol();
               
               ShopMenu.Instance._validIAPIDs.Add (iapInfo);
            }
            // Population runs once, after the whole array has been appended, and only in the
            // non-null branch; a null product array logs and leaves the shop untouched.
            ShopMenu.Instance.PopulateProducts();
         }
         else
         {
            Debug.Log("There is NOT any valid product (huh?)");
         }
         break;
         
      case RequestProductDataState.RPDS_TIMEOUT:
         Debug.Log("RequestProductData() - time is out");
         // Timeout and failure take the same path, handing over to the shop's own product check.
         ShopMenu.Instance.CheckProductsInIAP();
         break;
         
      case RequestProductDataState.RPDS_FAILURE:
         Debug.Log("RequestProductData() failed");
         ShopMenu.Instance.CheckProductsInIAP();
         break;
         
      default:
         Debug.Log("RequestProductData() returns weird code");         
         break;
      }
   }
   
   
   public override void BuyProductComplete(ICInAppPurchaseDelegate.BuyProductState state, ICInAppPurchaseTransaction transaction)
   {
      switch (state)
      {
      case BuyProductState.BPS_SUCCEEDED:
         
         // A success only counts when a transaction is present, because its identifier is what
         // tells the shop which product was bought.
         if (transaction != null)
         {
            Debug.Log("BuyProduct() succedded, productIdentifier: " + transaction.GetProductIdentifier());
            // The purchase is recorded before the success popup is shown.
            ShopMenu.Instance.OnIAPPurchaseSucceeded(transaction.GetProductIdentifier());
            ShopMenu.Instance.ShowPopupBuyIAPSucceeded();
         }
         else
         {
            Debug.Log("Internal IAP error? BuyProduct() succedded, but there is NOT transaction actually");
            ShopMenu.Instance.ShowPopupBuyIAPFailed();
         }
         
         break;
         
      case BuyProductState.BPS_CANCELLED:
         Debug.Log("BuyProduct() cancelled");         
         // Cancel and failure look the same to the player, both ending in the failure popup.
         ShopMenu.Instance.ShowPopupBuyIAPFailed();
         break;
         
      case BuyProductState.BPS_FAILURE:
         Debug.Log("BuyProduct() failed");         
         ShopMenu.Instance.ShowPopupBuyIAPFailed();
         break;
         
      default:
         // Unknown purchase states log only and show no popup at all.
         Debug.Log("BuyProduct() returns weird code");
         break;
      }
   }
}
