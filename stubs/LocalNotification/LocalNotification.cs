// Stand-in for the Android local-notification plug-in: records what is scheduled or cancelled and logs it; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    public enum NotificationExecuteMode { Inexact }

    public static readonly List<string> Recorded = new List<string>();

    public static void CancelAllNotifications()
    {
        Record("CancelAll");
    }

    public static int SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        // Colour, sound, vibration, lights, icon and mode are ignored here; the plug-in applies
        // them to the notification.
        Record("Send " + id + " delay " + delay + ": " + title + " | " + message);
        return id;
    }

    public static int SendNotification(int id, DateTime when, string title, string message)
    {
        Record("Send " + id + " at " + when.ToString("u") + ": " + title + " | " + message);
        return id;
    }

    static void Record(string line)
    {
        Recorded.Add(line);
        Debug.Log("[LocalNotification] " + line);
    }
}
