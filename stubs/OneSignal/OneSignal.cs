// Stand-in for the OneSignal 2.x push SDK (OneSignal builder API, OSNotificationOpenedResult): records the init; no notifications arrive.
using UnityEngine;

public class OSNotificationOpenedResult { }

public class OneSignal : MonoBehaviour
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class UnityBuilder
    {
        public string appID, googleProjectNumber;
        public NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        /// <summary>
        /// Only stores the builder, unlike OneSignal, which registers the device here. No
        /// notification-opened callback ever fires.
        /// </summary>
        public void EndInit() => Initialized = this;
    }

    // The builder whose EndInit ran (null before).
    public static UnityBuilder Initialized { get; private set; }
    public static OSInFocusDisplayOption inFocusDisplayType { get; set; } = OSInFocusDisplayOption.InAppAlert;

    static OneSignal() { Host.Resetting += () => { Initialized = null; inFocusDisplayType = OSInFocusDisplayOption.InAppAlert; }; }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null) =>
        new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
}
