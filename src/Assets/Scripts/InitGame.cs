using UnityEngine;
using Facebook.Unity;

public class InitGame : MonoBehaviour
{
	public GoogleAnalyticsV4 googleAnalytics;

	void Awake()
    {
		// Awake runs before any Start in the scene, so the model is set up before Start-time code
		// runs.
		GameModel.GetInstance().Init(googleAnalytics);

		FB.Init();
	}

    // Start is called before the first frame update
    void Start()
    {
        VideoAdSimulator.Instance.Init();

        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
          .HandleNotificationOpened(HandleNotificationOpened)
          .EndInit();

        // Notifications arriving while the app is in focus are still shown as notifications.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    // Gets called when the player opens the notification.
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }
}
