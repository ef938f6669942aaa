/*
 * Serializable set of conditions: a minimum level, worker and friend counts, and tags that must be
 * present or absent. The nested CheckResult enumerates the ways a check can fail.
 */
using UnityEngine;

[System.Serializable]
public class Requirements
{
    /// <summary>
    /// Flags: failures combine by bitwise OR, e.g. a low level plus missing required tags gives
    /// 0x01 | 0x08 = 0x09. Success is 0, meaning no bit is set.
    /// </summary>
    [System.Flags]
    public enum CheckResult
    {
        Success = 0x00,
        FailedMinimumLevel = 0x01,
        FailedNumberOfFriends = 0x02,
        FailedNumberOfWorkers = 0x04,
        FailedRequiredTags = 0x08,
        FailedExcludedTags = 0x10
    }

    /// <summary>
    /// The getters return these arrays themselves, so changes made through them alter this object.
    /// </summary>
    public string[] _requiredTags;
    public string[] _excludedTags;
    public int _minimumLevel;
    public int _numberOfWorkers;
    public int _numberOfFriends;

    public Requirements()
    {
    }

    public string[] RequiredTags
    {
        get
        {
            return _requiredTags;
        }
    }

    public string[] ExcludedTags
    {
        get
        {
            return _excludedTags;
        }
    }

    public int MinimumLevel
    {
        get
        {
            return _minimumLevel;
        }
    }

    public int NumberOfFriends
    {
        get
        {
            return _numberOfFriends;
        }
    }

    public int NumberOfWorkers
    {
        get
        {
            return _numberOfWorkers;
        }
    }
}
