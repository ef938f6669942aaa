/*
 * Serializable holder for a cycle count, exposed read-only through NumberOfCycles.
 */
using UnityEngine;

[System.Serializable]
public class BreakConditions
{
    public int _numberOfCycles;

    public BreakConditions()
    {
    }

    public int NumberOfCycles
    {
        get
        {
            return _numberOfCycles;
        }
    }
}
