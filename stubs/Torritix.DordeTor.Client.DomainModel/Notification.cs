// Stand-in for the absent product library Torritix.DordeTor.Client.DomainModel: notification results returned by the in-built and add-on scripts.
namespace Torritix.DordeTor.Client.DomainModel.Notification
{
    // What a script step returns; NotificationBehavior, CardDetails and NotificationInput derive from it.
    public class ActionResult
    {
        public string AddOnName { get; set; }
        public object AddOnData { get; set; }
        public ENotificationStatus AddOnStatus { get; set; }
        public int? AddOnStatusCode { get; set; }
        public string ErrorMessage { get; set; }
        public string LastMethodExecuted { get; set; }
        public bool LastMethodExecutedStatus { get; set; }
        public ENextActionPeriod NextActionPeriod { get; set; }
        public string NextMethodToExecute { get; set; }
        public double NextTriggerPointInHours { get; set; }
        public int NoOfClicks { get; set; }
        public string PageName { get; set; }
        // Holds the Roslyn ScriptState of the add-on script (the plug-in casts it back).
        public object ScriptState { get; set; }
    }

    public class NotificationBehavior : ActionResult
    {
        public long QueueId { get; set; }
        public string Name { get; set; }
        public string NotificationTypeId { get; set; }
        public NotificationType NotificationType { get; set; }
        public NotificationGroup GroupName { get; set; }
        public ETakeOverNotification Category { get; set; }
        public ENotificationStatus Status { get; set; }
        public int Priority { get; set; }
        public string AdditionalId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string SubTextId { get; set; }
        public string ButtonId { get; set; }
        public string ReminderButtonId { get; set; }
        public string HeroicImageFileName { get; set; }
        public string ToastDuration { get; set; }
        public int SnoozingDuration { get; set; }
        public double PersistentDuration { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string SessionId { get; set; }
        public int NotificationState { get; set; }
        public object SummaryOfGood { get; set; }
        public bool WacPushConditionMatched { get; set; }
        public bool IsWac { get; set; }
        public bool IsCard { get; set; }
        public bool IsTakeOver { get; set; }
        public bool TakeoverRequiredOnWacClick { get; set; }
        public bool IsShownToUser { get; set; }
        public bool ShowUI { get; set; }
        public bool ByPassDisable { get; set; }
        public bool CanSkipUserIdleAndStateCheck { get; set; }
        public bool IsDeferRetry { get; set; }
        public bool IsRemBtnActionReqForAddon { get; set; }
    }

    public class TakeOverNotificationDetails
    {
        public long QueueId { get; set; }
        public string NotificationId { get; set; }
        public NotificationType NotificationType { get; set; }
        public ETakeOverNotification Category { get; set; }
        public EActionTaken ActionTaken { get; set; }
        public int Priority { get; set; }
        public long LastModifiedTime { get; set; }
        public string FileContents { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
    }
}
