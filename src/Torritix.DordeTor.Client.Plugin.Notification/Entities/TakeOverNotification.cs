using System;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Takeover record linked to a notification only through the QueueId number. Category and
    /// AdditionalData are free text, and Id is set by the database.
    /// </summary>
    [Serializable]
    public class TakeOverNotification
    {
        /// <summary>
        /// Used as a key.
        /// </summary>
        public virtual long Id { get; protected set; }

        /// <summary>
        /// QueueId will be used for referring notification
        /// </summary>
        public virtual long QueueId { get; set; }

        /// <summary>
        /// Category specifies whether it is an egg, debloat etc
        /// </summary>
        public virtual string Category { get; set; }

        /// <summary>
        /// Additional info which is specific for each notification.
        /// </summary>
        public virtual string AdditionalData { get; set; }

        /// <summary>
        /// Time of notification.
        /// </summary>
        public virtual long ModifiedTime { get; set; }
    }
}
