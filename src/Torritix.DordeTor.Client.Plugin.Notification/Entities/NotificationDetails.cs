using System;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// One queued notification. QueueId is its identity key, assigned by the database on insert,
    /// and CardDetails, TakeOverNotification and WacDetails store that number to refer back to it.
    /// Those links are plain columns in the mappings, so NHibernate does not cascade between them.
    /// PersistentDuration is a double, so fractional days are allowed. The booleans default to
    /// false and CreatedTime to 0 until set.
    /// </summary>
    [Serializable]
    public class NotificationDetails
    {
        /// <summary>
        /// ID of the notification.
        /// </summary>
        public virtual long QueueId { get; set; }

        /// <summary>
        /// Notification type like "Toast"
        /// </summary>
        public virtual string NotificationType { get; set; }

        /// <summary>
        /// Name of the notification
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Notification type ID of the notification
        /// </summary>
        public virtual string NotificationTypeId { get; set; }

        /// <summary>
        /// No of days for which the notification is active.
        /// </summary>
        public virtual double PersistentDuration { get; set; }

        /// <summary>
        /// Will decide based on this field that whether Take Over needs to be created
        /// </summary>
        public virtual bool IsTakeOver { get; set; }

        /// <summary>
        /// Corresponds to whether the message is part of a card or overlay
        /// </summary>
        public virtual bool IsCard { get; set; }

        /// <summary>
        /// True when notification is of type wac. False otherwise.
        /// </summary>
        public virtual bool IsWac { get; set; }

        /// <summary>
        /// Priority of the notification.
        /// </summary>
        public virtual int Priority { get; set; }

        /// <summary>
        /// Group name of the notification.
        /// </summary>
        public virtual string GroupName { get; set; }

        /// <summary>
        /// Action taken by the user for this notification.
        /// </summary>
        public virtual string ActionTaken { get; set; }

        /// <summary>
        /// Time of notification.
        /// </summary>
        public virtual long CreatedTime { get; set; }

        /// <summary>
        /// True if the no prerequisite check is required to be performed prior to showing notification
        /// </summary>
        public virtual bool ByPassPreReqCheck { get; set; }

        /// <summary>
        /// True when takeover needs to be created on wacClick
        /// </summary>
        public virtual bool TakeoverRequiredOnWacClick { get; set; }
    }
}
