// Stand-in for the absent product library Torritix.DordeTor.Client.DomainModel: data classes the notification plug-in uses.
namespace Torritix.DordeTor.Client.DomainModel
{
    // Imported by the plug-in with `using static`; none of its members is used.
    public static class Constants
    {
    }

    public class CardDetails : Notification.ActionResult
    {
        public long ID { get; set; }
        public long QueueId { get; set; }
        public string NotificationTypeId { get; set; }
        public string Name { get; set; }
        public EActionTaken Action { get; set; }
        public int Priority { get; set; }
        public long LastModifiedTime { get; set; }
        public NotificationType NotificationType { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }
    }

    // What an add-on's AddOnInput step returns; DataAccessService copies it by name onto the add-on's row.
    public class NotificationInput : Notification.ActionResult
    {
        public DateTime ExpiryDate { get; set; }
        public CampaignType CampaignType { get; set; }
        public int MaxNumberOfSuccess { get; set; }
        public int MaxNumberOfFailure { get; set; }
        public bool ExecuteOnSuccess { get; set; }
    }

    public class AddOnDetails
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool IsValid { get; set; }
        public string Status { get; set; }
        public string StatusCode { get; set; }
        public Dictionary<string, string> Details { get; set; }
    }

    public class AssetDetails
    {
    }

    public class DeviceDetails
    {
        public int SystemEndOfLife { get; set; }
        public string Platform { get; set; }
        public DateTime OOBEDate { get; set; }
    }

    public class InstallDetails
    {
        public string InstallBinDir { get; set; }
        public string ProgramDataDir { get; set; }
        public DateTime InstallDateTime { get; set; }
        public EProjectType ProjectType { get; set; }
        public string UpgradedFrom { get; set; }
        public string Version { get; set; }
    }

    public class WarrantyDetails
    {
    }

    public class HistorySummary
    {
    }

    public class PupGroup
    {
    }

    public class HardwareDiagResults
    {
    }

    public class OsRecoveryDetails
    {
        public string PreSetupResult { get; set; }
        public string RecoveryStatus { get; set; }
    }

    public class ClickFeedLogs
    {
        public string page { get; set; }
        public string pageSection { get; set; }
        public string details1 { get; set; }
        public string details2 { get; set; }
        public string sessionid { get; set; }
    }

    public class HistoryInfo
    {
        public string Status { get; set; }
        public string Title { get; set; }
        public DateTime UpdateDate { get; set; }
    }

    // The toast handed to the user-session app as JSON: every value is a string except SummaryOfGood.
    public class WacNotificationModel
    {
        public string NotificationQueueID { get; set; }
        public string TitleId { get; set; }
        public string DescriptionId { get; set; }
        public string SnoozingDuration { get; set; }
        public string PersistanceDuration { get; set; }
        public string IsShownToUser { get; set; }
        public string Name { get; set; }
        public string ModifiedDate { get; set; }
        public string TypeId { get; set; }
        public string ToastDuration { get; set; }
        public string ReminderButtonId { get; set; }
        public string HeroicImageFileName { get; set; }
        public string ButtonId { get; set; }
        public string SubTextId { get; set; }
        public object SummaryOfGood { get; set; }
        public string ShowUI { get; set; }
        public string SystemPlatform { get; set; }
    }

    public class CaseDetails
    {
        public string CaseId { get; set; }
        public string Status { get; set; }
    }

    // Read from FirstOneHourInstallAddOnDetails.json in the add-on CAB.
    public class InstallAddOnInfo
    {
        public AddOnNotificationIds FreshInstallNotificationIdForOneHourJob { get; set; }
        public AddOnNotificationIds UpgradeNotificationIdForOneHourJob { get; set; }
    }

    public class AddOnNotificationIds
    {
        public List<string> ConsumerNotificationIds { get; set; }
        public List<string> CommercialNotificationIds { get; set; }
    }

    public class RegisterResponse
    {
        public bool IsAnonymousRegistration { get; set; }
        public string RegistrationId { get; set; }
    }

    public class Proxy
    {
    }

    public class LaunchProcessArguments
    {
        public string ExePath { get; set; }
        public string Arguments { get; set; }
        public bool IsElevationRequired { get; set; }
        public string Output { get; set; }
    }
}
