// Stand-in for the absent product library Torritix.DordeTor.Client.NotificationDatabaseUpgrade: the previous version's notification tables and their maps.
using FluentNHibernate.Mapping;

namespace Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification.Entities
{
    public class AppSettings
    {
        public virtual string Key { get; set; }
        public virtual string Value { get; set; }
        public virtual bool IsEncrypted { get; set; }
    }

    public class AppSettingsMap : ClassMap<AppSettings>
    {
        public AppSettingsMap()
        {
            Id(x => x.Key).GeneratedBy.Assigned();
            Map(x => x.Value);
            Map(x => x.IsEncrypted);
        }
    }

    public class AddOnNotification
    {
        public virtual long Id { get; set; }
        public virtual string NotificationId { get; set; }
        public virtual string AddOnName { get; set; }
        public virtual string CampaignType { get; set; }
        public virtual double NextTriggerPointInHours { get; set; }
        public virtual long ModifiedTime { get; set; }
        public virtual int MaxNumberOfSuccess { get; set; }
        public virtual int MaxNumberOfFailure { get; set; }
        public virtual bool LastMethodExecutedStatus { get; set; }
        public virtual bool ExecuteOnSuccess { get; set; }
        public virtual long ExpiryDate { get; set; }
        public virtual string ErrorMessage { get; set; }
        public virtual string NextMethodToExecute { get; set; }
        public virtual string LastMethodExecuted { get; set; }
        public virtual string NextActionPeriod { get; set; }
        public virtual string AddOnStatus { get; set; }
        public virtual int CurrentNumberOfSuccess { get; set; }
        public virtual int CurrentNumberOfFailure { get; set; }
        public virtual int? AddOnStatusCode { get; set; }
        public virtual int NoOfClicks { get; set; }
        public virtual string AddOnData { get; set; }
    }

    public class AddOnNotificationMap : ClassMap<AddOnNotification>
    {
        public AddOnNotificationMap()
        {
            Id(x => x.Id).GeneratedBy.Identity();
            Map(x => x.NotificationId);
            Map(x => x.AddOnName);
            Map(x => x.CampaignType);
            Map(x => x.NextTriggerPointInHours);
            Map(x => x.ModifiedTime);
            Map(x => x.MaxNumberOfSuccess);
            Map(x => x.MaxNumberOfFailure);
            Map(x => x.LastMethodExecutedStatus);
            Map(x => x.ExecuteOnSuccess);
            Map(x => x.ExpiryDate);
            Map(x => x.ErrorMessage);
            Map(x => x.NextMethodToExecute);
            Map(x => x.LastMethodExecuted);
            Map(x => x.NextActionPeriod);
            Map(x => x.AddOnStatus);
            Map(x => x.CurrentNumberOfSuccess);
            Map(x => x.CurrentNumberOfFailure);
            Map(x => x.AddOnStatusCode);
            Map(x => x.NoOfClicks);
            Map(x => x.AddOnData);
        }
    }

    public class TakeOverNotification
    {
        public virtual long Id { get; set; }
        public virtual long QueueId { get; set; }
        public virtual string ActionTaken { get; set; }
    }

    public class TakeOverNotificationMap : ClassMap<TakeOverNotification>
    {
        public TakeOverNotificationMap()
        {
            Id(x => x.Id).GeneratedBy.Identity();
            Map(x => x.QueueId);
            Map(x => x.ActionTaken);
        }
    }

    public class NotificationDetails
    {
        public virtual long QueueId { get; set; }
        public virtual string NotificationType { get; set; }
        public virtual string NotificationTypeId { get; set; }
        public virtual string Name { get; set; }
        public virtual string AdditionalId { get; set; }
        public virtual string Status { get; set; }
        public virtual long CreatedTime { get; set; }
        public virtual long ModifiedTime { get; set; }
        public virtual bool IsClicked { get; set; }
        public virtual bool IsShownToUser { get; set; }
    }

    public class NotificationDetailsMap : ClassMap<NotificationDetails>
    {
        public NotificationDetailsMap()
        {
            Id(x => x.QueueId).GeneratedBy.Identity();
            Map(x => x.NotificationType);
            Map(x => x.NotificationTypeId);
            Map(x => x.Name);
            Map(x => x.AdditionalId);
            Map(x => x.Status);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.IsClicked);
            Map(x => x.IsShownToUser);
        }
    }
}
