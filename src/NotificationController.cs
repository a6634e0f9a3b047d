/*
 * Sets up OneSignal push handling and schedules local notifications, gated on the PlayerPrefs key
 * "HasPromtedForPush". Start registers the instance. If the key exists, it initialises OneSignal
 * with the received and opened handlers and cancels pending local notifications. The static
 * handlers log the payload, report the event to GameAnalyticsManager and store a description in
 * extraMessage. Each local notification sent takes the next id from a per-instance counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using OneSignalPush.MiniJSON;

public class NotificationController : MonoBehaviour
{
    /// <summary>
    /// Static because it is written from the static notification handlers.
    /// </summary>
    static string extraMessage;

    public string oneSignalAppId = "YOUR_ONESIGNAL_APP_ID";

    static NotificationController ourInstance;

    /// <summary>
    /// Starts at 0 for each new component; every send consumes one id.
    /// </summary>
    int notificationId = 0;

    bool hasInited = false;

    public static NotificationController GetInstance()
    {
        return ourInstance;
    }

    public void AskForPermission()
    {
    }

    void Start()
    {
        ourInstance = this;
        InitOneSignal();
    }

    public void InitOneSignal()
    {
        // Without the key, OneSignal is not started and neither handler is registered.
        if (PlayerPrefs.HasKey("HasPromtedForPush"))
        { 
            OneSignal.StartInit(oneSignalAppId)
            .HandleNotificationReceived(HandleNotificationReceived)
            .HandleNotificationOpened(HandleNotificationOpened)
           .EndInit();
            // Pending local notifications are cancelled on every init.
            ClearNotifications();
        }
    }

    public void ClearNotifications()
    {
        if (PlayerPrefs.HasKey("HasPromtedForPush"))
        {
            LocalNotification.CancelAllNotifications();
        }
    }

    /// <summary>
    /// The delay is in seconds; this overload sends whether or not the key exists, unlike the
    /// DateTime overload.
    /// </summary>
    public void SendNotification(string header, string message, int delay, bool useLargeIcon = false)
    {
        Debug.LogError("Adding notification " + (notificationId).ToString() + " in " + delay + "Sec ");
        LocalNotification.SendNotification(notificationId++, delay, header, message, Color.white, true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);
    }

    public void SendNotification(string header, string message, DateTime targetTime, bool useLargeIcon = false)
    {
        if (PlayerPrefs.HasKey("HasPromtedForPush"))
        {
            // Sent only once the push prompt key exists.
            LocalNotification.SendNotification(notificationId++, targetTime, header, message);
        }
    }

    // Gets called when the player receives the notification.
    private static void HandleNotificationReceived(OSNotification notification)
    {
        OSNotificationPayload payload = notification.payload;
        string message = payload.body;

        print("GameControllerExample:HandleNotificationReceived: " + message);
        print("displayType: " + notification.displayType);

        extraMessage = "Notification received with text: " + message;
        GameAnalyticsManager.NotificationRecieved();

        Dictionary<string, object> additionalData = payload.additionalData;


        // Without additional data the handler stops after logging; otherwise the data is
        // serialised with MiniJSON only for the log.
        if (additionalData == null)
        {
            Debug.Log("[HandleNotificationReceived] Additional Data == null");
            return;
        }

        Debug.Log(
            "[HandleNotificationReceived] message " +
            message +
            ", additionalData: " + Json.Serialize(additionalData)
        );

    }

    // Gets called when the player opens the notification.
    public static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        OSNotificationPayload payload = result.notification.payload;
        string message = payload.body;
        string actionID = result.action.actionID;

        print("GameControllerExample:HandleNotificationOpened: " + message);

        extraMessage = "Notification opened with text: " + message;
        GameAnalyticsManager.NotificationOpened();

        Dictionary<string, object> additionalData = payload.additionalData;
        if (additionalData == null)
        {
            Debug.Log("[HandleNotificationOpened] Additional Data == null");
        }
        else
        {
            Debug.Log(
                "[HandleNotificationOpened] message " +
                message +
                ", additionalData: " + Json.Serialize(additionalData)
            );
        }

        // A pressed button replaces extraMessage with its action id.
        if (actionID != null)
        {
            extraMessage = "Pressed ButtonId: " + actionID;
            return;
        }
    }
}
