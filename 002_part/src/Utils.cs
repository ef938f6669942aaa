/*
 * Static helpers for keeping a local pose across reparenting, turning durations into fractions and
 * text, walking components down a hierarchy, clamping points to bounds and mirroring sprites; the
 * methods share no state.
 */
using System;
using UnityEngine;

public static class Utils
{
    // Parents the child keeping the local pose it was given beforehand.
    public static void SetParent(Transform child, Transform parent)
    {
        // Assigning parent keeps the world pose, which changes the local values, so they are saved
        // here and written back afterwards relative to the new parent.
        Vector3 localPosition = child.localPosition;
        Quaternion localRotation = child.localRotation;
        Vector3 localScale = child.localScale;

        child.parent = parent;

        child.localPosition = localPosition;
        child.localRotation = localRotation;
        child.localScale = localScale;
    }

    public static float TimeSpanPercent(TimeSpan elapsed, TimeSpan total)
    {
        // The result is not clamped: 30 s of 120 s gives 0.25, 150 s gives 1.25, and a zero total
        // gives infinity or NaN.
        return (float)(elapsed.TotalSeconds / total.TotalSeconds);
    }

    // "1:05:09", or "05:09" under an hour.
    public static string FormattedTimeSpan(TimeSpan timeSpan)
    {
        if (timeSpan.TotalHours >= 1)
        {
            // Casting TotalHours folds whole days into the hour field, so 1 day 2 h 5 m 9 s
            // becomes "26:05:09".
            return string.Format("{0}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        }

        return string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
    }

    // "1d 2h 5m 9s" without the zero parts.
    public static string FormattedTimeSpanExtended(TimeSpan timeSpan)
    {
        string text = string.Empty;
        if (timeSpan.Days > 0)
        {
            text += timeSpan.Days + "d ";
        }
        if (timeSpan.Hours > 0)
        {
            text += timeSpan.Hours + "h ";
        }
        if (timeSpan.Minutes > 0)
        {
            text += timeSpan.Minutes + "m ";
        }
        // The empty-text test makes a zero span give "0s" instead of an empty string.
        if (timeSpan.Seconds > 0 || text == string.Empty)
        {
            text += timeSpan.Seconds + "s";
        }

        // Drops the trailing space left when the seconds are zero, so exactly one hour gives "1h".
        return text.TrimEnd();
    }

    // Calls the action for each T on the object and on all its descendants.
    public static void RecurseComponents<T>(GameObject gameObject, Action<T> action) where T : Component
    {
        foreach (T component in gameObject.GetComponents<T>())
        {
            action(component);
        }

        // The walk is depth-first: an object's own components are handled before any of its
        // children's.
        foreach (Transform child in gameObject.transform)
        {
            RecurseComponents<T>(child.gameObject, action);
        }
    }

    public static Vector3 ClampToBounds(Vector3 position, Bounds bounds)
    {
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;

        // Each axis is clamped on its own, so a point outside the box lands on the nearest face,
        // edge or corner.
        return new Vector3(Mathf.Clamp(position.x, min.x, max.x),
                           Mathf.Clamp(position.y, min.y, max.y),
                           Mathf.Clamp(position.z, min.z, max.z));
    }

    // Mirrors the sprite horizontally.
    public static void SetFlip(SpriteRoot sprite, bool flip)
    {
        Vector3 scale = sprite.transform.localScale;
        // Using the absolute value sets the sign instead of toggling it, so calling twice with the
        // same flag leaves the sprite as it was.
        scale.x = flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        sprite.transform.localScale = scale;
    }
}
