using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torritix.DordeTor.Client.Plugin.Notification.Interfaces
{
    /// <summary>
    /// Runs notifications and supplies the data that scripts need. The defaults matter to callers.
    /// ProcessNotificationAsync requests the secondary click-feed call unless isClickFeedRequired
    /// is false, and treats the push as non-silent unless isSilentPush is true. GetGlobalsAsync
    /// assumes no button click and a null notificationId. GetWacNotificationModel takes the queue
    /// id as a string, while the card and takeover methods in IDataAccessService take it as a long,
    /// so callers convert between the two.
    /// </summary>
    public interface INotificationProcessor
    {
        /// <summary>
        /// Processes the notification and takes the corresponding action.
        /// </summary>
        /// <param name="notificationBehavior">The notification behavior.</param>
        /// <param name="isClickFeedRequired">Flag to indicate whether to perform a secondary SRE cloud webservice call to add click feed.</param>
        /// <param name="isSilentPush">Flag to indicate whether notification to be sent to UI directly which the UI does not need to fire National Language event</param>
        /// <returns>Notification behavior with properties updated.</returns>
        Task<NotificationBehavior> ProcessNotificationAsync(NotificationBehavior notificationBehavior, bool isClickFeedRequired = true, bool isSilentPush = false);

        /// <summary>
        /// Writes the notification action to the log.
        /// </summary>
        /// <param name="notificationBehavior">The notification behavior.</param>
        /// <param name="clickFeedData">The click feed data to be written to the log.</param>
        void WriteNotificationActionToLog(NotificationBehavior notificationBehavior, List<ClickFeedLogs> clickFeedData);

        /// <summary>
        /// Indicates whether the feature corresponding to the feature ID value is available.
        /// </summary>
        /// <param name="feature">Feature ID to be tested for availability.</param>
        /// <returns>True if the feature is available, false otherwise.</returns>
        bool IsFeatureAvailable(EFeatureName feature);

        /// <summary>
        /// Gets the model that is used to populate the wac notification.
        /// </summary>
        /// <param name="queueId">Queue Id of the wac notification in notification db</param>
        /// <returns>Wac notification model</returns>
        WacNotificationModel GetWacNotificationModel(string queueId);

        /// <summary>
        /// Gets the object that has to be populated and passed to csx files by making the various
        /// property values as required by csx files.
        /// </summary>
        /// <param name="isButtonClick">Indicates whether button was clicked or not.</param>
        /// <param name="notificationId">NotificationId of the notification whose action was performed.</param>
        /// <returns></returns>
        Task<Globals> GetGlobalsAsync(bool isButtonClick = false, string notificationId=null);

        /// <summary>
        /// Path to the csx file corresponding to the inbuilt card behavior.
        /// </summary>
        string InBuiltCSXPath { get; }

        /// <summary>
        /// CSX file name corresponding to the in-built behavior.
        /// </summary>
        string InBuiltCardCsxFileName { get; }
    }
}
