/*
 * Scales registered UI bubbles from the scale and position each had when it was registered, so
 * Apply can be repeated with any factor without compounding. A follower keeps its recorded offset
 * from its leader, scaled by the same factor. Find only searches entries that already exist, so a
 * leader must be registered first or the link is silently null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the runtime scale of registered dialogue bubbles from a
/// single multiplier. Sourced from EmporiumOption.DialogBubbleScale.
/// </summary>
public class DialogBubbleScaler
{
    private class Entry
    {
        public RectTransform rect;
        public Vector3 baseScale;
        public Vector2 basePosition;
        public Entry leader;
    }

    private readonly List<Entry> entries = new List<Entry>();

    public void Register(Component bubble, Component leader = null)
    {
        if (bubble == null) { return; }

        // Non-UI transforms fail this cast and are ignored.
        var rect = bubble.transform as RectTransform;
        if (rect == null) { return; }

        var entry = new Entry
        {
            rect = rect,
            baseScale = rect.localScale,
            basePosition = rect.anchoredPosition,
            leader = leader != null ? Find(leader) : null
        };

        entries.Add(entry);
    }

    public void Register(GameObject bubble, Component leader = null)
    {
        if (bubble != null)
        {
            Register(bubble.transform, leader);
        }
    }

    private Entry Find(Component bubble)
    {
        foreach (var entry in entries)
        {
            if (entry.rect == bubble.transform)
            {
                return entry;
            }
        }
        return null;
    }

    public void Apply()
    {
        Apply(EmporiumOption.DialogBubbleScale);
    }

    public void Apply(float factor)
    {
        foreach (var entry in entries)
        {
            if (entry.rect == null) { continue; }

            entry.rect.localScale = entry.baseScale * factor;

            // Entries run in registration order, so a leader that follows another bubble is moved
            // before its own followers read its position.
            if (entry.leader != null && entry.leader.rect != null)
            {
                // re-anchor relative to its leader, scaling the original offset
                Vector2 offset = entry.basePosition - entry.leader.basePosition;
                // Example: base 100, leader base 40, leader now at 40, factor 1.5 gives 40 + 60 ×
                // 1.5 = 130.
                entry.rect.anchoredPosition = entry.leader.rect.anchoredPosition + offset * factor;
            }
        }
    }
}
