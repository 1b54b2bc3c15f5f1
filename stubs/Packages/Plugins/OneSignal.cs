// Stand-in for the Com.OneSignal package (push notifications, a service not rebuilt): the app's start-up
// calls go through and no notification ever arrives.
namespace Com.OneSignal.Abstractions
{
    /// <summary>
    /// The builder ignores its handlers and returns itself, and EndInit does nothing here, while
    /// OneSignal's EndInit starts its SDK.
    /// </summary>
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public class OSNotification { }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification { get; set; }
    }

    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);
}

namespace Com.OneSignal
{
    using Com.OneSignal.Abstractions;

    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public Builder StartInit(string appId) => new Builder();

        public void RegisterForPushNotifications() { }

        public class Builder
        {
            public Builder HandleNotificationOpened(NotificationOpened handler) => this;
            public Builder HandleNotificationReceived(NotificationReceived handler) => this;
            public Builder InFocusDisplaying(OSInFocusDisplayOption display) => this;
            public void EndInit() { }
        }
    }
}
