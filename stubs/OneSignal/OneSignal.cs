// Stand-in for the OneSignal push SDK: records the init and the handlers it is given and logs them; no notification arrives.
using System.Collections.Generic;

public class OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public static readonly List<string> Recorded = new List<string>();

    public static UnityBuilder StartInit(string appId, string googleProjectNumber = null)
    {
        Record("StartInit " + appId);
        return new UnityBuilder { appID = appId };
    }

    static void Record(string line)
    {
        Recorded.Add(line);
        UnityEngine.Debug.Log("[OneSignal] " + line);
    }

    public class UnityBuilder
    {
        public string appID;

        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
        {
            // The delegate is not kept, so it is never called; the OneSignal SDK calls it for each
            // notification that arrives.
            Record("HandleNotificationReceived set");
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            Record("HandleNotificationOpened set");
            return this;
        }

        public void EndInit()
        {
            Record("EndInit " + appID);
        }
    }
}

public class OSNotification
{
    public enum DisplayType { Notification }

    public DisplayType displayType;
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}
