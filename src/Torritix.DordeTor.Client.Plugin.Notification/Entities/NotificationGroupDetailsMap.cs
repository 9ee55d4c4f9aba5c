using FluentNHibernate.Mapping;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Maps the mentioned column of the database to the notification-related settings entity of object-relational mapper.
    /// </summary>
    public class NotificationGroupDetailsMap : ClassMap<NotificationGroupDetails>
    {
        public NotificationGroupDetailsMap()
        {
            // Identity key: GroupId comes from the database on insert, hence the protected setter
            // on the entity.
            Id(x => x.GroupId).GeneratedBy.Identity();
            Map(x => x.GroupName);
            Map(x => x.IsEnabled);
            Map(x => x.ModifiedTime);
            Map(x => x.IsRequired);
        }
    }
}
