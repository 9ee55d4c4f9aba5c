using System;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Checksum row for one add-on file, linked to its add-on only through the NotificationId
    /// string. Id is set by the database on insert.
    /// </summary>
    [Serializable]
    public class AddOnFileDetails
    {
        /// <summary>
        /// Used as a key.
        /// </summary>
        public virtual long Id { get; protected set; }

        /// <summary>
        /// Tis the name of the notification.
        /// </summary>
        public virtual string NotificationId { get; set; }

        /// <summary>
        /// The name of the file.
        /// </summary>
        public virtual string FileName { get; set; }

        /// <summary>
        /// Check sum value of the file.
        /// </summary>
        public virtual string CheckSumValue { get; set; }

        /// <summary>
        /// File created time.
        /// </summary>
        public virtual long ModifiedTime { get; set; }
    }
}
