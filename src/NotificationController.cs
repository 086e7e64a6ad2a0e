/*
 * Keeps a queue of in-game notifications in the player data and hands them one at a time to the
 * alert controller, and schedules device local notifications whose messages are stored in the same
 * player data. The single instance is created on first read of Instance and reused afterwards.
 * AddNotification appends to the queue and can show the newest entry at once; the two Request
 * methods pop the oldest or the newest entry. Each scheduled mobile notification uses the count of
 * stored messages as its id, so ids run 0, 1, 2… until ClearMobileScheduledNotifications cancels
 * that same range and empties the list.
 */
using UnityEngine;

public class NotificationController {

    private static NotificationController instance;

    public static NotificationController Instance {
        get {
            if (instance == null) {
                instance = new NotificationController();
            }
            return instance;
        }
    }

    /// <summary>
    /// Takes the oldest queued entry and removes it before the alert controller gets it, with the
    /// flag set to true; an empty queue does nothing.
    /// </summary>
    public void RequestAllQueueNotification() {
        if (PlayerDataManager.Instance.Notifications.Count > 0) {
            Notification notification = PlayerDataManager.Instance.Notifications[0];
            PlayerDataManager.Instance.Notifications.RemoveAt(0);
            InterfaceControllerManager.Instance.alertController.initNotification(notification, true);
        }
    }

    /// <summary>
    /// Same as the queue request, but takes the most recently added entry and passes false to the
    /// alert controller.
    /// </summary>
    public void RequestLatestNotification() {
        if (PlayerDataManager.Instance.Notifications.Count > 0) {
            int lastIndex = PlayerDataManager.Instance.Notifications.Count - 1;
            Notification notification = PlayerDataManager.Instance.Notifications[lastIndex];
            PlayerDataManager.Instance.Notifications.RemoveAt(lastIndex);
            InterfaceControllerManager.Instance.alertController.initNotification(notification, false);
        }
    }

    public void AddNotification(string ID, string MSG, Notification.TypeOf Type, bool autoRequest = false) {
        Notification notification = new Notification();
        notification.ID = ID;
        notification.MSG = MSG;
        notification.type = Type;

        // A missionCompleted notice whose ID is already queued is dropped entirely; otherwise
        // every queued objectiveCompleted entry is discarded first, so the mission notice replaces
        // them.
        if (Type == Notification.TypeOf.missionCompleted) {
            if (!SearchForNotificationID(notification.ID)) {
                PlayerDataManager.Instance.Notifications.RemoveAll(queued => queued.type == Notification.TypeOf.objectiveCompleted);
                PlayerDataManager.Instance.Notifications.Add(notification);
            }
        } else
            PlayerDataManager.Instance.Notifications.Add(notification);

        // Shows the last queued entry, which is not the new one when a duplicate missionCompleted
        // was just dropped.
        if (autoRequest)
            RequestLatestNotification();
    }

    bool SearchForNotificationID(string ID) {
        foreach (Notification queued in PlayerDataManager.Instance.Notifications) {
            if (queued.ID == ID)
                return true;
        }
        return false;
    }

    public void AddMobileNotification(string title, string msg, System.DateTime date, bool sound = false) {
        // The id is the number of messages stored so far, which is the range the clear method
        // cancels.
        int index = PlayerDataManager.Instance.LocalNotifications.Count;
        // Seconds from now until the date, truncated by the cast; a date in the past gives a
        // negative value.
        long seconds = (long)date.Subtract(System.DateTime.Now).TotalSeconds;

        LocalNotification.SendNotification(index, seconds, title, msg, new Color32(0xff, 80, 0, 255), sound, false, false, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);
        PlayerDataManager.Instance.LocalNotifications.Add(msg);
    }

    public void ClearMobileScheduledNotifications() {
        for (int i = 0; i < PlayerDataManager.Instance.LocalNotifications.Count; i++) {
            LocalNotification.CancelNotification(i);
        }
        PlayerDataManager.Instance.LocalNotifications.Clear();
    }
}
