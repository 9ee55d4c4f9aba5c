/*
 * Stores and queries the notification plugin's state in the local database file
 * NotificationManager.db through one shared UnitOfWork, covering queue entries
 * (NotificationDetails, keyed by QueueId) with their per-queue WAC, takeover and card rows, add-on
 * records keyed by NotificationId, encrypted file checksums, and key/value app settings. Most
 * public methods follow one pattern: begin a transaction, read or edit tracked entities, commit,
 * and on an exception log, roll back and return a neutral value such as false, null, 0 or an empty
 * list. The constructor must run first, because it loads or creates the key that encrypts
 * checksums and settings and then seeds three settings. GetNotificationData and several other
 * helpers open and commit their own transactions, so callers run them before or after their own
 * transaction, not inside it. The class can also run raw SQL against other plugins' database files
 * by loading their data-access types through reflection.
 */
using Torritix.DordeTor.Client.AutoObjectMapper;
using Torritix.DordeTor.Client.DataStore;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Plugin.Notification.Entities;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.Utilities;
using Torritix.DordeTor.Client.Utilities.AddOnUtility;
using Torritix.DordeTor.Client.Utilities.File;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using CardDetails = Torritix.DordeTor.Client.Plugin.Notification.Entities.CardDetails;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    /// <summary>
    /// Notification Manager database access service
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class DataAccessService : IDataAccessService
    {
        #region Private members

        /// <summary>
        /// Stores the logger object
        /// </summary>
        private readonly ILogger Logger = LogManager.GetLogger(typeof(DataAccessService));

        /// <summary>
        /// Stores DataBase FileName
        /// </summary>
        private readonly string dbFilePath = "NotificationManager.db";

        /// <summary>
        /// Key passed to EncryptString and DecryptString. GetKeys fills it from the stored
        /// RandomSecureKey setting or from a newly generated key; it stays empty when
        /// GetRandomSecureKey returns an empty string, so later encryption runs with an empty key.
        /// </summary>
        private string _key = string.Empty;

        /// <summary>
        /// Default value written to the NotificationIdleTime setting each time the service is
        /// constructed. The constructor replaces it with "900" when the LowHealthScanPoc feature is
        /// on, otherwise "300" is saved.
        /// </summary>
        private readonly string NotificationIdleTime = "300";

        // Instance of Notification helper class
        private readonly INotificationHelper _notificationHelper;

        //Instance of External Helper class
        private readonly IExternalHelper _externalHelper;

        #endregion Private members

        #region Public Members

        /// <summary>
        /// Defines the UnitOfWork object which will be used for UnitOfWork related operations and Declaration
        /// </summary>
        public IUnitOfWork<DataAccessService> UnitOfWork { get; set; }

        #endregion Public Members

        #region Constructor

        /// <summary>
        /// Initializes an instance of the DataAccessService class
        /// </summary>
        /// <param name="externalHelper">passing the externalHelper.</param>
        /// <param name="notificationHelper">passing the notificationHelper.</param>
        public DataAccessService(IExternalHelper externalHelper, INotificationHelper notificationHelper)
        {
            // The unit of work is created before GetKeys, because GetKeys reads the
            // RandomSecureKey setting and may write a new one through this same instance.
            this.UnitOfWork = new UnitOfWork<DataAccessService>(dbFilePath, false);
            _externalHelper = externalHelper;
            // GetKeys runs before _notificationHelper is assigned and uses only _externalHelper,
            // which is why externalHelper is stored first. The key must be in place before any
            // value is encrypted or decrypted; the three settings saved below are stored
            // unencrypted.
            GetKeys();
            _notificationHelper = notificationHelper;

            // Blocks on the policy manager's asynchronous feature-state query. When
            // LowHealthScanPoc is enabled for the full launch context, the idle time becomes "900"
            // instead of the default "300".
            if (_notificationHelper.DependentPluginObject.PolicyManager.GetFeatureStateAsync(EFeatureName.LowHealthScanPoc, ELaunchContext.Full).GetAsyncResult(false))
            {
                NotificationIdleTime = "900";
            }
            // These three saves are upserts, so constructing the service overwrites any stored
            // values: the idle time follows the current feature state, and the session count and
            // last active session id restart at "0".
            SaveAppSettingValue(EAppSetting.NotificationIdleTime, NotificationIdleTime, false);
            SaveAppSettingValue(EAppSetting.NotificationSessionCount, "0", false);
            SaveAppSettingValue(EAppSetting.NotificationLastActiveSessionId, "0", false);
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Saves the Add on Notification Details
        /// </summary>
        /// <param name="notificationInput">Notification input for add on.</param>
        /// <param name="notificationId">Additional Notification Id for add on</param>
        /// <returns>Returns true/false based in insert status.</returns>
        public bool SaveAddOnDefinition(NotificationInput notificationInput, string notificationId)
        {
            // Each call inserts a new AddOnNotification row. It does not look for an existing row
            // with the same NotificationId; readers such as GetAllScheduledAddOnNotifications cope
            // with duplicates by keeping the first row per id.
            try
            {
                UnitOfWork.BeginTransaction();

                var addOnObj = new AddOnNotification();
                // CopyTo copies the input's properties first, so the explicit assignments below
                // take precedence for the fields that need conversion: timestamps become Unix time
                // and enums are stored as their names.
                notificationInput.CopyTo(addOnObj);
                addOnObj.NotificationId = notificationId;
                addOnObj.AddOnName = notificationInput.AddOnName;
                addOnObj.NoOfClicks = notificationInput.NoOfClicks;
                // ModifiedTime is what the 30-day cleanup query and the 24-hour immediate-action
                // query measure age from, so a newly saved add-on counts as fresh.
                addOnObj.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                addOnObj.ExpiryDate = notificationInput.ExpiryDate.ToUnixTimeStamp();
                // A new add-on starts In_Progress whatever status the input carries; later action
                // results move it on through UpdateAddOnDefinition.
                addOnObj.AddOnStatus = ENotificationStatus.In_Progress.ToString();
                addOnObj.CampaignType = notificationInput.CampaignType.ToString();
                addOnObj.NextActionPeriod = notificationInput.NextActionPeriod.ToString();
                addOnObj.NextTriggerPointInHours = notificationInput.NextTriggerPointInHours;
                UnitOfWork.Repository<AddOnNotification>().Create(addOnObj);

                UnitOfWork.CommitTransaction();
                return true;
            }
            catch(Exception ex)
            {
                // Any failure, including in CopyTo or a timestamp conversion, rolls back the
                // insert and reports false.
                Logger.Error("An exception occured While saving the Notification Definition : " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Update the result of ActionResult in AddOnNotification table
        /// </summary>
        /// <param name="actionResult">actionResult addon specific notificationInput.</param>
        /// <param name="notificationId">notfiationId of Addon to update.</param>
        /// <returns>Returns true/false based in update status.</returns>
        public bool UpdateAddOnDefinition(ActionResult actionResult, string notificationId)
        {
            // Stays false unless a row with this NotificationId is found, so a missing add-on
            // still commits an empty transaction but returns false.
            bool updateSuccess = false;
            try
            {
                UnitOfWork.BeginTransaction();

                // Read() returning null turns the lookup into null through the null-conditional
                // operator, which is handled the same as "not found".
                AddOnNotification addonObj = this.UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                if (addonObj != null)
                {
                    Logger.Debug("Updating Addon Definition details from Action result notificationInput");
                    // NextActionPeriod is replaced unconditionally, unlike the trigger point,
                    // error message and status code, which keep their stored values when the
                    // result leaves them empty.
                    addonObj.NextActionPeriod = actionResult.NextActionPeriod.ToString();

                    //If new next trigger time is 0 then no need to update, as it will be calculated later
                    if (actionResult.NextTriggerPointInHours != 0)
                    {
                        addonObj.NextTriggerPointInHours = actionResult.NextTriggerPointInHours;
                    }

                    addonObj.LastMethodExecutedStatus = actionResult.LastMethodExecutedStatus;
                    addonObj.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                    addonObj.LastMethodExecuted = actionResult.LastMethodExecuted;
                    addonObj.NextMethodToExecute = actionResult.NextMethodToExecute;
                    // A blank error message in the result keeps the stored one, so a later
                    // successful run does not clear an earlier error; UpdateNextMethodToBeExecuted
                    // and ResetAddOnBackToValidationResult are the methods that clear it.
                    addonObj.ErrorMessage = !string.IsNullOrWhiteSpace(actionResult.ErrorMessage) ? actionResult.ErrorMessage : addonObj.ErrorMessage;

                    // Once an add-on is UnInstalled, action results cannot move it to another
                    // status here; UpdateAddOnStatus and UpdateAddOnRestrictedProperties can still
                    // change it.
                    if (!string.Equals(addonObj.AddOnStatus, ENotificationStatus.UnInstalled.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        addonObj.AddOnStatus = actionResult.AddOnStatus.ToString();
                    }

                    // The stored click count grows by exactly one whenever the result reports any
                    // non-zero click count; the result's value is not added. Example: stored 4 and
                    // result 3 gives 5, result 0 keeps 4.
                    addonObj.NoOfClicks = actionResult.NoOfClicks == 0 ? addonObj.NoOfClicks : ++addonObj.NoOfClicks;
                    // A null status code in the result keeps the stored code; any non-null value,
                    // including an empty string, replaces it.
                    addonObj.AddOnStatusCode = actionResult.AddOnStatusCode == null ? addonObj.AddOnStatusCode : actionResult.AddOnStatusCode;

                    // Each failed run adds one to CurrentNumberOfFailure;
                    // UpdateAddOnRestrictedProperties can later overwrite this counter directly.
                    if (!actionResult.LastMethodExecutedStatus)
                    {
                        addonObj.CurrentNumberOfFailure += 1;
                    }

                    // The result's AddOnData must be null or a List<object>; another runtime type
                    // makes the cast throw, which rolls back the whole update and returns false. A
                    // null or empty list keeps the stored JSON, a non-empty one replaces it.
                    addonObj.AddOnData = MapAddOnDataValueToString(addonObj.AddOnData, (List<object>)actionResult.AddOnData);

                    updateSuccess = true;
                }

                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occured while saving ActionResult:" + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return updateSuccess;
        }

        /// <summary>
        /// Get the list of Completed, Not-Installed and failed with invalid trigger
        /// </summary>
        /// <returns>The list of AddOn specific details which is older than 30 days</returns>
        public IEnumerable<AddOnNotification> GetThirtyDaysOldCompletedCustomAddons()
        {
            // Stays null and is returned only when the query throws, so on failure callers get
            // null rather than an empty sequence.
            List<AddOnNotification> addOnNotifications = null;
            try
            {
                // A row qualifies when its status is UnInstalled, Completed or Failed, or when it
                // is InValid or Success with NextTriggerPointInHours equal to int.MaxValue; it
                // must also be modified at least 30 days ago and have a numeric NotificationId of
                // 10001 or more. Example: status "success", trigger point int.MaxValue, modified
                // 40 days ago, id "10005" is returned; the same row with id "42" is not.
                List<string> inActiveAddonState = new List<string>() { ENotificationStatus.UnInstalled.ToString(), ENotificationStatus.Completed.ToString(), ENotificationStatus.Failed.ToString() };
                List<string> eligibleStatusForNextPush = new List<string>() { ENotificationStatus.InValid.ToString(), ENotificationStatus.Success.ToString() };

                UnitOfWork.BeginTransaction();

                // Status matching ignores case. The conditions are joined with short-circuit &&,
                // so int.Parse runs only for rows that already pass the status and age checks;
                // such a row with a non-numeric NotificationId makes the query throw, and the
                // method then returns null.
                var customAddons = UnitOfWork.Repository<AddOnNotification>().Read()?
                    .Where(x => ((inActiveAddonState.Any(inActive => string.Equals(inActive, x.AddOnStatus, StringComparison.InvariantCultureIgnoreCase))
                                    || (eligibleStatusForNextPush.Any(eligibleStatus => string.Equals(eligibleStatus, x.AddOnStatus, StringComparison.InvariantCultureIgnoreCase)) && x.NextTriggerPointInHours == Int32.MaxValue))
                                    && x.ModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp() <= DateTime.Now.AddDays(-30)
                                    && int.Parse(x.NotificationId) >= 10001))
                    .ToList();

                UnitOfWork.CommitTransaction();

                return customAddons;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occured while checking for custom addon:" + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return addOnNotifications;
        }

        /// <summary>
        /// Updates the notification status of the notifications in the queue table.
        /// </summary>
        /// <param name="queueId">The queueId information.</param>
        /// <param name="status">The notification status</param>
        public bool UpdateNotificationStatusByQueueId(string queueId, ENotificationStatus status)
        {
            // Resolves the queue entry first, so an unknown or non-numeric queue id returns false
            // without touching the database. Passing the stored AdditionalId makes
            // UpdateNotificationStatus pick the WAC row bound to that id rather than the first
            // in-progress one.
            NotificationBehavior notificationBehavior = GetNotificationDetailsByQueueId(queueId);
            return notificationBehavior != null && UpdateNotificationStatus(notificationBehavior.QueueId, status, notificationBehavior.AdditionalId);
        }

        /// <summary>
        /// Update the status and also is show to user and modified time.
        /// </summary>
        /// <param name="queueId">queue id value</param>
        /// <param name="status">status mentions process the notification that status.</param>
        /// <param name="additionalId">additional id.</param>
        /// <returns>True/false in update the DB.</returns>
        public bool UpdateNotificationStatus(long queueId, ENotificationStatus status, string additionalId = "")
        {
            NotificationData notificationObj;
            try
            {
                // GetNotificationData manages its own transaction, so it runs before this method
                // begins its own. When no queue entry exists, WacInfo is null and no WAC row is
                // changed.
                notificationObj = GetNotificationData(queueId: queueId);
                UnitOfWork.BeginTransaction();

                WacDetails wacDetails = null;

                // With an additional id, only an In_Progress WAC row of this queue whose
                // AdditionalId matches (ignoring case) is picked; without one, the first
                // In_Progress WAC row of the queue is picked. Rows already in another status are
                // left as they are.
                if (!string.IsNullOrWhiteSpace(additionalId) && notificationObj.WacInfo != null)
                {
                    // if additional id is passed, status update for notification where additional id is matching.
                    wacDetails = this.UnitOfWork.Repository<WacDetails>().Read()?.FirstOrDefault(x => x.QueueId == notificationObj.NotificationDetails.QueueId &&
                                                                                                        string.Equals(x.Status, ENotificationStatus.In_Progress.ToString(), StringComparison.InvariantCultureIgnoreCase) &&
                                                                                                        string.Equals(x.AdditionalId, additionalId, StringComparison.InvariantCultureIgnoreCase));
                }
                else if (notificationObj.WacInfo != null)
                {
                    wacDetails = this.UnitOfWork.Repository<WacDetails>().Read()?.FirstOrDefault
                                                                                (x => x.QueueId == notificationObj.NotificationDetails.QueueId && string.Equals(x.Status, ENotificationStatus.In_Progress.ToString(), StringComparison.InvariantCultureIgnoreCase));
                }

                // if wacDetails is not null updated the given status.

                if (wacDetails != null)
                {
                    // Only the status changes here. ModifiedTime, IsShownToUser and IsClicked keep
                    // their values, so the 30-day age checks still count from the last time
                    // ModifiedTime was set elsewhere.
                    wacDetails.Status = status.ToString();
                }

                UnitOfWork.CommitTransaction();
                // For Completed, the queue entry's ActionTaken is also set to Completed in a
                // separate transaction. That method looks the entry up by NotificationTypeId and
                // takes the first match, which is not necessarily this queue entry when several
                // share the type id.
                if (status == ENotificationStatus.Completed)
                {
                    UpdateNotificationActionStatus(notificationObj.NotificationDetails.NotificationTypeId, EActionTaken.Completed);
                }

                return true;
            }
            catch (Exception ex)
            {

                Logger.Error("An exception occurred in UpdateNotificationStatus method: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Updates the AddOnStatus the notifications in the addon notification.
        /// </summary>
        /// <param name="notificationId">The unique addOn notification identifier.</param>
        /// <param name="status">The notification status</param>
        public bool UpdateAddOnStatus(string notificationId, ENotificationStatus status)
         {
            // An empty id is rejected before any transaction is opened. A missing record still
            // commits and returns true. Setting ModifiedTime restarts the age used by the 30-day
            // and 24-hour queries.
            try
            {
                if (string.IsNullOrEmpty(notificationId))
                {
                    Logger.Error("notificationId is empty");
                    return false;
                }
                UnitOfWork.BeginTransaction();

                AddOnNotification addOnNotification = this.UnitOfWork.Repository<AddOnNotification>()
                                                                .Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                if (addOnNotification != null)
                {
                    addOnNotification.AddOnStatus = status.ToString();
                    addOnNotification.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                }

                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred in UpdateAddOnStatus method: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Gets list of notification in queue table with requested status and modified time is older than 30 days
        /// </summary>
        /// <param name="status">The notification status to selectively filter</param>
        public List<NotificationBehavior> GetThirtyDaysOldNotificationDetailsBasedOnStatus(ENotificationStatus status)
        {
            // The status comparison here is an exact, case-sensitive match with the enum name,
            // unlike most queries in this class. Each matching WAC row is then expanded through
            // GetNotificationDetailsByQueueId, which opens its own transaction per queue id after
            // this one has been committed.
            List<NotificationBehavior> notificationBehaviors = new List<NotificationBehavior>();
            try
            {
                UnitOfWork.BeginTransaction();

                // Selects WAC rows whose ModifiedTime converts to a time at least 30 days before
                // now. Example: status Completed, row modified 31 days ago, is selected; one
                // modified 29 days ago is not.
                var wacDetails = UnitOfWork.Repository<WacDetails>().Read()?.Where
                                        (x => x.Status == status.ToString() && x.ModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp() <= DateTime.Now.AddDays(-30)).ToList();

                UnitOfWork.CommitTransaction();

                if (wacDetails != null)
                {
                    //For every notification queue fetch the additional details
                    foreach (long queueId in wacDetails.Select(x => x.QueueId))
                    {
                        var notificationBehavior = GetNotificationDetailsByQueueId(queueId.ToString());
                        // Queue ids whose queue entry is missing or fails to map return null from
                        // GetNotificationDetailsByQueueId and are skipped instead of aborting the
                        // whole list.
                        if (notificationBehavior != null)
                        {
                            notificationBehaviors.Add(notificationBehavior);
                        }
                    }
                }

                // remove the duplicate notifications
                notificationBehaviors = notificationBehaviors.Distinct().ToList();

                return notificationBehaviors;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred While getting notification details: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            // On failure a new empty list is returned, not null, so callers can iterate the result
            // without a null check.
            return Enumerable.Empty<NotificationBehavior>().ToList();
        }

        /// <summary>
        /// Save the checksum of a file with respect to the notificationId
        /// </summary>
        /// <param name="fileCheckSums"></param>
        /// <returns></returns>
        public bool SaveNotificationFileDetails(List<FileCheckSum> fileCheckSums)
        {
            // Works in two passes in one transaction: first it removes the stored checksum rows of
            // every NotificationId present in the input, then it inserts one new row per input
            // item. A null list throws at the first loop, rolls back and returns false.
            try
            {
                UnitOfWork.BeginTransaction();

                foreach (var item in fileCheckSums)
                {
                    //Delete if already have details, if unable to delete it doesnt mean that we can skip the save
                    var addonFileDetails = UnitOfWork.Repository<AddOnFileDetails>().Read()?.Where(x => x.NotificationId == item.NotificationId);
                    // Read() can return null, and an empty match needs no delete; in both cases
                    // the save continues, as the comment above says.
                    if (addonFileDetails != null && addonFileDetails.Any())
                    {
                        UnitOfWork.Repository<AddOnFileDetails>().Delete(addonFileDetails);
                    }
                }

                //Save the details
                var newFileDetails = fileCheckSums.Select(item => new AddOnFileDetails()
                {
                    CheckSumValue = EncryptSaString(item.Checksum),
                    FileName = item.FileName,
                    NotificationId = item.NotificationId,
                    ModifiedTime = DateTime.Now.ToUnixTimeStamp()
                });

                UnitOfWork.Repository<AddOnFileDetails>().Create(newFileDetails);

                UnitOfWork.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred in SaveNotificationFileDetails method: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Gets the notification details based on the queue identifier.
        /// </summary>
        /// <param name="queueId">The queue identifier.</param>
        /// <param name="checkNotificationStatus">select any Notifications even InProgress or Success</param>
        /// <returns>Notification object.</returns>
        public NotificationBehavior GetNotificationDetailsByQueueId(string queueId, bool checkNotificationStatus = true)
        {

            // Convert.ToInt64 turns a null string into 0, which GetNotificationData treats as "no
            // lookup", so the method returns null; a non-numeric string throws FormatException, is
            // logged and also yields null.
            try
            {
                NotificationData notificationObj = GetNotificationData(queueId: Convert.ToInt64(queueId));

                NotificationDetails notificationDetails = notificationObj.NotificationDetails;
                WacDetails wacDetails = notificationObj.WacInfo;
                NotificationBehavior output = null;

                // A missing queue entry leaves NotificationDetails null and the method returns
                // null. Enum.Parse is case-sensitive and throws for an unknown NotificationType
                // string, which also ends in null.
                if (notificationDetails != null)
                {
                    output = new NotificationBehavior()
                    {
                        IsTakeOver = notificationDetails.IsTakeOver,
                        NotificationType = (NotificationType)Enum.Parse(typeof(NotificationType), notificationDetails.NotificationType),
                        PersistentDuration = notificationDetails.PersistentDuration,
                        NotificationTypeId = notificationDetails.NotificationTypeId,
                        Name = notificationDetails.Name,
                        QueueId = notificationDetails.QueueId,
                        Priority = notificationDetails.Priority,
                        TakeoverRequiredOnWacClick = notificationDetails.TakeoverRequiredOnWacClick,
                        IsCard = notificationDetails.IsCard,
                        IsWac = notificationDetails.IsWac,
                        CreatedTime = notificationDetails.CreatedTime.ConvertToSystemDateTimeFromUnixTimeStamp()
                    };

                    // WAC-only fields such as SessionId, AdditionalId and Status are filled only
                    // when the queue entry has a WAC row; otherwise they keep
                    // NotificationBehavior's defaults.
                    if (notificationObj.WacInfo != null)
                    {
                        output.SnoozingDuration = wacDetails.SnoozingDuration;
                        output.ToastDuration = wacDetails.ToastDuration;
                        output.ButtonId = wacDetails.ButtonId;
                        output.HeroicImageFileName = wacDetails.HeroicImageFileName;
                        output.ReminderButtonId = wacDetails.ReminderButtonId;
                        output.SessionId = wacDetails.SessionId;
                        output.AdditionalId = wacDetails.AdditionalId;
                        // The stored Unix ModifiedTime becomes ModifiedDate; the current time is
                        // used only when its text form is empty.
                        output.ModifiedDate = !string.IsNullOrEmpty(wacDetails.ModifiedTime.ToString()) ? Convert.ToInt64(wacDetails.ModifiedTime).ConvertToSystemDateTimeFromUnixTimeStamp() : DateTime.Now;
                        output.IsShownToUser = wacDetails.IsShownToUser;
                        // Status must match an ENotificationStatus name exactly; an unknown or
                        // differently cased value throws and the whole lookup returns null.
                        output.Status = Enum.Parse<ENotificationStatus>(wacDetails.Status);
                        output.IsRemBtnActionReqForAddon = wacDetails.IsRemBtnActionReqForAddon;
                    }
                    return output;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting notification details: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            return null;
        }

        /// <summary>
        /// Gets the notification queue identifier in latest order based on the input information.
        /// </summary>
        /// <param name="notificationTypeId">The notification type identifier.</param>
        /// <param name="additionId">AdditionalId of the card</param>
        /// <returns>Queue identifier.</returns>
        public long GetNotificationQueueId(string notificationTypeId, string additionId = "")
        {
            // Returns the matching QueueId, or 0 when nothing matches or the query fails; 0 is
            // therefore the "not found" value seen by callers such as
            // SaveTakeOverNotificationDetails and DeleteNotificationDetails.
            try
            {
                NotificationDetails notificationDetails = null;
                UnitOfWork.BeginTransaction();

                // Without an additional id the newest entry (highest QueueId) with this type id is
                // chosen, ignoring case. With one, the entry must also own an In_Progress WAC row
                // with that AdditionalId, and the first joined match is taken without ordering.
                if (string.IsNullOrWhiteSpace(additionId))
                {
                    notificationDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()?.OrderByDescending(x => x.QueueId)
                                                                        .FirstOrDefault(x => string.Equals(x.NotificationTypeId, notificationTypeId, StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    notificationDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()
                        .Join(this.UnitOfWork.Repository<WacDetails>().Read(), notification => notification.QueueId, wac => wac.QueueId, (notification, wac) => new { notification, wac })
                        .Where(c => string.Equals(c.notification.NotificationTypeId, notificationTypeId, StringComparison.InvariantCultureIgnoreCase) &&
                                    string.Equals(c.wac.AdditionalId, additionId, StringComparison.InvariantCultureIgnoreCase) &&
                                    string.Equals(c.wac.Status, ENotificationStatus.In_Progress.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        .Select(c => c.notification)
                        .FirstOrDefault();
                }

                UnitOfWork.CommitTransaction();
                if (notificationDetails != null)
                {
                    return notificationDetails.QueueId;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting notification queueId: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            return 0;
        }

        /// <summary>
        /// Gets the notification details based on the notification name.
        /// </summary>
        /// <param name="notificationName">The notification name.</param>
        /// <returns>Notification object.</returns>
        public NotificationBehavior GetNotificationDetailsByName(string notificationName, string additionalId = "")
        {
            // Prefers a queue entry with this name (ignoring case) that has an In_Progress WAC
            // row, matching the additional id when one is given. Example: two entries named "X"
            // where only the second has an In_Progress WAC row gives the second entry with its WAC
            // data; if neither has one, the first "X" comes back without WAC data.
            try
            {
                UnitOfWork.BeginTransaction();
                WacDetails wacDetails = null;
                NotificationDetails notificationDetails = null;
                NotificationBehavior output = null;

                if (!string.IsNullOrWhiteSpace(additionalId))
                {
                    wacDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()
                        .Join(this.UnitOfWork.Repository<WacDetails>().Read(), notification => notification.QueueId, wac => wac.QueueId, (notification, wac) => new { notification, wac })
                        .Where(c => string.Equals(c.notification.Name, notificationName, StringComparison.InvariantCultureIgnoreCase) &&
                                    string.Equals(c.wac.AdditionalId, additionalId, StringComparison.InvariantCultureIgnoreCase) &&
                                    string.Equals(c.wac.Status, ENotificationStatus.In_Progress.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        .Select(c => c.wac)
                        .FirstOrDefault();
                }
                else
                {
                    wacDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()
                            .Join(this.UnitOfWork.Repository<WacDetails>().Read(), notification => notification.QueueId, wac => wac.QueueId, (notification, wac) => new { notification, wac })
                            .Where(c => string.Equals(c.notification.Name, notificationName, StringComparison.InvariantCultureIgnoreCase) &&
                                        string.Equals(c.wac.Status, ENotificationStatus.In_Progress.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        .Select(c => c.wac)
                        .FirstOrDefault();
                }

                if (wacDetails != null)
                {
                    notificationDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.QueueId == wacDetails.QueueId);
                }
                else
                {
                    // This fallback compares Name with ordinary, case-sensitive equality, unlike
                    // the join above, so a name that differs only in case from the stored one is
                    // found by the join but not here.
                    notificationDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.Name == notificationName);
                }

                UnitOfWork.CommitTransaction();
                if (notificationDetails != null)
                {
                    // Description and Title are set to empty strings. Priority, IsCard, IsWac and
                    // CreatedTime are not copied here, unlike in GetNotificationDetailsByQueueId.
                    output = new NotificationBehavior()
                    {
                        IsTakeOver = notificationDetails.IsTakeOver,
                        NotificationType = (NotificationType)Enum.Parse(typeof(NotificationType), notificationDetails.NotificationType),
                        PersistentDuration = notificationDetails.PersistentDuration,
                        Description = string.Empty,
                        Title = string.Empty,
                        NotificationTypeId = notificationDetails.NotificationTypeId,
                        Name = notificationDetails.Name,
                        QueueId = notificationDetails.QueueId,
                        TakeoverRequiredOnWacClick = notificationDetails.TakeoverRequiredOnWacClick,
                    };
                    if (wacDetails != null)
                    {
                        output.SnoozingDuration = wacDetails.SnoozingDuration;
                        output.ToastDuration = wacDetails.ToastDuration;
                        output.ButtonId = wacDetails.ButtonId;
                        output.HeroicImageFileName = wacDetails.HeroicImageFileName;
                        output.ReminderButtonId = wacDetails.ReminderButtonId;
                        // The stored Unix ModifiedTime becomes ModifiedDate; the current time is
                        // used only when its text form is empty.
                        output.ModifiedDate = !string.IsNullOrEmpty(wacDetails.ModifiedTime.ToString()) ? Convert.ToInt64(wacDetails.ModifiedTime).ConvertToSystemDateTimeFromUnixTimeStamp() : DateTime.Now;
                        output.IsShownToUser = wacDetails.IsShownToUser;
                    }
                    return output;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting notification details by name: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            return null;
        }

        /// <summary>
        /// Gets all open takeover card details 24 hours before
        /// </summary>
        /// <returns>Open takeover card details list</returns>
        public IEnumerable<TakeOverNotificationDetails> GetAllOpenTakeOverNotifications()
        {
            // Created before the try block so that, if a row fails to map, the takeovers collected
            // up to that point are still returned after the rollback.
            List<TakeOverNotificationDetails> takeOverNotifications = new ();
            try
            {
                UnitOfWork.BeginTransaction();

                // Queue entries whose ActionTaken equals the Generated or Waiting name exactly, in
                // ascending Priority order, so lower numbers come first in the result.
                var notification = this.UnitOfWork.Repository<NotificationDetails>().Read()
                                                  .Where(x => x.ActionTaken == EActionTaken.Generated.ToString() || x.ActionTaken == EActionTaken.Waiting.ToString())
                                                  .OrderBy(x => x.Priority);

                foreach (var notificationDetails in notification)
                {
                    var takeOverNotification = this.UnitOfWork.Repository<TakeOverNotification>().Read().FirstOrDefault(x => x.QueueId == notificationDetails.QueueId);
                    // A Generated entry is included as soon as it has a takeover row; a Waiting
                    // entry is included only when its takeover row was last modified more than 24
                    // hours ago. Example: Waiting and modified 30 hours ago is included, Waiting
                    // and modified 10 hours ago is not.
                    if (takeOverNotification != null &&
                        (notificationDetails.ActionTaken == EActionTaken.Generated.ToString() || takeOverNotification.ModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp().AddHours(24) < DateTime.Now))
                    {
                        takeOverNotifications.Add(new TakeOverNotificationDetails()
                        {
                            NotificationId = notificationDetails.NotificationTypeId,
                            NotificationType = (NotificationType)Enum.Parse(typeof(NotificationType), notificationDetails.NotificationType),
                            Category = (ETakeOverNotification)Enum.Parse(typeof(ETakeOverNotification), takeOverNotification.Category),
                            Priority = notificationDetails.Priority,
                            LastModifiedTime = takeOverNotification.ModifiedTime,
                            QueueId = notificationDetails.QueueId,

                        });
                    }
                }

                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While Getting all open take over: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            return takeOverNotifications;
        }

        /// <summary>
        /// Gets the takeover notification details based on the notificationId.
        /// </summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <returns>IEnumerable of Notification.</returns>
        public AddOnNotification GetAddOnNotification(string notificationId)
        {
            // Returns the first add-on row with this NotificationId, or null both when none exists
            // and when the read fails.
            try
            {
                UnitOfWork.BeginTransaction();

                var addon = this.UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                UnitOfWork.CommitTransaction();
                return addon;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting GetAddOnNotification method for NotificationId " + notificationId + " : " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return null;
        }

        /// <summary>
        /// Gets all Scheduled AddOn notifications.
        /// </summary>
        /// <returns>IEnumerable of Addon</returns>
        public List<AddOnNotification> GetAllScheduledAddOnNotifications()
        {
            try
            {
                // The Completed status counts as schedulable only for ids that
                // NotificationUtility.IsPredefinedAddon accepts.
                var predefinedIgnoreStatusList = new List<string>
                    {
                        ENotificationStatus.Completed.ToString()
                    };

                UnitOfWork.BeginTransaction();

                // Keeps Scheduled add-ons (ignoring case) whose status is Valid, InValid, Success
                // or Failed, or Completed for predefined ids; In_Progress and UnInstalled rows are
                // left out. DistinctBy keeps the first row per NotificationId. When Read() returns
                // null the chain yields null instead of an empty list.
                var addons = this.UnitOfWork.Repository<AddOnNotification>().Read()?
                                                                            .Where(x => string.Equals(x.NextActionPeriod, (ENextActionPeriod.Scheduled).ToString(), StringComparison.InvariantCultureIgnoreCase) &&
                                                                            (string.Equals(x.AddOnStatus, ENotificationStatus.Valid.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
                                                                             string.Equals(x.AddOnStatus, ENotificationStatus.InValid.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
                                                                             string.Equals(x.AddOnStatus, ENotificationStatus.Success.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
                                                                             string.Equals(x.AddOnStatus, ENotificationStatus.Failed.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
                                                                             (NotificationUtility.IsPredefinedAddon(x.NotificationId) && predefinedIgnoreStatusList.Any(IgnoreItem => string.Equals(IgnoreItem, x.AddOnStatus, StringComparison.InvariantCultureIgnoreCase))))).DistinctBy(x => x.NotificationId)?.ToList();

                UnitOfWork.CommitTransaction();
                return addons;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred While getting GetAllScheduledAndValidAddOnNotifications : " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return new List<AddOnNotification>();
        }

        /// <summary>
        /// Gets the notification details based on the queue identifier.
        /// </summary>
        /// <param name="additionalId">The additionalId information.</param>
        /// <returns>NotificationDetails object.</returns>
        public NotificationDetails GetNotificationBasedonAdditionalId(string additionalId)
        {
            // Uses the first WAC row with this AdditionalId in any status, ignoring case, and
            // returns its queue entry; null when either row is missing or the read fails.
            try
            {
                NotificationDetails notificationDetails = null;

                UnitOfWork.BeginTransaction();

                var wacDetails = this.UnitOfWork.Repository<WacDetails>().Read()?.FirstOrDefault(x => string.Equals(x.AdditionalId, additionalId, StringComparison.InvariantCultureIgnoreCase));

                if (wacDetails != null)
                {
                    notificationDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.QueueId == wacDetails.QueueId);
                }

                UnitOfWork.CommitTransaction();
                return notificationDetails;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred While getting GetAddOnNotification method: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            return null;
        }

        /// <summary>
        /// Gets the presence of a card based on additinID.
        /// </summary>
        /// <param name="additionalId">The additionalId information.</param>
        /// <returns>NotificationDetails object.</returns>
        public bool IsCardAvailableForAdditionalId(string additionalId)
        {
            // Only the first WAC row with this AdditionalId is examined, so a card attached to a
            // second queue entry with the same AdditionalId is not found. Returns false on error.
            try
            {
                CardDetails cardDetail = null;

                UnitOfWork.BeginTransaction();

                var wacDetails = this.UnitOfWork.Repository<WacDetails>().Read()?.FirstOrDefault(x => string.Equals(x.AdditionalId, additionalId, StringComparison.InvariantCultureIgnoreCase));

                if (wacDetails != null)
                {
                    cardDetail = this.UnitOfWork.Repository<CardDetails>().Read()?.FirstOrDefault(x => x.QueueId == wacDetails.QueueId);
                }

                UnitOfWork.CommitTransaction();
                return cardDetail != null;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred While checking Card availability for AdditionalId: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            return false;
        }

        /// <summary>
        /// Gets the takeover notification details based on the notificationId.
        /// </summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <returns>IEnumerable of Notification.</returns>
        public NotificationData GetOpenTakeOverNotification(string notificationId)
        {
            // Looks up by NotificationTypeId and returns the first matching entry with its
            // takeover, card and WAC rows; when none matches, the result is an empty
            // NotificationData with null members, not null.
            return GetNotificationData(notificationTypeId: notificationId);
        }

        /// <summary>
        /// Gets the takeover notification details based on the queueId.
        /// </summary>
        /// <param name="queueId">The queueId information.</param>
        public TakeOverNotificationDetails GetTakeOverBasedOnQueueId(long queueId)
        {
            // Needs both a queue entry and a takeover row; otherwise, or when a NotificationType
            // or Category string does not parse, the result is null. The only transaction used is
            // the one GetNotificationData opens and closes itself.
            TakeOverNotificationDetails takeOverNotification = null;
            try
            {
                var notification = GetNotificationData(queueId: queueId);
                if (notification != null && notification.NotificationDetails != null && notification.TakeOverInfo != null)
                {
                    takeOverNotification = new TakeOverNotificationDetails()
                    {
                        NotificationId = notification.NotificationDetails.NotificationTypeId,
                        NotificationType = (NotificationType)Enum.Parse(typeof(NotificationType), notification.NotificationDetails.NotificationType),
                        Category = (ETakeOverNotification)Enum.Parse(typeof(ETakeOverNotification), notification.TakeOverInfo.Category),
                        Priority = notification.NotificationDetails.Priority,
                        LastModifiedTime = notification.TakeOverInfo.ModifiedTime,
                        QueueId = notification.NotificationDetails.QueueId,
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting GetTakeOverBasedOnQueueId method: " + ex.Message);
            }
            return takeOverNotification;
        }

        /// <summary>
        /// Gets the file checksum values and file name for addOn notification.
        /// </summary>
        /// <param name="notificationId">The notificationId information.</param>
        public IEnumerable<FileCheckSum> GetNotificationChecksumValues(string notificationId)
        {
            // The Where query is deferred, so the rows are read while GetFileCheckSums enumerates
            // them, after the commit; errors thrown there, including decryption failures, are
            // caught below and give an empty list.
            List<FileCheckSum> fileCheckSumValues = new List<FileCheckSum>();
            try
            {
                UnitOfWork.BeginTransaction();

                var addOnFileDetails = this.UnitOfWork.Repository<AddOnFileDetails>().Read()?.Where(x => x.NotificationId == notificationId);

                UnitOfWork.CommitTransaction();

                return GetFileCheckSums(addOnFileDetails);
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting GetNotificationChecksumValues method: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return fileCheckSumValues;
        }

        /// <summary>
        /// Method to decrypt the checksum from the given addon file details.
        /// </summary>
        /// <param name="addOnFileDetails">Resource containing the properties to be checked.</param>
        private List<FileCheckSum> GetFileCheckSums(IEnumerable<AddOnFileDetails> addOnFileDetails)
        {
            // Decrypts each stored checksum with the current key and returns file name and
            // checksum only; the NotificationId is not copied. A null input yields an empty list.
            List<FileCheckSum> checksums = new List<FileCheckSum>();
            if (addOnFileDetails != null)
            {
                foreach (var item in addOnFileDetails)
                {
                    checksums.Add(new FileCheckSum()
                    {
                        Checksum = DecryptSaString(item.CheckSumValue),
                        FileName = item.FileName
                    });
                }
            }
            return checksums;
        }

        /// <summary>
        /// Get the notification Details
        /// </summary>
        /// <returns>List of Notification Details.</returns>
        public IEnumerable<NotificationBehavior> GetAllValidNotifications()
        {
            // Takes WAC rows whose Status equals "In_Progress" exactly and maps them inside the
            // transaction. The initial empty list is replaced by the helper's result, which is
            // null when Read() returns null.
            List<NotificationBehavior> notificationBehaviors = new List<NotificationBehavior>();
            try
            {
                UnitOfWork.BeginTransaction();
                //select all except Taken action notification details.
                var wacDetails = UnitOfWork.Repository<WacDetails>().Read()?
                                                    .Where(x => x.Status == (ENotificationStatus.In_Progress).ToString());
                notificationBehaviors = GetNotificationBehaviorsFromNotificationDetails(wacDetails);
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting pending addon: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return notificationBehaviors;
        }


        /// <summary>
        /// Get the notification Details which are not shown to user yet or not satisfying second in-memory condition check
        /// </summary>
        /// <returns>List of unfinished Notification; else null</returns>
        public IEnumerable<NotificationBehavior> GetAllValidNotificationsWhichAreNotShownToUser()
        {
            // Like GetAllValidNotifications, but also requires the row not yet shown to the user
            // and not marked for deferred retry. Returns null on error or when Read() returns
            // null.
            List<NotificationBehavior> notificationBehaviors = null;

            try
            {
                UnitOfWork.BeginTransaction();
                //select all except Taken action notification details.
                var wacDetails = UnitOfWork.Repository<WacDetails>().Read()?
                                                         .Where(x => x.Status == (ENotificationStatus.In_Progress).ToString()
                                                                     && x.IsShownToUser == false && x.IsDeferRetry == false);
                notificationBehaviors = GetNotificationBehaviorsFromNotificationDetails(wacDetails);
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred While getting AllValidNotificationsWhichAreNotShownToUser: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return notificationBehaviors;
        }

        /// <summary>
        /// Method to get NotificationBehaviors from NotificationDetails.
        /// </summary>
        /// <param name="wacDetails">wac details</param>
        /// <returns>Notification Behaviors</returns>
        private List<NotificationBehavior> GetNotificationBehaviorsFromNotificationDetails(IEnumerable<WacDetails> wacDetails)
        {
            // Returns null for a null input. Each WAC row costs one queue-entry lookup, so the
            // caller keeps its transaction open until the loop ends; WAC rows without a queue
            // entry are skipped.
            List<NotificationBehavior> notificationBehaviors = null;

            if (wacDetails != null)
            {
                //Map the take over notification details
                notificationBehaviors = new();
                foreach (var item in wacDetails)
                {
                    var notification = UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.QueueId == item.QueueId);
                    if (notification != null)
                    {
                        // TryParse is used here so an unknown NotificationType string does not
                        // abort the batch; such an entry is reported as Events. Example: a stored
                        // "Foo" maps to NotificationType.Events.
                        bool isValid = Enum.TryParse(typeof(NotificationType), notification.NotificationType, out var notificationType);
                        notificationBehaviors.Add(new NotificationBehavior()
                        {
                            IsTakeOver = notification.IsTakeOver,
                            NotificationType = isValid ? (NotificationType)notificationType : NotificationType.Events,
                            PersistentDuration = notification.PersistentDuration,
                            SnoozingDuration = item.SnoozingDuration,
                            ToastDuration = item.ToastDuration,
                            ButtonId = item.ButtonId,
                            HeroicImageFileName = item.HeroicImageFileName,
                            ReminderButtonId = item.ReminderButtonId,
                            Description = string.Empty,
                            Title = string.Empty,
                            NotificationTypeId = notification.NotificationTypeId,
                            IsShownToUser = item.IsShownToUser,
                            QueueId = item.QueueId,
                            Name = notification.Name,
                            ModifiedDate = !string.IsNullOrWhiteSpace(item.ModifiedTime.ToString()) ? Convert.ToInt64(item.ModifiedTime).ConvertToSystemDateTimeFromUnixTimeStamp() : DateTime.Now,
                            AdditionalId = item.AdditionalId,
                            CreatedTime = !string.IsNullOrWhiteSpace(notification.CreatedTime.ToString()) ? Convert.ToInt64(notification.CreatedTime).ConvertToSystemDateTimeFromUnixTimeStamp() : DateTime.Now,
                            TakeoverRequiredOnWacClick = notification.TakeoverRequiredOnWacClick
                        });
                    }
                }
            }

            return notificationBehaviors;
        }

        /// <summary>
        /// Gets the value from the AppSettings entity based on the key
        /// </summary>
        /// <param name="appSetting">Key whose value is to be retrieved</param>
        /// <returns>Retrieved Value</returns>
        public string GetAppSettingValue(EAppSetting appSetting)
        {
            AppSettings setting;
            string value = string.Empty;
            // The key setting is masked in the log even if it was stored unencrypted, which is how
            // GetKeys saves it.
            bool isSecret = appSetting == EAppSetting.RandomSecureKey;
            try
            {
                UnitOfWork.BeginTransaction();
                // The key match here is case-sensitive, while SaveAppSettingValue matches keys
                // ignoring case.
                setting = UnitOfWork.Repository<AppSettings>().Read()?.FirstOrDefault(x => x.Key == appSetting.ToString());
                UnitOfWork.CommitTransaction();

                if (setting != null)
                {
                    //Check if the data is encrypted
                    value = setting.IsEncrypted ? DecryptSaString(setting.Value) : setting.Value;
                    isSecret = isSecret || setting.IsEncrypted;
                }
            }
            catch (Exception ex)
            {
                UnitOfWork.RollbackTransaction();
                Logger.Error("Exception occured in GetAppSettingValues: " + ex.Message);
            }

            // Logging happens before defaults are applied, so the log shows the stored value (or
            // empty) rather than the default.
            Logger.Debug($"AppSetting key: {appSetting}, Value: {(isSecret ? "****" : value)}");
            // A missing, empty or whitespace value falls back to a default. Example:
            // IsNotificationEnabled stored as "" returns "true"; a missing
            // DefaultContentLanguageTag returns "en-US".
            if (string.IsNullOrWhiteSpace(value))
            {
                value = SetDefaultValueForAppSetting(appSetting);
            }

            return value;
        }

        /// <summary>
        /// Get key
        /// </summary>
        /// <returns>The Key Value</returns>
        public string GetRandomSecureKey()
        {
            // Returns the stored value as is, with no decryption. GetKeys tells three outcomes
            // apart: null when no row exists or Read() returns null, the stored text otherwise,
            // and string.Empty when the read throws.
            try
            {
                UnitOfWork.BeginTransaction();
                var secureKey = UnitOfWork.Repository<AppSettings>().Read()?.FirstOrDefault(x => x.Key == EAppSetting.RandomSecureKey.ToString())?.Value;
                UnitOfWork.CommitTransaction();
                return secureKey;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occured in GetRandomSecureKey: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return string.Empty;
        }

        /// <summary>
        /// Used to update the default value if the internal returned value is null or empty
        /// </summary>
        /// <param name="appSetting">The EAppSetting </param>
        /// <returns>Default value default content language tag is returned when culture is requested, If not the empty  return </returns>
        private static string SetDefaultValueForAppSetting(EAppSetting appSetting)
        {
            // Only five settings have defaults; every other key falls back to an empty string.
            string value;

            switch (appSetting)
            {
                case EAppSetting.DefaultContentLanguageTag:
                    value = "en-US";//Default value for contentLanguage is en-US in Notification Content document
                    break;
                case EAppSetting.IsNotificationEnabled:
                    value = "true";
                    break;
                case EAppSetting.IsAdminRightEnabled:
                    value = "true";
                    break;
                case EAppSetting.IsToastWithoutActionCenterEnabled:
                    value = "true";
                    break;
                case EAppSetting.IsRemoteConfigurationDisabled:
                    value = "true";
                    break;
                default:
                    value = string.Empty;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Saves or updates a key-value pair in the AppSettings database.
        /// </summary>
        /// <param name="appSetting">Key under AppSettings whose value has to be saved</param>
        /// <param name="value">Value to be saved in the DB</param>
        /// <param name="needsEncryption">Encrypt the value before saving to DB</param>
        /// <returns>True on Success and False on Failure</returns>
        public bool SaveAppSettingValue(EAppSetting appSetting, string value, bool needsEncryption = false)
        {
            // Upsert keyed on the enum name, matched ignoring case. IsEncrypted is stored
            // alongside the value so GetAppSettingValue knows whether to decrypt; saving a key
            // again without encryption clears the flag.
            bool result = false;
            // Encrypted values and the secure key are written to the log as "****" on both the
            // update and the insert path.
            string loggedValue = needsEncryption || appSetting == EAppSetting.RandomSecureKey ? "****" : value;

            try
            {
                UnitOfWork.BeginTransaction();
                var setting = UnitOfWork.Repository<AppSettings>().Read()?.FirstOrDefault(x => x.Key.Equals(appSetting.ToString(), StringComparison.InvariantCultureIgnoreCase));

                if (setting != null)
                {
                    //Update the DB
                    setting.Value = needsEncryption ? EncryptSaString(value) : value;
                    setting.IsEncrypted = needsEncryption;
                    setting.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                    Logger.Debug($"Updating AppSetting value of {appSetting} value as {loggedValue}");
                }
                else
                {
                    //Insert to DB
                    UnitOfWork.Repository<AppSettings>().Create(new AppSettings()
                    {
                        Key = appSetting.ToString(),
                        Value = needsEncryption ? EncryptSaString(value) : value,
                        IsEncrypted = needsEncryption,
                        ModifiedTime = DateTime.Now.ToUnixTimeStamp()
                    });
                    Logger.Debug($"Inserting AppSetting value of {appSetting} value as {loggedValue}");
                }

                UnitOfWork.CommitTransaction();
                result = true;
            }
            catch (Exception ex)
            {
                UnitOfWork.RollbackTransaction();
                Logger.Error("Exception occurred while saving the AppSetting value: " + ex.Message);
                result = false;
            }

            return result;
        }


        /// <summary>
        /// Saves the notification details to the DB via UI.
        /// </summary>
        /// <param name="response">Resource with the input parameters for the notification with action taken, queue id.</param>
        /// <param name="additionalId">Additional information that need to be saved.</param>
        /// <returns>True or False based on the execution status.</returns>
        public bool SaveTakeOverNotificationDetails(TakeOverNotificationDetails response, string additionalId = "")
        {

            try
            {
                // The queue entry is found by type id alone (the newest one); the additionalId
                // argument is stored as the takeover's AdditionalData, not used for the lookup.
                // When no entry exists, the lookup gives 0 and the takeover row is still created
                // with QueueId 0.
                long queueId = GetNotificationQueueId(response.NotificationId);

                UnitOfWork.BeginTransaction();

                var takeOverNotifications = UnitOfWork.Repository<TakeOverNotification>().Read()?.Where(x => x.QueueId == queueId);

                // Existing takeover rows for the queue are removed first, so after this call the
                // queue has exactly one takeover row from this path, carrying a fresh
                // ModifiedTime.
                if (takeOverNotifications != null && takeOverNotifications.Any())
                {
                    UnitOfWork.Repository<TakeOverNotification>().Delete(takeOverNotifications);
                }

                TakeOverNotification takeOverNotificationObj = new ()
                {
                    ModifiedTime = DateTime.Now.ToUnixTimeStamp(),
                    Category = response.Category.ToString(),
                    QueueId = queueId,
                    AdditionalData = additionalId
                };
                UnitOfWork.Repository<TakeOverNotification>().Create(takeOverNotificationObj);

                UnitOfWork.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While saving TakeOverNotificationDetails: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Deletes the relevant notification with that queueId from all the tables.
        /// </summary>
        /// <param name="notificationTypeId">The notification type identifier.</param>
        /// <param name="additionalId">AdditionalId of the card</param>
        /// <param name="queueId">QueueId of the notification to be deleted</param>
        /// <returns>Returns true/false based in delete status.</returns>
        public bool DeleteNotificationDetails(string notificationTypeId, string additionalId = "", long queueId = 0)
        {
            try
            {
                // Only WAC rows in one of these two statuses (ignoring case) are deleted further
                // down, and only then is the queue entry removed as well.
                var inActiveState = new List<string>
                    {
                        ENotificationStatus.In_Progress.ToString(),
                        ENotificationStatus.Completed.ToString()
                    };
                // A queueId of 0 means "resolve it": the first queue entry with this type id is
                // used. If none exists, queueId stays 0 and the queue-keyed lookups below find
                // rows stored with QueueId 0.
                if (queueId == 0)
                {
                    var notificationData = GetNotificationData(notificationTypeId: notificationTypeId);
                    if (notificationData.NotificationDetails is not null)
                    {
                        queueId = notificationData.NotificationDetails.QueueId;
                    }
                }
                UnitOfWork.BeginTransaction();

                // Checksum rows and the add-on row are matched by the type id itself, not the
                // queue id, so they are removed even when no queue entry was found.
                var fileDetails = UnitOfWork.Repository<AddOnFileDetails>().Read()?.Where(x => x.NotificationId == notificationTypeId);
                if (fileDetails != null)
                {
                    UnitOfWork.Repository<AddOnFileDetails>().Delete(fileDetails);
                }

                var takeOverNotification = UnitOfWork.Repository<TakeOverNotification>().Read()?.FirstOrDefault(x => x.QueueId == queueId);
                if (takeOverNotification != null)
                {
                    UnitOfWork.Repository<TakeOverNotification>().Delete(takeOverNotification);
                }

                var cardDetails = UnitOfWork.Repository<CardDetails>().Read()?.FirstOrDefault(x => x.QueueId == queueId);
                if (cardDetails != null)
                {
                    UnitOfWork.Repository<CardDetails>().Delete(cardDetails);
                }

                WacDetails wacDetails = null;

                // With an additional id, the WAC row must also match it, ignoring case. Example: a
                // WAC row in status Success is kept, and so is its queue entry, while the takeover
                // and card rows of that queue are still deleted.
                if (!string.IsNullOrWhiteSpace(additionalId))
                {
                    wacDetails = UnitOfWork.Repository<WacDetails>().Read()?
                        .FirstOrDefault(x => x.QueueId == queueId &&
                            inActiveState.Any(inActive => string.Equals(inActive, x.Status, StringComparison.InvariantCultureIgnoreCase)) &&
                            string.Equals(x.AdditionalId, additionalId, StringComparison.InvariantCultureIgnoreCase)
                        );
                }
                else
                {
                    wacDetails = UnitOfWork.Repository<WacDetails>().Read()?.FirstOrDefault(x => x.QueueId == queueId && inActiveState.Any(inActive => string.Equals(inActive, x.Status, StringComparison.InvariantCultureIgnoreCase)));
                }


                if (wacDetails != null)
                {
                    // The queue entry is deleted only together with a qualifying WAC row, so queue
                    // entries without WAC rows remain after this call.
                    UnitOfWork.Repository<WacDetails>().Delete(wacDetails);
                    var notificationDetails = UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.QueueId == queueId);
                    UnitOfWork.Repository<NotificationDetails>().Delete(notificationDetails);
                }

                //for addon notifications.
                var addOnNotification = UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationTypeId);

                if (addOnNotification is not null)
                {
                    UnitOfWork.Repository<AddOnNotification>().Delete(addOnNotification);
                }

                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting GetAddOnNotification method: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Encrypts the given text if encryption is required.
        /// </summary>
        /// <param name="valueToEncrypt">Value to be encrypted</param>
        /// <returns>Encrypted string</returns>
        private string EncryptSaString(string valueToEncrypt)
        {
            // Null or empty input is returned unchanged, so empty values are stored as is and
            // DecryptSaString likewise passes them through without calling the decryptor.
            if (!string.IsNullOrEmpty(valueToEncrypt))
            {
                return _externalHelper.EncryptionDecryption.EncryptString(valueToEncrypt, _key, null);
            }

            return valueToEncrypt;
        }

        /// <summary>
        /// Decrypts the given text if encryption is required.
        /// </summary>
        /// <param name="valueToDecrypt">Value to be decrypted</param>
        /// <returns>Decrypted string</returns>
        private string DecryptSaString(string valueToDecrypt)
        {
            if (!string.IsNullOrEmpty(valueToDecrypt))
            {
                return _externalHelper.EncryptionDecryption.DecryptString(valueToDecrypt, _key, null);
            }

            return valueToDecrypt;
        }

        /// <summary>
        /// Loads or creates the encryption key. An empty result (a failed read or an empty stored
        /// value) is logged and leaves _key empty; a non-null value becomes the key; null means no
        /// key row exists, so a new key is generated and saved unencrypted under RandomSecureKey.
        /// Data encrypted under one key can only be decrypted with that same key, so the stored key
        /// has to outlive the encrypted rows.
        /// </summary>
        private void GetKeys()
        {
            string retreivedKey = GetRandomSecureKey();
            if (retreivedKey == string.Empty)
            {
                Logger.Error("Unable to retreive the RandomSecureKey for notification plugin");
                return;
            }
            else if (retreivedKey != null)
            {
                _key = retreivedKey;
            }
            else
            {
                //Key is null, Generate new
                string newKey = _externalHelper.EncryptionDecryption?.GenerateRandomSecureKey();
                if (!string.IsNullOrWhiteSpace(newKey))
                {
                    _key = newKey;
                    Logger.Info($"RandomSecureKey generated and saved for notification plugin");
                    SaveAppSettingValue(EAppSetting.RandomSecureKey, _key, false);
                }
            }
        }

        /// <summary>
        /// Updates the Acknowledgment status IN NotificationDetails Table
        /// </summary>
        /// <param name="notificationId">The notification Id.</param>
        /// <param name="eActionTaken">The notification status value to be updated.</param>
        /// <returns>Returns true/false based in update status.</returns>
        public bool UpdateNotificationActionStatus(string notificationId, EActionTaken eActionTaken)
        {
            // Updates the first queue entry whose NotificationTypeId equals the id exactly.
            // Touching the takeover's ModifiedTime restarts the 24-hour wait that
            // GetAllOpenTakeOverNotifications applies to Waiting entries. Returns true even when
            // nothing matched.
            try
            {
                UnitOfWork.BeginTransaction();

                var notificationData = this.UnitOfWork.Repository<NotificationDetails>().Read()?
                                          .FirstOrDefault(x => x.NotificationTypeId == notificationId);

                if (notificationData != null)
                {
                    notificationData.ActionTaken = eActionTaken.ToString();

                    var takeOverNotificationObj = this.UnitOfWork.Repository<TakeOverNotification>().Read()?
                                            .FirstOrDefault(x => x.QueueId == notificationData.QueueId);

                    if (takeOverNotificationObj != null)
                    {
                        takeOverNotificationObj.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                    }
                }

                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While saving TakeOverNotificationDetails: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Updates the take over status IN NotificationDetails Table
        /// </summary>
        /// <param name="queueId">The queueId.</param>
        /// <param name="eActionTaken">The notification status value to be updated.</param>
        /// <returns>Returns true/false based in update status.</returns>
        public bool UpdateTakeoverStatusByQueueId(long queueId, EActionTaken eActionTaken)
        {
            // Both the queue entry and its takeover row must exist; otherwise nothing changes, but
            // the method still returns true.
            try
            {
                UnitOfWork.BeginTransaction();

                var notificationData = this.UnitOfWork.Repository<NotificationDetails>().Read()?
                                          .FirstOrDefault(x => x.QueueId == queueId);

                var takeOverNotificationObj = this.UnitOfWork.Repository<TakeOverNotification>().Read()?
                                           .FirstOrDefault(x => x.QueueId == queueId);

                if (notificationData != null && takeOverNotificationObj != null)
                {
                    //Update the Take over status
                    notificationData.ActionTaken = eActionTaken.ToString();
                    takeOverNotificationObj.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                }

                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While saving TakeOverNotificationDetails using queueID: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Transfers History information from database to Notification
        /// </summary>
        public List<HistoryInfo> GetHistoryInfos(DateTime startDate, DateTime endDate)
        {
            var historyInfos = new List<HistoryInfo>();

            try
            {
                // History covers add-ons with campaign type SELF or SELFCOMPLETE whose status is
                // In_Progress, UnInstalled or InValid, both matched ignoring case.
                var applicableCampaignTypeList = new List<string> {
                                                    CampaignType.SELF.ToString(),
                                                    CampaignType.SELFCOMPLETE.ToString()
                                                    };
                var applicableAddonStatusList = new List<string> {
                                                    ENotificationStatus.In_Progress.ToString(),
                                                    ENotificationStatus.UnInstalled.ToString(),
                                                    ENotificationStatus.InValid.ToString()
                                                    };
                UnitOfWork.BeginTransaction();

                // The date range is inclusive at both ends. The query is deferred and is
                // enumerated in the loop below after the commit; the ! operators only silence
                // nullable warnings.
                var addOnNotifications = UnitOfWork.Repository<AddOnNotification>().Read()?.Where(x =>
                                                                applicableCampaignTypeList.Any(applicableCampaignItem => applicableCampaignItem.Equals(x!.CampaignType, StringComparison.InvariantCultureIgnoreCase)) &&
                                                                x!.ModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp() >= startDate &&
                                                                x!.ModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp() <= endDate &&
                                                                applicableAddonStatusList.Any(applicableAddonItem => applicableAddonItem.Equals(x!.AddOnStatus, StringComparison.InvariantCultureIgnoreCase)));

                UnitOfWork.CommitTransaction();

                if (addOnNotifications is not null)
                {
                    foreach (var addOnNotification in addOnNotifications)
                    {
                        // The add-on's NotificationId is used as a queue type id; an entry appears
                        // in history only when that queue entry has a WAC row already shown to the
                        // user. Each lookup opens its own transaction.
                        NotificationData notificationData = GetNotificationData(notificationTypeId: addOnNotification.NotificationId);
                        if (notificationData is not null && notificationData.WacInfo is not null && notificationData.WacInfo.IsShownToUser)
                        {
                            HistoryInfo historyData = new()
                            {
                                Status = addOnNotification.AddOnStatus.ToString(),
                                Title = addOnNotification.AddOnName,
                                UpdateDate = addOnNotification.ModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp()
                            };

                            historyInfos.Add(historyData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting historyinfo: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            return historyInfos;
        }

        /// <summary>
        /// Saves the message queue with the Old ID passed or a new entry to queue table and as well in the tile table and return the Queue.
        /// </summary>
        /// <param name="notificationBehavior">Resource with the input parameters for the notification.</param>
        /// <returns>Notification Queue object.</returns>
        public long? SaveNotificationQueue(NotificationBehavior notificationBehavior)
        {
            NotificationDetails notifyData = null;
            try
            {
                // Entries that are not WAC notifications skip the WAC lookup entirely and go
                // straight to SaveNotificationDetails.
                if (notificationBehavior.IsWac == false)
                {
                    return SaveNotificationDetails(notificationBehavior)?.QueueId;
                }
                UnitOfWork.BeginTransaction();

                WacDetails wacDetails = null;

                // Looks for an existing In_Progress WAC row of this type id, also matching the
                // AdditionalId when one is given. The status comparison is case-sensitive here,
                // while type id and AdditionalId are compared ignoring case.
                if (!string.IsNullOrWhiteSpace(notificationBehavior.AdditionalId))
                {
                    // Select the wac notification including additional id
                    wacDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()
                                .Join(this.UnitOfWork.Repository<WacDetails>().Read(), notification => notification.QueueId, wac => wac.QueueId, (notification, wac) => new { notification, wac })
                                .Where(c => c.wac.Status.Equals(ENotificationStatus.In_Progress.ToString()) &&
                                        string.Equals(c.notification.NotificationTypeId, notificationBehavior.NotificationTypeId.ToString(), StringComparison.InvariantCultureIgnoreCase) &&
                                        string.Equals(c.wac.AdditionalId, notificationBehavior.AdditionalId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                .Select(c => c.wac).FirstOrDefault();
                }
                else
                {
                    // Select the wac notification without additional id
                    wacDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()
                         .Join(this.UnitOfWork.Repository<WacDetails>().Read(), notification => notification.QueueId, wac => wac.QueueId, (notification, wac) => new { notification, wac })
                         .Where(c => string.Equals(c.wac.Status, ENotificationStatus.In_Progress.ToString()) &&
                                    string.Equals(c.notification.NotificationTypeId, notificationBehavior.NotificationTypeId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                         .Select(c => c.wac)
                         .FirstOrDefault();
                }

                // The lookup transaction is committed before SaveWacDetails and
                // SaveNotificationDetails run, because both open transactions of their own on the
                // same unit of work.
                UnitOfWork.CommitTransaction();

                if (wacDetails != null)
                {
                    // Save wac details if already exists. add new queue Id if additional id is added.
                    SaveWacDetails(notificationBehavior, wacDetails.QueueId);

                    UnitOfWork.BeginTransaction();
                    notifyData = this.UnitOfWork.Repository<NotificationDetails>().Read().FirstOrDefault(x => x.QueueId == wacDetails.QueueId);
                    // The reused queue entry is marked Generated again so it counts as open in the
                    // card and takeover queries.
                    notifyData.ActionTaken = EActionTaken.Generated.ToString();
                    notifyData.IsWac = notificationBehavior.IsWac;
                    UnitOfWork.CommitTransaction();
                }
                else
                {
                    // Save notification details and wac details details if it is new one.
                    notifyData = SaveNotificationDetails(notificationBehavior);
                    // A null queue id from a failed SaveNotificationDetails makes SaveWacDetails
                    // log and return without creating a WAC row.
                    SaveWacDetails(notificationBehavior, notifyData?.QueueId);
                }

                // Runs after the save, so a new WAC row still stores the caller's SessionId; the
                // caller's object then carries the existing row's SessionId, or null when a new
                // row was created.
                notificationBehavior.SessionId = wacDetails?.SessionId;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred during saving Notification Queue in DB : " + ex.Message);
                //On Failure Roll Back
                this.UnitOfWork.RollbackTransaction();
            }

            // Null signals failure. If an exception happens after the queue entry was saved, the
            // saved QueueId is still returned.
            if (notifyData == null)
            {
                return null;
            }

            return notifyData.QueueId;
        }

        /// <summary>
        /// Method to save notification information to database.
        /// </summary>
        /// <param name="notificationBehavior">Resource with the input parameters for the notification.</param>
        /// <returns>Notification Queue object.</returns>
        private NotificationDetails SaveNotificationDetails(NotificationBehavior notificationBehavior)
        {
            NotificationDetails notifyData = null;
            try
            {
                UnitOfWork.BeginTransaction();
                bool actionTakenRequired = true;
                // Reuses the first entry with this type id only when the caller gave no
                // AdditionalId (null, not merely empty) and that entry is still Generated or
                // Waiting. Example: an existing Waiting entry with a null AdditionalId is reused;
                // an Acknowledged entry, or any call with an AdditionalId, inserts a new row.
                notifyData = UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.NotificationTypeId == notificationBehavior.NotificationTypeId);
                if (notifyData != null && notificationBehavior.AdditionalId is null)
                {
                    // If the notification exist, and notification action taken is required.
                    string actionTaken = notifyData.ActionTaken.ToString();
                    actionTakenRequired = !(string.Equals(actionTaken, EActionTaken.Generated.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
                            string.Equals(actionTaken, EActionTaken.Waiting.ToString(), StringComparison.InvariantCultureIgnoreCase));
                }

                if (actionTakenRequired)
                {
                    // actionTaken Required, insert a new notification details.
                    UnitOfWork.Repository<NotificationDetails>().Create(new NotificationDetails()
                    {
                        CreatedTime = notificationBehavior.CreatedTime == DateTime.MinValue ? DateTime.Now.ToUnixTimeStamp() : notificationBehavior.CreatedTime.ToUnixTimeStamp(),
                        NotificationType = notificationBehavior.NotificationType.ToString(),
                        PersistentDuration = notificationBehavior.PersistentDuration,
                        IsTakeOver = notificationBehavior.IsTakeOver,
                        Name = notificationBehavior.Name,
                        NotificationTypeId = notificationBehavior.NotificationTypeId,
                        Priority = notificationBehavior.Priority,
                        ByPassPreReqCheck = notificationBehavior.ByPassDisable,
                        GroupName = notificationBehavior.GroupName.ToString(),
                        IsCard = notificationBehavior.IsCard,
                        IsWac = notificationBehavior.IsWac,
                        ActionTaken = EActionTaken.Generated.ToString(),
                        TakeoverRequiredOnWacClick = notificationBehavior.TakeoverRequiredOnWacClick,
                    });

                    // The insert is committed before GetLastNotificationQueueId runs, since that
                    // method opens its own transaction; the row with the highest QueueId is then
                    // taken as the one just inserted.
                    UnitOfWork.CommitTransaction();
                    notifyData = GetLastNotificationQueueId()?.FirstOrDefault();
                }
                else
                {
                    // A reused entry is marked Generated again and takes the caller's IsWac and
                    // IsTakeOver flags; its other columns are kept.
                    notifyData.ActionTaken = EActionTaken.Generated.ToString();
                    notifyData.IsWac = notificationBehavior.IsWac;
                    notifyData.IsTakeOver = notificationBehavior.IsTakeOver;
                    UnitOfWork.CommitTransaction();
                }

            }
            catch (Exception ex)
            {
                //On Failure Roll Back
                Logger.Error("An exception occurred while saving notificationdetails: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            return notifyData;
        }

        /// <summary>
        /// Method to save Personalized notification with notification details based on additional id.
        /// </summary>
        /// <param name="notificationBehavior">Resource with the input parameters for the notification.</param>
        /// <param name="queueId">queue id of the notification.</param>
        private void SaveWacDetails(NotificationBehavior notificationBehavior, long? queueId)
        {
            try
            {
                // Without a queue id nothing can be linked, so the method logs and returns before
                // opening a transaction.
                if (!queueId.HasValue)
                {
                    Logger.Error("QueueId is null, not saving wac details in DB");
                    return;
                }
                UnitOfWork.BeginTransaction();

                // Matches by QueueId alone, so through this method a queue entry has at most one
                // WAC row, which later calls update in place.
                var wacDetails = this.UnitOfWork.Repository<WacDetails>().Read().FirstOrDefault(x => x.QueueId == queueId);

                if (wacDetails == null)
                {
                    UnitOfWork.Repository<WacDetails>().Create(new WacDetails()
                    {
                        IsClicked = false,
                        Status = ENotificationStatus.In_Progress.ToString(),
                        ModifiedTime = notificationBehavior.ModifiedDate == DateTime.MinValue ? DateTime.Now.ToUnixTimeStamp() : notificationBehavior.ModifiedDate.ToUnixTimeStamp(),
                        IsShownToUser = false,
                        SnoozingDuration = notificationBehavior.SnoozingDuration,
                        ToastDuration = notificationBehavior.ToastDuration,
                        ButtonId = notificationBehavior.ButtonId,
                        HeroicImageFileName = notificationBehavior.HeroicImageFileName,
                        ReminderButtonId = notificationBehavior.ReminderButtonId,
                        AdditionalId = notificationBehavior.AdditionalId,
                        QueueId = queueId.Value,
                        ShowUI = notificationBehavior.ShowUI,
                        SessionId = notificationBehavior.SessionId,
                        IsRemBtnActionReqForAddon = notificationBehavior.IsRemBtnActionReqForAddon,
                        IsDeferRetry = notificationBehavior.IsDeferRetry
                    });
                }
                else
                {
                    // Updating an existing row refreshes only these five fields; durations, button
                    // ids, image name, SessionId and the retry flags keep their stored values.
                    wacDetails.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                    wacDetails.IsShownToUser = false;
                    wacDetails.IsClicked = false;
                    wacDetails.Status = ENotificationStatus.In_Progress.ToString();
                    wacDetails.AdditionalId = notificationBehavior.AdditionalId;
                }

                UnitOfWork.CommitTransaction();

            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred while saving wac details: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
        }

        /// <summary>
        /// Gets the last notification queue identifier details.
        /// </summary>
        /// <returns>Queue identifier details object IQueryable<NotificationDetails>.</returns>
        private IEnumerable<NotificationDetails> GetLastNotificationQueueId()
        {
            // Returns the entries ordered by QueueId from highest to lowest. The ordering is
            // deferred, so the rows are read when the caller enumerates, after this transaction
            // has been committed. Null on error.
            IEnumerable<NotificationDetails> notificationDetails = null;
            try
            {
                UnitOfWork.BeginTransaction();
                notificationDetails = UnitOfWork.Repository<NotificationDetails>().Read()?.OrderByDescending(x => x.QueueId);
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred while fetching Last Notification Queue Id : " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return notificationDetails;
        }

        /// <summary>
        /// Update The Torritix Backend Upload Count
        /// </summary>
        /// <param name="notificationId">NotificationID of addonNotification </param>
        /// <returns>false on exception while updating else true</returns>
        public bool UpdateTorritixBackendUploadRetryCount(string notificationId)
        {
            // True only when the add-on exists; the count grows by one per call and ModifiedTime
            // is refreshed along with it.
            bool result = false;
            try
            {
                UnitOfWork.BeginTransaction();

                var addonObj = this.UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                if (addonObj != null)
                {
                    Logger.Debug("Updating Current Number Of Try.");
                    addonObj.TorritixBackendUploadRetryCount += 1;
                    addonObj.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                    result = true;
                }

                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occured while updating entry for Current Number Of Try:" + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return result;


        }

        /// <summary>
        /// Saves the message queue
        /// </summary>
        /// <param name="queueId">The queue id.</param>
        /// <param name="newStatus">Status of the Notification</param>
        /// <param name="isClicked">isClicked flag value in DB</param>
        /// <param name="isShowToUser">isShowToUser flag value in DB</param>
        /// <returns>Notification Queue object.</returns>
        public bool UpdateNotificationQueueStatus(long queueId, ENotificationStatus newStatus = ENotificationStatus.In_Progress, bool isClicked = false, bool isShowToUser = false)
        {
            // The defaults set In_Progress, not clicked and not shown. The result is true when the
            // queue entry exists, even without a WAC row. Example: a WAC entry updated to
            // Completed with isShowToUser true gets ActionTaken Generated and a WAC row that is
            // Completed and shown.
            bool status = false;
            try
            {
                UnitOfWork.BeginTransaction();

                // Set the action taken for the notification based on the new status.
                var notificationDetails = this.UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.QueueId == queueId);

                if (notificationDetails != null)
                {
                    // Takeover entries keep their ActionTaken. Others become Acknowledged for
                    // UnInstalled and Generated for any other status.
                    if (!notificationDetails.IsTakeOver)
                    {
                        notificationDetails.ActionTaken = newStatus == ENotificationStatus.UnInstalled ? EActionTaken.Acknowledged.ToString() : EActionTaken.Generated.ToString();
                    }
                    status = true;


                    // The WAC row is touched only for entries flagged IsWac; its ModifiedTime is
                    // reset to now with the status change.
                    if (notificationDetails.IsWac)
                    {
                        // Update the status for the notification in wac details table
                        var wacDetails = this.UnitOfWork.Repository<WacDetails>().Read()?.FirstOrDefault(x => x.QueueId == queueId);
                        // if personalized object is not null, update the values
                        if (wacDetails != null)
                        {
                            wacDetails.Status = newStatus.ToString();
                            wacDetails.IsClicked = isClicked;
                            wacDetails.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                            wacDetails.IsShownToUser = isShowToUser;
                            status = true;
                        }
                    }
                }

                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred during saving Notification Queue in DB : " + ex.Message);
                //On Failure Roll Back
                this.UnitOfWork.RollbackTransaction();
            }

            if (!status)
            {
                Logger.Info($"Db update is not succeeded for notification QueueId: {queueId}");
            }

            return status;
        }

        /// <summary>
        /// Map the existing addOn Data with the new addOnData to save in database. If No newData is passed, database value will be logged in.
        /// </summary>
        /// <param name="dbAddOnData">Existing addOnData value</param>
        /// <param name="addOnData">New addOnData value</param>
        /// <returns>AddOnData string value for database</returns>
        private static string MapAddOnDataValueToString(string dbAddOnData, List<object> addOnData)
        {
            // A null or empty new list keeps the stored JSON, normalising a blank stored value to
            // an empty string. Otherwise the new list replaces the stored data completely.
            // Example: stored "[1]" with new [2,3] becomes "[2,3]".
            if (addOnData is null || addOnData.Count == 0)
            {
                if (string.IsNullOrWhiteSpace(dbAddOnData))
                {
                    return string.Empty;
                }
                else
                {
                    return dbAddOnData;
                }
            }
            return System.Text.Json.JsonSerializer.Serialize(addOnData);
        }

        /// <summary>
        /// Update NotificationStatusCode, currentNumberOfFailure in AddOn Notification Table
        /// </summary>
        /// <param name="addOnNotification">Addon whose restricted properties to be updated.</param>
        /// <returns>Returns true/false based in update status.</returns>
        public bool UpdateAddOnRestrictedProperties(AddOnNotification addOnNotification)
        {
            try
            {
                // A null argument returns false before any transaction is opened.
                if (addOnNotification is null)
                {
                    return false;
                }
                UnitOfWork.BeginTransaction();

                AddOnNotification addonObj = this.UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == addOnNotification.NotificationId);

                if (addonObj != null)
                {
                    Logger.Debug("Updating AddOnNotification Restricted Properties");

                    // Both counters are copied unconditionally, so passing zeros resets them. The
                    // status changes only when the argument's status is non-blank, and ExpiryDate
                    // only when it is non-zero.
                    addonObj.CurrentNumberOfFailure = addOnNotification.CurrentNumberOfFailure;
                    addonObj.CurrentNumberOfSuccess = addOnNotification.CurrentNumberOfSuccess;
                    addonObj.AddOnStatus = !string.IsNullOrWhiteSpace(addOnNotification.AddOnStatus) ? addOnNotification.AddOnStatus : addonObj.AddOnStatus;
                    addonObj.ExpiryDate = addOnNotification.ExpiryDate != 0 ? addOnNotification.ExpiryDate : addonObj.ExpiryDate;
                }

                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occured while resetting addon restricted properties : " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Increment the CurrentNumberOfSuccess
        /// </summary>
        /// <param name="notificationId">Addon to be incremented</param>
        /// <returns>Returns true/false based in update status.</returns>
        public bool IncrementAddOnSuccessCount(string notificationId)
        {
            // Adds one to CurrentNumberOfSuccess; a missing add-on is not an error, and the method
            // still returns true.
            try
            {
                UnitOfWork.BeginTransaction();

                var addonObj = this.UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                if (addonObj != null)
                {
                    addonObj.CurrentNumberOfSuccess++;
                }

                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occured while incrementing addon CurrentNumberOfSuccess : " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Update the DordeTor database by passing the respective DB name and sqlQueries
        /// DB name is an enum with all DB acronyms as member value
        /// Just pass DB name as an enum into method parameter to update the respected sqlQueries passed to this same method
        /// Create the new queries suitable for the respective DB using SqliteAdapter or have the existing one.
        /// </summary>
        /// <param name="dordeTorDB">Database Name</param>
        /// <param name="sqlQueries">sqlCommands those need to be executed. sqlCommands can be single or multiple</param>
        /// <returns>true if all sqlQueries passed to this method updated to DB successfully.</returns>
        public bool UpdateDordeTorDB(DordeTorDB dordeTorDB, IEnumerable<string> sqlQueries)
        {
            // Routes a batch of SQL commands to one plugin database. For other plugins, the live
            // plugin object's runtime type serves only to reach its assembly, in which the named
            // data-access type is looked up. A null or empty batch, an unknown database or a
            // missing plugin object (whose GetType throws) all yield false.
            bool isUpdateSuccess = false;

            try
            {
                if (sqlQueries is null || !sqlQueries.Any())
                {
                    Logger.Error("UpdateDordeTorDB() method says : sqlQueries is null");
                    return isUpdateSuccess;
                }

                Type pluginType = null;

                switch (dordeTorDB)
                {
                    case DordeTorDB.CDS:
                        pluginType = this._notificationHelper.DependentPluginObject.CentralDataStore.GetType();
                        isUpdateSuccess = ProcessDordeTorDbUpdate(dordeTorDB, sqlQueries, pluginType, "Torritix.DordeTor.Client.Plugin.CentralDataStore.CentralDataStore");
                        break;

                    case DordeTorDB.SCHEDULER:
                        pluginType = this._notificationHelper.DependentPluginObject.Scheduler.GetType();
                        isUpdateSuccess = ProcessDordeTorDbUpdate(dordeTorDB, sqlQueries, pluginType, "Torritix.DordeTor.Client.Plugin.Scheduler.DataStore.SchedulerDataAccess");
                        break;

                    case DordeTorDB.UI_PLUGIN:
                        pluginType = this._notificationHelper.DependentPluginObject.UIPlugin.GetType();
                        isUpdateSuccess = ProcessDordeTorDbUpdate(dordeTorDB, sqlQueries, pluginType, "Torritix.DordeTor.Client.Plugin.UICore.DataStore.UIDataAccess");
                        break;

                    case DordeTorDB.FILEUPLOAD:
                        pluginType = this._notificationHelper.DependentPluginObject.FileUpload.GetType();
                        isUpdateSuccess = ProcessDordeTorDbUpdate(dordeTorDB, sqlQueries, pluginType, "Torritix.DordeTor.Client.Plugin.FileUploads.DataStore.FileUploadDataAccess");
                        break;

                    case DordeTorDB.PLUGINMANAGER:
                        pluginType = this._notificationHelper.DependentPluginObject.PolicyManager.GetType();
                        isUpdateSuccess = ProcessDordeTorDbUpdate(dordeTorDB, sqlQueries, pluginType, "Torritix.DordeTor.Client.Plugin.Policy.DataAccess");
                        break;

                    case DordeTorDB.NOTIFICATION:
                        // This plugin's own database uses its known file name
                        // NotificationManager.db, while the other branches pass the enum name plus
                        // ".db" as the file name.
                        isUpdateSuccess = RunSqlCommand<UnitOfWork<DataAccessService>>(sqlQueries, dbFilePath);
                        break;

                    case DordeTorDB.IOTPLUGIN:
                        pluginType = this._notificationHelper.DependentPluginObject.IotPlugin.GetType();
                        isUpdateSuccess = ProcessDordeTorDbUpdate(dordeTorDB, sqlQueries, pluginType, "Torritix.DordeTor.Client.Plugin.Iot.DataStore.IotDataAccess");
                        break;

                    case DordeTorDB.REMEDIATIONPLUGIN:
                        pluginType = this._notificationHelper.DependentPluginObject.RemediationManager.GetType();
                        isUpdateSuccess = ProcessDordeTorDbUpdate(dordeTorDB, sqlQueries, pluginType, "Torritix.DordeTor.Client.Plugin.DordeTorRemediation.Helper.DataAccessService");
                        break;

                    default:
                        Logger.Error("Unrecognize Database name inputed to run sql command.");
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occurred in updating DordeTor DB :" + ex.Message);
                isUpdateSuccess = false;
            }
            return isUpdateSuccess;
        }

        /// <summary>
        /// Read counterpart of UpdateDordeTorDB, delegated to
        /// ScriptUtilityProvider.ProcessDordeTorDbRead with the unbound UnitOfWork&lt;&gt; type. A
        /// blank query gives an empty list; an unknown database leaves selectedValues null, which
        /// is returned as is; an exception gives an empty list.
        /// </summary>
        public List<object> ReadDordeTorDB(DordeTorDB dordeTorDB, string sqlQuery)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(sqlQuery))
                {
                    Logger.Error("No sql query passed to read Database");
                    return Enumerable.Empty<object>().ToList();
                }

                Type pluginType = null;
                List<object> selectedValues = null;

                switch (dordeTorDB)
                {
                    case DordeTorDB.SCHEDULER:
                        pluginType = this._notificationHelper.DependentPluginObject.Scheduler.GetType();
                        selectedValues = ScriptUtilityProvider.ProcessDordeTorDbRead(dordeTorDB, sqlQuery, pluginType, "Torritix.DordeTor.Client.Plugin.Scheduler.DataStore.SchedulerDataAccess", typeof(UnitOfWork<>));
                        break;

                    case DordeTorDB.CDS:
                        pluginType = this._notificationHelper.DependentPluginObject.CentralDataStore.GetType();
                        selectedValues = ScriptUtilityProvider.ProcessDordeTorDbRead(dordeTorDB, sqlQuery, pluginType, "Torritix.DordeTor.Client.Plugin.CentralDataStore.CentralDataStore", typeof(UnitOfWork<>));
                        break;

                    case DordeTorDB.REMEDIATIONPLUGIN:
                        pluginType = this._notificationHelper.DependentPluginObject.RemediationManager.GetType();
                        selectedValues = ScriptUtilityProvider.ProcessDordeTorDbRead(dordeTorDB, sqlQuery, pluginType, "Torritix.DordeTor.Client.Plugin.DordeTorRemediation.Helper.DataAccessService", typeof(UnitOfWork<>));
                        break;

                    case DordeTorDB.UI_PLUGIN:
                        pluginType = this._notificationHelper.DependentPluginObject.UIPlugin.GetType();
                        selectedValues = ScriptUtilityProvider.ProcessDordeTorDbRead(dordeTorDB, sqlQuery, pluginType, "Torritix.DordeTor.Client.Plugin.UICore.DataStore.UIDataAccess", typeof(UnitOfWork<>));
                        break;

                    case DordeTorDB.FILEUPLOAD:
                        pluginType = this._notificationHelper.DependentPluginObject.FileUpload.GetType();
                        selectedValues = ScriptUtilityProvider.ProcessDordeTorDbRead(dordeTorDB, sqlQuery, pluginType, "Torritix.DordeTor.Client.Plugin.FileUploads.DataStore.FileUploadDataAccess", typeof(UnitOfWork<>));
                        break;

                    case DordeTorDB.IOTPLUGIN:
                        pluginType = this._notificationHelper.DependentPluginObject.IotPlugin.GetType();
                        selectedValues = ScriptUtilityProvider.ProcessDordeTorDbRead(dordeTorDB, sqlQuery, pluginType, "Torritix.DordeTor.Client.Plugin.Iot.DataStore.IotDataAccess", typeof(UnitOfWork<>));
                        break;

                    case DordeTorDB.PLUGINMANAGER:
                        pluginType = this._notificationHelper.DependentPluginObject.PolicyManager.GetType();
                        selectedValues = ScriptUtilityProvider.ProcessDordeTorDbRead(dordeTorDB, sqlQuery, pluginType, "Torritix.DordeTor.Client.Plugin.Policy.DataAccess", typeof(UnitOfWork<>));
                        break;

                    case DordeTorDB.NOTIFICATION:
                        // NotificationManager serves as the type whose assembly holds this
                        // plugin's own data-access type.
                        pluginType = typeof(NotificationManager);
                        selectedValues = ScriptUtilityProvider.ProcessDordeTorDbRead(dordeTorDB, sqlQuery, pluginType, "Torritix.DordeTor.Client.Plugin.Notification.Helper.DataAccessService", typeof(UnitOfWork<>));
                        break;

                    default:
                        Logger.Error("Notification >> Unrecognize Database name inputed to run select command.");
                        break;
                }

                return selectedValues;
            }
            catch (Exception ex)
            {
                Logger.Error("Notification >> Exception occured at ReadDordeTorDB method with message : " + ex.Message);
                return Enumerable.Empty<object>().ToList();
            }

        }

        /// <summary>
        /// Checks the arguments, resolves the named type in the plugin's assembly and runs the
        /// batch against it. Assembly.GetType returns null for an unknown name, MakeGenericType
        /// then throws ArgumentNullException, and the catch here turns that into false.
        /// </summary>
        private bool ProcessDordeTorDbUpdate(DordeTorDB dordeTorDB, IEnumerable<string> sqlQueries, Type pluginType, string fullClassNameOfDB)
        {

            try
            {
                if (pluginType == null)
                {
                    Logger.Error("ProcessDordeTorDbUpdate() method says : pluginType is passed as Null");
                    return false;
                }
                else if (string.IsNullOrWhiteSpace(fullClassNameOfDB))
                {
                    Logger.Error("ProcessDordeTorDbUpdate() method says : fullClassNameOfDB cannot be empty");
                    return false;
                }

                Type dllType = pluginType.Assembly.GetType(fullClassNameOfDB);
                Type dataStoreUnitOfWorkType = typeof(UnitOfWork<>);
                return InvokeUpdateDbSilently(dordeTorDB, sqlQueries, dllType, dataStoreUnitOfWorkType);
            }
            catch (Exception e)
            {
                Logger.Error("ProcessDordeTorDbUpdate() method says 'Exception occured in updating DordeTor DB :" + e.Message + "'");
                return false;
            }
        }

        /// <summary>
        /// Takes generics to get any DB mapping Entity (based on IBaseEntity.cs)
        /// Update the any DB associated with this method's <paramref name="TResult"/> type with the queries passed as <paramref name="sqlQueries"/>
        /// </summary>
        /// <typeparam name="TResult">
        /// Give any DBEntity class in the SupportAssitClientCore as the type for this generic method. 
        /// It can be static preferably otherwise have some non static instances. 
        /// Different Database and different table itemType pass the itemType (a class) specific to it. Above specified.
        /// </typeparam>
        /// <param name="sqlQueries">Contains List of sql queries. Should contain minimum of one</param>
        /// <param name="dbName">sqllite file name without .db actual filename should be given fr connecting to this dataBase</param>
        /// <returns></returns>
        public bool RunSqlCommand<TResult>(IEnumerable<string> sqlQueries, string dbName) where TResult : class
        {
            // Runs the whole batch in one transaction on a fresh unit of work. The first command
            // whose RunSqlQuery returns false rolls back the earlier ones and stops. Example: for
            // commands A, B, C where B returns false, A is undone and C never runs. Exceptions
            // from the invoked methods arrive wrapped in TargetInvocationException and are logged
            // as false.
            try
            {
                Logger.Info("started running sqlcommand '" + string.Join(',', sqlQueries) + "' to update DB silently.");

                Type type = typeof(TResult);
                // The type needs a public constructor taking (string, bool); the instance is
                // separate from this.UnitOfWork, so the batch does not join a transaction this
                // service holds open.
                object instance = Activator.CreateInstance(type, dbName, false);

                // The four transaction methods are found by name on the closed generic type, so
                // they must be public instance methods with these exact names.
                MethodInfo beginTransaction = type.GetMethod("BeginTransaction");
                MethodInfo runSqlQuery = type.GetMethod("RunSqlQuery");
                MethodInfo rollbackTransaction = type.GetMethod("RollbackTransaction");
                MethodInfo commitTransaction = type.GetMethod("CommitTransaction");

                beginTransaction.Invoke(instance, null);
                foreach (string sqlQuery in sqlQueries)
                {
                    if (!(bool)runSqlQuery.Invoke(instance, new object[] { sqlQuery }))
                    {
                        rollbackTransaction.Invoke(instance, Array.Empty<object>());
                        return false;
                    }
                }

                commitTransaction.Invoke(instance, Array.Empty<object>());
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("RunSqlCommand() method says 'Exception occured in running sqlCommand :" + e.Message + "'");
                return false;
            }
        }

        /// <summary>
        /// Invokes the RunSqlCommand() method of its current instance 
        /// </summary>
        /// <param name="dordeTorDB"></param>
        /// <param name="sqlQueries"></param>
        /// <param name="dataStoreType">DataStore serve as a type bearer in this generic Unit of work</param>
        /// <param name="unboundType">UnitofWork type serving as a MethodInfo returner for the Subtype <paramref name="dataStoreType"/></param>
        /// <returns></returns>
        private bool InvokeUpdateDbSilently(DordeTorDB dordeTorDB, IEnumerable<string> sqlQueries, Type dataStoreType, Type unboundType)
        {
            // Closes UnitOfWork<> over the plugin's data-access type and calls RunSqlCommand
            // through reflection with that type. Example: SCHEDULER with SchedulerDataAccess
            // becomes RunSqlCommand<UnitOfWork<SchedulerDataAccess>> on the file "SCHEDULER.db".
            Type uofType = unboundType.MakeGenericType(dataStoreType);                  // Mapper provides us with plugins exposed DB entities, UnitOfWork we can get the all underlying DbEntity (this <dataStoreType>) transactor methods for generic DB associated tasks
            return (bool)typeof(DataAccessService).GetMethod(nameof(RunSqlCommand), BindingFlags.Instance | BindingFlags.Public).MakeGenericMethod(uofType).Invoke(this, new object[] { sqlQueries, dordeTorDB + ".db" });
        }

        /// <summary>
        /// Get all the CardDetails from notification details table 
        /// </summary>
        /// <returns>The list of card details</returns>
        public List<DomainModel.CardDetails> GetAllCardDetails()
        {
            // Builds cards for queue entries whose ActionTaken is exactly Generated or Waiting and
            // that have a card row. Queue entries without a card are skipped; a parse failure
            // stops the loop, and the cards gathered so far are still sorted and returned.
            List<DomainModel.CardDetails> cardDetails = new List<DomainModel.CardDetails>();
            try
            {
                UnitOfWork.BeginTransaction();

                var notification = this.UnitOfWork.Repository<NotificationDetails>().Read()
                                                  .Where(x => x.ActionTaken == EActionTaken.Generated.ToString() || x.ActionTaken == EActionTaken.Waiting.ToString());
                foreach (var notificationDetails in notification)
                {
                    var card = this.UnitOfWork.Repository<CardDetails>().Read().FirstOrDefault(x => x.QueueId == notificationDetails.QueueId);
                    if (card != null)
                    {
                        cardDetails.Add(new DomainModel.CardDetails()
                        {
                            ID = card.Id,
                            NotificationTypeId = notificationDetails.NotificationTypeId,
                            Name = notificationDetails.Name,
                            Action = (EActionTaken)Enum.Parse(typeof(EActionTaken), notificationDetails.ActionTaken),
                            Priority = notificationDetails.Priority,
                            LastModifiedTime = card.ModifiedTime,
                            QueueId = notificationDetails.QueueId,
                            NotificationType = (NotificationType)Enum.Parse(typeof(NotificationType), notificationDetails.NotificationType),
                            AdditionalData = card.AdditionalData != null ? JsonSerializer.Deserialize<Dictionary<string, string>>(card.AdditionalData, JsonSerializerOptionsUtility.JsonSerializeFalseWriteOptions()) : null
                        });
                    }
                }
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred While getting AllCardDetails : " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            // OrderBy in LINQ is stable, so these three sorts give Priority as the main key, then
            // Action by enum value, then the newest card first. Example: two Generated cards of
            // priority 1 list the newer first; a priority 1 Waiting card still precedes a priority
            // 2 Generated one.
            cardDetails = cardDetails.OrderByDescending(x => x.LastModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp()).ToList();
            cardDetails = cardDetails.OrderBy(x => x.Action).ToList();
            cardDetails = cardDetails.OrderBy(x => x.Priority).ToList();
            return cardDetails;
        }

        /// <summary>
        /// Gets the card details based on the queue identifier.
        /// </summary>
        /// <param name="queueId">The queue identifier.</param>
        /// <returns>Card details; null if not found or the queue identifier is invalid.</returns>
        public DomainModel.CardDetails GetCardDetailsBasedOnQueueId(long queueId)
        {
            // Non-positive queue ids are rejected before any database access.
            if (queueId <= 0)
            {
                return null;
            }

            DomainModel.CardDetails cardObj = null;
            try
            {
                NotificationData notificationObj = GetNotificationData(queueId: queueId);
                // Needs a card row; without one the result is null. ActionTaken must be a valid
                // EActionTaken name or the method returns null. NotificationType is not set here,
                // unlike in GetAllCardDetails.
                if (notificationObj != null && notificationObj.CardInfo != null)
                {
                    cardObj = new DomainModel.CardDetails()
                    {
                        ID = notificationObj.CardInfo.Id,
                        NotificationTypeId = notificationObj?.NotificationDetails.NotificationTypeId,
                        Name = notificationObj?.NotificationDetails.Name,
                        Action = (EActionTaken)Enum.Parse(typeof(EActionTaken), notificationObj?.NotificationDetails.ActionTaken),
                        Priority = notificationObj.NotificationDetails.Priority,
                        LastModifiedTime = notificationObj.CardInfo.ModifiedTime,
                        QueueId = notificationObj.CardInfo.QueueId,
                        AdditionalData = notificationObj.CardInfo.AdditionalData != null ? JsonSerializer.Deserialize<Dictionary<string, string>>(notificationObj.CardInfo.AdditionalData, JsonSerializerOptionsUtility.JsonSerializeFalseWriteOptions()) : null
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occurred While getting CardDetails : " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }
            return cardObj;
        }

        /// <summary>
        /// Saves the card details to the DB via UI.
        /// </summary>
        /// <param name="response">Resource with the input parameters for the card.</param>
        /// <returns>True or False based on the execution status.</returns>
        public bool SaveCardDetails(DomainModel.CardDetails response)
        {
            try
            {
                // The existing card is found before the transaction begins, since
                // GetNotificationData manages its own transaction.
                NotificationData notificationObj = GetNotificationData(queueId: response.QueueId);

                UnitOfWork.BeginTransaction();

                // The old card row is deleted and a new one is created, so the queue keeps a
                // single card with a fresh ModifiedTime. The new card is created even when no
                // queue entry exists for the response's QueueId.
                if (notificationObj != null && notificationObj.CardInfo != null)
                {
                    UnitOfWork.Repository<CardDetails>().Delete(notificationObj.CardInfo);
                }

                CardDetails cardObj = new ()
                {
                    ModifiedTime = DateTime.Now.ToUnixTimeStamp(),
                    QueueId = response.QueueId,
                    AdditionalData = JsonSerializer.Serialize(response.AdditionalData)
                };
                UnitOfWork.Repository<CardDetails>().Create(cardObj);
                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While saving Card Details: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Updates the action taken status of the notification of the given card.
        /// </summary>
        /// <param name="cardId">CardId of the notification.</param>
        /// <param name="eActionTaken">The notification status value to be updated.</param>
        /// <returns>True or False based on the execution status.</returns>
        public bool UpdateCardStatus(long cardId, EActionTaken eActionTaken)
        {
            // Finds the card by its Id. Refreshing its ModifiedTime moves it ahead among cards of
            // equal priority and action in GetAllCardDetails. Returns true even when no card
            // matches.
            try
            {
                UnitOfWork.BeginTransaction();
                var cardDetails = UnitOfWork.Repository<CardDetails>().Read()?.FirstOrDefault(x => x.Id == cardId);

                if (cardDetails != null)
                {
                    var notificationObj = UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.QueueId == cardDetails.QueueId);
                    //Update the valid entry and make it waiting for react.
                    cardDetails.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                    if (notificationObj != null)
                    {
                        notificationObj.ActionTaken = eActionTaken.ToString();
                    }
                }
                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While updating card details: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Updates the card status IN NotificationDetails Table helps for Self healing Take over notifications
        /// </summary>
        /// <param name="notificationTypeId">Invalid notification id whose status is to be updated</param>
        /// <param name="eActionTaken">The notification status value to be updated.</param>
        /// <returns>Returns true/false based in update status.</returns>
        public bool UpdateCardStatusUsingNotificationTypeId(string notificationTypeId, EActionTaken eActionTaken)
        {

            try
            {
                UnitOfWork.BeginTransaction();

                // Uses the first queue entry whose type id matches exactly; the card lookup then
                // needs only its QueueId, so ordering there does not change which card is found.
                var notificationDetails = UnitOfWork.Repository<NotificationDetails>().Read()?
                                         .FirstOrDefault(x => x.NotificationTypeId == notificationTypeId);

                if (notificationDetails != null)
                {
                    var cardObj = UnitOfWork.Repository<CardDetails>().Read()?.OrderByDescending(x => x.QueueId).FirstOrDefault(x => x.QueueId == notificationDetails.QueueId);

                    //Update the valid entry and make it waiting for react.
                    if (cardObj != null)
                    {
                        cardObj.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                    }
                    // ActionTaken is updated even when the entry has no card row.
                    notificationDetails.ActionTaken = eActionTaken.ToString();
                }
                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While updating card details: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }


        /// <summary>
        /// Method to get Notification Data from DB. Send either notificationTypeId or QueueId to get the notification Data
        /// </summary>
        /// <param name="notificationTypeId">notification ID of the notification</param>
        /// <param name="queueId">QueueID of the notification</param>
        /// <returns>Notification Data including Takeover,Card,normal</returns>
        private NotificationData GetNotificationData(string notificationTypeId = "", long queueId = 0)
        {
            // Created outside the try, so callers get a non-null object in every case and test its
            // members instead. A type id takes precedence over a queue id; with neither given, all
            // members stay null.
            NotificationData notificationData = new();
            try
            {
                UnitOfWork.BeginTransaction();

                NotificationDetails notificationDetails = null;

                // Example: GetNotificationData("", 5) reads the entry with QueueId 5, while
                // GetNotificationData("N", 5) ignores the 5 and takes the first entry with type id
                // "N".
                if (!string.IsNullOrEmpty(notificationTypeId))
                {
                    //Get the notification details using the notification
                    notificationDetails = UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.NotificationTypeId == notificationTypeId);
                }
                else if (queueId > 0)
                {
                    //Get the notification details using the queueId
                    notificationDetails = UnitOfWork.Repository<NotificationDetails>().Read()?.FirstOrDefault(x => x.QueueId == queueId);
                }

                if (notificationDetails != null)
                {
                    //Get all the response for notification details, card, takeover
                    notificationData.NotificationDetails = notificationDetails;
                    // Takeover, card and WAC rows are each the first row stored for the queue,
                    // read inside the same transaction.
                    notificationData.TakeOverInfo = UnitOfWork.Repository<TakeOverNotification>().Read()?.FirstOrDefault(x => x.QueueId == notificationDetails.QueueId);
                    notificationData.CardInfo = UnitOfWork.Repository<CardDetails>().Read()?.FirstOrDefault(x => x.QueueId == notificationDetails.QueueId);
                    notificationData.WacInfo = UnitOfWork.Repository<WacDetails>().Read()?.FirstOrDefault(x => x.QueueId == notificationDetails.QueueId);
                }

                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured While getting the super set: " + ex.Message);
                this.UnitOfWork.RollbackTransaction();
            }

            // return empty value even on exception
            return notificationData;

        }

        /// <summary>
        /// Retrieves the Addon IDs of the addons that are created before 24 hrs
        /// </summary>
        /// <returns>List of AddOn notifications</returns>
        public IEnumerable<AddOnNotification> GetImmediateActionAddonOlderBy24Hour()
        {
            try
            {
                UnitOfWork.BeginTransaction();
                // The NextActionPeriod comparison is case-sensitive. The query is deferred and
                // runs when the caller enumerates it after the commit, so exceptions raised then
                // are not caught here.
                var addOn = UnitOfWork.Repository<AddOnNotification>().Read()?.Where(x => string.Equals(x.NextActionPeriod, ENextActionPeriod.Immediate.ToString())
                                                                                        && x.ModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp() <= DateTime.Now.AddDays(-1));
                UnitOfWork.CommitTransaction();
                return addOn;
            }
            catch (Exception ex)
            {
                Logger.Error($"GetImmediateActionAddonOlderBy24Hour() Caught Exception : {ex.Message}");
                this.UnitOfWork.RollbackTransaction();
                return Enumerable.Empty<AddOnNotification>();
            }
        }

        /// <summary>
        /// Updates the errorMessage value of the addOn object passed as argument.
        /// </summary>
        /// <param name="notificationId">Addon record to be updated</param>
        /// <param name="newMessage">new message value for errorMessage field in the DB</param>
        /// <returns>If dbOperation success true, else false</returns>
        public bool UpdateAddOnErrorMessageField(string notificationId, string newMessage)
        {
            try
            {
                // The message is logged before validation, so rejected calls are logged too.
                Logger.Info($"Updating ErrorMessage field for NotificationId : {notificationId} with message as {newMessage}");
                if (string.IsNullOrWhiteSpace(notificationId))
                {
                    Logger.Error($"UpdateAddOnErrorMessageField() says 'notificationId is not passed for update errorMessage field'");
                    return false;
                }

                UnitOfWork.BeginTransaction();
                var addOn = UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                // A missing record still commits the empty transaction before returning false.
                // ModifiedTime is not changed by this method.
                if (addOn == null)
                {
                    Logger.Error($"UpdateAddOnErrorMessageField() says 'No record found with notificationId : {notificationId} to update errorMessage field'");
                    UnitOfWork.CommitTransaction();
                    return false;
                }

                addOn.ErrorMessage = newMessage;
                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"UpdateAddOnErrorMessageField() Caught Exception : {ex.Message}");
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Updates the list of properties in the given addOn object to its default values.
        /// </summary>
        /// <param name="notificationId">Addon whose properties should be reset</param>
        /// /// <returns>If dbOperation success true, else false</returns>
        public bool ResetAddOnBackToValidationResult(string notificationId)
        {
            try
            {
                // Only predefined add-ons can be reset; for others the method returns false
                // without touching the database.
                if (!NotificationUtility.IsPredefinedAddon(notificationId))
                {
                    Logger.Info("Reset AddOn back to validation is applicable only for Predefined addon");
                    return false;
                }

                UnitOfWork.BeginTransaction();
                var addOn = UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                if (addOn is not null)
                {
                    // Sends a predefined add-on back to the validation step: In_Progress, next
                    // method "ValidationResult", cleared error, and Scheduled timing. A missing
                    // record still returns true.
                    addOn.AddOnStatus = ENotificationStatus.In_Progress.ToString();
                    addOn.NextMethodToExecute = "ValidationResult";
                    addOn.ErrorMessage = string.Empty;
                    addOn.NextActionPeriod = ENextActionPeriod.Scheduled.ToString();
                }
                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"ResetAddOnBackToValidationResult() Caught Exception : {ex.Message}");
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Delete the Notifications
        /// </summary>
        /// <param name="notificationId">NotificationId (TypeId) of the notification to be deleted</param>
        /// <returns>true if deleted false otherwise.</returns>
        public bool DeleteNotificationAndTakeOver(string notificationId)
        {
            // Delegates to DeleteNotifications, which removes takeover, card and WAC rows along
            // with the queue entries.
            return DeleteNotifications(notificationId);
        }

        /// <summary>
        /// Delete the Notifications
        /// </summary>
        /// <param name="notificationId">NotificationId (TypeId) of the notification to be deleted</param>
        /// <returns>true if deleted false otherwise.</returns>
        public bool DeleteNotifications(string notificationId)
        {
            try
            {
                // The id is the notificationTypeId argument. An empty id finds nothing, so the
                // method returns true without deleting anything.
                NotificationData notificationData = GetNotificationData(notificationId);
                // Each pass removes the first queue entry with this type id plus its takeover,
                // card and WAC rows in one transaction, then reads again. Example: three entries
                // with type id "N" take three passes. Add-on and checksum rows are left alone,
                // unlike in DeleteNotificationDetails.
                while (notificationData.NotificationDetails is not null)
                {
                    UnitOfWork.BeginTransaction();

                    long queueId = notificationData.NotificationDetails.QueueId;
                    var takeOverNotification = UnitOfWork.Repository<TakeOverNotification>().Read()?.FirstOrDefault(x => x.QueueId == queueId);
                    if (takeOverNotification != null)
                    {
                        UnitOfWork.Repository<TakeOverNotification>().Delete(takeOverNotification);
                    }

                    var cardDetails = UnitOfWork.Repository<CardDetails>().Read()?.FirstOrDefault(x => x.QueueId == queueId);
                    if (cardDetails != null)
                    {
                        UnitOfWork.Repository<CardDetails>().Delete(cardDetails);
                    }

                    var wacDetails = UnitOfWork.Repository<WacDetails>().Read()?.FirstOrDefault(x => x.QueueId == queueId);
                    if (wacDetails != null)
                    {
                        UnitOfWork.Repository<WacDetails>().Delete(wacDetails);
                    }

                    UnitOfWork.Repository<NotificationDetails>().Delete(notificationData.NotificationDetails);

                    UnitOfWork.CommitTransaction();
                    notificationData = GetNotificationData(notificationId);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occurred in DeleteNotifications method with message : " + ex.Message);
                UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Gets the AddOn Notification table's addOn data value  using the passed notificationId and updates with the new sent addOnData value
        /// </summary>
        /// <param name="notificationId">Addon id to whose addOnData field needs to be updated</param>
        /// <param name="addOnData">New string value of addOnData</param>
        /// <returns>true if updated else false</returns>
        public bool UpdateAddOnData(string notificationId, string addOnData)
        {
            try
            {
                // Stores the given string as is, replacing the whole value without JSON handling
                // or merging; a missing add-on still returns true.
                UnitOfWork.BeginTransaction();
                var addon = UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                if (addon is not null)
                {
                    addon.AddOnData = addOnData;
                }
                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured in UpdateAddOnData method with message : " + ex.Message);
                UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Deletes a key-value pair in the AppSettings database.
        /// </summary>
        /// <param name="appSetting">Key under AppSettings whose value has to be deleted</param>
        /// <returns>True on Success and False on Failure</returns>
        public bool DeleteAppSettingValue(EAppSetting appSetting)
        {
            try
            {
                UnitOfWork.BeginTransaction();
                // Key matching is case-sensitive here. Deleting RandomSecureKey makes the next
                // construction generate and save a new key, and values encrypted under the old key
                // can then no longer be decrypted.
                var setting = UnitOfWork.Repository<AppSettings>().Read()?.FirstOrDefault(x => x.Key == appSetting.ToString());

                if (setting != null)
                {
                    //Delete from the DB
                    UnitOfWork.Repository<AppSettings>().Delete(setting);
                }

                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured while deleting AppSetting value : " + ex.Message);
                UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Update the Next trigger method to be executed based on the action result object given as argument
        /// </summary>
        /// <param name="notificationId">addon id to whose next method to be executed needs to be updated.</param>
        /// <param name="actionResult">The object class containing the result of agent run.</param>
        /// <returns>true if updated else false</returns>
        public bool UpdateNextTriggerMethod(string notificationId, ActionResult actionResult)
        {
            try
            {
                UnitOfWork.BeginTransaction();
                var addon = UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                if (addon is not null)
                {
                    // Same rules as in UpdateAddOnDefinition: the next method and action period
                    // are always replaced, while a trigger point of zero keeps the stored one.
                    addon.NextMethodToExecute = actionResult.NextMethodToExecute;
                    if (actionResult.NextTriggerPointInHours != 0)
                    {
                        addon.NextTriggerPointInHours = actionResult.NextTriggerPointInHours;
                    }
                    addon.NextActionPeriod = actionResult.NextActionPeriod.ToString();
                }
                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured in UpdateNextTriggerMethod method with message : " + ex.Message);
                UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Updates the next method to be executed as Execution Result and status to In_Progress and error message to empty
        /// </summary>
        /// <param name="notificationId">addon id to whose next method to be executed needs to be updated.</param>
        /// <returns>true if updated else false</returns>
        public bool UpdateNextMethodToBeExecuted(string notificationId)
        {
            try
            {
                UnitOfWork.BeginTransaction();
                var addon = UnitOfWork.Repository<AddOnNotification>().Read()?.FirstOrDefault(x => x.NotificationId == notificationId);

                if (addon is not null)
                {
                    // Moves the add-on to the "ExecuteAction" step as In_Progress and clears the
                    // stored error; a missing add-on still returns true.
                    addon.AddOnStatus = ENotificationStatus.In_Progress.ToString();
                    addon.NextMethodToExecute = "ExecuteAction";
                    addon.ErrorMessage = string.Empty;
                }
                UnitOfWork.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"UpdateNextMethodToBeExecuted() Caught Exception : {ex.Message}");
                this.UnitOfWork.RollbackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Parse through the addOn notification data and return the distinct notificationIds
        /// </summary>
        /// <returns>List of notification Ids</returns>
        public IEnumerable<string> GetNotificationIdsFromAddonNotification()
        {
            try
            {
                List<string> notificationIds = new();
                UnitOfWork.BeginTransaction();
                // Distinct runs inside the transaction, so the ids are fully read before the
                // commit; on error an empty sequence is returned.
                var storedIds = UnitOfWork.Repository<AddOnNotification>().Read()?.Select(x => x.NotificationId);
                storedIds?.Distinct().ToList().ForEach(x => notificationIds.Add(x));
                UnitOfWork.CommitTransaction();
                return notificationIds;
            }
            catch (Exception ex)
            {
                Logger.Error($"GetNotificationIdsFromAddonNotification() Caught Exception : {ex.Message}");
                this.UnitOfWork.RollbackTransaction();
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Parse through the notification Details data and return the distinct notificationIds. This includes notificationIds of Takeover, WAC notification, etc.,
        /// </summary>
        /// <returns>List of notification Ids</returns>
        public IEnumerable<string> GetNotificationIdsFromNotificationDetails()
        {
            try
            {
                List<string> notificationIds = new();
                UnitOfWork.BeginTransaction();
                // Same approach as for add-ons, over the queue entries' type ids, so ids shared by
                // several queue entries appear once.
                var storedIds = UnitOfWork.Repository<NotificationDetails>().Read()?.Select(x => x.NotificationTypeId);
                storedIds?.Distinct().ToList().ForEach(x => notificationIds.Add(x));
                UnitOfWork.CommitTransaction();
                return notificationIds;
            }
            catch (Exception ex)
            {
                Logger.Error($"GetNotificationIdsFromNotificationDetails() Caught Exception : {ex.Message}");
                this.UnitOfWork.RollbackTransaction();
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Table alter for additional parameters in WacDetails
        /// </summary>
        /// <returns>no return</returns>
        public void AlterWacDetails()
        {
            // Adds the IsDeferRetry and IsRemBtnActionReqForAddon columns as INT when they are
            // missing. The existence check makes repeated calls harmless once both columns exist.
            List<string> sqlCommands = new List<string>();

            List<(string, string, string)> tableColumnAlters = new()
            {
                (nameof(WacDetails), nameof(WacDetails.IsDeferRetry), CommonUtility.GenerateAlterSqlQuery(nameof(WacDetails), nameof(WacDetails.IsDeferRetry), AlterSqlCommandType.ADD, AlterSqlDataType.INT)),
                (nameof(WacDetails), nameof(WacDetails.IsRemBtnActionReqForAddon), CommonUtility.GenerateAlterSqlQuery(nameof(WacDetails), nameof(WacDetails.IsRemBtnActionReqForAddon), AlterSqlCommandType.ADD, AlterSqlDataType.INT))
            };

            foreach ((string table, string column, string query) in tableColumnAlters)
            {
                if(!UnitOfWork.CheckIfColumnExists(table,column))
                {
                    sqlCommands.Add(query);
                }
            }

            // Each ALTER runs in its own transaction and nothing here catches exceptions, so a
            // failure reaches the caller while alters already committed stay in place.
            foreach (var sqlCommand in sqlCommands)
            {
                UnitOfWork.BeginTransaction();
                UnitOfWork.RunSqlQuery(sqlCommand);
                UnitOfWork.CommitTransaction();
            }

            Logger.Debug($"Ending Notification Database Update query execution.");

        }

        /// <summary>
        /// Method to delete file check sum details using notification id
        /// </summary>
        /// <param name="notificationId">notification id (addon).</param>
        /// <returns>True or false after updating the table.</returns>
        public bool DeleteFileCheckSumDetails(string notificationId)
        {
            try
            {
                UnitOfWork.BeginTransaction();
                // Removes every checksum row stored for this add-on id; no match is not an error,
                // and the method returns true.
                var fileDetails = UnitOfWork.Repository<AddOnFileDetails>().Read()?.Where(x => x.NotificationId == notificationId);
                if (fileDetails != null)
                {
                    UnitOfWork.Repository<AddOnFileDetails>().Delete(fileDetails);
                }
                UnitOfWork.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                UnitOfWork.RollbackTransaction();
                Logger.Error("Exception occured at DeleteFileCheckSumDetails method with message : " + ex.Message);
                return false;
            }
        }
        #endregion

    }
}
