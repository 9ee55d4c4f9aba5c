namespace Torritix.DordeTor.Client.Plugin.Notification.Models.PluginMessages
{
    /// <summary>
    /// Message keys the plug-in hands to the UI.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Message key of a support case's status shown in a takeover notification.
        /// </summary>
        public enum CaseStatus
        {
            STATUS1,
            STATUS2,
            STATUS3,
            STATUS4,
            STATUS5,
            STATUS6,
            STATUS7,
            STATUS8
        }
    }
}
