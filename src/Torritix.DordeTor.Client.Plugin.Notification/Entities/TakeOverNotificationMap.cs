using FluentNHibernate.Mapping;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Maps the mentioned column of the database to the notification-related settings entity of object-relational mapper.
    /// </summary>
    public class TakeOverNotificationMap : ClassMap<TakeOverNotification>
    {
        public TakeOverNotificationMap()
        {
            Id(x => x.Id).GeneratedBy.Identity();
            Map(x => x.Category);
            Map(x => x.ModifiedTime);
            Map(x => x.AdditionalData);
            // Plain column, not a relation: NHibernate does not load or cascade the notification
            // through QueueId.
            Map(x => x.QueueId);
        }
    }
}
