/*
 * Holds the enums and string constants used by the add-on notification code: which key-value
 * operation to perform, a log severity, and the names of methods expected in a notification
 * script.
 */
namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{  
    /// <summary>
    /// Key-value data operations
    /// </summary>
    public enum AddOnDataOperation
    {
        /// <summary>
        /// As the first member, None has the value 0, which is also what an unassigned
        /// AddOnDataOperation field holds.
        /// </summary>
        None,
        AddKey,   
        DeleteKey,
        FindKey
    }

    public enum LogLevel
    {
        Info,
        Warning, 
        Error,
        Debug
    }

    /// <summary>
    /// Method names present in the script.
    /// These must match exactly.
    /// </summary>
    public static class NotificationScriptMethodName
    {
        /// <summary>
        /// Each value equals its constant's name. Because these are const, referencing assemblies
        /// copy the values in at build time, so changing one means rebuilding those callers too.
        /// </summary>
        public const string AddOnInput = "AddOnInput";
        public const string ValidationResult = "ValidationResult";
        public const string PreAction = "PreAction";
        public const string NotificationBehavior = "NotificationBehavior";
        public const string TakeOverNotificationDetails = "TakeOverNotificationDetails";
        public const string GetPageName = "GetPageName";
        public const string ExecuteAction = "ExecuteAction";
        public const string PostAction = "PostAction";
        public const string None = "None";
        public const string CardDetails = "CardDetails";
        public const string HandleSecondaryButtonClick = "HandleSecondaryButtonClick";
        public const string HandlePrimaryButtonClickWithoutUI = "HandlePrimaryButtonClickWithoutUI";
    }
}
