/*
 * Maps every property of AddOnNotification to a column named after it, so a property added to the
 * entity is not persisted until a matching Map line is added here.
 */
using FluentNHibernate.Mapping;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    public class AddOnNotificationMap : ClassMap<AddOnNotification>
    {
        public AddOnNotificationMap()
        {
            // The database assigns Id on insert, so a new add-on only gets its Id once NHibernate
            // has saved it.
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
            Map(x => x.CurrentNumberOfFailure);
            Map(x => x.CurrentNumberOfSuccess);
            // AddOnStatusCode is an int?, so this column accepts NULL for add-ons that have no
            // code yet.
            Map(x => x.AddOnStatusCode);
            Map(x => x.AddOnStatus);
            Map(x => x.NoOfClicks);
            Map(x => x.AddOnData);
            Map(x=>x.TorritixBackendUploadRetryCount);
        }
    }
}
