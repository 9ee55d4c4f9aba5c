/*
 * Groups a notification's details with its takeover, WAC and card parts; all four are nullable and
 * may be absent.
 */
using Torritix.DordeTor.Client.Plugin.Notification.Entities;

namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{
    public class NotificationData
    {
        public NotificationDetails? NotificationDetails { get; set; }

        public TakeOverNotification? TakeOverInfo { get; set; }

        public WacDetails? WacInfo { get; set; }

        public CardDetails? CardInfo { get; set; }

    }
}
