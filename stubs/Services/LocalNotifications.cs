// Stand-in of the phone's local notifications for running the game without the phone: keeps a list and a badge number, logs each call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using UnityEngine;

namespace PhoneServices
{
    public static class LocalNotifications
    {
        public class Notification
        {
            public int id;
            public DateTime fireDate;
            public string title;
            public string body;
            public int badge;
        }

        static readonly List<Notification> list = new List<Notification>();
        static int nextId = 1;

        /// <summary>The scheduled notifications, oldest first.</summary>
        public static readonly ReadOnlyCollection<Notification> scheduled = list.AsReadOnly();
        /// <summary>The number on the app icon.</summary>
        public static int badge { get; private set; }
        /// <summary>Whether the app asked for permission to notify.</summary>
        public static bool registered { get; private set; }

        public static void Register()
        {
            registered = true;
            Debug.Log("Notifications: registered");
        }

        /// <summary>Schedules a notification; returns its id.</summary>
        public static int Schedule(DateTime fireDate, string title, string body, int badge)
        {
            Notification n = new Notification { id = nextId++, fireDate = fireDate, title = title, body = body, badge = badge };
            list.Add(n);
            Debug.Log("Notifications: scheduled #" + n.id + " at " + fireDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                + " \"" + title + "\" \"" + body + "\" badge " + badge);
            return n.id;
        }

        public static void CancelAll()
        {
            list.Clear();
            Debug.Log("Notifications: cancelled all");
        }

        public static void SetBadge(int number)
        {
            badge = number;
            Debug.Log("Notifications: badge " + number);
        }

        /// <summary>Back to the first-launch state (for tests).</summary>
        public static void Reset()
        {
            list.Clear();
            nextId = 1;
            badge = 0;
            registered = false;
        }
    }
}
