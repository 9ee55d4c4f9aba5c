/*
 * Bundles the settings that PerformAddOnPostAction in IUtilityProvider receives. A new instance
 * carries the defaults below, with both trigger times at 24. NotificationId and
 * CustomTorritixBackendMessage stay null until they are set.
 */
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{
    public class AddOnPostActionConfig
    {
        public string NotificationId { get; set; }
        public ENotificationStatus AddOnFinalStatus { get; set; } = ENotificationStatus.FileUploadSuccess;
        public int UploadFailedNextTriggerTime { get; set; } = 24; //In Hours
        public int NextTriggerPointInHours { get; set; } = 24;
        public bool ResetAddOnForNextIotPush { get; set; } = false;
        public bool SendInvalidAddOnDataToTorritix { get; set; } = true;
        public string CustomTorritixBackendMessage { get; set; }
    }
}
