using System;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Key-value row holding one notification setting as text. Key is the primary key, chosen by
    /// the caller rather than generated.
    /// </summary>
    [Serializable]
    public class AppSettings
    {
        /// <summary>
        /// Used for the identification of the AppSetting in the Database
        /// </summary>
        public virtual string Key { get; set; }

        /// <summary>
        /// Stores the notification-related setting value stored as string.
        /// </summary>
        public virtual string Value { get; set; }

        /// <summary>
        /// 1 if the value has to be encrypted, 0 otherwise.
        /// </summary>
        public virtual bool IsEncrypted { get; set; }

        /// <summary>
        /// Will store the DateTime as epoch for DataLogger.log workflow
        /// </summary>
        public virtual long ModifiedTime { get; set; }
    }
}
