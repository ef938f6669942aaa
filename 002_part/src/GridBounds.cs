/*
 * Describes a rectangle of grid cells by origin and size, defaulting to 64 by 64 at the origin. As
 * with Cost, the setters ignore writes unless the instance is writable. Only GridBounds(false) and
 * the four-value constructor make it writable.
 */
using UnityEngine;

[System.Serializable]
public class GridBounds
{
    public int _x;
    public int _y;
    public int _width = 64;
    public int _height = 64;

    bool _readOnly = true;

    public GridBounds()
    {
    }

    public GridBounds(bool readOnly)
    {
        _readOnly = readOnly;
    }

    public GridBounds(int x, int y, int width, int height)
    {
        _readOnly = false;

        _x = x;
        _y = y;
        _width = width;
        _height = height;

        return;
    }

    /// <summary>
    /// Half-open test: cells from X up to X + Width - 1 are inside. Example: X 10 and Width 4
    /// accept 10 to 13 and reject 14.
    /// </summary>
    public bool IsInside(int x, int y)
    {
        if ((x >= X) && (x < X + Width) && 
            (y >= Y) && (y < Y + Height))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public int Height
    {
        get
        {
            return _height;
        }

        set
        {
            if (!_readOnly)
            {
                _height = value;
            }
        }
    }

    public int Width
    {
        get
        {
            return _width;
        }

        set
        {
            if (!_readOnly)
            {
                _width = value;
            }
        }
    }

    public int X
    {
        get
        {
            return _x;
        }

        set
        {
            if (!_readOnly)
            {
                _x = value;
            }
        }
    }

    public int Y
    {
        get
        {
            return _y;
        }

        set
        {
            if (!_readOnly)
            {
                _y = value;
            }
        }
    }

    /// <summary>
    /// Inclusive last column: X 10 with Width 4 gives 13, and a Width of 0 gives X - 1.
    /// </summary>
    public int X2
    {
        get
        {
            return _x + (_width - 1);
        }
    }

    /// <summary>
    /// Inclusive last row, computed like X2.
    /// </summary>
    public int Y2
    {
        get
        {
            return _y + (_height - 1);
        }
    }
}
