// Stand-in for the device's local notifications: the pending ones are kept by id, with their delay in seconds.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact,
    }

    public static readonly Dictionary<int, long> Pending = new Dictionary<int, long>();

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
    {
        Pending[id] = delay;
    }

    public static void CancelNotification(int id)
    {
        Pending.Remove(id);
    }
}
