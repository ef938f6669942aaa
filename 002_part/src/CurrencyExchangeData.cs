/*
 * Serializable pair of hard and soft currency amounts for an exchange, both exposed read-only.
 */
using UnityEngine;

[System.Serializable]
public class CurrencyExchangeData
{
    public int _hardCurrency;
    public int _softCurrency;

    public CurrencyExchangeData()
    {
    }

    public int HardCurrency
    {
        get
        {
            return _hardCurrency;
        }
    }

    public int SoftCurrency
    {
        get
        {
            return _softCurrency;
        }
    }
}
