// Stand-in for the LocalNotification plug-in (Android local notifications): keeps and prints what is scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    static Dictionary<int, string> mScheduled = new Dictionary<int, string>();
    static Dictionary<int, string> mTitles = new Dictionary<int, string>();

    /// <summary>The title of the scheduled notification with this id (what the device shows and a tap opens), or null.</summary>
    public static string ScheduledTitle(int id)
    {
        string title;
        return mTitles.TryGetValue(id, out title) ? title : null;
    }

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
        mScheduled[id] = title + " - " + message;
        mTitles[id] = title;
        Debug.Log("[LocalNotification] #" + id + " in " + (int)delay.TotalHours + "h" + delay.Minutes.ToString("00") + "m at "
            + (DateTime.Now + delay).ToString("yyyy-MM-dd HH:mm") + ": " + mScheduled[id]);
    }

    public static void ClearNotifications()
    {
        Debug.Log("[LocalNotification] cleared " + mScheduled.Count + " scheduled notification(s)");
        mScheduled.Clear();
        mTitles.Clear();
    }
}
