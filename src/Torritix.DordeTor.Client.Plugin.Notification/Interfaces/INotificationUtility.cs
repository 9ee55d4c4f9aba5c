using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torritix.DordeTor.Client.Plugin.Notification.Interfaces
{
    public interface INotificationUtility
    {

        /// <summary>
        /// Processes the add-on notifications asynchronously.
        /// Performs expansion and push
        /// </summary>
        /// <param name="notificationTypeIds">List containing the notification type ids</param>
        Task ProcessAddOnAsync(List<string> notificationTypeIds);

        /// <summary>
        /// Updates action taken state for add-on takeover notification
        /// </summary>
        /// <param name="notificationTypeId">The notification type Id</param>
        /// <param name="eActionTaken">Action taken by user</param>
        Task UpdateAddOnTakeoverNotificationActionAsync(string notificationTypeId, EActionTaken eActionTaken);

        /// <summary>
        /// Updates user action for specified notification item
        /// </summary>
        /// <param name="notificationTypeId">Notification type Id</param>
        /// <param name="eActionTaken">User action taken</param>
        /// <param name="queueId">Queue Id for this notification</param>        
        /// <returns>True if the actiontaken update succeeded, false for non online takeovers</returns>

        Task<bool> UpdateInBuiltTakeoverNotificationActionAsync(string notificationTypeId, EActionTaken eActionTaken, long queueId);


        /// <summary>
        /// Gets takeover details for the take over notification item
        /// </summary>
        /// <param name="notificationTypeId">Notification type Id</param>
        /// <returns>TakeOver Notification Details</returns>
        Task<TakeOverNotificationDetails> GetTakeOverDetailsAsync(string notificationTypeId);


        /// <summary>
        /// Gets all takeover notification details
        /// </summary>
        /// <returns>TakeOver Notification Details list</returns>
        Task<List<TakeOverNotificationDetails>> GetTakeOverNotificationListAsync();


        /// <summary>
        /// Handles the specified notification.
        /// Expands, stores the record and returns the behavior
        /// </summary>
        /// <param name="notificationName">name of the notification category</param>
        /// <param name="additionalId">additional identifier for dynamic notifications</param>
        /// <param name="isClickFeedRequired">To determine whether notification click feed is needed or not</param>
        /// <param name="isSilentPush">Silent Push</param>
        /// <returns>Behavior for the notification category</returns>
        Task<NotificationBehavior> HandleInBuiltNotificationAsync(string notificationName, string additionalId = "",bool isClickFeedRequired = true,bool isSilentPush=false);


        /// <summary>
        /// Updates the notification status of a notification
        /// </summary>
        /// <param name="queueId">Notification queue id</param>
        /// <param name="eNotificationStatus">New notification status</param>
        /// <returns>True if the notification status update succeeded, false otherwise</returns>
        Task<bool> UpdateNotificationStatusAsync(string queueId, ENotificationStatus eNotificationStatus);

        /// <summary>
        /// Updates the notification status of a notification
        /// </summary>
        /// <param name="notificationName">Name of the notification</param>
        /// <param name="eNotificationStatus">New notification status</param>
        /// <param name="additionalId">additional identifier for dynamic notifications</param>
        /// <returns>True if the notification status update succeeded, false otherwise</returns>
        Task<bool> UpdateWacNotificationStatusAsync(ENotificationName notificationName, ENotificationStatus eNotificationStatus, string additionalId = "");

        /// <summary>
        /// Get the notification history details
        /// </summary>
        /// <param name="startDate">filter startDate</param>
        /// <param name="endDate">filter endDate</param>
        /// <returns>Notification History details</returns>
        Task<List<HistoryInfo>> GetHistoryInfosAsync(DateTime startDate, DateTime endDate);


        /// <summary>
        /// Start addon build process for all addons
        /// </summary>
        Task<bool> ProcessAllCustomAddonsAsync();

        /// <summary>
        /// Give the wac notification action done based on query Id.
        /// </summary>
        ///  <param name="queueId">queueId</param>
        /// <returns>tuple</returns>
        Task<Tuple<bool, string, ENotificationName>> GetWacNotificationActionAsync(string queueId);

        /// <summary>
        /// Deletes notification in the notification queue
        /// </summary>
        /// <param name="QueueId">queueId of the notification to be deleted</param>
        Task DeleteNotificationAsync(string QueueId);

        /// <summary>
        /// Deletes notification in the notification queue
        /// </summary>
        /// <param name="notificationName">Name of the notification to be deleted</param>
        /// <param name="additionalId">AdditionalId of the notification to be deleted</param>

        Task DeleteNotificationAsync(ENotificationName notificationName, string additionalId = "");

        /// <summary>
        /// Get fresh install and first service veriables
        /// </summary>
        /// <param name="isFreshInstallServiceStart">IsFreshInstall variable</param>
        /// <param name="isFirstServiceStart">is first service start</param>
        void GetFreshInstallAndFirstServiceValues(out bool isFreshInstallServiceStart, out bool isFirstServiceStart);


        /// <summary>
        /// Register and excute schedular notifications
        /// </summary>
        void RegisterSchedularNotificationEvents(bool isFreshInstallServiceStart, bool isFirstServiceStart);


        /// <summary>
        /// register and process with System Accepts notifications
        /// </summary>
        void RegisterandProcessSystemAcceptsNotifications();

        /// <summary>
        /// Processes the cancel button click.
        /// </summary>
        /// <param name="queueId">The queue identifier.</param>
        void ProcessCancelBtnClick(string queueId);

        /// <summary>
        /// Processes the notification click.
        /// </summary>
        /// <param name="queueId">The queue identifier.</param>
        void ProcessNotificationClickWithoutUI(string queueId);

        /// <summary>
        /// Processes all valid and not shown notifications.
        /// </summary>
        void ProcessAllValidAndNotShownNotifications();

        /// <summary>
        /// Clears the toast notifications.
        /// </summary>
        void ClearAllToastNotifications();

        /// <summary>
        /// Registers for notification time out.
        /// </summary>
        /// <param name="notificationBehavior">The notification behavior.</param>
        void RegisterForNotificationTimeOut(NotificationBehavior notificationBehavior);

        /// <summary>
        /// Gets the wac notification model.
        /// </summary>
        /// <param name="queueId">The queue identifier.</param>
        /// <returns>Wac Notification Model</returns>
        WacNotificationModel GetWacNotificationModel(string queueId);

        /// <summary>
        /// Get the App setting value
        /// </summary>
        /// <param name="appSetting">SettingKey</param>
        /// <returns>Setting Value</returns>
        Task<string> GetAppSettingsValueAsync(EAppSetting appSetting);

        /// <summary>
        /// Update wac app setting value
        /// </summary>
        /// <param name="appSetting">Settings Key</param>
        /// <param name="value">Setting value</param>
        /// <param name="needsEncryption">needsEncryption</param>
        Task<bool> SaveAppSettingValueAsync(EAppSetting appSetting, string value, bool needsEncryption);

        /// <summary>
        /// Get all pending takeover card details.
        /// </summary>
        /// <returns>list of card details</returns>
        Task<List<CardDetails>> GetAllCardDetailsAsync();

        /// <summary>
        /// Update card details action state
        /// </summary>
        /// <param name="cardId">CardId</param>
        /// <param name="eActionTaken">EActionTaken</param>
        void UpdateCardDetailsAction(long cardId, EActionTaken eActionTaken);

        /// <summary>
        /// Get take over notification details based on notification id.
        /// </summary>
        /// <param name="notificationId">NotificationId</param>
        /// <returns>Take over notification details</returns>
        Task<TakeOverNotificationDetails> GetTakeOverNotificationDetailsAsync(string notificationId);

        /// <summary>
        /// Get take over notification details based on Queue id.
        /// </summary>
        /// <param name="queueId">Queue id</param>
        /// <returns>Take over notification details</returns>
        Task<TakeOverNotificationDetails> GetTakeOverDetailsBasedOnQueueIdAsync(long queueId);

        /// <summary>
        /// Get card details based on queue id
        /// </summary>
        /// <param name="queueId">Queue id</param>
        /// <returns>card details</returns>
        Task<CardDetails> GetCardDetailsBasedOnQueueIdAsync(long queueId);

        /// <summary>
        /// update the card details
        /// </summary>
        /// <param name="notificationTypeId">NotificationTypeId</param>
        void UpdateCardStatusUsingNotificationTypeId(string notificationTypeId, EActionTaken eActionTaken);

        /// <summary>
        /// Update the notification status to completed
        /// </summary>
        /// <param name="queueId">Queue id.</param>
        void SetNotificationStatusAsCompleted(string queueId);

        /// <summary>
        /// Gets the user notification state.
        /// </summary>
        /// <param name="idleTimeInSecs">The idle time in secs.</param>
        /// <returns>Returns the User Notification State</returns>
        UserNotificationState GetNotificationState(int idleTimeInSecs);

        /// <summary>
        /// Gets the behavior.
        /// </summary>
        /// <param name="notificationName">Name of the notification.</param>
        /// <param name="additionalId">The additional unique id.</param>
        /// <returns>Returns the Notification Behavior Details</returns>
        NotificationBehavior GetNotificationDetails(ENotificationName notificationName, string additionalId = "");


        /// <summary>
        /// Sends the toast notification.
        /// </summary>
        /// <param name="notificationBehavior">The notification details.</param>
        /// <param name="isClickFeedRequired">To determine whether notification click feed is needed or not</param>
        /// <param name="isSilentPush">Silent Push</param>
        /// <returns>True if the notification is sent, False otherwise.</returns>
        Task<NotificationBehavior> PushNotificationAsync(NotificationBehavior notificationBehavior, bool isClickFeedRequired = true,bool isSilentPush=false);

        /// <summary>
        /// Deletes the notification and take over information.
        /// </summary>
        /// <param name="notificationTypeId">The notification type identifier.</param>
        Task DeleteNotificationAndTakeOverAsync(string notificationTypeId);

        /// <summary>
        /// Gets the notification behavior details.
        /// </summary>
        /// <param name="notificationId">The notification unique identifier.</param>
        /// <param name="checkNotificationStatus">if set to <c>true</c> [check notification status].</param>
        /// <returns>Returns the Notification BehaviorDetails</returns>
        NotificationBehavior GetNotificationBehaviorDetails(string notificationId, bool checkNotificationStatus = true);

        /// <summary>
        /// Updates the wac notification.
        /// </summary>
        /// <param name="notificationTypeId">The notification type identifier.</param>
        /// <param name="status">The status.</param>
        /// <param name="isClicked">if set to <c>true</c> [is clicked].</param>
        /// <param name="isShownToUser">if set to <c>true</c> [is shown to user].</param>
        /// <param name="isRemoveToast">if set to <c>true</c> [is remove toast].</param>
        /// <returns>Returns boolean value</returns>
        bool UpdateWACNotificationStatus(string notificationTypeId, ENotificationStatus status, bool isClicked = true, bool isShownToUser = true, bool isRemoveToast = true);

        /// <summary>
        /// Removes the toast notification from wac.
        /// </summary>
        /// <param name="notificationTypeId">The notification type identifier.</param>
        void RemoveToastNotificationFromWac(string notificationTypeId);
        /// <summary>
        /// executes addon current state.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        Task ExecuteAddonCurrentStateAsync(string notificationId);

        /// <summary>
        /// check notifications enable state for SA Os and FIX
        /// </summary>
        /// <returns>Returns if notifications are enabled</returns>
        bool IsNotificationsEnabledInSystem();

        /// <summary>
        /// Gets the notification information 30 days back for the type specified
        /// </summary>
        /// <param name="status">The type of notification - Shown to user/ processed.</param>
        /// <returns>Notification details for the list mentioned.</returns>
        Task<List<NotificationBehavior>> GetThirtyDaysOldNotificationDetailsBasedOnStatusAsync(ENotificationStatus status);

        /// <summary>
        /// Deletes all notifications.
        /// </summary>
        /// <returns>returns true if all notifications are deleted.</returns>
        bool DeleteAllNotifications();

        /// <summary>
        /// Start the Db diagnostics and convert the fields data as needed
        /// Runs in background
        /// </summary>
        /// <param name="isUpgrade">Called from main/upgrade</param>
        Task StartDbMigrationAsync(bool isUpgrade = false);
    }
}
