/*
 * Pairs a notification id with a list of file names; both may be null.
 */
using System.Collections.Generic;

namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{
    public class CabFileDetails
    {
        public string? NotificationId { get; set; }
        public List<string>? Files { get; set; }
    }
}
