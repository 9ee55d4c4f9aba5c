using FluentNHibernate.Mapping;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Maps the mentioned column of the database to the notification-related settings entity of object-relational mapper.
    /// </summary>
    public class CardDetailsMap : ClassMap<CardDetails>
    {
        public CardDetailsMap()
        {
            Id(x => x.Id).GeneratedBy.Identity();
            Map(x => x.AdditionalData);
            Map(x => x.ModifiedTime);
            // QueueId maps as a plain column, so NHibernate neither loads the notification nor
            // cascades deletes to this row.
            Map(x => x.QueueId);
        }
    }
}
