/*
 * Stands in for ralnoBex.LocalNotifications, the SDK's wrapper of the phone's local notifications.
 * Nothing is delivered here: it keeps what is scheduled (one entry per id) and logs each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ralnoBex {
    public class LocalNotifications {
        public class Notification {
            public string Id;
            public string Message;
            public DateTime Time;
        }

        static LocalNotifications _instance;
        public static LocalNotifications Instance { get { return _instance ?? (_instance = new LocalNotifications()); } }

        readonly List<Notification> _scheduled = new List<Notification>();
        int _badge;

        LocalNotifications() { }

        public bool Initialized { get; private set; }

        public IList<Notification> Scheduled { get { return _scheduled.AsReadOnly(); } }

        public int ApplicationIconBadgeNumber {
            get { return _badge; }
            set {
                if (_badge != value)
                    Debug.Log("LocalNotifications: badge " + value);
                _badge = value;
            }
        }

        public void Init() {
            Initialized = true;
            Debug.Log("LocalNotifications: init");
        }

        /// <summary>Replaces any notification already scheduled under the id.</summary>
        public void ScheduleNotification(string id, string message, int badgeNumber, DateTime time) {
            _scheduled.RemoveAll(n => n.Id == id);
            _scheduled.Add(new Notification { Id = id, Message = message, Time = time });
            Debug.Log("LocalNotifications: scheduled '" + id + "' at " + time.ToString("yyyy-MM-dd HH:mm") + ": " + message);
        }

        public void UnscheduleNotification(string id) {
            if (_scheduled.RemoveAll(n => n.Id == id) > 0)
                Debug.Log("LocalNotifications: unscheduled '" + id + "'");
        }
    }
}
