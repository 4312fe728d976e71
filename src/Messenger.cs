/*
 * Keeps one combined Action per event name. AddListener and RemoveListener rebuild it with
 * delegate + and -, and DispatchEvent calls its parts in the order they were added.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named events without arguments: "event_popup", "event_unlock_contents", "event_unlock_levels".
/// </summary>
public static class Messenger
{
    static Dictionary<string, Action> m_events = new Dictionary<string, Action>();

    public static void AddListener(string evt, Action cb)
    {
        Action listeners;
        m_events.TryGetValue(evt, out listeners);
        // For a new name, TryGetValue leaves listeners null, and null + cb is just cb.
        m_events[evt] = listeners + cb;
    }

    public static void RemoveListener(string evt, Action cb)
    {
        Action listeners;
        // Removing the last listener stores null under the name, which DispatchEvent's null check
        // then skips.
        if (m_events.TryGetValue(evt, out listeners)) m_events[evt] = listeners - cb;
    }

    public static void DispatchEvent(string evt)
    {
        Action listeners;
        if (!m_events.TryGetValue(evt, out listeners) || listeners == null) return;
        foreach (Action cb in listeners.GetInvocationList())
        {
            // Listeners of destroyed objects are skipped.
            UnityEngine.Object owner = cb.Target as UnityEngine.Object;
            if (cb.Target is UnityEngine.Object && owner == null) continue;
            cb();
        }
    }
}
