using System;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Extra card data tied to a notification only by the QueueId number, with no mapped relation.
    /// QueueId is 0 until set.
    /// </summary>
    [Serializable]
    public class CardDetails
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
        /// Stores the additional data specific to card
        /// </summary>
        public virtual string AdditionalData { get; set; }

        /// <summary>
        /// Time of notification.
        /// </summary>
        public virtual long ModifiedTime { get; set; }
    }
}
