/*
 * Maps AddOnFileDetails to a table for FluentNHibernate, with a database-generated key and every
 * other property stored in a column of the same name.
 */
using FluentNHibernate.Mapping;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    public class AddOnFileDetailsMap : ClassMap<AddOnFileDetails>
    {
        public AddOnFileDetailsMap()
        {
            Id(x => x.Id).GeneratedBy.Identity();
            Map(x => x.NotificationId);
            Map(x => x.FileName);
            Map(x => x.CheckSumValue);
            Map(x => x.ModifiedTime);
        }
    }
}
