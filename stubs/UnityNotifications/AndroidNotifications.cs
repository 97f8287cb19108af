// Stand-in for Unity's Mobile Notifications package (Unity.Notifications.Android): there is no Android here,
// so channels and notifications are only kept in lists.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public enum Importance { None = 0, Low = 2, Default = 3, High = 4 }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
    }

    public static class AndroidNotificationCenter
    {
        public static readonly List<AndroidNotificationChannel> Channels = new List<AndroidNotificationChannel>();
        public static readonly Dictionary<int, AndroidNotification> Scheduled = new Dictionary<int, AndroidNotification>();

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel) { Channels.Add(channel); }
        public static void CancelAllScheduledNotifications() { Scheduled.Clear(); }
        public static void SendNotificationWithExplicitID(AndroidNotification notification, string channelId, int id) { Scheduled[id] = notification; }
    }
}
