/*
 * Holds an amount of soft and hard currency. Instances are read-only unless built with
 * Cost(false): in that state the setters and Add ignore writes. The + operator builds a fresh
 * writable Cost, so neither operand changes.
 */
using UnityEngine;

[System.Serializable]
public class Cost
{
    /// <summary>
    /// Flags: failures combine by bitwise OR, e.g. both currencies failing gives 0x03. Success is
    /// 0, meaning no bit is set, so test individual bits.
    /// </summary>
    [System.Flags]
    public enum CheckResult
    {
        Success = 0x00,
        FailedSoftCurrency = 0x01,
        FailedHardCurrency = 0x02
    }

    public int _softCurrency;
    public int _hardCurrency;

    /// <summary>
    /// Defaults to true, so an instance made with the parameterless constructor ignores every
    /// write.
    /// </summary>
    bool _readOnly = true;

    public Cost()
    {
    }

    public Cost(bool readOnly)
    {
        _readOnly = readOnly;
    }

    public void Add(Cost cost)
    {
        if (_readOnly)
        {
            return;
        }

        _softCurrency += cost.SoftCurrency;
        _hardCurrency += cost.HardCurrency;

        return;
    }

    public int HardCurrency
    {
        get
        {
            return _hardCurrency;
        }

        set
        {
            if (!_readOnly)
            {
                _hardCurrency = value;
            }
        }
    }

    public int SoftCurrency
    {
        get
        {
            return _softCurrency;
        }

        set
        {
            if (!_readOnly)
            {
                _softCurrency = value;
            }
        }
    }

    public static Cost operator +(Cost c1, Cost c2)
    {
        // sum is writable, so both Adds take effect; e.g. 10 soft plus 5 soft gives 15.
        Cost sum = new Cost(false);
        sum.Add(c1);
        sum.Add(c2);

        return sum;
    }
}
