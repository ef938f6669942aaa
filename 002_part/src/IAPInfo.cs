/*
 * Serializable purchase entry: a product id, its price, a description and a currency symbol. The
 * price defaults to -1 and the symbol to a dollar sign.
 */
using UnityEngine;

[System.Serializable]
public class IAPInfo
{
    public string _iapId;
    public float _cost = -1;
    public string _description;
    public string _currencySymbol = "$";

    public IAPInfo()
    {
    }

    public string IapId
    {
        get
        {
            return _iapId;
        }
    }

    public float Cost
    {
        get
        {
            return _cost;
        }
    }

    public string Description
    {
        get
        {
            return _description;
        }
    }
    
    public string CurrencySymbol
    {
        get
        {
            return _currencySymbol;
        }
    }
}
