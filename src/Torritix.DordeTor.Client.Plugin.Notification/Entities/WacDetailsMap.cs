/*
 * Maps WacDetails for FluentNHibernate, storing the click, display, snooze and button state of a
 * WAC notification with one same-named column per property.
 */
using FluentNHibernate.Mapping;
using FluentNHibernate.Mapping.Providers;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Maps the mentioned column of the database to the notification-related settings entity of object-relational mapper.
    /// </summary>
    public class WacDetailsMap : ClassMap<WacDetails>
    {
        public WacDetailsMap()
        {
            Id(x => x.Id).GeneratedBy.Identity();
            Map(x => x.IsClicked);
            Map(x => x.IsShownToUser);
            Map(x => x.ModifiedTime);
            Map(x => x.SnoozingDuration);
            Map(x => x.Status);
            Map(x => x.SessionId);
            Map(x => x.ToastDuration);
            Map(x => x.ButtonId);
            Map(x => x.HeroicImageFileName);
            Map(x => x.ShowUI);
            Map(x => x.ReminderButtonId);
            Map(x => x.AdditionalId);
            // QueueId is mapped as a plain number rather than a reference, so the link to
            // NotificationDetails is kept only by matching values.
            Map(x => x.QueueId);
            Map(x => x.IsDeferRetry);
            Map(x => x.IsRemBtnActionReqForAddon);
        }
    }
}
