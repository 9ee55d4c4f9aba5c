using FluentNHibernate.Mapping;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Maps the mentioned column of the database to the notification-related settings entity of object-relational mapper.
    /// </summary>
    public class AppSettingsMap : ClassMap<AppSettings>
    {
        public AppSettingsMap()
        {
            // Assigned key: Key must be set before saving, and two settings with the same Key
            // collide.
            Id(x => x.Key).GeneratedBy.Assigned();
            Map(x => x.Value);
            Map(x => x.IsEncrypted);
            Map(x => x.ModifiedTime);
        }
    }
}
