/*
 * Ties one file name and its checksum string to a notification id.
 */
namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{
    public class FileCheckSum
    {
        public string FileName { get; set; }
        public string Checksum { get; set; }

        public string NotificationId { get; set; }

        

    }
}
