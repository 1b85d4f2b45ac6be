// Stand-in for Plugin.FirebasePushNotification, which no registry here serves, and the push service
// behind it, which can't be had here: it keeps the subscribed topics and raises the events a
// notification brings.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; set; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; set; } = new Dictionary<string, object>();
    }

    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
        public string Identifier { get; set; }
    }

    public interface IFirebasePushNotification
    {
        IReadOnlyCollection<string> SubscribedTopics { get; }
        void Subscribe(string topic);
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;
    }

    public class CrossFirebasePushNotification : IFirebasePushNotification
    {
        readonly HashSet<string> topics = new HashSet<string>();

        public static IFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        public IReadOnlyCollection<string> SubscribedTopics => topics;

        /// <summary>
        /// Only adds the topic to the set, unlike the real plugin, which also subscribes the device
        /// to that topic with Firebase.
        /// </summary>
        public void Subscribe(string topic)
        {
            topics.Add(topic);
        }

        /// <summary>
        /// Nothing here raises these events; the real plugin raises them as notifications arrive.
        /// </summary>
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;
    }
}
