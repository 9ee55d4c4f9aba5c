/*
 * Gives add-on scripts one object that reaches the notification plugin's dependent plugins, its
 * data-access service and external helpers, and hands most calls straight to the static
 * ScriptUtilityProvider helpers. Download and the three OS-recovery requests turn event-driven
 * work into blocking calls. Each subscribes a handler, starts the request and waits on the single
 * shared autoResetEvent, which the handler or a timeout callback signals after storing its result
 * in a field. The add-on post-action path checks whether to upload, builds and uploads the add-on
 * report, then moves the add-on to its next state and may delete its script folder. The
 * power-adapter path stores a notification id, registers a 30-minute scheduler job, and its
 * handler either finishes the add-on once the adapter is connected or re-runs its notification
 * behaviour.
 */
using Torritix.Client.Framework.Common;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.DriverUpdate;
using Torritix.DordeTor.Client.DomainModel.FullSysInfo;
using Torritix.DordeTor.Client.DomainModel.HardwareScanDetails;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Plugin.Notification.Entities;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.Utilities;
using Torritix.DordeTor.Client.Utilities.Contracts;
using Torritix.DordeTor.Client.XmlSchemaDefinition.Generated;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using static Torritix.DordeTor.Client.Plugin.Notification.Helper.ScriptHelperEntity;
using static Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptUtilityProvider;
using static Torritix.DordeTor.Client.Utilities.Extension;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    /// <summary>
    /// Marked Windows-only because toast removal uses Windows.UI.Notifications. The class
    /// implements IUtilityProvider and keeps per-request state in fields, so one instance serves
    /// one blocking request at a time through the shared wait handle.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class UtilityProvider : IUtilityProvider
    {
        /// <summary>
        /// Source of DependentPluginObject, which every plugin property below reads, and of
        /// DataAccessService, which handles the notification database calls.
        /// </summary>
        private readonly INotificationHelper _notificationHelper;
        /// <summary>
        /// Supplies the download manager, process launcher, certificate utility, auto-update and
        /// process utility that the delegating methods pass on.
        /// </summary>
        private readonly IExternalHelper _externalHelper;
        private readonly ILogger Logger = LogManager.GetLogger(typeof(UtilityProvider));

        /// <summary>
        /// Created unsignalled. Every Set releases one pending WaitOne and then resets itself.
        /// Download, InitiateSystemReImage, CheckOsRecoveryPreSetup and GetOsRecoveryDetails all
        /// wait on this one event, so a Set from any of their handlers releases whichever wait is
        /// pending.
        /// </summary>
        private readonly AutoResetEvent autoResetEvent = new(false);
        /// <summary>
        /// Written by DownloadManager_DownloadCompleted just before it signals. Null means the
        /// download finished with neither an Error nor a Cancel status.
        /// </summary>
        private string downloadErrorMessage;
        /// <summary>
        /// Replaced with a new object on each CheckOsRecoveryPreSetup call, then filled in by the
        /// pre-setup response handler and the timeout callback.
        /// </summary>
        private ScriptHelperEntity.OsRecoveryPreSetUpResponse osRecoveryPreSetUpResult;
        /// <summary>
        /// Cleared at the start of each reimage or details request, and set only by the matching
        /// response handler when valid data arrives. It stays null on errors and timeouts.
        /// </summary>
        private OsRecoveryDetails osRecoveryDetails { get; set; }
        /// <summary>
        /// Records the caller's unload choice for the current OS-recovery request. Error paths
        /// force it to true, and every cleanup method sets it back to true once the request ends.
        /// </summary>
        private bool unloadExternalPluginRequired = true;

        /// <summary>
        /// Expression-bodied, so each access reads DependentPluginObject again instead of keeping a
        /// copy. The same holds for each plugin property below.
        /// </summary>
        public IFileUpload FileUpload => _notificationHelper.DependentPluginObject.FileUpload;
        public ICentralDataStore CentralDataStore => _notificationHelper.DependentPluginObject.CentralDataStore;
        public IIotPlugin IotPlugin => _notificationHelper.DependentPluginObject.IotPlugin;
        public IUIPlugin UIPlugin => _notificationHelper.DependentPluginObject.UIPlugin;
        public IPolicyManager PolicyProcessor => _notificationHelper.DependentPluginObject.PolicyManager;
        public IWarranty WarrantyPlugin => _notificationHelper.DependentPluginObject.Warranty;
        public IScheduler Scheduler => _notificationHelper.DependentPluginObject.Scheduler;
        public IScheduleScan ScheduleScan => _notificationHelper.DependentPluginObject.ScheduleScan;
        public IEsupport Esupport => _notificationHelper.DependentPluginObject.ESupport;
        public IDriverManager DriverManager => _notificationHelper.DependentPluginObject.DriverManager;
        public IMyAccount MyAccount => _notificationHelper.DependentPluginObject.MyAccount;
        public INotificationManager NotificationManager => _notificationHelper.DependentPluginObject.NotificationManager;
        public IRegistrationManager RegistrationManager => _notificationHelper.DependentPluginObject.RegistrationManager;
        public ISiteConfigurationManager SiteConfigurationManager => _notificationHelper.DependentPluginObject.SiteConfigurationManager;
        public IAlertManagement AlertManager => _notificationHelper.DependentPluginObject.AlertManager;
        /// <summary>
        /// Static, and resolved from the DI container on every access. GetService returns null when
        /// nothing is registered for the type.
        /// </summary>
        public static IMessageTracker MessageTracker => UnityResolver.Instance.ServiceProvider.GetService<IMessageTracker>();
        public IWmiManager Wmi => _notificationHelper.DependentPluginObject.WmiManager;
        public ISreDiagnostics SreDiagnostics => _notificationHelper.DependentPluginObject.SreDiagnostics;
        public ISelfDiagnosis SelfDiagnosis => _notificationHelper.DependentPluginObject.SelfDiagnosis;
        public IOsRecovery OsRecovery => _notificationHelper.DependentPluginObject.OsRecovery;
        public IHardwareDiagnostics HardwareDiagnostics => _notificationHelper.DependentPluginObject.HardwareDiagnostics;
        public IDataMigration DataMigration => _notificationHelper.DependentPluginObject.DataMigration;
        public IBiosCredentialManager BiosCredentialManager => _notificationHelper.DependentPluginObject.BiosCredentialManager;
        /// <summary>
        /// Resolved the same way as MessageTracker. It is used only by UnLoadExternalPlugins.
        /// </summary>
        public static DiagsHelper.ITerminateAgents TerminateAgents => UnityResolver.Instance.ServiceProvider.GetService<DiagsHelper.ITerminateAgents>();

        public UtilityProvider(INotificationHelper notificationHelper, IExternalHelper externalHelper)
        {
            _notificationHelper = notificationHelper;
            _externalHelper = externalHelper;
        }

        /// <summary>
        /// Returns null when the download succeeds. Otherwise it returns text: the feature-disabled
        /// notice, the handler's error or cancel message, or an exception message. Callers should
        /// therefore test for null rather than for a specific string.
        /// </summary>
        public string Download(string url, string outputFile)
        {
            try
            {
                // GetAsyncResult blocks this thread until the policy lookup completes.
                bool isFeatureEnabled = _notificationHelper.DependentPluginObject.PolicyManager.GetFeatureStateAsync(EFeatureName.IOTAddonScriptDownload, ELaunchContext.Notification).GetAsyncResult();
                if (!isFeatureEnabled)
                {
                    string disableFeatureStatus = $"Download of DordeTor addOn cab file is not enabled in configuration file";
                    Logger.Info(disableFeatureStatus);
                    return disableFeatureStatus;
                }
                Logger.Info($">>Begining download of AddOn File" + outputFile);

                var downloadManager = _externalHelper.DownloadManager;
                // Removing the handler before adding it keeps exactly one subscription, even if an
                // earlier download's handler is still attached.
                downloadManager.DownloadCompleted -= DownloadManager_DownloadCompleted;
                downloadManager.DownloadCompleted += DownloadManager_DownloadCompleted;
                // Output goes under the download manager's Temp base location. The result arrives
                // later through DownloadCompleted.
                downloadManager.DownLoad(url, DownloadManager.EBaseLocation.Temp, outputFile, webProxy: null);

                // Waits with no timeout. If DownloadCompleted never fires, this call never
                // returns.
                autoResetEvent.WaitOne();

                Logger.Info($">>Ending download of AddOn File " + outputFile);

                // The handler writes this value before it calls Set, so it is already in place
                // when the wait ends.
                return downloadErrorMessage;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception occurred while downloading file " + outputFile + " for AddOn : " + e.Message);
                return e.Message;
            }
        }

        /// <summary>
        /// Clears the previous result first. An Error status copies the event's message, a Cancel
        /// status stores a fixed text, and any other status leaves null. The handler then detaches
        /// itself, so the next Download starts with a fresh subscription, and finally releases the
        /// blocked Download call.
        /// </summary>
        private void DownloadManager_DownloadCompleted(object sender, DownloadManager.ProgressEventArgs e)
        {
            downloadErrorMessage = null;
            if (e.Status == DownloadManager.EDownloadStatus.Error)
            {
                downloadErrorMessage = e.Message;
            }
            else if (e.Status == DownloadManager.EDownloadStatus.Cancel)
            {
                downloadErrorMessage = "Download Canceled";
            }

            _externalHelper.DownloadManager.DownloadCompleted -= DownloadManager_DownloadCompleted;
            autoResetEvent.Set();
        }

        /// <summary>
        /// Passes the service window launcher so that the process starts in the signed-in user's
        /// context. The tuple comes unchanged from ScriptUtilityProvider.
        /// </summary>
        public (bool, int) LaunchProcessInUserContext(string fileName, string arguments, bool waitForExit)
        {
            return ScriptUtilityProvider.LaunchProcessInUserContext(fileName, arguments, waitForExit, _externalHelper.ServiceWindowLauncher);
        }

        /// <summary>
        /// runAs and workingDirectory are passed through as they are. Null lets the helper choose.
        /// </summary>
        public int StartProcess(string fileName, string arguments, bool waitForExit, string? runAs = null, string workingDirectory = null)
        {
            return ScriptUtilityProvider.StartProcess(fileName, arguments, waitForExit, _externalHelper.ServiceWindowLauncher, runAs, workingDirectory);
        }

        public bool DeleteFiles(string path)
        {
            return ScriptUtilityProvider.DeleteFiles(path);
        }

        public void ScriptLogging(Models.LogLevel level, string content)
        {
            ScriptUtilityProvider.ScriptLogging(level, content);
        }

        public string GetResouceValue(string key, string saLanguage)
        {
            return ScriptUtilityProvider.GetResouceValue(key, saLanguage);
        }

        /// <summary>
        /// On a false upload result, the add-on's upload retry count is bumped in the database
        /// before false is returned. When an exception is thrown, the count is not touched; the
        /// exception is only logged.
        /// </summary>
        public bool UploadAddOnInfo(AddOnDetails addOnDetails)
        {
            try
            {
                bool isDataUploaded = ScriptUtilityProvider.UploadAddOnInfo(addOnDetails, _notificationHelper.DependentPluginObject.FileUpload);
                if (isDataUploaded)
                {
                    Logger.Info("Data Uploaded successfully for notificationID " + addOnDetails.ID);
                    return true;
                }

                _notificationHelper.DataAccessService.UpdateTorritixBackendUploadRetryCount(addOnDetails.ID);
                Logger.Error("Data did not Upload for notificationID " + addOnDetails.ID);
                return false;

            }
            catch (Exception e)
            {
                Logger.Error("Exception occurred while uploading data for notificationID " + addOnDetails.ID + ":" + e.Message);
                return false;
            }

        }

        /// <summary>
        /// Logs and returns null when the data store has no add-on for the id. Callers that read
        /// members of the result without a check, such as CreateAndUploadAddOnInfo, then throw
        /// inside their own try blocks.
        /// </summary>
        public AddOnNotification GetAddOnNotification(string notificationId)
        {
            var addOnNotification = _notificationHelper.DataAccessService.GetAddOnNotification(notificationId);
            if (addOnNotification is null)
            {
                Logger.Error($"GetAddOnNotification method says 'Not able to fetch addonDetails for notificationId : {notificationId}'");
                return null;
            }
            return addOnNotification;
        }

        /// <summary>
        /// Plain pass-through to the data-access service. IsCardAvailableForAdditionalId below
        /// works the same way.
        /// </summary>
        public NotificationDetails GetNotificationBasedonAdditionalId(string additionalId)
        {
            return _notificationHelper.DataAccessService.GetNotificationBasedonAdditionalId(additionalId);
        }

        public bool IsCardAvailableForAdditionalId(string additionalId)
        {
            return _notificationHelper.DataAccessService.IsCardAvailableForAdditionalId(additionalId);
        }

        public bool IsAlertDetailsPresentForCaseId(string caseId)
        {
            return ScriptUtilityProvider.IsAlertDetailsPresentForCaseId(caseId, _notificationHelper.DependentPluginObject.CentralDataStore);
        }

        public string GetTakeoverHtmlContents(string NotificationId)
        {
            return ScriptUtilityProvider.GetTakeoverHtmlContents(NotificationId, _notificationHelper.DependentPluginObject.CentralDataStore, EFeaurePath.SCRIPT);
        }

        /// <summary>
        /// Only ActionTaken is filled in. When the open take-over record has no
        /// NotificationDetails, it falls back to EActionTaken.None, so the parse always receives a
        /// value.
        /// </summary>
        public TakeOverNotificationDetails GetTakeOverNotificationDetails(string notificationId)
        {
            var notificationData = _notificationHelper.DataAccessService.GetOpenTakeOverNotification(notificationId);
            TakeOverNotificationDetails takeOverNotificationDetails = new();
            var actionTaken = notificationData.NotificationDetails == null ? EActionTaken.None.ToString() : notificationData.NotificationDetails.ActionTaken;
            takeOverNotificationDetails.ActionTaken = EnumUtility<EActionTaken>.Parse(actionTaken);

            return takeOverNotificationDetails;
        }

        /// <summary>
        /// Reads &lt;script folder&gt;/&lt;NotificationId&gt;/&lt;locale&gt;.json. For example,
        /// locale "fr-FR" and id "1234" read 1234/fr-FR.json, and a blank locale setting reads
        /// en-US.json. A missing file, unreadable JSON or a failed settings call all end in the
        /// catch, which returns null.
        /// </summary>
        public Models.CustomLocale GetAddOnWacInfoDetails(string NotificationId)
        {
            Models.CustomLocale? customLocale = null;
            try
            {
                string saLanguage = _notificationHelper.DependentPluginObject.CentralDataStore.GetAppSettingsValueAsync(EAppSetting.Locale).GetAsyncResult();
                var installDetails = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().GetAsyncResult();
                // installDetails may be null here, in which case a null ProgramDataDir is passed
                // to GetFolderPath.
                string scriptFolderPath = FolderPath.GetFolderPath(EFeaurePath.SCRIPT, installDetails?.ProgramDataDir);
                saLanguage = !string.IsNullOrWhiteSpace(saLanguage) ? saLanguage : "en-US";
                string fileContent = System.IO.File.ReadAllText(System.IO.Path.Combine(scriptFolderPath, NotificationId, $"{saLanguage}.json"));
                var converterOptions = JsonSerializerOptionsUtility.JsonSerializeConverterOptions();
                customLocale = System.Text.Json.JsonSerializer.Deserialize<Models.CustomLocale>(fileContent, converterOptions);
            }
            catch (Exception ex)
            {
                customLocale = null;
                Logger.Error("Exception occurred while Deserialize Json File to CustomLocale object :" + ex.Message);
            }
            return customLocale;
        }
        /// <summary>
        /// returns the dynamic data from DCSA summary file based on tha table name
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public object GetDynamicData(string tableName)
        {
            return ScriptUtilityProvider.GetDynamicData(tableName, _notificationHelper.DependentPluginObject.CentralDataStore);
        }

        public ESoftwareScanType GetScanTypewhichHasOptimizationsAvailable()
        {
            return ScriptUtilityProvider.GetScanTypewhichHasOptimizationsAvailable(_notificationHelper.DependentPluginObject.CentralDataStore);
        }

        /// <summary>
        /// Checks the signature through the external helper's certificate utility.
        /// </summary>
        public bool VerifyFileSignature(string FilePath)
        {
            return ScriptUtilityProvider.VerifyFileSignature(FilePath, _externalHelper.CertificateUtility);
        }

        /// <summary>
        /// The notification type id is first turned into its queue id, and the queue row is updated
        /// with the status and flags. The toast is removed only when the update succeeded and
        /// isRemoveToast is true. RemoveToastNotificationFromWac looks up the queue id again by
        /// itself.
        /// </summary>
        public bool UpdateWACNotificationStatus(string notificationTypeId, ENotificationStatus status, bool isClicked = true, bool isShownToUser = true, bool isRemoveToast = true)
        {
            long queueId = _notificationHelper.DataAccessService.GetNotificationQueueId(notificationTypeId);
            var isUpdated = _notificationHelper.DataAccessService.UpdateNotificationQueueStatus(queueId, status, isClicked, isShownToUser);

            if (isUpdated && isRemoveToast)
            {
                RemoveToastNotificationFromWac(notificationTypeId);
            }

            return isUpdated;
        }

        public SysInfoModel GetFull_sysinfo_Object()
        {
            return ScriptUtilityProvider.GetFull_sysinfo_Object(_notificationHelper.DependentPluginObject.CentralDataStore);
        }

        public string GetIotScanName()
        {
            return ScriptUtilityProvider.GetIotScanName(_notificationHelper.DependentPluginObject.IotPlugin);
        }

        public HistorySummary Get90DaysHistorySummaryforSOG()
        {
            return ScriptUtilityProvider.Get90DaysHistorySummaryforSOG(_notificationHelper.DependentPluginObject.UIPlugin);
        }

        public NotificationBehavior GetNotificationDetailsByName(string notificationName)
        {
            return _notificationHelper.DataAccessService.GetNotificationDetailsByName(notificationName);
        }

        public ELob GetLOBDetails(string deviceModel)
        {
            return ScriptUtilityProvider.GetLOBDetails(deviceModel);
        }

        /// <summary>
        /// Decompress input CAB file.
        /// </summary>
        /// <param name="filePath">Input cab file path</param>
        /// <returns></returns>
        public bool DecompressCAB(string FilePath)
        {
            Logger.Info($"Decompressing CAB file for CAB located at {FilePath}");
            return _externalHelper.AutoUpdate.DeCompressCabFile(FilePath, System.IO.Path.GetDirectoryName(FilePath));
        }

        /// <summary>
        /// Get DordeTor notification object with details based on notificationId
        /// </summary>
        /// <param name="notificationId">notificationId</param>
        /// <returns></returns>
        public NotificationBehavior GetNotificationBehaviorDetails(string notificationId, bool checkNotificationStatus = true)
        {
            NotificationBehavior notificationBehavior = null;
            try
            {
                Logger.Info($"Getting NotificationBehavior details for notificationId : {notificationId}");
                var queueId = _notificationHelper.DataAccessService.GetNotificationQueueId(notificationId);
                notificationBehavior = _notificationHelper.DataAccessService.GetNotificationDetailsByQueueId(queueId.ToString(), checkNotificationStatus);
            }
            catch (Exception ex)
            {
                notificationBehavior = null;
                Logger.Error($"Exception occurred in getting NotificationBehavior details for notificationId : {notificationId} with errorMessage : {ex.Message}");
            }
            return notificationBehavior;
        }

        /// <summary>
        /// Persists the given object's counter fields for its NotificationId. PerformPreAddOnAction
        /// passes zeroed counters so the add-on can run again.
        /// </summary>
        public bool ResetAddOnRestrictedProperties(AddOnNotification addOnNotification)
        {
            Logger.Info($"Resetting Addon Restricted Properties in order to be called again by IOT next time.");
            return _notificationHelper.DataAccessService.UpdateAddOnRestrictedProperties(addOnNotification);
        }

        /// <summary>
        /// To check whether the Addon is valid or not
        /// </summary>
        /// <param name="addOnStatus">Current status of AddOn</param>
        /// <returns></returns>
        public bool CheckIsAddOnValid(string addOnStatus)
        {
            return ScriptUtilityProvider.CheckIsAddOnValid(addOnStatus);
        }

        public bool IncrementAddOnSuccessCount(string notificationId)
        {
            return _notificationHelper.DataAccessService.IncrementAddOnSuccessCount(notificationId);
        }

        public WarrantyDetails GetWarrantyDetailsBeforeExpiry()
        {
            return ScriptUtilityProvider.GetWarrantyDetailsBeforeExpiry(_notificationHelper.DependentPluginObject.Warranty);
        }

        /// <summary>
        /// Runs the given queries against the chosen DordeTor database through the data-access
        /// service. ReadDordeTorDB below returns rows from a single query.
        /// </summary>
        public bool UpdateDordeTorDB(DordeTorDB dordeTorDB, IEnumerable<string> sqlQueries)
        {
            return _notificationHelper.DataAccessService.UpdateDordeTorDB(dordeTorDB, sqlQueries);
        }

        public List<object> ReadDordeTorDB(DordeTorDB dordeTorDB, string sqlQuery)
        {
            return _notificationHelper.DataAccessService.ReadDordeTorDB(dordeTorDB, sqlQuery);
        }

        public List<object> GenerateAddOnMessage(string message)
        {
            return ScriptUtilityProvider.GenerateAddOnMessage(message);
        }

        /// <summary>
        /// Check whether SA UI is busy.
        /// </summary>
        /// <returns></returns>
        public bool CheckForUIBusy()
        {
            return ScriptUtilityProvider.CheckForUIBusy(_notificationHelper.DependentPluginObject.CentralDataStore);
        }

        /// <summary>
        /// Read particular Key value in addOn data
        /// </summary>
        /// <param name="AddOnData">AddOn serialized data</param>
        /// <param name="addonDataKey">key value</param>
        /// <returns></returns>
        public string ReadAddOnDataKeyValue(string AddOnData, string addonDataKey)
        {
            return ScriptUtilityProvider.ReadAddOnDataKeyValue(AddOnData, addonDataKey);
        }

        /// <summary>
        /// Returns null when config or its NotificationId is missing. Otherwise it starts from a
        /// result that ends the life cycle: no next method, period Last, status true. It then
        /// optionally uploads the add-on report and hands over to PerformPreAddOnAction for the
        /// final state.
        /// </summary>
        public ActionResult PerformAddOnPostAction(AddOnPostActionConfig config)
        {
            if (config == null || string.IsNullOrWhiteSpace(config.NotificationId))
            {
                Logger.Error($"PostAction config object is an invalid object for processing.");
                return null;
            }

            ActionResult actionResult = new()
            {
                NextMethodToExecute = EMethodName.None.ToString(),
                NextActionPeriod = ENextActionPeriod.Last,
                LastMethodExecuted = EMethodName.PostAction.ToString(),
                LastMethodExecutedStatus = true,
            };

            try
            {
                Logger.Info($"Script with {config.NotificationId} : Inside Post Action Method.");
                // When the criteria are not met, CreateAndUploadAddOnInfo does not run, so
                // actionResult.AddOnStatus stays as the initializer above left it when
                // PerformPreAddOnAction reads it.
                if (IsAddOnTorritixBackendCriteriaMatched(config))
                {
                    // A failed upload schedules PostAction to run again after
                    // config.UploadFailedNextTriggerTime hours and returns early.
                    // PerformPreAddOnAction is skipped, so the add-on's script folder is kept for
                    // the retry.
                    if (!CreateAndUploadAddOnInfo(config.NotificationId, actionResult))
                    {
                        Logger.Info($"Script with {config.NotificationId} : Torritix Backend data send Quota exceeded.");
                        actionResult.NextMethodToExecute = EMethodName.PostAction.ToString();
                        actionResult.NextActionPeriod = ENextActionPeriod.Last;
                        actionResult.NextTriggerPointInHours = config.UploadFailedNextTriggerTime;
                        actionResult.LastMethodExecutedStatus = false;
                        return actionResult;
                    }
                }
                // Reached after a successful upload or when no upload was needed. It sets the
                // final or next status and may delete the script folder.
                actionResult = PerformPreAddOnAction(config, actionResult);

            }
            catch (Exception e)
            {
                // Any exception, including a stored status that cannot be parsed, schedules
                // PostAction to run again in 24 hours and records the exception text in
                // ErrorMessage.
                Logger.Error($"Exception occurred while perform postAction for notificationId : {config.NotificationId} with Exception = {e.Message}.");
                actionResult.NextMethodToExecute = EMethodName.PostAction.ToString();
                actionResult.NextActionPeriod = ENextActionPeriod.Last;
                actionResult.NextTriggerPointInHours = 24;
                actionResult.ErrorMessage = "PostAction Exception : " + e.Message;
                actionResult.LastMethodExecutedStatus = false;
            }

            return actionResult;
        }

        /// <summary>
        /// As a side effect, this sets actionResult.AddOnStatus from the stored AddOnStatus string,
        /// and PerformPreAddOnAction later relies on that value. If the add-on is missing or its
        /// status does not parse, the catch returns false.
        /// </summary>
        public bool CreateAndUploadAddOnInfo(string notificationId, ActionResult actionResult, string torritixBackendMessage = "")
        {
            try
            {
                Logger.Info($"Script with {notificationId} : Sending Addon Info to torritix backend.");
                var addOn = GetAddOnNotification(notificationId);
                actionResult.AddOnStatus = Enum.Parse<ENotificationStatus>(addOn.AddOnStatus);

                // LastMethodExecuted is always sent, while RetryCount is sent only after at least
                // one failure. For example, a Success add-on with zero failures sends
                // LastMethodExecuted and TorritixBackendLastMessage only.
                Dictionary<string, string> details = new Dictionary<string, string>();
                details.Add(UploadAddOnInfoDetails.LastMethodExecuted.ToString(), actionResult.LastMethodExecuted);
                if (addOn.CurrentNumberOfFailure > 0)
                {
                    details.Add(UploadAddOnInfoDetails.RetryCount.ToString(), addOn.CurrentNumberOfFailure.ToString());
                }

                // A non-blank caller message wins. Otherwise a Success add-on reports the
                // TorritixBackendLastMessage key from its AddOnData, and any other status reports
                // the stored ErrorMessage.
                if (string.IsNullOrWhiteSpace(torritixBackendMessage))
                {
                    if (actionResult.AddOnStatus == ENotificationStatus.Success)
                    {
                        torritixBackendMessage = ReadAddOnDataKeyValue(addOn.AddOnData, UploadAddOnInfoDetails.TorritixBackendLastMessage.ToString());
                    }
                    else
                    {
                        torritixBackendMessage = addOn.ErrorMessage;
                    }
                }
                details.Add(UploadAddOnInfoDetails.TorritixBackendLastMessage.ToString(), torritixBackendMessage);

                // IsValid is derived from the parsed status, while Status and StatusCode carry the
                // stored values as strings.
                AddOnDetails addOnDetails = new AddOnDetails
                {
                    Name = addOn.AddOnName,
                    ID = notificationId,
                    IsValid = CheckIsAddOnValid(actionResult.AddOnStatus.ToString()),
                    Status = addOn.AddOnStatus,
                    StatusCode = addOn.AddOnStatusCode.ToString(),
                    Details = details
                };

                return UploadAddOnInfo(addOnDetails);
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred at method {nameof(CreateAndUploadAddOnInfo)} with notificationId {notificationId} with message as {ex.Message}");
                return false;
            }

        }

        public bool UpdateNotificationActionStatus(string notificationId, EActionTaken eActionTaken)
        {
            return _notificationHelper.DataAccessService.UpdateNotificationActionStatus(notificationId, eActionTaken);
        }

        /// <summary>
        /// Check whether the addon data is uploaded to the torritix backend. It is uploaded when the addon is not invalid,
        /// or when 'SendInvalidAddOnDataToTorritix' is set in the addon configuration.
        /// </summary>
        /// <param name="postActionConfig">AddOn post action configuration</param>
        /// <returns></returns>
        private bool IsAddOnTorritixBackendCriteriaMatched(AddOnPostActionConfig postActionConfig)
        {
            // Re-reads the stored add-on instead of using actionResult. An unknown status string
            // makes Enum.Parse throw, and that exception reaches the catch in
            // PerformAddOnPostAction.
            var addOn = GetAddOnNotification(postActionConfig.NotificationId);
            ENotificationStatus lastMethodExecutedStatus = Enum.Parse<ENotificationStatus>(addOn.AddOnStatus);
            return postActionConfig.SendInvalidAddOnDataToTorritix || lastMethodExecutedStatus != ENotificationStatus.InValid;
        }

        /// <summary>
        /// Predefined add-ons keep their files and are recycled. Validating or InValid ones are run
        /// again from ValidationResult, Success becomes SuccessAndWaitingForClosure, and other
        /// statuses stay as they are. Every other add-on ends its life cycle: it is either reset
        /// for the next IoT push or given config.AddOnFinalStatus, and its script folder is then
        /// deleted.
        /// </summary>
        private ActionResult PerformPreAddOnAction(AddOnPostActionConfig config, ActionResult actionResult)
        {
            if (IsAddOnPredefined(config.NotificationId))
            {
                if (actionResult.AddOnStatus == ENotificationStatus.Validating || actionResult.AddOnStatus == ENotificationStatus.InValid)
                {
                    actionResult.AddOnStatus = ENotificationStatus.Validating;
                    actionResult.NextMethodToExecute = EMethodName.ValidationResult.ToString();
                    actionResult.NextTriggerPointInHours = config.NextTriggerPointInHours;
                    // Integer division gives whole days. For example, 72 hours logs 3 days and 36
                    // hours logs 1 day.
                    Logger.Info($"Script with {config.NotificationId} : Addon will be re-pushed again after {actionResult.NextTriggerPointInHours / 24} days.");
                }
                else if (actionResult.AddOnStatus == ENotificationStatus.Success)
                {
                    actionResult.AddOnStatus = ENotificationStatus.SuccessAndWaitingForClosure;
                }
                return actionResult;
            }

            if (config.ResetAddOnForNextIotPush)
            {
                // Only the id and the two counters are set. ResetAddOnRestrictedProperties writes
                // these zeros back so the add-on can run again.
                AddOnNotification addOnNotification = new AddOnNotification
                {
                    NotificationId = config.NotificationId,
                    CurrentNumberOfFailure = 0,
                    MaxNumberOfSuccess = 0
                };
                ResetAddOnRestrictedProperties(addOnNotification);
                actionResult.AddOnStatus = ENotificationStatus.Validating;
                actionResult.NextMethodToExecute = EMethodName.ValidationResult.ToString();
                // int.MaxValue hours keeps this add-on from being triggered on a timer. It stays
                // in Validating until something else triggers it.
                actionResult.NextTriggerPointInHours = int.MaxValue;
            }
            else
            {
                actionResult.AddOnStatus = config.AddOnFinalStatus;
            }

            Logger.Info($"Script with {config.NotificationId} : Addon life cycle finishes.Hence deleting physical files");

            // Unlike GetAddOnWacInfoDetails, this dereferences installDetails without a null
            // check, so a null result throws into PerformAddOnPostAction's catch.
            var installDetails = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().GetAsyncResult();
            var scriptFolderPath = FolderPath.GetFolderPath(EFeaurePath.SCRIPT, installDetails.ProgramDataDir);
            DeleteFiles(System.IO.Path.Combine(scriptFolderPath, config.NotificationId));

            return actionResult;
        }

        /// <summary>
        /// Passes the external process utility and the delay, which defaults to 10 seconds.
        /// </summary>
        public void RestartSystem(int restartInSeconds = 10)
        {
            ScriptUtilityProvider.RestartSystem(_externalHelper.ProcessUtility, restartInSeconds);
        }

        public bool UpdateAddOnErrorMessageField(string notificationId, string newMessage)
        {
            return _notificationHelper.DataAccessService.UpdateAddOnErrorMessageField(notificationId, newMessage);
        }

        public bool UploadDebugLogs(List<string> filePaths)
        {
            return ScriptUtilityProvider.UploadDebugLogs(filePaths, _notificationHelper.DependentPluginObject.FileUpload);
        }

        /// <summary>
        /// Get Current Utc time in DateTimeformat MM/dd/yyyy hh:mm tt
        /// </summary>
        /// <returns></returns>
        public string GetUtcDateFormatString()
        {
            return ScriptUtilityProvider.GetUtcDateFormatString();
        }

        public List<DriverScanDetails> GetLastScanDriverDetails()
        {
            return ScriptUtilityProvider.GetLastScanDriverDetails(CentralDataStore);
        }

        public List<PupGroup> GetAntiVirusPupDetails()
        {
            return ScriptUtilityProvider.GetAntiVirusPupDetails(CentralDataStore);
        }
        /// <summary>
        /// Treats the notification id as a number and checks it against the inclusive
        /// PluginConstant range. A non-numeric id makes Convert.ToInt32 throw a FormatException,
        /// and a null id converts to 0.
        /// </summary>
        private static bool IsAddOnPredefined(string notificationId)
        {
            bool isAddOnPredefined = false;
            if (Convert.ToInt32(notificationId) >= PluginConstant.PredefinedAddOnStartRange && Convert.ToInt32(notificationId) <= PluginConstant.PredefinedAddOnEndRange)
            {
                isAddOnPredefined = true;
            }
            return isAddOnPredefined;
        }

        /// <summary>
        /// To remove individual toast notification from WAC
        /// </summary>
        /// <param name="notificationTypeId"></param>
        public void RemoveToastNotificationFromWac(string notificationTypeId)
        {
            try
            {
                var notificationQueueId = _notificationHelper.DataAccessService.GetNotificationQueueId(notificationTypeId);
                if (notificationQueueId != 0)
                {
                    Logger.Info($"Removing Toast Notification from WAC with TypeId: {notificationTypeId}, QueueId: {notificationQueueId}");

                    var history = ToastNotificationManager.History;
                    if (history != null)
                    {
                        history.Remove(notificationQueueId.ToString(), notificationTypeId, PluginConstant.NotificationAppId);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error occurred while removing toast notification from WAC" +
                    $" in {nameof(RemoveToastNotificationFromWac)} method with Exception message : {ex.Message}");
            }
        }

        public DCSA_Summary_Log GetDDVFileSummaryInfo()
        {
            return ScriptUtilityProvider.GetDDVFileSummaryInfo();
        }


        public (bool status, DCSA_Summary_LogSoftware_InventoryApplication retrievedApp) IsApplicationExistsInDdvSummaryFile(IEnumerable<string> applicationList, bool searchByExactWord = true)
        {
            return ScriptUtilityProvider.IsApplicationExistsInDdvSummaryFile(applicationList, searchByExactWord);
        }

        public bool IsOpenCasesExists()
        {
            return ScriptUtilityProvider.IsOpenCasesExists(AlertManager);
        }

        public bool IsActionableHardwareFailureExists()
        {
            return ScriptUtilityProvider.IsActionableHardwareFailureExists(CentralDataStore);
        }

        public bool IsPowerAdapterConnected()
        {
            return ScriptUtilityProvider.IsPowerAdapterConnected(CentralDataStore);
        }

        /// <summary>
        /// Waits once for waitingTime minutes. If the adapter is still unplugged after that, it
        /// stores the id, starts the 30-minute job and runs the add-on's current state. If the
        /// adapter is plugged in by then, it does nothing more.
        /// </summary>
        public async Task RegisterAndPushPowerAdapterNotificationAsync(string notificationId, int waitingTime)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(notificationId))
                {
                    return;
                }

                // Only the first tick is awaited, so the timer works as a one-off delay. A
                // waitingTime of zero or less makes the constructor throw, and the catch below
                // logs it.
                PeriodicTimer timer = new PeriodicTimer(TimeSpan.FromMinutes(waitingTime));
                await timer.WaitForNextTickAsync();
                timer.Dispose();

                if (!IsPowerAdapterConnected())
                {
                    // Stored unencrypted so that ProcessPowerAdapter30MinsJob can read the id
                    // later, outside this call.
                    _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.IotPowerAdapterNotificationId, notificationId, needsEncryption: false);

                    // Register for 30mins job
                    RegisterandProcessThirtyMinsPowerAdapterNotificationJob();
                    // Resolved from the container at the point of use, not injected.
                    var notificationUtility = UnityResolver.Instance.ServiceProvider.GetService<INotificationUtility>();
                    await notificationUtility.ExecuteAddonCurrentStateAsync(notificationId);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured at RegisterAndPushPowerAdapterNotificationAsync method with message : {ex.Message}");
            }
        }

        /// <summary>
        /// Registers a time-triggered scheduler job that repeats every 30 minutes under the
        /// PowerAdapter30MinsJob name, and blocks until the registration completes. The job only
        /// reaches ProcessPowerAdapter30MinsJob after RegisterPowerAdapterNotificationEvent has
        /// hooked up that name.
        /// </summary>
        private void RegisterandProcessThirtyMinsPowerAdapterNotificationJob()
        {
            SchedulerConfiguration config = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.Time,
                TimeIntervalInMinutes = 30
            };
            Scheduler.RegisterOrUpdateAsync(config, EScheulerJobEventName.PowerAdapter30MinsJob.ToString(), 0, false).GetAsyncResult();
            Logger.Debug("Registered for 30mins power adapter notification job");
        }

        /// <summary>
        /// Register for 30 mins power adapter notification
        /// </summary>
        public void RegisterPowerAdapterNotificationEvent()
        {
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PowerAdapter30MinsJob.ToString(), ProcessPowerAdapter30MinsJob);
        }

        /// <summary>
        /// Runs on each 30-minute tick for the notification id stored earlier. If the adapter is
        /// connected and cleanup succeeds, the job ends. If the adapter is unplugged or cleanup
        /// threw, the add-on is pointed back at NotificationBehavior and run again.
        /// </summary>
        private void ProcessPowerAdapter30MinsJob(object sender, EventManagerArgs e)
        {
            var notificationId = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.IotPowerAdapterNotificationId);
            var notificationUtility = UnityResolver.Instance.ServiceProvider.GetService<INotificationUtility>();

            // The && short-circuits, so cleanup runs only while the adapter is connected.
            if (IsPowerAdapterConnected() && ProcessNotificationOnPowerAdapterConnected(notificationId))
            {
                return;
            }

            // Deal with On Battery Scenario
            ActionResult actionResult = new()
            {
                NextMethodToExecute = EMethodName.NotificationBehavior.ToString(),
                NextActionPeriod = ENextActionPeriod.Last,
            };

            // The next method is stored before execution, so ExecuteAddonCurrentStateAsync picks
            // up NotificationBehavior.
            UpdateNextTriggerMethod(notificationId, actionResult);
            notificationUtility.ExecuteAddonCurrentStateAsync(notificationId).GetAsyncResult();
        }

        /// <summary>
        /// The scheduler hook and the stored id are removed first, which stops further ticks. The
        /// notification and its toast are deleted next, then the add-on is put back to its
        /// validation result and run. The id was already read into this local, so deleting the app
        /// setting does not affect it. Returns false if any step throws.
        /// </summary>
        private bool ProcessNotificationOnPowerAdapterConnected(string notificationId)
        {
            try
            {
                // UnRegister for 30 mins power adapter notification.
                UnRegisterPowerAdapterNotificationEvent();

                DeleteNotifications(notificationId);
                _notificationHelper.DataAccessService.ResetAddOnBackToValidationResult(notificationId);
                var notificationUtility = UnityResolver.Instance.ServiceProvider.GetService<INotificationUtility>();
                notificationUtility.ExecuteAddonCurrentStateAsync(notificationId).GetAsyncResult();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred at ProcessNotificationOnPowerAdapterConnected method with message : {ex.Message}");
                return false;
            }
        }

        public bool IsDriverInstallFailedDueToResultCode(DriverUpdateProgressResponse driverUpdateProgressResponse, string resultCode)
        {
            return ScriptUtilityProvider.IsDriverInstallFailedDueToResultCode(driverUpdateProgressResponse, resultCode, DriverManager);
        }

        public IEnumerable<HardwareDiagResults> GetHardwareScanDetails()
        {
            return ScriptUtilityProvider.GetHardwareScanDetails(CentralDataStore);
        }

        /// <summary>
        /// Persists the next method and period held in actionResult for the add-on.
        /// </summary>
        public bool UpdateNextTriggerMethod(string notificationId, ActionResult actionResult)
        {
            return _notificationHelper.DataAccessService.UpdateNextTriggerMethod(notificationId, actionResult);
        }

        public bool WriteToJsonFile(string filePath, object obj)
        {
            return ScriptUtilityProvider.WriteToJsonFile(filePath, obj);
        }

        public void InitiateOsRecoverySetupStatus()
        {
            ScriptUtilityProvider.InitiateOsRecoverySetupStatus(UIPlugin);
        }

        public (bool status, object result) ReadRegistryKey(string registryPath, string propertyName)
        {
            return ScriptUtilityProvider.ReadRegistryKey(registryPath, propertyName);
        }

        /// <summary>
        /// Returns the OsRecoveryDetails delivered by OnSystemReImageResponseReceived. The result
        /// is null after an error response, a tracker timeout, a wait timeout or an exception.
        /// </summary>
        public OsRecoveryDetails InitiateSystemReImage(bool unloadExternalPlugin = true)
        {
            try
            {
                osRecoveryDetails = null;
                // Read by the response handler when it decides whether external plugins are
                // unloaded afterwards.
                unloadExternalPluginRequired = unloadExternalPlugin;
                OsRecovery.OnResponseReceived -= OnSystemReImageResponseReceived;
                OsRecovery.OnResponseReceived += OnSystemReImageResponseReceived;
                var requestId = Guid.NewGuid().ToString();
                HandlerUtilities.AddJobDetails(requestId, EApiMessageId.OsRecoveryApplySnapshot);
                // Registers SystemReImageTimeOut under the ResetOrRemediate key with a value of
                // 300. GetOsRecoveryDetails registers under the same key.
                MessageTracker.Register(EMessageTrackerkey.ResetOrRemediate, SystemReImageTimeOut, 300);
                // Started without awaiting it. The outcome arrives through OnResponseReceived.
                OsRecovery.ApplyOSResetAsync(requestId);
                // Waits at most 800000 ms, about 13 minutes. The return value is not checked, so a
                // wait timeout shows up only as a null result.
                autoResetEvent.WaitOne(800000);

                return osRecoveryDetails;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured at InitiateSystemReImage method with message {ex.Message}");
                // Cleanup calls Set, and the Reset that follows clears that signal. Without it,
                // the next blocking call on this event would return at once.
                CleanSystemImageJob();
                autoResetEvent.Reset();
                return null;
            }
        }

        /// <summary>
        /// Unlike the other OS-recovery calls, this returns a result object even on failure, with
        /// ErrorOccured set. Result and IsOsPluginInstalled are filled in by
        /// OnOsRecoveryPreSetUpResponseReceived.
        /// </summary>
        public ScriptHelperEntity.OsRecoveryPreSetUpResponse CheckOsRecoveryPreSetup(bool unloadExternalPlugin = true)
        {
            try
            {
                unloadExternalPluginRequired = unloadExternalPlugin;
                osRecoveryPreSetUpResult = new ScriptHelperEntity.OsRecoveryPreSetUpResponse();
                OsRecovery.OnResponseReceived -= OnOsRecoveryPreSetUpResponseReceived;
                OsRecovery.OnResponseReceived += OnOsRecoveryPreSetUpResponseReceived;
                var requestId = Guid.NewGuid().ToString();
                HandlerUtilities.AddJobDetails(requestId, EApiMessageId.OsRecoveryPreSetup);
                // Registered under its own OsRecoveryPreSetup key with a value of 600. The
                // progress responses in the handler call ResetProgress on this key.
                MessageTracker.Register(EMessageTrackerkey.OsRecoveryPreSetup, OsRecoveryPresetupTimeoutResponse, 600);
                OsRecovery.PreSetupAsync(requestId, true);

                bool isSignaled = autoResetEvent.WaitOne(800000);
                // After the wait, ErrorOccured is set only from whether the event was signalled in
                // time. It is true only when the 800000 ms wait times out.
                osRecoveryPreSetUpResult.ErrorOccured = !isSignaled;
                return osRecoveryPreSetUpResult;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured at CheckOsRecoveryPreSetup method with message : {ex.Message}");
                ResetOsRecoveryPreSetUp();
                // Clears the Set made by ResetOsRecoveryPreSetUp, for the same reason as in
                // InitiateSystemReImage.
                autoResetEvent.Reset();
                osRecoveryPreSetUpResult.ErrorOccured = true;
                return osRecoveryPreSetUpResult;
            }
        }

        /// <summary>
        /// Same request-and-wait pattern as InitiateSystemReImage, but for the GetOsRecoveryDetail
        /// request. OnOsRecoveryDetailsResponseReceived or OsRecoveryTimeoutResponse fills in
        /// osRecoveryDetails and releases the wait.
        /// </summary>
        public OsRecoveryDetails GetOsRecoveryDetails(bool unloadExternalPlugin = true)
        {
            try
            {
                osRecoveryDetails = null;
                unloadExternalPluginRequired = unloadExternalPlugin;
                OsRecovery.OnResponseReceived -= OnOsRecoveryDetailsResponseReceived;
                OsRecovery.OnResponseReceived += OnOsRecoveryDetailsResponseReceived;
                var requestId = Guid.NewGuid().ToString();
                HandlerUtilities.AddJobDetails(requestId, EApiMessageId.GetOsRecoveryDetail);
                MessageTracker.Register(EMessageTrackerkey.ResetOrRemediate, OsRecoveryTimeoutResponse, 300);
                OsRecovery.GetOsRecoveryDetailsAsync(requestId);

                autoResetEvent.WaitOne(800000);

                return osRecoveryDetails;
            }
            catch (Exception ex)
            {
                osRecoveryDetails = null;
                Logger.Error($"Exception occured at GetOsRecoveryDetails with message : {ex.Message}");
                ResetOsRecoveryDetails();
                autoResetEvent.Reset();
                return null;
            }
        }

        public async Task PushInbuiltNotificationAsync(ENotificationName notificationName)
        {
            await this.NotificationManager.ProcessNotificationAsync(notificationName);
        }

        /// <summary>
        /// Loads the add-on's key/value list and applies one operation. AddKey appends a new key
        /// and saves. FindKey returns just the matching value, or an empty list. DeleteKey removes
        /// the matching entry and saves. Other operations return the whole list unchanged.
        /// Duplicate adds, deletes of a missing key and exceptions all return (null, true).
        /// </summary>
        public (List<object> filtereAddOnDataList, bool isErrorOccured) GetAddOnData(string notificationId, AddOnDataOperation operation, KeyValuePair<string, string> inputKeyValuePair)
        {
            try
            {
                List<object> addOnData = null;
                KeyValuePair<string, string> result;
                int position = -1;

                var addOnNotification = GetAddOnNotification(notificationId);
                string serializedString = addOnNotification.AddOnData;
                // A blank stored string is treated as an empty list, which matches UpdateAddOnData
                // saving an empty list as an empty string.
                if (string.IsNullOrWhiteSpace(serializedString))
                {
                    addOnData = new List<object>();
                }
                else
                {
                    addOnData = (List<object>)ConvertAddOnDataStringToObject(serializedString);
                }

                switch (operation)
                {
                    case AddOnDataOperation.AddKey:
                        result = FindKeyValueInAddOnData(addOnData, inputKeyValuePair.Key, out position);
                        // A found entry is recognised by a non-blank key, so the default pair
                        // returned for "not found" counts as absent.
                        if(!string.IsNullOrWhiteSpace(result.Key))
                        {
                            Logger.Error($"{inputKeyValuePair.Key} already exists in addonData. please use another key");
                            return (null, true);
                        }
                        // The list is saved right away. The return value of UpdateAddOnData is not
                        // checked.
                        addOnData.Add(inputKeyValuePair);
                        UpdateAddOnData(notificationId, addOnData);
                        break;

                    case AddOnDataOperation.FindKey:
                        result = FindKeyValueInAddOnData(addOnData, inputKeyValuePair.Key, out position);
                        // FindKey reuses the list as its result. For example, stored
                        // [{"Key":"a","Value":"1"}] with key "a" returns ["1"]. Nothing is written
                        // back.
                        addOnData.Clear();
                        if (!string.IsNullOrWhiteSpace(result.Key))
                        {
                            addOnData.Add(result.Value);
                        }
                        break;

                    case AddOnDataOperation.DeleteKey:
                        result = FindKeyValueInAddOnData(addOnData, inputKeyValuePair.Key, out position);
                        if(string.IsNullOrWhiteSpace(result.Key))
                        {
                            Logger.Error($"{inputKeyValuePair.Key} not found for delete operation");
                            return (null, true);
                        }
                        // position comes from the same search, so it points at the matched
                        // element.
                        addOnData.RemoveAt(position);
                        UpdateAddOnData(notificationId, addOnData);
                        break;
                }

                return (addOnData, false);
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured at GetAddOnData method with message : {ex.Message}");
                return (null, isErrorOccured: true);
            }
        }

        /// <summary>
        /// A null or empty list is saved as an empty string instead of "[]". Deleting the last key
        /// therefore clears the field, and GetAddOnData reads it back as an empty list.
        /// </summary>
        public bool UpdateAddOnData(string notificationId, List<object> addOnData)
        {
            try
            {
                string serializedString = string.Empty;
                if (addOnData != null && addOnData.Count > 0)
                {
                    serializedString = System.Text.Json.JsonSerializer.Serialize(addOnData);
                }
                return _notificationHelper.DataAccessService.UpdateAddOnData(notificationId, serializedString);
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured at {nameof(UpdateAddOnData)} with message : {ex.Message}");
                return false;
            }
        }

        public string GetUserProfileAppDataPath()
        {
            return ScriptUtilityProvider.GetUserProfileAppDataPath();
        }

        /// <summary>
        /// Removes the toast first, then deletes the stored notification records. The return value
        /// reflects only the data delete. Toast failures are logged inside
        /// RemoveToastNotificationFromWac.
        /// </summary>
        public bool DeleteNotifications(string notificationId)
        {
            RemoveToastNotificationFromWac(notificationId);
            return _notificationHelper.DataAccessService.DeleteNotifications(notificationId);
        }

        /// <summary>
        /// Reverses the power-adapter setup. It detaches the event handler, starts the scheduler
        /// unregistration without waiting for it, and deletes the stored notification id.
        /// </summary>
        public void UnRegisterPowerAdapterNotificationEvent()
        {
            PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.PowerAdapter30MinsJob.ToString(), ProcessPowerAdapter30MinsJob);
            Scheduler.UnRegisterAsync(EScheulerJobEventName.PowerAdapter30MinsJob.ToString());
            _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.IotPowerAdapterNotificationId);
        }

        public string GetLatestDdvSummaryFilePath()
        {
            return ScriptUtilityProvider.GetLatestDdvSummaryFilePath();
        }

        #region Private
        /// <summary>
        /// A null response, an error, or missing data leaves osRecoveryDetails null and forces
        /// plugin unloading. Data that is not OsRecoveryDetails also gives null, through the as
        /// cast. In every case the reset signals the blocked GetOsRecoveryDetails.
        /// </summary>
        private void OnOsRecoveryDetailsResponseReceived(object sender, MessageResponse response)
        {
            this.Logger.Info($"Event received for OsRecoveryDetails");
            if (response == null || response.ErrorDetails != null || response.ResponseData == null)
            {
                osRecoveryDetails = null;
                unloadExternalPluginRequired = true;
                this.Logger.Error($"Exception occured while getting OsRecoveryDetails");
            }
            else
            {
                osRecoveryDetails = response.ResponseData as OsRecoveryDetails;
            }
            ResetOsRecoveryDetails(unloadExternalPluginRequired);
        }

        /// <summary>
        /// Called by MessageTracker when the details request runs out of time. It clears the result
        /// and releases the wait, with plugin unloading turned on.
        /// </summary>
        private void OsRecoveryTimeoutResponse()
        {
            this.Logger.Error($"TimeOut occured for OsRecoveryDetails");
            osRecoveryDetails = null;
            ResetOsRecoveryDetails();
        }

        /// <summary>
        /// Ends a details request. It detaches the handler, restores the default unload flag, drops
        /// the tracker and job entries, unloads plugins if asked to, and finally calls Set, which
        /// releases the waiting caller.
        /// </summary>
        private void ResetOsRecoveryDetails(bool unloadExternalPlugin = true)
        {
            OsRecovery.OnResponseReceived -= OnOsRecoveryDetailsResponseReceived;
            unloadExternalPluginRequired = true;
            MessageTracker.UnRegister(EMessageTrackerkey.ResetOrRemediate);
            HandlerUtilities.RemoveJobDetailsOnCompletion(null, EApiMessageId.GetOsRecoveryDetail);
            UnLoadExternalPlugins(unloadExternalPlugin);
            autoResetEvent.Set();
        }

        /// <summary>
        /// Map the DPA result to OsRecoveryPreSetupResult
        /// </summary>
        /// <param name="osRecoveryDetails"></param>
        /// <returns>OsRecoveryPreSetupResult.ERROR if there are no details or PreSetupResult is empty, otherwise PreSetupResult</returns>
        private static string MapOsRecoveryPreSetUpResult(OsRecoveryDetails osRecoveryDetails)
        {
            if (osRecoveryDetails == null || string.IsNullOrWhiteSpace(osRecoveryDetails.PreSetupResult))
            {
                return OsRecoveryPreSetupResult.ERROR.ToString();
            }

            return osRecoveryDetails.PreSetupResult;
        }

        /// <summary>
        /// Tracker timeout for the reimage request. It clears the result and cleans up, which
        /// releases InitiateSystemReImage.
        /// </summary>
        private void SystemReImageTimeOut()
        {
            this.Logger.Error($"System ReImage timeout happened");
            osRecoveryDetails = null;
            CleanSystemImageJob();
        }

        /// <summary>
        /// Ends a reimage request in the same order as ResetOsRecoveryDetails, with Set last so
        /// that the caller resumes only after cleanup.
        /// </summary>
        private void CleanSystemImageJob(bool unloadExternalPlugin = true)
        {
            OsRecovery.OnResponseReceived -= OnSystemReImageResponseReceived;
            unloadExternalPluginRequired = true;

            HandlerUtilities.RemoveJobDetailsOnCompletion(null, EApiMessageId.OsRecoveryApplySnapshot);
            MessageTracker.UnRegister(EMessageTrackerkey.ResetOrRemediate);

            UnLoadExternalPlugins(unloadExternalPlugin);
            autoResetEvent.Set();
        }

        /// <summary>
        /// A response without request details is dropped with no cleanup and no signal. The wait
        /// then continues until the tracker timeout or the 800000 ms limit.
        /// </summary>
        private void OnSystemReImageResponseReceived(object sender, MessageResponse response)
        {
            this.Logger.Info($"Response received for system reimage");
            if (response == null || response.RequestDetails == null || response.RequestDetails.Count == 0)
            {
                unloadExternalPluginRequired = true;
                this.Logger.Error($"OsRecovery response is null or RequestId is null or empty, hence dropping the command");
                return;
            }

            // On an error, osRecoveryDetails keeps the null set when the request started.
            if (response.ErrorDetails != null)
            {
                unloadExternalPluginRequired = true;
                Logger.Error($"Notification >> Error occured while processing OsRecoveryApplySnapshotApi response");
            }
            else
            {
                osRecoveryDetails = response.ResponseData as OsRecoveryDetails;
                Logger.Info($"Notification >> Apply snapshot RecoveryStatus: {osRecoveryDetails?.RecoveryStatus}");
            }
            CleanSystemImageJob(unloadExternalPluginRequired);
        }

        /// <summary>
        /// Marks the pre-setup as failed and releases CheckOsRecoveryPreSetup with plugin unloading
        /// turned on.
        /// </summary>
        private void OsRecoveryPresetupTimeoutResponse()
        {
            this.Logger.Error($"TimeOut occured for OsRecoveryPresetup");
            osRecoveryPreSetUpResult.ErrorOccured = true;
            ResetOsRecoveryPreSetUp(true);
        }

        /// <summary>
        /// Ends a pre-setup request. It detaches the handler, restores the unload flag, removes the
        /// tracker and job entries, optionally unloads plugins, and then signals the waiting
        /// caller.
        /// </summary>
        private void ResetOsRecoveryPreSetUp(bool unloadExternalPlugin = true)
        {
            OsRecovery.OnResponseReceived -= OnOsRecoveryPreSetUpResponseReceived;
            unloadExternalPluginRequired = true;
            MessageTracker.UnRegister(EMessageTrackerkey.OsRecoveryPreSetup);
            HandlerUtilities.RemoveJobDetailsOnCompletion(null, EApiMessageId.OsRecoveryPreSetup);
            UnLoadExternalPlugins(unloadExternalPlugin);
            autoResetEvent.Set();
        }

        /// <summary>
        /// Handles several responses for one request. A null response, an error, a completed
        /// result, or an InstallServiceNotAvailable error ends the request. A response with no data
        /// only refreshes the tracker's progress. A response with data but progress below 100 is
        /// ignored, and the caller keeps waiting.
        /// </summary>
        private void OnOsRecoveryPreSetUpResponseReceived(object sender, MessageResponse response)
        {
            // Reset on each response so that only a completed response with data reports the
            // plugin as installed.
            osRecoveryPreSetUpResult.IsOsPluginInstalled = false;
            if (response == null)
            {
                Logger.Error($"PreSetUp response is null");
                osRecoveryPreSetUpResult.ErrorOccured = true;
                ResetOsRecoveryPreSetUp();
                return;
            }

            // This case ends the request without setting ErrorOccured, so the caller sees no
            // plugin installed but no error. The check is a case-insensitive substring match on
            // ErrorNumber.
            if (response.ErrorDetails != null && response.ErrorDetails.ErrorNumber.Contains(GracefulOutcome.InstallServiceNotAvailable.ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
                ResetOsRecoveryPreSetUp(unloadExternalPluginRequired);
                return;
            }

            if (response.ErrorDetails != null)
            {
                Logger.Error($"Error occured while getting OsRecovery PreSetup response : " + response.ErrorDetails.ErrorNumber);
                osRecoveryPreSetUpResult.ErrorOccured = true;
                ResetOsRecoveryPreSetUp();
                return;
            }

            // Completion needs both 100 percent progress and data. The mapping falls back to ERROR
            // when the data is not OsRecoveryDetails or has a blank PreSetupResult.
            if (response.Progress == 100 && response.ResponseData != null)
            {
                osRecoveryPreSetUpResult.IsOsPluginInstalled = true;
                var recoveryDetails = response.ResponseData as OsRecoveryDetails;
                osRecoveryPreSetUpResult.Result = MapOsRecoveryPreSetUpResult(recoveryDetails);
                ResetOsRecoveryPreSetUp(unloadExternalPluginRequired);
                return;
            }

            if(response.ResponseData == null)
            {
                MessageTracker.ResetProgress(EMessageTrackerkey.OsRecoveryPreSetup);
                Logger.Debug($"Notification >> OSRecovery Partition Progress {response.Progress}");
            }
        }

        /// <summary>
        /// Does nothing when unloadRequired is false. Otherwise it terminates the notification
        /// service's plugins and sub-agents only while the UI is not connected, and it blocks on
        /// the connection check.
        /// </summary>
        public void UnLoadExternalPlugins(bool unloadRequired = true)
        {
            if (!unloadRequired)
            {
                return;
            }

            var isUIConnect = CentralDataStore.IsUIConnectedAsync().GetAsyncResult();
            if (!isUIConnect)
            {
                TerminateAgents.UnLoadPluginsAndTerminateSubAgents(PluginConstant.Agent, EServiceType.Notification, 1);
            }
        }

        /// <summary>
        /// Deserializes each element's ToString() as a JSON key/value pair and returns the first
        /// one whose key matches exactly, along with its index. When nothing matches, it returns a
        /// default pair with a null key and position -1. An element whose text is not such JSON
        /// throws, and GetAddOnData catches that exception.
        /// </summary>
        private static KeyValuePair<string, string> FindKeyValueInAddOnData(List<object> addonData, string key, out int findPosition)
        {
            findPosition = -1;

            for (int index = 0; index < addonData.Count; index++)
            {
                var dataObject = System.Text.Json.JsonSerializer.Deserialize<KeyValuePair<string, string>>(addonData[index].ToString());
                if (dataObject.Key == key)
                {
                    findPosition = index;
                    return dataObject;
                }
            }
            return new KeyValuePair<string, string>();
        }

        /// <summary>
        /// Reads the app setting from the central data store through ScriptUtilityProvider. The
        /// matching save method below passes the encryption flag through.
        /// </summary>
        public string ReadCdsAppSettingValue(EAppSetting key)
        {
            return ScriptUtilityProvider.ReadCdsAppSettingValue(key, _notificationHelper.DependentPluginObject.CentralDataStore);
        }

        public bool SaveCdsAppSettingValue(EAppSetting key, string value, bool needsEncryption)
        {
            return ScriptUtilityProvider.SaveCdsAppSettingValue(key, value, needsEncryption, _notificationHelper.DependentPluginObject.CentralDataStore);
        }

        public bool UploadOobeCollections()
        {
            return ScriptUtilityProvider.UploadOobeCollections(_notificationHelper.DependentPluginObject.FileUpload);
        }

        public bool IsProjectAndSubClientMatch(Torritix.DordeTor.Client.DomainModel.EProjectType eProject)
        {
            return ScriptUtilityProvider.IsProjectAndSubClientMatch(_notificationHelper.DependentPluginObject.CentralDataStore, eProject);
        }

        public bool IsServiceBusy()
        {
            return ScriptUtilityProvider.IsServiceBusy(CentralDataStore);
        }

        /// <summary>
        /// Removes the add-on's script folder and then its checksum records. The method returns
        /// true once both calls complete without throwing, whatever DeleteFiles returns. Any
        /// exception, including a failed install-details lookup, returns false.
        /// </summary>
        public bool DeleteFilesAndChecksum(string notificationId)
        {
            try
            {
                // Blocks on the install-details task. ConfigureAwait(false) keeps the continuation
                // off the captured context while this thread waits.
                var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                string notificationPath = System.IO.Path.Combine(FolderPath.GetFolderPath(EFeaurePath.SCRIPT, installDetails?.ProgramDataDir), notificationId);
                DeleteFiles(notificationPath);
                _notificationHelper.DataAccessService.DeleteFileCheckSumDetails(notificationId);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured at DeleteFilesAndChecksum method with message : {ex.Message}");
                return false;
            }
        }
        #endregion Private       
    }
}
