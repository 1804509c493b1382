// Stand-in for the Com.OneSignal push client SDK (not served here): the calls MelnoFen makes at start.
// The device's push id comes from the MELNOFEN_PUSH_ID environment variable, else a fresh id for the run;
// Deliver hands a pushed notification to the handlers the app registered.
using System;
using System.Collections.Generic;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum LOG_LEVEL { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public static class IOSSettings
    {
        public const string kOSSettingsKeyAutoPrompt = "kOSSettingsKeyAutoPrompt";
        public const string kOSSettingsKeyInAppLaunchURL = "kOSSettingsKeyInAppLaunchURL";
    }

    public class OSNotificationPayload
    {
        public string body;
        public Dictionary<string, object> additionalData;
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public class OSNotificationAction
    {
        public string actionID;
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification;
        public OSNotificationAction action;
    }
}

namespace Com.OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        readonly string runId = Guid.NewGuid().ToString();
        NotificationReceived received;
        NotificationOpened opened;

        // Logging, the app id and the iOS and in-focus display settings only matter to the real service.
        public void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel) { }

        public Builder StartInit(string appId) => new Builder(this);

        public void RegisterForPushNotifications() { }

        public void IdsAvailable(IdsAvailableCallback callback)
        {
            var playerId = Environment.GetEnvironmentVariable("MELNOFEN_PUSH_ID");
            if (string.IsNullOrEmpty(playerId))
                playerId = runId;
            callback(playerId, "token-" + playerId);
        }

        /// <summary>A pushed notification reaches the app: received first, then opened by the user.</summary>
        public void Deliver(string body, Dictionary<string, object> additionalData = null)
        {
            var notification = new OSNotification { payload = new OSNotificationPayload { body = body, additionalData = additionalData } };
            received?.Invoke(notification);
            opened?.Invoke(new OSNotificationOpenedResult { notification = notification, action = new OSNotificationAction() });
        }

        public class Builder
        {
            readonly OneSignal owner;
            NotificationReceived received;
            NotificationOpened opened;

            internal Builder(OneSignal owner) => this.owner = owner;

            public Builder Settings(Dictionary<string, bool> settings) => this;
            public Builder InFocusDisplaying(OSInFocusDisplayOption option) => this;
            public Builder HandleNotificationReceived(NotificationReceived handler) { received = handler; return this; }
            public Builder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }

            public void EndInit()
            {
                owner.received = received;
                owner.opened = opened;
            }
        }
    }
}
