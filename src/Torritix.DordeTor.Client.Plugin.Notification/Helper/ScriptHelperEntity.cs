using Torritix.DordeTor.Client.AgentContracts;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    /// <summary>
    /// Represents the data objects for ScriptHelper.
    /// </summary>
    public static class ScriptHelperEntity
    {
        /// <summary>
        /// Response of the OS recovery pre set up.
        /// </summary>
        public class OsRecoveryPreSetUpResponse
        {
            /// <summary>
            /// Initialised to default, so both flags start false and Result starts null when a
            /// script never fills the response.
            /// </summary>
            public bool ErrorOccured { get; set; } = default;

            public bool IsOsPluginInstalled { get; set; } = default;

            /// <summary>
            /// Result of the OS recovery pre set up.
            /// </summary>
            public string Result { get; set; } = default;
        }
    }

}
