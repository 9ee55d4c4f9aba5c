using Torritix.DordeTor.Client.DataStore;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Entities;
using Torritix.DordeTor.Client.Plugin.Notification.Helper;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using System;
using System.Collections.Generic;
using CardDetails = Torritix.DordeTor.Client.DomainModel.CardDetails;

namespace Torritix.DordeTor.Client.Plugin.Notification.Interfaces
{
    /// <summary>
    /// Represents the interface of all the data access service methods.
    /// </summary>
    public interface IDataAccessService
    {
        /// <summary>
        /// Gets configured unit of work object to be used to execute db transaction within a single connection.
        /// </summary>
        IUnitOfWork<DataAccessService> UnitOfWork { get; }

        /// <summary>
        /// Adds a row to the AddonDefinition based on the validation result 
        /// </summary>
        /// <param name="notificationInput">Notification input of the add-on</param>
        /// <param name="notificationId">Each add-on will have a unique ID</param>
        /// <returns>True if record got added successfully to the db.</returns>
        bool SaveAddOnDefinition(NotificationInput notificationInput, string notificationId);
        
        /// <summary>
        /// Update the row in AddonDefinition based on the execute result
        /// </summary>
        /// <param name="actionResult">ActionResult return by the add on on execute</param>
        /// <param name="notificationId">Id of the notification to update</param>
        /// <returns>True if record got added successfully to the db.</returns>
        bool UpdateAddOnDefinition(ActionResult actionResult, string notificationId);

        /// <summary>
        /// Adds a row in NotificationChecksumDetails for each file in addon
        /// </summary>
        /// <param name="fileCheckSums">Each item will have file name and checksum value</param>
        /// <returns>True if record got added successfully to the db.</returns>
        bool SaveNotificationFileDetails(List<FileCheckSum> fileCheckSums);

        /// <summary>
        /// Updates the status of an Add-On.
        /// </summary>
        /// <param name="notificationId">Id of the plugin.</param>
        /// <param name="status">Status of the add-on</param>
        /// <returns>True if update is successful. False otherwise.</returns>
        bool UpdateAddOnStatus(string notificationId, ENotificationStatus status);

        /// <summary>
        /// Gets all the TakeOverNotificationDetails
        /// </summary>
        /// <returns>Collection of all the takeOver notification details</returns>
        IEnumerable<TakeOverNotificationDetails> GetAllOpenTakeOverNotifications();

        /// <summary>
        /// Gets the add-on notification details based on notification ID.
        /// </summary>
        /// <param name="notificationId">ID of notification.</param>
        /// <returns>Add-On details.</returns>
        AddOnNotification GetAddOnNotification(string notificationId);

        /// <summary>
        /// Retrieves a list of FileCheckSum objects containing details about notification.
        /// </summary>
        /// <param name="notificationId">Unique identifier of notification</param>
        /// <returns>IEnumerable of FileCheckSum objects with file names and checksums.</returns>
        IEnumerable<FileCheckSum> GetNotificationChecksumValues(string notificationId);

        /// <summary>
        /// Save the response from UI for TakeOver Notification.
        /// </summary>
        /// <param name="response">Response from UI</param>
        /// <param name="additionalId">AdditionalId for notification</param>
        /// <returns>True if record got added successfully to the db.</returns>
        bool SaveTakeOverNotificationDetails(TakeOverNotificationDetails response, string additionalId = "");

        /// <summary>
        /// Gets all the NotificationBehavior which are valid.
        /// </summary>
        /// <returns>Collection of NotificationBehavior.</returns>
        IEnumerable<NotificationBehavior> GetAllValidNotifications();

        /// <summary>
        /// Gets all the NotificationBehavior which are valid and are not shown to the user.
        /// </summary>
        /// <returns>Collection of NotificationBehavior.</returns>
        IEnumerable<NotificationBehavior> GetAllValidNotificationsWhichAreNotShownToUser();

        /// <summary>
        /// Updates the notification status in the notification table.
        /// </summary>
        /// <param name="queueId">The queue id of the notification to search.</param>
        /// <param name="status">The new status of the notification.</param>
        /// <param name="additionalId">If additionalId field is available then pass </param>
        /// <returns>True if notification updated successfully, false otherwise.</returns>
        bool UpdateNotificationStatus(long queueId, ENotificationStatus status, string additionalId = "");

        /// <summary>
        /// Method to update notification status by queue id 
        /// </summary>
        /// <param name="queueId">Queue id of the notification</param>
        /// <param name="status">Status to be updated</param>
        /// <returns></returns>
        bool UpdateNotificationStatusByQueueId(string queueId, ENotificationStatus status);

        /// <summary>
        /// Deletes the notification and additionalDetails corresponding to these id's.
        /// The notification is found either based on notificationTypeId + additionalId or notificationTypeId +
        /// queueId.
        /// </summary>
        /// <param name="notificationTypeId">Notification type id of the notification to delete.</param>
        /// <param name="additionalId">Unique id of the notification which is meant to be deleted.</param>
        /// <param name="queueId">Unique id of the notification which is meant to be deleted.</param>
        /// <returns></returns>
        bool DeleteNotificationDetails(string notificationTypeId, string additionalId = "", long queueId = 0);

        /// <summary>
        /// Updates the notification action in the notification table.
        /// </summary>
        /// <param name="notificationId">Notification which has to be updated</param>
        /// <param name="eActionTaken">Action needs to be updated</param>
        /// <returns>True if notification updated successfully, false otherwise.</returns>
        bool UpdateNotificationActionStatus(string notificationId, EActionTaken eActionTaken);

        /// <summary>
        /// Updates action taken in the TakeOver row
        /// </summary>
        /// <param name="queueId">QueueId which has to be updated</param>
        /// <param name="eActionTaken"> assisted or unassisted</param>
        /// <returns>True if notification updated successfully, false otherwise.</returns>
        bool UpdateTakeoverStatusByQueueId(long queueId, EActionTaken eActionTaken);

        /// <summary>
        /// Get the list of notifications, addon, takeover based on the date provided, this is used for ClickFeedLogs
        /// </summary>
        /// <param name="startDate">Start date of the querying period</param>
        /// <param name="endDate">End date of the querying period</param>
        /// <returns>returns the list of notifications, addon and takeovers</returns>
        List<HistoryInfo> GetHistoryInfos(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Method to update queue status and isShown to user, isClicked
        /// </summary>
        /// <param name="queueId">queueId of the notification to update</param>
        /// <param name="newStatus">new status of the notification</param>
        /// <param name="isClicked">value of isClicked field to be updated</param>
        /// <param name="isShowToUser">value of the isShowToUser field to be updated</param>
        /// <returns></returns>
        bool UpdateNotificationQueueStatus(long queueId, ENotificationStatus newStatus = ENotificationStatus.None, bool isClicked = false, bool isShowToUser = false);
    
        /// <summary>
        /// Gets the value of the notification's required setting or feature.
        /// </summary>
        /// <param name="appSetting">The notification app setting to be read.</param>
        /// <returns>The value of the appsetting that was read.</returns>
        String GetAppSettingValue(EAppSetting appSetting);

        /// <summary>
        /// Saves the Notification Queue
        /// </summary>
        /// <param name="notificationBehavior">Notification Details</param>
        /// <returns>queueId</returns>
        Nullable<long> SaveNotificationQueue(NotificationBehavior notificationBehavior);

        /// <summary>
        /// Gets the Notification Behavior based on the queue Id
        /// </summary>
        /// <param name="queueId">queueId of the Notification</param>
        /// <param name="checkNotificationStatus">Flag to check notification status</param>
        /// <returns>Notification Behavior</returns>
        NotificationBehavior GetNotificationDetailsByQueueId(string queueId, bool checkNotificationStatus = true);

        /// <summary>
        /// Gets the Notification Behavior based on the notification name if it is not expired else returns null
        /// </summary>
        /// <param name="notificationName">notificationName of the Notification</param>
        /// <param name="additionalId">unique guid used by few notifications during showing card or takeover</param>
        /// <returns>Notification Behavior</returns>
        NotificationBehavior GetNotificationDetailsByName(string notificationName, string additionalId = "");

        /// <summary>
        /// Saves the notification-related setting in the database table
        /// </summary>
        /// <param name="appSetting">The notification app setting to be saved.</param>
        /// <param name="value">The value of the notification app setting.</param>
        /// <param name="needsEncryption">If true, indicates that the notification app setting required to be encrypted before saving.</param>
        /// <returns>True if value saved successfully, false otherwise.</returns>
        bool SaveAppSettingValue(EAppSetting appSetting, String value, bool needsEncryption = false);

        /// <summary>
        /// Gets notification queue id for particular notification type id and additionalId
        /// </summary>
        /// <param name="notificationTypeId"></param>
        /// <param name="additionId"></param>
        /// <returns>queue Id for particular notification</returns>
        long GetNotificationQueueId(string notificationTypeId, string additionId = "");

        /// <summary>
        /// Gets notification particular notification based on additional Id
        /// </summary>
        /// <param name="additionalId"></param>
        /// <returns>Notification details</returns>
        NotificationDetails GetNotificationBasedonAdditionalId(string additionalId);

        /// <summary>
        /// Check whether card is available for a particular additional Id like service tag
        /// </summary>
        /// <param name="additionalId"></param>
        /// <returns></returns>
        bool IsCardAvailableForAdditionalId(string additionalId);

        /// <summary>
        /// Gets the takeover details for a notification Id which has an open status
        /// </summary>
        /// <param name="notificationId"></param>
        /// <returns>NotificationData object</returns>
        NotificationData GetOpenTakeOverNotification(string notificationId);

        /// <summary>
        /// Gets the takeover details for a queueId which has an open status
        /// </summary>
        /// <param name="queueId"></param>
        /// <returns>TakeOverNotificationDetails object</returns>
        TakeOverNotificationDetails GetTakeOverBasedOnQueueId(long queueId);

        /// <summary>
        /// Gets all the scheduled add on notification the user has selected
        /// </summary>
        /// <returns>returns collection scheduled add-on notification</returns>
        List<AddOnNotification> GetAllScheduledAddOnNotifications();

        /// <summary>
        /// Update the values in the AddOnNotification object, limited to few restricted properties.
        /// </summary>
        /// <param name="addOnNotification">Addon which has to be updated</param>
        /// <returns>'True' when addon got updated successfully.</returns>
        bool UpdateAddOnRestrictedProperties(AddOnNotification addOnNotification);

        /// <summary>
        /// Method to update Torritix Backend Upload SubAgent RetryCount on addon Notifcation.
        /// </summary>
        /// <param name="notificationId">NotificationId of the addon Notification.</param>
        /// <returns>True or False.</returns>
        bool UpdateTorritixBackendUploadRetryCount(string notificationId);

        /// <summary>
        /// Returns the list of add-ons which are older than 30 days.
        /// Only completed add-ons which have their status code either Success or HardBlocker will be returned.
        /// </summary>
        /// <returns>List of add-on notification</returns>
        IEnumerable<AddOnNotification> GetThirtyDaysOldCompletedCustomAddons();

        /// <summary>
        /// Increments the success count of the add-on notification.
        /// </summary>
        /// <returns>returns true on successful increment of success count or false otherwise.</returns>
        bool IncrementAddOnSuccessCount(string notificationId);
        
        /// <summary>
        /// Executes non-queries for Inserting and Updating
        /// </summary>
        /// <param name="dordeTorDB"></param>
        /// <param name="sqlQueries"></param>
        /// <returns></returns>
        bool UpdateDordeTorDB(DordeTorDB dordeTorDB, IEnumerable<string> sqlQueries);

        /// <summary>
        /// Executes queries for reading from DB
        /// </summary>
        /// <param name="dordeTorDB"></param>
        /// <param name="sqlQuery"></param>
        /// <returns></returns>
        List<Object> ReadDordeTorDB(DordeTorDB dordeTorDB, String sqlQuery);

        /// <summary>
        /// Gets all the card details
        /// </summary>
        /// <returns></returns>
        List<CardDetails> GetAllCardDetails();

        /// <summary>
        /// Gets card details based on queueId
        /// </summary>
        /// <param name="queueId"></param>
        /// <returns></returns>
        CardDetails GetCardDetailsBasedOnQueueId(long queueId);

        /// <summary>
        /// Save the response from UI for Card.
        /// </summary>
        /// <param name="response">Response from UI</param>
        /// <returns>True if record got added successfully to the db.</returns>
        bool SaveCardDetails(CardDetails response);

        /// <summary>
        /// Updates action taken in the Cards row
        /// </summary>
        /// <param name="cardId">CardId which has to be updated</param>
        /// <param name="eActionTaken"> assisted or unassisted</param>
        /// <returns>True if notification updated successfully, false otherwise.</returns>
        bool UpdateCardStatus(long cardId, EActionTaken eActionTaken);

        /// <summary>
        /// Counterpart of UpdateCardStatus that selects the card by notification type id instead of
        /// the card's own id, and takes the same EActionTaken values. It returns a bool like the
        /// other update methods. CardDetails in this interface means DomainModel.CardDetails
        /// through the using alias at the top, not the Entities.CardDetails entity, so the card
        /// methods here take and return the domain type.
        /// </summary>
        bool UpdateCardStatusUsingNotificationTypeId(string notificationTypeId, EActionTaken eActionTaken);

        /// <summary>
        /// Updates the ErrorMessage field of the add on notification
        /// </summary>
        /// <param name="notificationId">Notification id of the Add on</param>
        /// <param name="newMessage">New message that needs to be replaced</param>
        /// <returns></returns>
        bool UpdateAddOnErrorMessageField(string notificationId, string newMessage);

        /// <summary>
        /// Resets add on back to validation stage so that its execute method will be executed.
        /// </summary>
        /// <param name="notificationId">Notification id of the Add on</param>
        /// <returns></returns>
        bool ResetAddOnBackToValidationResult(string notificationId);

        /// <summary>
        /// Returns addons with IS_ADDON_IMMEDIATE_ACTION flag set and are older than 24 hours.
        /// </summary>
        /// <returns></returns>
        IEnumerable<AddOnNotification> GetImmediateActionAddonOlderBy24Hour();

        /// <summary>
        /// Deletes an App setting from DB.
        /// </summary>
        /// <param name="appSetting">The app setting to be deleted.</param>
        /// <returns>True if the operation is successful. False otherwise.</returns>
        bool DeleteAppSettingValue(EAppSetting appSetting);

        /// <summary>
        /// Updates the trigger period, last method and success or failure code.
        /// </summary>
        /// <param name="notificationId">Unique id of the add-on.</param>
        /// <param name="actionResult">The action result of the last method.</param>
        /// <returns>True if the add-on is updated successfully. False otherwise.</returns>
        bool UpdateNextTriggerMethod(string notificationId, ActionResult actionResult);

        /// <summary>
        /// Updates the add on data column.
        /// </summary>
        /// <param name="notificationId">Unique id of the add-on.</param>
        /// <param name="addOnData">The data that needs to be updated</param>
        /// <returns>True if the add-on is updated successfully. False otherwise.</returns>
        bool UpdateAddOnData(string notificationId, string addOnData);

        /// <summary>
        /// Deletes all the rows wrt notification id in NotificationDetails and AddonDefinition
        /// </summary>
        /// <param name="notificationId">Unique id of the notification</param>
        /// <returns>True if the delete operation is successful, False otherwise</returns>
        bool DeleteNotifications(string notificationId);
        
        /// <summary>
        /// Deletes all the rows wrt notification id in NotificationDetails, AddonDefinition and TakeOverNotification
        /// </summary>
        /// <param name="notificationId">Unique id of the notification</param>
        /// <returns>True if the delete operation is successful, False otherwise</returns>
        bool DeleteNotificationAndTakeOver(string notificationId);

        /// <summary>
        /// Deletes all the rows wrt notification id in NotificationChecksumDetails
        /// </summary>
        /// <param name="notificationId">Unique id of the notification</param>
        /// <returns>True if the delete operation is successful, False otherwise</returns>
        bool DeleteFileCheckSumDetails(string notificationId);
        
        /// <summary>
        /// Set NextMethod to execute to notification with notification Id
        /// </summary>
        /// <param name="notificationId"></param>
        /// <returns></returns>
        bool UpdateNextMethodToBeExecuted(string notificationId);

        /// <summary>
        /// Gets the notification details which are older than 30 days.
        /// </summary>
        /// <param name="status">Values of status could be Scheduled, Completed, Ignored or None
        /// where None will be used to get all the notification regardless of the status.</param>
        /// <returns>returns collection of notification details.</returns>
        List<NotificationBehavior> GetThirtyDaysOldNotificationDetailsBasedOnStatus(ENotificationStatus status);
        
        /// <summary>
        /// Gets all notification ids from the AddonNotification table.
        /// </summary>
        /// <returns>Collection of notification ids</returns>
        IEnumerable<string> GetNotificationIdsFromAddonNotification();

        /// <summary>
        /// Gets all notification ids from the NotificationDetails table.
        /// </summary>
        /// <returns>Collection of notification ids</returns>
        IEnumerable<string> GetNotificationIdsFromNotificationDetails();

        /// <summary>
        /// Altering tables fix for AIM-9930
        /// </summary>
        void AlterWacDetails();
    }
}
