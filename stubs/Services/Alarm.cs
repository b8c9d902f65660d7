// Stand-in for the maker's local notifications (Alarm): keeps and prints the list of registered alarms.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Alarm
{
    public class Entry
    {
        public string id, title, message;
        public DateTime fireTime;
        public bool repeat;
        public override string ToString() { return id + " at " + fireTime.ToString("yyyy-MM-dd HH:mm") + ": " + message; }
    }

    public static readonly List<Entry> Registered = new List<Entry>();

    // An id registered again replaces its earlier alarm.
    public static void Register(string id, string title, string message, DateTime fireTime, bool repeat)
    {
        Registered.RemoveAll(e => e.id == id);
        Registered.Add(new Entry { id = id, title = title, message = message, fireTime = fireTime, repeat = repeat });
        Print("Register " + id);
    }

    public static void AllUnregister()
    {
        Registered.Clear();
        Print("AllUnregister");
    }

    /// <summary>
    /// Nothing is scheduled on the device in this stub; each change only logs the whole registered
    /// list.
    /// </summary>
    static void Print(string what)
    {
        Debug.Log("[alarm] " + what + ", " + Registered.Count + " registered" + (Registered.Count > 0 ? ":\n  " + string.Join("\n  ", Registered) : ""));
    }

    internal static void ResetStandIn() { Registered.Clear(); }
}
