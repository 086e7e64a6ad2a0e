// Stand-in for the device's local notifications plugin (LocalNotification, global namespace): records scheduled notifications and cancels them by id.
// Host side: LocalNotification.Scheduled maps id to the notification last sent with it (delay in seconds, as the game
// passes it, and the DateTime.Now + delay it is due); clear it with LocalNotification.Scheduled.Clear().
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact = 0,
    }

    public class ScheduledNotification
    {
        public int id;
        public long delaySeconds;
        public DateTime due;
        public string title;
        public string message;
        public bool sound;
    }

    /// <summary>Scheduled notifications by id (host-readable).</summary>
    public static readonly Dictionary<int, ScheduledNotification> Scheduled = new Dictionary<int, ScheduledNotification>();

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        Scheduled[id] = new ScheduledNotification
        {
            id = id, delaySeconds = delay, due = DateTime.Now.AddSeconds(delay), title = title, message = message,
            sound = sound,
        };
        Debug.Log("LocalNotification " + id + " in " + delay + " s: " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        Scheduled.Remove(id);
    }
}
