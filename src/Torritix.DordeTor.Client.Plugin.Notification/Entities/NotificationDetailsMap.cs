/*
 * Maps NotificationDetails for FluentNHibernate, storing each of its properties in a column of the
 * same name.
 */
using FluentNHibernate.Mapping;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Maps the mentioned column of the database to the notification-related settings entity of object-relational mapper.
    /// </summary>
    public class NotificationDetailsMap : ClassMap<NotificationDetails>
    {
        public NotificationDetailsMap()
        {
            // QueueId is the database-generated key; card, takeover and WAC rows keep this value
            // in their own QueueId columns as a plain long, not as a mapped reference.
            Id(x => x.QueueId).GeneratedBy.Identity();
            Map(x => x.NotificationType);
            Map(x => x.Name);
            Map(x => x.NotificationTypeId);
            Map(x => x.CreatedTime);
            Map(x => x.PersistentDuration);
            Map(x => x.IsTakeOver);
            Map(x => x.Priority);
            Map(x => x.GroupName);
            Map(x => x.TakeoverRequiredOnWacClick);
            Map(x => x.ByPassPreReqCheck);
            Map(x => x.IsCard);
            Map(x => x.IsWac);
            Map(x => x.ActionTaken);
        }
    }
}
