using System;

// A duration as the inspector edits it.
[Serializable]
public class TimeSpanWrapper
{
    public int _hours;
    public int _minutes;
    public int _seconds;

    public TimeSpanWrapper()
    {
    }

    public static implicit operator TimeSpan(TimeSpanWrapper wrapper)
    {
        return new TimeSpan(wrapper._hours, wrapper._minutes, wrapper._seconds);
    }
}
