/*
 * Extends NotificationModel with a settable reference to a notification service.
 */
using DorneVik.Models;
using DorneVik.Interfaces;

namespace DorneVik.CustomControls
{
    public class LocalNotifications : NotificationModel
    {
        public INotificationService notificationService { get; set; }
    }
}
