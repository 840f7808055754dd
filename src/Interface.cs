/*
 * Keeps a static first-in, first-out queue of notifications and two static events that UI
 * listeners subscribe to. Every ShowNotification overload passes its arguments to the
 * four-argument version. That version drops the request while the scene is paused; otherwise it
 * enqueues the notification and raises NotificationReceived, and a listener drains the queue by
 * calling GetNextNotification until it returns false. Because the queue and the events are static,
 * they outlive any single scene, so ClearDelegates is the way to drop old subscribers.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interface
{
    /// <summary>
    /// Duration given to notifications by the overloads that take no duration argument.
    /// </summary>
    private const float DEFAULT_NOTIFICATION_DURATION = 2f;

    private static List<Notification> _notifications;
    private static bool _freezeNotifications;

    static Interface()
    {
        _notifications = new List<Notification>();
    }

    public static bool FreezeNotifications
    {
        get { return _freezeNotifications; }
        set { _freezeNotifications = value; }
    }

    public static event NotificationReceivedDelegate NotificationReceived;

    public delegate void NotificationReceivedDelegate(bool showImmediately);

    public static event OpenShopDelegate OpenShop;

    public delegate void OpenShopDelegate();


    /// <summary>
    /// Removes every subscriber from both events; listeners must subscribe again to keep receiving
    /// them.
    /// </summary>
    public static void ClearDelegates()
    {
        NotificationReceived = null;
        OpenShop = null;
    }


    public static void OpenShopInterface(ShopKeeper shopKeeper)
    {
        OnOpenShop();
    }


    public static void ShowNotification(NotificationType type, string message)
    {
        ShowNotification(type, message, DEFAULT_NOTIFICATION_DURATION, false);
    }


    public static void ShowNotification(NotificationType type, string message, bool showImmediately)
    {
        ShowNotification(type, message, DEFAULT_NOTIFICATION_DURATION, showImmediately);
    }


    public static void ShowNotification(NotificationType type, string message, float duration)
    {
        ShowNotification(type, message, duration, false);
    }


    public static void ShowNotification(NotificationType type, string message, float duration, bool showImmediately)
    {
        if (SceneController.isPaused == false)
        {
            Notification notification = new Notification();

            if (Platform.currentPlatform == PlatformType.iPhone ||
                Platform.currentPlatform == PlatformType.AndroidPhone)
            {
                // Set type to story if the size is too large for the size of text
                if (type != NotificationType.Story && message.Length > 63)
                {
                    type = NotificationType.Story;
                }
            }

            notification.NotificationType = type;
            notification.Message = message;
            notification.Duration = duration;
            notification.ShowImmediately = showImmediately;

            if (showImmediately)
            {
                // Clear so the message appears immediately
                _notifications.Clear();
            }

            // After a showImmediately clear, this notification is the only entry, so it is the
            // next one GetNextNotification returns.
            _notifications.Add(notification);


            OnNotificationReceived(showImmediately);
        }
    }


    /// <summary>
    /// Pops the oldest notification. On an empty queue it returns false and hands back a new
    /// Notification, so the out parameter is always assigned.
    /// </summary>
    public static bool GetNextNotification(out Notification next)
    {
        if (_notifications.Count > 0)
        {
            next = _notifications[0];
            _notifications.RemoveAt(0);
            return true;
        }
        else
        {
            next = new Notification();
            return false;
        }
    }

    /// <summary>
    /// Raises the event only when it has subscribers, because invoking a null event would throw.
    /// </summary>
    private static void OnNotificationReceived(bool showImmediately)
    {
        if (NotificationReceived != null)
        {
            NotificationReceived(showImmediately);
        }
    }

    private static void OnOpenShop()
    {
        if (OpenShop != null)
        {
            OpenShop();
        }
    }
}
