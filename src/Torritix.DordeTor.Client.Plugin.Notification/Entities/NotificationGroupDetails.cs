using System;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Per-group enable switch for notifications. GroupId is database-assigned, so groups are told
    /// apart by it; GroupName is not declared unique in the mapping.
    /// </summary>
    [Serializable]
    public class NotificationGroupDetails
    {
        /// <summary>
        /// Used as a key.
        /// </summary>
        public virtual long GroupId { get; protected set; }

        /// <summary>
        /// This is the group name
        /// </summary>
        public virtual string GroupName { get; set; }

        /// <summary>
        /// Shows if the group is enabled or not for notification.
        /// </summary>
        public virtual bool IsEnabled { get; set; }

        /// <summary>
        /// Last modified or created time.
        /// </summary>
        public virtual long ModifiedTime { get; set; }

        /// <summary>
        /// Will let us know whether the bulk or low-level setting is required for a particular group or not.
        /// </summary>
        public virtual bool IsRequired { get; set; }
    }
}
