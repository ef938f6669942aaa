/*
 * Holds xp, soft currency, hard currency and fame that are granted together. As with Cost, it is
 * read-only unless built with Reward(false), and otherwise the setters and Add ignore writes.
 */
using UnityEngine;

[System.Serializable]
public class Reward
{
    public int _xp;
    public int _softCurrency;
    public int _hardCurrency;
    public int _fame;
    
    bool _readOnly = true;

    public Reward()
    {
    }

    public Reward(bool readOnly)
    {
        _readOnly = readOnly;
    }

    /// <summary>
    /// Adds each of the four amounts of reward into this instance; does nothing when this instance
    /// is read-only.
    /// </summary>
    public void Add(Reward reward)
    {
        if (_readOnly)
        {
            return;
        }

        _fame += reward.Fame;
        _xp += reward.Xp;
        _softCurrency += reward.SoftCurrency;
        _hardCurrency += reward.HardCurrency;

        return;
    }

    public int Fame
    {
        get
        {
            return _fame;
        }

        set
        {
            if (!_readOnly)
            {
                _fame = value;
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

    public int Xp
    {
        get
        {
            return _xp;
        }

        set
        {
            if (!_readOnly)
            {
                _xp = value;
            }
        }
    }

    /// <summary>
    /// Unlike Cost's operator, this adds r2 into r1 and returns r1 itself, so r1 changes and no new
    /// object is made. A read-only r1 comes back with its values unchanged.
    /// </summary>
    public static Reward operator +(Reward r1, Reward r2)
    {
        r1.Add(r2);

        return r1;
    }
}
