using Torritix.Client.Framework.Common;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DataStore.Contracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.DomainModel.Sanitization;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Entities;
using Torritix.DordeTor.Client.Plugin.Notification.Helper.Contracts;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.ProcessManager.Contracts;
using Torritix.DordeTor.Client.Providers;
using Torritix.DordeTor.Client.SecurityHelper;
using Torritix.DordeTor.Client.Utilities;
using Torritix.DordeTor.Client.Utilities.AddOnUtility;
using Torritix.DordeTor.Client.Utilities.CabLib;
using Torritix.DordeTor.Client.Utilities.Contracts;
using Torritix.DordeTor.Client.Utilities.Helpers;
using Torritix.DordeTor.Client.Utilities.Models.PluginMessages.Scheduler;
using Torritix.DordeTor.Client.Utilities.Scheduler.Factories;
using Torritix.DordeTor.Client.Utilities.SettingsMonitor.Contracts;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using PluginMessages = Torritix.DordeTor.Client.Plugin.Notification.Models.PluginMessages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Notifications;
using CardDetails = Torritix.DordeTor.Client.DomainModel.CardDetails;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    /// <summary>
    /// Windows-only because it reads the toast setting and toast history through
    /// Windows.UI.Notifications. The constructor blocks on the central data store and the policy
    /// manager to fix its folder paths and in-built script path, so both must answer before an
    /// instance can be built. Every field below is then read by many paths, some of them running on
    /// thread-pool threads from timer callbacks and scheduler events.
    /// </summary>
    [SupportedOSPlatform("windows")]
    /// <summary>
    /// Notification utility implementing the INotificationUtility interface.
    /// </summary>
    public class NotificationUtility : INotificationUtility
    {
        #region Private Fields
        /// <summary>
        /// NotificationHelper object
        /// </summary>
        private readonly INotificationHelper _notificationHelper;
        /// <summary>
        /// Supplies the process utility used to restart the system, the service window launcher
        /// used for the idle and fullscreen probe, and the auto-update component that downloads and
        /// decompresses the add-on CAB package.
        /// </summary>
        private readonly IExternalHelper _externalHelper;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger Logger = LogManager.GetLogger(typeof(NotificationUtility));

        /// <summary>
        /// Counter of recursive script executions
        /// </summary>
        private int recursiveExecutionCount = 0;

        /// <summary>
        /// Set only in GetWacNotificationActionAsync, from the part after the comma in a queue id,
        /// and then passed to GetGlobalsAsync and click-feed entries by later calls. A click whose
        /// queue id carries no comma leaves the earlier value in place, so the flag belongs to the
        /// instance and not to one notification.
        /// </summary>
        private bool isbuttonclick;

        /// <summary>
        /// The notification timeout handle.
        /// </summary>
        private RegisteredWaitHandle handleNotificationTimeOut;

        /// <summary>
        /// Wait registration for the passive-scan and SacbDtc timeout group. Only one is held at a
        /// time: a new registration in this group first unregisters the old one through
        /// DisposePassiveScanNotificationTimeOutTimer.
        /// </summary>
        private RegisteredWaitHandle handlePassiveNotificationTimeOut;

        /// <summary>
        /// Wait registration for the restore-my-PC group. It is released by
        /// SystemRestoreNotificationTimeOutEvent after it fires, or earlier by a primary or
        /// secondary button press on a restore or tool notification.
        /// </summary>
        private RegisteredWaitHandle handleSystemRestoreNotificationTimeOut;

        /// <summary>
        /// Used only to launch the UI helper that opens the registration page for the
        /// PCSetupSuccessWarranty primary button.
        /// </summary>
        private readonly IApplicationUtility _applicationUtility;

        /// <summary>
        /// Root folder under the program data directory. Each add-on lives in a subfolder named by
        /// its notification id, and the CAB package and the first-hour JSON file are kept here too;
        /// every script path, checksum lookup and folder deletion is built from it.
        /// </summary>
        private readonly string addOnFolder;
        /// <summary>
        /// Folder holding the in-built notification script; the upgrade restore in
        /// CheckForDbUpgrade also reads from it.
        /// </summary>
        private readonly string inBuiltFolder;

        /// <summary>
        /// Full path of the in-built script, built once in the constructor from the file name the
        /// policy manager gave at that time.
        /// </summary>
        private readonly string InBuiltCSXPath;

        /// <summary>
        /// Compared with &lt;=, so the network retry is armed while the stored count is at most 5.
        /// Example: stored "5" arms it, the network job raises it to "6" before retrying, and a
        /// further failed download reads 6 and only logs.
        /// </summary>
        private const int maxAddOnDownloadRetryCount = 5;

        /// <summary>
        /// Same limit for the six-hour missing-id retry; ProcessAddOnAsync resets that count to "0"
        /// on any run where no id was missing.
        /// </summary>
        private const int maxMissingNotificationRetryCount = 5;

        /// <summary>
        /// Name of the package file in addOnFolder; both the bulk extraction in ExtractData and the
        /// per-id CabExtractor calls open it at addOnFolder joined with this name.
        /// </summary>
        private const string AddOnCabFileName = "DordeTorAddOn_V4.cab";

        /// <summary>
        /// Static, so the lock in the thirty-minute job orders that job's work across every
        /// instance of this class, not only within one instance.
        /// </summary>
        private static readonly object _syncObject = new object();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of NotificationUtility class to initialize the variables required.
        /// </summary>
        /// <param name="notificationHelper"></param>
        /// <param name="externalHelper"></param>
        /// <param name="applicationUtility"></param>
        public NotificationUtility(INotificationHelper notificationHelper, IExternalHelper externalHelper, IApplicationUtility applicationUtility)
        {
            _notificationHelper = notificationHelper;
            _externalHelper = externalHelper;
            // Install details are needed before any other member can work, because both folder
            // paths are built from the program data directory; a null result passes a null
            // directory on to FolderPath.
            InstallDetails installDetails = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            addOnFolder = FolderPath.GetFolderPath(EFeaurePath.NotificationAddOn, installDetails?.ProgramDataDir);
            inBuiltFolder = FolderPath.GetFolderPath(EFeaurePath.InBuiltAddOn, installDetails?.ProgramDataDir);
            _applicationUtility = applicationUtility;

            (string csxFileName, _) = _notificationHelper.DependentPluginObject.PolicyManager.GetWacAndCardFileNameAsync().GetAsyncResult();
            // The policy manager returns a pair of file names; only the first, the in-built script
            // name, is used here.
            InBuiltCSXPath = Path.Combine(inBuiltFolder, csxFileName);
        }

        #endregion Constructor


        #region Behavior

        /// <summary>
        /// Processes add-ons requested by notification id. Duplicates are dropped, PreAddOnAction
        /// filters the ids and downloads the CAB, then each id is extracted, checksummed and run in
        /// turn. Ids not found in the CAB are merged with earlier missing ids and handed to the
        /// six-hour retry. Callers in this file are the network, missing-id and fresh-execution
        /// retry jobs and the upgrade path. Every exception is logged and swallowed, so callers
        /// never see a failure.
        /// </summary>
        public async Task ProcessAddOnAsync(List<string> notificationTypeIds)
        {
            try
            {
                // A null or empty list returns before any setting, job or retry list is touched.
                if (notificationTypeIds == null || notificationTypeIds.Count == 0)
                {
                    Logger.Error("NotificationIds has not been passed.Hence returning without Processing AddOn.");
                    return;
                }

                // Duplicates are removed first so an id is extracted and run once per call even if
                // a stored retry list held it twice; for example ["7001","7001"] becomes ["7001"].
                notificationTypeIds = notificationTypeIds.Distinct().ToList();
                (bool shouldProcessAddOn, List<string> customAddOnNotificationIds) = PreAddOnAction(notificationTypeIds);
                // False when privacy is off, when no id passes IsAddOnValidForProcess, or when the
                // CAB download failed; in that last case PreAddOnAction has already stored the ids
                // for the network retry.
                if (!shouldProcessAddOn)
                {
                    Logger.Info($"NotificationIds : {string.Join(',', notificationTypeIds)} not valid for processing");
                    return;
                }

                // From here on only the ids that passed validation are processed; the others were
                // cleaned up or reported inside PreAddOnAction.
                notificationTypeIds = customAddOnNotificationIds;
                // Earlier missing ids are carried forward so the rewritten MissingNotifications
                // setting still holds them. PreAddOnAction already removed this call's ids from
                // that stored list, so carried-forward ids are never the same as the ones added
                // below, and they are not extracted again in this call.
                List<string> missingNotificationIdsInCAB = GetPreviousMissingNotificationIds();

                //logic for finding all missing notificationId belonging to CAB addon
                foreach (var notificationTypeId in notificationTypeIds)
                {
                    Logger.Info($"Started AddOn Notification for {notificationTypeId}");
                    // A fresh one-element list per id, so SaveFileCheckSum stores rows for this id
                    // alone and a failure of one id does not block the others.
                    List<CabFileDetails> listcabFileDetails = new List<CabFileDetails>();

                    // Extracts only this id's files from the CAB; false means nothing was found
                    // for the id or extraction threw.
                    var (status, cabFileDetails) = ExtractAddonCab(notificationTypeId);
                    if (status)
                    {
                        listcabFileDetails.Add(cabFileDetails);
                        // The script runs only after its checksums are stored, because
                        // IsFilesSecured returns false for an add-on that has no checksum rows and
                        // HandleAddOnAsync would then reject it.
                        if (SaveFileCheckSum(listcabFileDetails))
                        {
                            await HandleAddOnAsync(notificationTypeId);
                        }
                    }
                    else
                    {
                        // Ids absent from the current package are kept for the six-hour missing-id
                        // job instead of being dropped.
                        missingNotificationIdsInCAB.Add(notificationTypeId);
                    }
                }

                //Logic for handling missing notificationId belonging to CAB addon
                if (missingNotificationIdsInCAB.Count != 0)
                {
                    // Saves the combined list and arms the six-hour job if the missing-id retry
                    // count still allows it.
                    ScheduleMissingNotifications(missingNotificationIdsInCAB);
                }
                else
                {
                    // A run with nothing missing resets the missing-id count to 0, so later misses
                    // get the full retry budget again.
                    _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.AddOnMissingRetryCount, "0");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred in ProcessAddOnAsync method: {ex.Message}");
            }
        }

        /// <summary>
        /// Processes AddOn on service start.
        /// </summary>
        /// <returns>True on successful processing, False on failure.</returns>
        public async Task<bool> ProcessAllCustomAddonsAsync()
        {
            // Stays false when privacy is off, so callers get the same result as for a failed
            // download.
            bool isSuccess = false;

            Logger.Info($"Beginning execution of Addons on Service Start");

            // Privacy here is the ActivatePresence app setting read through
            // GetBoolValueFromString; without it no add-on work is done at service start.
            if (!IsPrivacyEnabled())
            {
                Logger.Info("Privacy has not been enabled in this box, so AddOn implementation has been disabled");
                return isSuccess;
            }

            // Runs the fresh-install execution unless the ExecuteAddOnOnFreshInstallation flag is
            // set, in which case the CAB is only downloaded and extracted as a migration.
            isSuccess = await ProcessCustomAddonsAsync();

            return isSuccess;
        }

        /// <summary>
        /// Chooses between running the first-hour add-on list and only refreshing add-on files. A
        /// false argument, as in the upgrade path, always migrates. A true argument runs the
        /// add-ons only while ExecuteAddOnOnFreshInstallation is blank; MigrationOfAddonsFiles
        /// writes that flag when its download or extraction fails and deletes it on success, so
        /// after one failed migration every service-start call migrates again until one succeeds.
        /// </summary>
        private async Task<bool> ProcessCustomAddonsAsync(bool executeAddOn = true)
        {
            executeAddOn = executeAddOn && CheckExecuteAddOnFlagValidForFreshInstall();
            bool isSuccess;

            if (executeAddOn)
            {
                isSuccess = await ExecuteAddonsOnFreshInstallAsync();
            }
            else
            {
                isSuccess = MigrationOfAddonsFiles();
            }

            return isSuccess;
        }

        /// <summary>
        /// Reads the stored download retry count. A missing or non-numeric value yields
        /// int.MaxValue, which makes CheckDownloadRetryCountAndRegisterForNetworkAvailable skip
        /// registration, so the network retry only runs while a numeric count is stored.
        /// </summary>
        private int GetDownloadRetryCount()
        {
            int downloadRetryCount;
            bool isparsed = int.TryParse(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.AddOnDownloadRetryCount), out downloadRetryCount);

            if (isparsed)
            {
                Logger.Debug($"Download retry count {downloadRetryCount}.");
                return downloadRetryCount;
            }
            else
            {
                return int.MaxValue; //return Max value to stop cab download retry
            }
        }

        /// <summary>
        /// Arms the network-available retry while the count is within the limit; for example stored
        /// "3" arms it, while stored "6" or an unparsable value only logs.
        /// </summary>
        private void CheckDownloadRetryCountAndRegisterForNetworkAvailable()
        {
            int downloadRetryCount = GetDownloadRetryCount();

            if (downloadRetryCount <= maxAddOnDownloadRetryCount)
            {
                RegisterandProcessNetworkAvailableNotifications();
            }
            else
            {
                Logger.Info($"Download retry count has exceeded maximum download retry count");
            }
        }

        /// <summary>
        /// Same reading rule for AddOnMissingRetryCount: a missing or non-numeric value gives
        /// int.MaxValue and so no further missing-id retry.
        /// </summary>
        private int GetMissingNotificationRetryCount()
        {
            int missingNotificationRetryCount;
            bool isparsed = int.TryParse(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.AddOnMissingRetryCount), out missingNotificationRetryCount);

            if (isparsed)
            {
                Logger.Debug($"Missing Notification retry count {missingNotificationRetryCount}.");
                return missingNotificationRetryCount;
            }
            else
            {
                return int.MaxValue; //return Max value to stop cab download retry
            }
        }

        /// <summary>
        /// Same gate for the six-hour missing-id job; for example stored "0" arms it and stored "6"
        /// only logs the current and maximum counts.
        /// </summary>
        private void CheckMissingRetryCountAndRegisterForMissingNotificationRetry()
        {
            int missingNotificationRetryCount = GetMissingNotificationRetryCount();

            if (missingNotificationRetryCount <= maxMissingNotificationRetryCount)
            {
                RegisterAndProcess6HourMissingNotifications();
            }
            else
            {
                Logger.Info($"Missing Notification retry count has exceeded maximum retry attempts as Current Retry count is {missingNotificationRetryCount} but maximum allowed retry is {maxMissingNotificationRetryCount} only.");
            }
        }

        /// <summary>
        /// Records the user's takeover action and moves the add-on on. Remediation ids go to the
        /// remediation manager's intermediate step. For other add-ons whose stored next method is
        /// the takeover-details step, UpdateNextMethodToBeExecuted moves that pointer on in the
        /// database before HandleAddOnAsync runs the script again from the stored pointer.
        /// </summary>
        public async Task UpdateAddOnTakeoverNotificationActionAsync(string notificationTypeId, EActionTaken eActionTaken)
        {
            Logger.Info($"Handle post action called, with notificationTypeId as {notificationTypeId}");
            _notificationHelper.DataAccessService.UpdateNotificationActionStatus(notificationTypeId, eActionTaken);
            if (Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptConstant.IsNotificationBelongToRemediation(notificationTypeId))
            {
                await _notificationHelper.DependentPluginObject.RemediationManager.ProcessIntermediateStepAsync(notificationTypeId);
            }
            else
            {
                AddOnNotification addOnDetails = _notificationHelper.DataAccessService.GetAddOnNotification(notificationTypeId);
                if ((addOnDetails != null) && addOnDetails.NextMethodToExecute.Equals(nameof(ResultType.TakeOverNotificationDetails)))
                {
                    _notificationHelper.DataAccessService.UpdateNextMethodToBeExecuted(notificationTypeId);
                }
                await HandleAddOnAsync(notificationTypeId);
            }
        }

        /// <summary>
        /// Updates a card's action status by its numeric id; the id is passed to the data layer as
        /// given.
        /// </summary>
        public void UpdateCardDetailsAction(long cardId, EActionTaken eActionTaken)
        {
            Logger.Info($"Updating card details with CardId - {cardId}, ActionTaken - {eActionTaken}");
            _notificationHelper.DataAccessService.UpdateCardStatus(cardId, eActionTaken);
        }


        /// <summary>
        /// UpdateCardForRegistration
        /// </summary>
        /// <param name="notificationTypeId">takeXMLFileName</param>
        /// <param name="eActionTaken"></param>
        public void UpdateCardStatusUsingNotificationTypeId(string notificationTypeId, EActionTaken eActionTaken)
        {
            Logger.Info($"Update Card Details with notificationTypeId as {notificationTypeId}, ActionTaken - {eActionTaken}");
            _notificationHelper.DataAccessService.UpdateCardStatusUsingNotificationTypeId(notificationTypeId, eActionTaken);
        }
        #endregion Behavior


        #region Public Methods

        /// <summary>
        /// Builds the list of open takeovers for the UI. Each open row is resolved through
        /// GetTakeoverNotificationResultAsync, which runs add-on scripts or fills in-built
        /// parameters, and rows that resolve to null, such as an unavailable feature or a script
        /// that returned nothing, are left out. An exception stops the loop but the items gathered
        /// so far are still returned.
        /// </summary>
        public async Task<List<TakeOverNotificationDetails>> GetTakeOverNotificationListAsync()
        {
            List<TakeOverNotificationDetails> lstResult = new List<TakeOverNotificationDetails>();
            try
            {
                Logger.Info("Getting take over details from DB");
                IEnumerable<TakeOverNotificationDetails> takeOverNotifications = _notificationHelper.DataAccessService.GetAllOpenTakeOverNotifications();

                foreach (TakeOverNotificationDetails takeOverNotification in takeOverNotifications)
                {
                    TakeOverNotificationDetails takeOverDetails = await GetTakeoverNotificationResultAsync(takeOverNotification);

                    if (takeOverDetails != null)
                    {
                        lstResult.Add(takeOverDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occured in get take over list async method:" + ex.Message);
            }

            return lstResult;
        }

        /// <summary>
        /// Resolves the page to launch and the takeover requirement on a toast notification click.
        /// </summary>
        /// <param name="queueId">Queue ID, optionally followed by a comma and the button click flag.</param>
        /// <returns>Takeover flag, page name and notification name.</returns>
        public Task<Tuple<bool, string, ENotificationName>> GetWacNotificationActionAsync(string queueId)
        {
            // Stays null for notification names with no mapped page, such as
            // SilentInstallRestartNotification, which restarts the system instead of opening a
            // page.
            string pageName = null;
            // The toast passes "queueId,flag"; for example "42,1" sets isbuttonclick to true and
            // goes on with queue id "42", while "42,0" sets it to false. A queue id with no comma
            // leaves the earlier flag as it was.
            if (queueId != null && queueId.Contains(','))
            {
                string[] queueIdParts = queueId.Split(',');
                isbuttonclick = string.Equals(queueIdParts[1], "1", StringComparison.InvariantCultureIgnoreCase);
                queueId = queueIdParts[0];
            }

            // Blocking read of whether the UI is busy; while it is busy the notification is not
            // marked completed, so its stored status stays unchanged.
            bool isUIBusy = _notificationHelper.DependentPluginObject.CentralDataStore.IsUIBusyAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            // The second argument true is passed through to the data layer's lookup. A null
            // result, or a stored name that is not an ENotificationName value, goes on to the
            // add-on handling at the end.
            NotificationBehavior notificationDetails = _notificationHelper.DataAccessService.GetNotificationDetailsByQueueId(queueId, true);
            if (notificationDetails != null && Enum.TryParse(notificationDetails.Name, out ENotificationName eNotificationName))
            {
                // Completion is also skipped when ActivatePresence reads false and the name is
                // listed in the CSeriesNotificationsToBeDisabled feature setting.
                if (!IsDataConsentDisbaled(eNotificationName) && !isUIBusy)
                {
                    SetNotificationStatusAsCompleted(queueId);
                }

                // Maps each in-built notification to the UI page to open. A name with no case here
                // leaves pageName null but still returns the takeover flag and still writes click
                // feed.
                switch (eNotificationName)
                {
                    case ENotificationName.SupportCaseUpdate:
                        pageName = PluginConstant.LaunchAction.OpenCaseUI.ToString();
                        break;
                    case ENotificationName.SetupMyPC:
                        pageName = PluginConstant.LaunchAction.SetupPCPanel.ToString();
                        break;
                    case ENotificationName.RestoreMyPC:
                        pageName = PluginConstant.LaunchAction.RestoreMyPC.ToString();
                        break;
                    case ENotificationName.OptimizeSystem:
                        pageName = PluginConstant.LaunchAction.OptimizeSystem.ToString();
                        break;
                    case ENotificationName.SystemRepair:
                        pageName = PluginConstant.LaunchAction.SettingsExpandSystemRepair.ToString();
                        break;
                    case ENotificationName.OsRecoveryInProgress:
                    case ENotificationName.OsRecoveryDownloadCompleted:
                    case ENotificationName.OsRecoveryRebootPending:
                        pageName = PluginConstant.LaunchAction.OsRecoveryInProgress.ToString();
                        break;
                    case ENotificationName.WinActivationPopupCanceled:
                    case ENotificationName.EcPFNoSupportPopupCanceled:
                    case ENotificationName.PartnerApprovalPopupCanceled:
                    case ENotificationName.SacbDtcNotBasedOnPassiveScan:
                        // These IoT popups ask the IoT plugin for the page to open, blocking on
                        // its async call.
                        pageName = _notificationHelper.DependentPluginObject.IotPlugin.GetPageNameOnNotificationClickAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    case ENotificationName.HardwareIssue:
                        pageName = PluginConstant.LaunchAction.HwIssueDetails.ToString();
                        break;
                    case ENotificationName.PupDetected:
                    case ENotificationName.PupRemoval:
                        pageName = PluginConstant.LaunchAction.FixPup.ToString();
                        break;
                    case ENotificationName.DriverUpdate:
                        pageName = PluginConstant.LaunchAction.DriverDetails.ToString();
                        break;
                    case ENotificationName.SilentInstallRestartNotification:
                        // Marks the queue entry completed and then asks the process utility to
                        // restart with argument "0"; no page name is returned for this case.
                        ProcessSilentInstallNotifications(queueId);
                        break;
                    case ENotificationName.Migration:
                    case ENotificationName.MigrationReminder:
                        pageName = PluginConstant.LaunchAction.MigrationHome.ToString();
                        break;
                    case ENotificationName.MigrateErase:
                        pageName = PluginConstant.LaunchAction.MigrateEraseLandingPage.ToString();
                        break;
                    case ENotificationName.SlowPerformance:
                        pageName = PluginConstant.LaunchAction.SlowPerformanceBot.ToString();
                        break;
                    case ENotificationName.DssUpgradeOffer:
                        pageName = PluginConstant.LaunchAction.dssupgradeoffer.ToString();
                        break;
                    case ENotificationName.PremiumSupportPlusUpgradeOffer:
                        pageName = PluginConstant.LaunchAction.premiumsupportplusupgradeoffer.ToString();
                        break;
                }

                // A takeover is requested only when the notification is a takeover and is also set
                // to take over on a toast click; either flag alone gives false.
                bool isTakeOver = notificationDetails.IsTakeOver && notificationDetails.TakeoverRequiredOnWacClick;
                Logger.Info($"On notification click, pageName: {pageName}");
                // Click feed is written for every in-built click, whether or not a page was
                // mapped.
                WriteClickfeedData(notificationDetails, isbuttonclick);
                return Task.FromResult(Tuple.Create(isTakeOver, pageName, eNotificationName));
            }

            // Reached when the queue id is unknown or the stored name does not parse into
            // ENotificationName, which is where add-on notifications are handled.
            return ClickFeedDataForNotificationAsync(ref pageName, notificationDetails);
        }

        /// <summary>
        /// Handles clicks on add-on toasts. A non-takeover add-on runs its next script step, or the
        /// remediation step, synchronously to get the page name. A takeover add-on returns true
        /// with an empty page so the caller opens the takeover. Anything else, including a null
        /// detail, returns false with an empty page and writes no click feed.
        /// </summary>
        private Task<Tuple<bool, string, ENotificationName>> ClickFeedDataForNotificationAsync(ref string pageName, NotificationBehavior notificationDetails)
        {
            if (notificationDetails != null && notificationDetails.NotificationType == NotificationType.AddOn)
            {
                WriteClickfeedData(notificationDetails, isbuttonclick);
                if (!notificationDetails.IsTakeOver)
                {
                    Logger.Debug($"Processing Notification Script for Getting TakeOverPageDetails for NotificationId : {notificationDetails.NotificationTypeId}");
                    pageName = GetPageName(notificationDetails);
                    Logger.Info($"On add-on notification click, pageName: {pageName}");
                    return Task.FromResult(Tuple.Create(false, pageName, default(ENotificationName)));
                }

                return Task.FromResult(Tuple.Create(true, string.Empty, default(ENotificationName)));
            }

            return Task.FromResult(Tuple.Create(false, string.Empty, default(ENotificationName)));
        }

        /// <summary>
        /// Runs the add-on's next step by blocking on it and takes PageName from the result; a null
        /// response, or one that is not an ActionResult, gives a null page name.
        /// </summary>
        private string GetPageName(NotificationBehavior notificationDetails)
        {
            ActionResult actionResult;
            if (Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptConstant.IsNotificationBelongToRemediation(notificationDetails.NotificationTypeId))
            {
                actionResult = _notificationHelper.DependentPluginObject.RemediationManager.ProcessIntermediateStepAsync(notificationDetails.NotificationTypeId).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            else
            {
                actionResult = HandleAddOnAsync(notificationDetails.NotificationTypeId).ConfigureAwait(false).GetAwaiter().GetResult() as ActionResult;
            }

            return actionResult?.PageName;
        }

        private void ProcessSilentInstallNotifications(string queueId)
        {
            SetNotificationStatusAsCompleted(queueId);
            _externalHelper.ProcessUtility.RestartSystem("0");
        }

        /// <summary>
        /// Builds one click-feed entry for a toast click. The component is LEARNMORE when the click
        /// came from the button flag and NOTIFICATION otherwise; the section is the notification
        /// name in upper case, or null if the name is null. The notification processor writes it
        /// along with the notification's session id.
        /// </summary>
        private void WriteClickfeedData(NotificationBehavior notificationDetails, bool isbuttonclick)
        {
            string component = isbuttonclick ? "LEARNMORE" : "NOTIFICATION";
            List<ClickFeedLogs> clickFeedLogs = new List<ClickFeedLogs>()
            {
                new ClickFeedLogs()
                {
                    page = "TOASTNOTIFICATION",
                    pageSection = notificationDetails.Name?.ToUpper(),
                    details1 = "CLICKED",
                    details2 = component,
                    sessionid = notificationDetails.SessionId
                }
            };

            _notificationHelper.NotificationProcessor.WriteNotificationActionToLog(notificationDetails, clickFeedLogs);
        }

        /// <summary>
        /// Executes the in-built notification script and processes the resulting notification.
        /// </summary>
        public async Task<NotificationBehavior> HandleInBuiltNotificationAsync(string notificationName, string additionalId = "", bool isClickFeedRequired = true, bool isSilentPush = false)
        {
            // Returns null without pushing when there is no policy manager, when the policy's WAC
            // script file fails validation, or when the script returns no behaviour.
            IPolicyManager policyManager = _notificationHelper.DependentPluginObject.PolicyManager;
            if (policyManager == null)
            {
                return null;
            }

            (EScriptFile wacScriptFile, _) = policyManager.GetScriptFileValueForWacCardAsync().GetAsyncResult();
            // The script file is validated on every push, so while validation fails no in-built
            // notification is shown through this method.
            if (!policyManager.ValidateFileAsync(wacScriptFile).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                return null;
            }

            // Globals carry the current button-click flag; no notification id is given for
            // in-built scripts.
            Globals globals = await _notificationHelper.NotificationProcessor.GetGlobalsAsync(isbuttonclick, null);
            // The script is asked for one named notification. additionalId tells apart instances
            // of the same name; for the existing-user takeover it is the case id that
            // GetCaseDetails later looks up.
            NotificationBehavior notificationBehavior = await _notificationHelper.DynamicCodeExecutor.ExecuteNotificationScriptAsync(InBuiltCSXPath, globals, notificationName, additionalId);
            if (notificationBehavior == null)
            {
                Logger.Info("Notification details are null from script file");
                return null;
            }

            // The processor decides whether and how to show it; isClickFeedRequired and
            // isSilentPush are passed through unchanged.
            return await _notificationHelper.NotificationProcessor.ProcessNotificationAsync(notificationBehavior, isClickFeedRequired, isSilentPush);
        }

        /// <summary>
        /// Runs on the thread pool. A positive queueId updates the takeover by queue id; otherwise
        /// the queue id is looked up from the notification type id.
        /// </summary>
        public Task<bool> UpdateInBuiltTakeoverNotificationActionAsync(string notificationTypeId, EActionTaken eActionTaken, long queueId)
        {
            Logger.Info($"Handle in built takeover post action called, with notificationTypeId as {notificationTypeId}");
            return Task.Run(() => UpdateNotificationStatus(eActionTaken, notificationTypeId, queueId));
        }

        /// <summary>
        /// Splits takeover resolution by source: add-on takeovers run their script, in-built ones
        /// are filled from stored data. Both run synchronously and are wrapped in completed tasks.
        /// </summary>
        private Task<TakeOverNotificationDetails> GetTakeoverNotificationResultAsync(TakeOverNotificationDetails takeOverNotification)
        {
            if (takeOverNotification.NotificationType == NotificationType.AddOn)
            {
                return Task.FromResult(GetDynamicTakeOverResponse(takeOverNotification.NotificationId));
            }

            return Task.FromResult(GetInBuiltTakeOverResponse(takeOverNotification));
        }

        /// <summary>
        /// Gets takeover details from the remediation manager or the add-on script, then rebuilds
        /// Parameters into one fixed shape: queue id, notification id, category, type AddOn and
        /// file contents, with the script's own parameters nested under CaseDetails. For example, a
        /// script returning Parameters {"Case":"1"} ends up with CaseDetails = {"Case":"1"} beside
        /// the five standard keys. A null result from the script is returned as null.
        /// </summary>
        private TakeOverNotificationDetails GetDynamicTakeOverResponse(string notificationTypeId)
        {
            Logger.Info($"Getting take over info for Id {notificationTypeId}");
            TakeOverNotificationDetails takeOverDetails = null;

            if (Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptConstant.IsNotificationBelongToRemediation(notificationTypeId))
            {
                takeOverDetails = _notificationHelper.DependentPluginObject.RemediationManager.GetRemediationTakeOverDetailsAsync(notificationTypeId).GetAsyncResult();
            }
            else
            {
                takeOverDetails = GetTakeOverDetailsAsync(notificationTypeId).GetAsyncResult();
            }

            // The queue id is looked up with an empty additional id, and it is looked up even when
            // no details came back, in which case it is not used.
            long queueId = _notificationHelper.DataAccessService.GetNotificationQueueId(notificationTypeId, string.Empty);

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (takeOverDetails != null)
            {
                takeOverDetails.QueueId = queueId;
                takeOverDetails.NotificationId = notificationTypeId;

                if (takeOverDetails.Parameters != null)
                {
                    // The script's own parameters are set aside before Parameters is replaced and
                    // then nested under CaseDetails; when the script gave none, an empty
                    // dictionary is nested instead.
                    parameters = takeOverDetails.Parameters;
                }
                takeOverDetails.Parameters = new Dictionary<string, object>();
                takeOverDetails.Parameters.Add(ETakeoverNotificationKeys.QueueId.ToString(), takeOverDetails.QueueId);
                takeOverDetails.Parameters.Add(ETakeoverNotificationKeys.NotificationID.ToString(), takeOverDetails.NotificationId);
                takeOverDetails.Parameters.Add(ETakeoverNotificationKeys.Category.ToString(), takeOverDetails.Category);
                takeOverDetails.Parameters.Add(ETakeoverNotificationKeys.NotificationType.ToString(), NotificationType.AddOn);
                takeOverDetails.Parameters.Add(ETakeoverNotificationKeys.FileContents.ToString(), takeOverDetails.FileContents);
                takeOverDetails.Parameters.Add(ETakeoverNotificationKeys.CaseDetails.ToString(), parameters);
            }

            return takeOverDetails;
        }

        /// <summary>
        /// Fills Parameters for an in-built takeover, or returns null when the row is null or its
        /// category names a feature that is unavailable. CaseDetails holds data that depends on the
        /// category: case id and display status for ExistingUser, and days since the last scan for
        /// the scan category. Registration and any other category get an empty dictionary.
        /// </summary>
        private TakeOverNotificationDetails GetInBuiltTakeOverResponse(TakeOverNotificationDetails takeOverNotification)
        {
            if (takeOverNotification == null || !PreConditionCheck(takeOverNotification.Category))
            {
                return null;
            }

            takeOverNotification.Parameters = new Dictionary<string, object>();
            takeOverNotification.Parameters.Add(ETakeoverNotificationKeys.QueueId.ToString(), takeOverNotification.QueueId);
            takeOverNotification.Parameters.Add(ETakeoverNotificationKeys.NotificationID.ToString(), takeOverNotification.NotificationId);
            takeOverNotification.Parameters.Add(ETakeoverNotificationKeys.Category.ToString(), takeOverNotification.Category);
            takeOverNotification.Parameters.Add(ETakeoverNotificationKeys.NotificationType.ToString(), NotificationType.InBuilt);
            Dictionary<string, object> caseDetailsParams = new Dictionary<string, object>();
            switch (takeOverNotification.Category)
            {
                case ETakeOverNotification.ExistingUser:
                    // The queue id is turned into text for the lookup by queue id. A missing case
                    // yields a null case id, and GetCaseStatus(null) falls through to the Unknown
                    // status.
                    CaseDetails caseDetails = GetCaseDetails(takeOverNotification.QueueId.ToString());
                    caseDetailsParams.Add("CaseId", caseDetails?.CaseId);
                    caseDetailsParams.Add("CaseStatus", GetCaseStatus(caseDetails?.Status));
                    break;
                case ETakeOverNotification.DordeTorScan:
                    caseDetailsParams.Add(InBuiltTakeoverKey.NoOfDays.ToString(), GetNoOfDaysLastRunAll());
                    break;
                case ETakeOverNotification.Registration:
                    break;
                default:
                    break;
            }
            takeOverNotification.Parameters.Add(ETakeoverNotificationKeys.CaseDetails.ToString(), caseDetailsParams);
            return takeOverNotification;
        }

        /// <summary>
        /// Turns a free-text case status into a display constant. Spaces are removed first, so
        /// "Client Close" parses as ClientClose. The parse is case-sensitive, so "open" does not
        /// match Open and becomes Unknown. Anything unparsed, and every closed or cancelled status,
        /// maps to STATUS8; an exception returns STATUS7.
        /// </summary>
        private string GetCaseStatus(string caseStatusInput)
        {
            try
            {
                //Remove spaces if any
                caseStatusInput = caseStatusInput?.Replace(" ", string.Empty);

                if (!Enum.TryParse(caseStatusInput, out ECaseStatus caseStatus))
                {
                    caseStatus = ECaseStatus.Unknown;
                }

                switch (caseStatus)
                {
                    case ECaseStatus.Pending:
                        return PluginMessages.Constants.CaseStatus.STATUS1.ToString();
                    case ECaseStatus.Recommendation:
                        return PluginMessages.Constants.CaseStatus.STATUS2.ToString();
                    case ECaseStatus.Open:
                        return PluginMessages.Constants.CaseStatus.STATUS3.ToString();
                    case ECaseStatus.Requested:
                        return PluginMessages.Constants.CaseStatus.STATUS4.ToString();
                    case ECaseStatus.Searching:
                        return PluginMessages.Constants.CaseStatus.STATUS5.ToString();
                    case ECaseStatus.Scheduled:
                        return PluginMessages.Constants.CaseStatus.STATUS6.ToString();
                    case ECaseStatus.Dispatched:
                        return PluginMessages.Constants.CaseStatus.STATUS7.ToString();
                    case ECaseStatus.Cancelled:
                    case ECaseStatus.Closed:
                    case ECaseStatus.ClientClose:
                    case ECaseStatus.Unknown:  // case unknown returns Status8
                    default:
                        return PluginMessages.Constants.CaseStatus.STATUS8.ToString();
                }

            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred while fetching Case status for takeover notification : {ex.Message}");
                return PluginMessages.Constants.CaseStatus.STATUS7.ToString();
            }
        }

        /// <summary>
        /// Finds the case tied to a queued notification. The notification's AdditionalId is used as
        /// the case id and matched exactly against the central store's case list. Returns null when
        /// the store has no list or no case matches. A missing notification gives a null case id,
        /// which matches only a case whose CaseId is also null.
        /// </summary>
        private CaseDetails GetCaseDetails(string queueId)
        {
            string caseId = _notificationHelper.DataAccessService.GetNotificationDetailsByQueueId(queueId, false)?.AdditionalId;
            List<CaseDetails> caseDetailsList = _notificationHelper.DependentPluginObject.CentralDataStore.GetCaseDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if (caseDetailsList == null)
            {
                return null;
            }

            IEnumerable<CaseDetails> caseDetailsResult = caseDetailsList.Where(c => c.CaseId == caseId);
            if (caseDetailsResult == null)
            {
                return null;
            }

            return caseDetailsResult.FirstOrDefault();
        }

        /// <summary>
        /// A takeover category is checked against the feature of the same name only if such an
        /// EFeatureName member exists; a category with no matching feature name is always valid.
        /// </summary>
        private bool PreConditionCheck(ETakeOverNotification takeOverNotification)
        {
            bool isValid = true;
            if (Enum.TryParse(takeOverNotification.ToString(), out EFeatureName eFeatureName))
            {
                isValid = _notificationHelper.NotificationProcessor.IsFeatureAvailable(eFeatureName);
            }
            return isValid;
        }

        /// <summary>
        /// HandleAddOnAsync.
        /// </summary>
        private async Task<object> HandleAddOnAsync(string notificationTypeId, bool isTriggeredOnFirstOneHour = false)
        {
            // Returns null on every early exit and on any exception; otherwise it returns the
            // response of the first step that HandleScriptExecutionAsync ran.
            object scriptResponse = null;
            try
            {
                // A missing script or a checksum mismatch sends the add-on back for fresh
                // execution: its toast and rows are removed, a custom folder is deleted, and the
                // id is queued for the one-hour retry job.
                if (!IsScriptFileAvailableAndAuthenticated(notificationTypeId))
                {
                    Logger.Error($"Files are modified outside the context of the App. Not processing notification with type id: {notificationTypeId}.");
                    RegisterAddonsForFreshExecution(notificationTypeId);
                    return scriptResponse;
                }

                // Globals are built for each call; isTriggeredOnFirstOneHour is true only when
                // ExecuteAddonsOnFreshInstallAsync calls this.
                Globals globals = await _notificationHelper.NotificationProcessor.GetGlobalsAsync(isbuttonclick, notificationTypeId);
                globals.isTriggeredOnFirstOneHour = isTriggeredOnFirstOneHour;

                AddOnNotification addOnnotification = _notificationHelper.DataAccessService.GetAddOnNotification(notificationTypeId);

                // With no stored row the script starts at its AddOnInput step; otherwise it
                // resumes from the stored next and last methods.
                if (addOnnotification == null)
                {
                    globals.Action = new ActionResult()
                    {
                        NextMethodToExecute = nameof(ResultType.AddOnInput)
                    };
                }
                else
                {
                    // An existing row is checked for completion, failure limit and expiry. An
                    // invalid one is cleaned up or reported inside that check and no script runs;
                    // the false argument means a valid row is not reset.
                    if (!IsAddOnValidForProcess(addOnnotification, false))
                    {
                        return scriptResponse;
                    }
                    globals.Action = new ActionResult()
                    {
                        NextMethodToExecute = addOnnotification.NextMethodToExecute,
                        LastMethodExecuted = addOnnotification.LastMethodExecuted
                    };
                }

                // The path is resolved again after the authentication check already found the
                // file, so a file removed between the two calls only logs an error here.
                string scriptPath = Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptUtilityProvider.GetAddOnScriptFilePath(notificationTypeId, addOnFolder);

                if (File.Exists(scriptPath))
                {
                    Logger.Info($"Begining script execution for notificationTypeId: {notificationTypeId}");
                    scriptResponse = await HandleScriptExecutionAsync(scriptPath, notificationTypeId, globals);
                    Logger.Info($"Script execution completed for notificationTypeId: {notificationTypeId}");
                }
                else
                {
                    Logger.Error($"Script file not found for notificationTypeId:{notificationTypeId}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error occured while HandleAddOnAsync, {ex.Message}");
                scriptResponse = null;
            }
            return scriptResponse;
        }

        /// <summary>
        /// Runs on a thread-pool thread when a restore notification's persistence window ends. A
        /// transition-message timeout is reported to the IoT plugin under its own name and every
        /// other restore name as user-terminated, then the queue entry is completed. The wait is
        /// released in finally whether or not this succeeds.
        /// </summary>
        private void SystemRestoreNotificationTimeOutEvent(Object state, bool timedOut)
        {
            try
            {
                NotificationBehavior notificationBehavior = (NotificationBehavior)state;

                if (notificationBehavior != null && Enum.TryParse(notificationBehavior.Name, out ENotificationName eNotificationName))
                {
                    Logger.Info($"Notification timeout event triggered : {notificationBehavior.Name}");

                    if (eNotificationName == ENotificationName.RestoreMyPCTransitionMessage)
                    {
                        _notificationHelper.DependentPluginObject.IotPlugin.HandleSystemRestoreSecondaryButtonClickAsync(ENotificationName.RestoreMyPCTransitionMessage).GetAsyncResult();
                    }
                    else
                    {
                        _notificationHelper.DependentPluginObject.IotPlugin.HandleSystemRestoreSecondaryButtonClickAsync(ENotificationName.RestoreMyPCUserTerminated).GetAsyncResult();
                    }
                    SetNotificationStatusAsCompleted(notificationBehavior.QueueId.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in SystemRestoreNotificationTimeOutEvent method : {ex.Message}");
            }
            finally
            {
                DisposeSystemRestoreNotificationTimeOutTimer();
            }
        }

        /// <summary>
        /// Disposes the Notification timeOut Timer.
        /// </summary>
        private void DisposeSystemRestoreNotificationTimeOutTimer()
        {
            // Unregister(null) releases the wait without signalling any handle, and setting the
            // field to null means a second call does nothing.
            if (handleSystemRestoreNotificationTimeOut != null)
            {
                handleSystemRestoreNotificationTimeOut.Unregister(null);
                handleSystemRestoreNotificationTimeOut = null;
                Logger.Info("System Restore timeOut timer stopped.");
            }
        }

        /// <summary>
        /// Runs one script step and, while each result asks for an Immediate next action, calls
        /// itself to run the following step with the updated Globals. recursiveExecutionCount
        /// counts nested calls and, on reaching 50, records a failure and stops; for example a
        /// script returning Immediate from every step is stopped at the fiftieth nested call. The
        /// counter lives on the instance and is set back to zero on the normal and failure exits.
        /// </summary>
        public async Task<object> HandleScriptExecutionAsync(string scriptPath, string notificationTypeId, Globals globals)
        {
            object response = null;
            try
            {
                recursiveExecutionCount++;
                if (recursiveExecutionCount >= 50)
                {
                    string errormsg = "Script exection has exceeded the number of recursions. Hence aborting.";
                    Logger.Error(errormsg);
                    globals.Action.ErrorMessage = errormsg;
                    // A failure sends the existing row back to validation in a day with status
                    // FailedItemRemediation; when there is no row, UpdateFailureInDb writes
                    // nothing.
                    UpdateFailureInDb(globals, notificationTypeId);
                    recursiveExecutionCount = 0;
                    return response;
                }
                // Picks PowerShell or C#; a C# step with a stored ScriptState calls the next
                // method on the already loaded script instead of compiling it again.
                response = await ExecuteCodeScriptAsync(scriptPath, globals);
                if (response == null)
                {
                    string errorMsg = $"Script for NotificationId : {notificationTypeId} has not returned response.";
                    Logger.Info(errorMsg);
                    globals.Action.ErrorMessage = errorMsg;
                    UpdateFailureInDb(globals, notificationTypeId);
                    recursiveExecutionCount = 0;
                    return response;
                }
                // A non-null response must be an ActionResult; any other type throws here, the
                // catch logs it, and the raw response is still returned below.
                ActionResult actionResult = (ActionResult)response;
                globals.Action = actionResult;
                // A failed database write stops the chain and returns null to the caller.
                if (!HandleDbOperations(notificationTypeId, response, actionResult))
                {
                    return null;
                }
                // Only Immediate goes on within this call; other periods wait for the scheduled
                // jobs, which read the stored next method and trigger point.
                if (globals.Action.NextActionPeriod == ENextActionPeriod.Immediate)
                {
                    // The nested call's return value is not used, so this level returns the
                    // response of its own step, which for the outermost call is the first step
                    // run.
                    await HandleScriptExecutionAsync(scriptPath, notificationTypeId, globals);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error occured while HandleScriptExecutionAsync: {ex.Message}");
            }
            recursiveExecutionCount = 0;
            return response;
        }

        /// <summary>
        /// Runs the add-on's takeover-details step; the result is null when the script returns any
        /// other result type.
        /// </summary>
        public async Task<TakeOverNotificationDetails> GetTakeOverDetailsAsync(string notificationTypeId)
        {
            return await GetTakeOverDeatilsInternalAsync(notificationTypeId) as TakeOverNotificationDetails;
        }

        /// <summary>
        /// Starts the script at its TakeOverNotificationDetails step whatever the stored next
        /// method is, after the same checksum gate as HandleAddOnAsync; the step's result is
        /// written back to the add-on row like any other step.
        /// </summary>
        private async Task<object> GetTakeOverDeatilsInternalAsync(string notificationTypeId)
        {
            object response = null;
            try
            {
                if (!IsScriptFileAvailableAndAuthenticated(notificationTypeId))
                {
                    Logger.Error($"Files are modified outside the context of the App. Not processing the take over.");
                    RegisterAddonsForFreshExecution(notificationTypeId);
                    return response;
                }

                Logger.Info($"Getting the Takeover info of the notification Id {notificationTypeId}");
                Globals globals = await _notificationHelper.NotificationProcessor.GetGlobalsAsync(isbuttonclick, notificationTypeId);
                globals.Action = new ActionResult
                {
                    NextMethodToExecute = nameof(ResultType.TakeOverNotificationDetails)
                };

                string scriptPath = Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptUtilityProvider.GetAddOnScriptFilePath(notificationTypeId, addOnFolder);
                response = await HandleScriptExecutionAsync(scriptPath, notificationTypeId, globals);
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in gettting take over info : {ex.Message}");
            }
            return response;
        }

        /// <summary>
        /// Runs on the thread pool; the queue id goes to the data layer as text.
        /// </summary>
        public Task<bool> UpdateNotificationStatusAsync(string queueId, ENotificationStatus eNotificationStatus)
        {
            return Task.Run(() => _notificationHelper.DataAccessService.UpdateNotificationStatusByQueueId(queueId, eNotificationStatus));
        }

        /// <summary>
        /// Looks up the notification by name and optional additional id on the calling thread, then
        /// updates it by queue id; returns false when no such notification exists.
        /// </summary>
        public Task<bool> UpdateWacNotificationStatusAsync(ENotificationName notificationName, ENotificationStatus eNotificationStatus, string additionalId = "")
        {
            NotificationBehavior notificationDetails = _notificationHelper.DataAccessService.GetNotificationDetailsByName(notificationName.ToString(), additionalId);

            if (notificationDetails != null)
            {
                return Task.Run(() => UpdateNotificationStatusAsync(notificationDetails.QueueId.ToString(), eNotificationStatus));
            }

            return Task.FromResult(false);
        }

        public Task<List<HistoryInfo>> GetHistoryInfosAsync(DateTime startDate, DateTime endDate)
        {
            return Task.Run(() => _notificationHelper.DataAccessService.GetHistoryInfos(startDate, endDate));
        }

        /// <summary>
        /// A fresh install is detected by the DBInstallationFlag setting not reading as true; the
        /// first-service-start flag comes straight from the central store. Both reads block.
        /// </summary>
        public void GetFreshInstallAndFirstServiceValues(out bool isFreshInstallServiceStart, out bool isFirstServiceStart)
        {
            isFreshInstallServiceStart = !_notificationHelper.DependentPluginObject.CentralDataStore.GetAppSettingsValueAsync(EAppSetting.DBInstallationFlag).ConfigureAwait(false).GetAwaiter().GetResult().GetBoolValueFromString();

            isFirstServiceStart = _notificationHelper.DependentPluginObject.CentralDataStore.CheckIfFirstServiceStartAsync().ConfigureAwait(false).GetAwaiter().GetResult();

        }

        /// <summary>
        /// Scheduler jobs and default settings are created only on a fresh install or a first
        /// service start, while RegisterAllEventHandlers binds the handlers on every call. Any
        /// exception is logged and stops the rest of the registration.
        /// </summary>
        public void RegisterSchedularNotificationEvents(bool isFreshInstallServiceStart, bool isFirstServiceStart)
        {
            try
            {
                if (isFreshInstallServiceStart)
                {
                    // The fresh-install one-hour job and the IsFreshInstallAddonDetection flag are
                    // set together; OneHourNotificationJob reads and deletes that flag to decide
                    // whether upgrade add-ons run.
                    RegisterAndProcessOneHourNotificationFreshInstall();
                    SetFreshInstallStatus();
                }
                Logger.Debug($"isFirstServiceStart value : {isFirstServiceStart}");

                if (isFirstServiceStart)
                {
                    // Writes the enable flags, quiet hours and signature setting before the jobs
                    // below are registered.
                    SetDefaultValuesForNotification();
                    RegisterandProcessOneHourNotification();
                    RegisterandProcessSixhoursNotifications();
                    RegisterandProcess24hoursNotifications();
                    RegisterandProcessSystemUnlockNotifications();
                    RegisterandProcessUserLoggedInNotifications();
                    RegisterandProcessThirtyMinsNotification();
                    // Predefined add-on folders get their checksum rows here; without rows, the
                    // checksum gate in HandleAddOnAsync rejects them.
                    SaveFileCheckSumForPredefinedAddon();
                    SaveRegistrationCardAndTakeOverNotificationDetails();
                    RegisterandProcessThirtyDaysNotifications();
                    // Pushes the OptimizeSystem notification with "0" as its additional id.
                    ProcessOptimizeSystemNotification("0");
                }

                // Handler binding runs on every call, after any first-start registration above.
                RegisterAllEventHandlers();
            }
            catch (Exception ex)
            {
                Logger.Info($"Exception occurred in RegisterSchedularNotificationEvents {ex.Message}");
            }

        }

        public Task DeleteNotificationAsync(string QueueId)
        {
            return Task.Run(() => DeleteNotification(QueueId));
        }

        /// <summary>
        /// Does nothing when no notification with that name and additional id exists.
        /// </summary>
        public async Task DeleteNotificationAsync(ENotificationName notificationName, string additionalId = "")
        {
            NotificationBehavior notificationDetails = _notificationHelper.DataAccessService.GetNotificationDetailsByName(notificationName.ToString(), additionalId);
            if (notificationDetails != null)
            {
                await Task.Run(() => DeleteNotification(notificationDetails.QueueId.ToString()));
            }
        }

        public NotificationBehavior GetNotificationDetails(ENotificationName notificationName, string additionalId = "")
        {
            return _notificationHelper.DataAccessService.GetNotificationDetailsByName(notificationName.ToString(), additionalId);
        }

        /// <summary>
        /// Decides whether a notification may be shown now. It launches a helper executable from
        /// the install bin folder with IsIdleAndStateCheck and the idle threshold, reads its
        /// output, and splits it on '-': the first part is a UserNotificationState name and the
        /// second a boolean idle flag. Presentation and fullscreen states are checked first, then
        /// the toast setting, then idleness. Any exception returns
        /// NotificationFailedToCheckUserStatus.
        /// </summary>
        public UserNotificationState GetNotificationState(int idleTimeInSecs)
        {
            try
            {
                InstallDetails installDetails = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().GetAsyncResult();
                string dordeTorAppWire = Path.Combine(installDetails.InstallBinDir, Torritix.DordeTor.Client.Constants.DordeTorAppWire);

                //Arguments to check if the system is in running state or if there is any other application in full screen
                string arguments = $" IsIdleAndStateCheck {idleTimeInSecs}";

                LaunchProcessArguments launchProcessArgs = new LaunchProcessArguments
                {
                    ExePath = dordeTorAppWire,
                    Arguments = arguments
                };

                _externalHelper.ServiceWindowLauncher.LaunchProcessAndReadStdOutput(launchProcessArgs);

                Logger.Debug($"Output value from LaunchProcessAndReadStdOutput method: {launchProcessArgs.Output}");
                // A null output gives a null array, which both checks treat as allowing the
                // notification and as not idle.
                string[] outputs = launchProcessArgs.Output?.Split('-');
                UserNotificationState systemStateResult;
                if (!IsSystemAcceptsNotification(outputs, out systemStateResult))
                {
                    Logger.Warning($"The system is not allowing to push notification due to {systemStateResult} state");
                    return systemStateResult;
                }

                // The Windows toast setting for the plugin's app id is checked only after the
                // helper output has allowed the notification.
                if (!IsNotificationSettingsEnabled())
                {
                    Logger.Info("The Notification settings are disabled in this system");
                    return UserNotificationState.NotificationSettingsDisabled;
                }

                //Check if the system is idle for more than idleTimeInSecs
                bool isSystemInactive = IsSytemInactive(outputs);

                Logger.Info($"Is the system inactive for more than {idleTimeInSecs} seconds: {isSystemInactive}");

                if (isSystemInactive)
                {
                    return UserNotificationState.SystemIsIdle;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"An error occurred while checking the state of the notification: {ex.Message}");
                return UserNotificationState.NotificationFailedToCheckUserStatus;
            }
            return UserNotificationState.AllowNotification;
        }

        public Task<string> GetAppSettingsValueAsync(EAppSetting appSetting)
        {
            return Task.Run(() => _notificationHelper.DataAccessService.GetAppSettingValue(appSetting));
        }

        public Task<bool> SaveAppSettingValueAsync(EAppSetting appSetting, string value, bool needsEncryption)
        {
            return Task.Run(() => _notificationHelper.DataAccessService.SaveAppSettingValue(appSetting, value, needsEncryption));
        }

        public Task<List<CardDetails>> GetAllCardDetailsAsync()
        {
            return Task.Run(() => _notificationHelper.DataAccessService.GetAllCardDetails());
        }

        public Task<CardDetails> GetCardDetailsBasedOnQueueIdAsync(long queueId)
        {
            return Task.Run(() => _notificationHelper.DataAccessService.GetCardDetailsBasedOnQueueId(queueId));
        }

        public Task<List<NotificationBehavior>> GetThirtyDaysOldNotificationDetailsBasedOnStatusAsync(ENotificationStatus status)
        {
            return Task.Run(() => _notificationHelper.DataAccessService.GetThirtyDaysOldNotificationDetailsBasedOnStatus(status));
        }

        public Task<TakeOverNotificationDetails> GetTakeOverNotificationDetailsAsync(string notificationId)
        {
            return Task.Run(() => _notificationHelper.UtilityProvider.GetTakeOverNotificationDetails(notificationId));
        }

        public Task<TakeOverNotificationDetails> GetTakeOverDetailsBasedOnQueueIdAsync(long queueId)
        {
            return Task.Run(() => _notificationHelper.DataAccessService.GetTakeOverBasedOnQueueId(queueId));
        }

        public async Task DeleteNotificationAndTakeOverAsync(string notificationTypeId)
        {
            await Task.Run(() => _notificationHelper.DataAccessService.DeleteNotificationAndTakeOver(notificationTypeId));
        }

        /// <summary>
        /// Fetches notification details.
        /// </summary>
        /// <param name="notificationId">Notification identifier.</param> 
        /// <param name="checkNotificationStatus">Option to indicate that the notification status shouldn't be fetched.</param>
        /// <returns>Returns the notification content and persistence information.</returns>
        public NotificationBehavior GetNotificationBehaviorDetails(string notificationId, bool checkNotificationStatus = true)
        {
            return _notificationHelper.UtilityProvider.GetNotificationBehaviorDetails(notificationId, checkNotificationStatus);
        }

        public bool UpdateWACNotificationStatus(string notificationTypeId, ENotificationStatus status, bool isClicked = true, bool isShownToUser = true, bool isRemoveToast = true)
        {
            return _notificationHelper.UtilityProvider.UpdateWACNotificationStatus(notificationTypeId, status, isClicked, isShownToUser, isRemoveToast);
        }

        public void RemoveToastNotificationFromWac(string notificationTypeId)
        {
            _notificationHelper.UtilityProvider.RemoveToastNotificationFromWac(notificationTypeId);
        }

        /// <summary>
        /// Processes a new notification.
        /// </summary>
        /// <param name="notificationBehavior">Notification behavior.</param>
        /// <param name="isClickFeedRequired"></param>
        /// <param name="isSilentPush"></param>
        /// <returns>Returns NotificationBehavior after processing the notification</returns>
        public async Task<NotificationBehavior> PushNotificationAsync(NotificationBehavior notificationBehavior, bool isClickFeedRequired = true, bool isSilentPush = false)
        {
            return await _notificationHelper.NotificationProcessor.ProcessNotificationAsync(notificationBehavior, isClickFeedRequired, isSilentPush);
        }

        public async Task ExecuteAddonCurrentStateAsync(string notificationId)
        {
            await HandleAddOnAsync(notificationId);
        }

        /// <summary>
        /// Collects ids from both the add-on table and the notification details table and removes
        /// duplicates. For each id it removes the toast, deletes its rows and deletes its add-on
        /// folder. The first exception stops the loop and returns false, leaving the remaining ids
        /// in place.
        /// </summary>
        public bool DeleteAllNotifications()
        {
            try
            {
                Logger.Info($"Deleting all notification records");
                List<string> uniqueNotificationIds = _notificationHelper.DataAccessService.GetNotificationIdsFromAddonNotification()
                                          .Concat(_notificationHelper.DataAccessService.GetNotificationIdsFromNotificationDetails())
                                          .ToList()
                                          .Distinct()
                                          .ToList();

                foreach (string id in uniqueNotificationIds)
                {
                    RemoveToastAndCleanUpDb(id);
                    _notificationHelper.DataAccessService.DeleteNotifications(id);
                    _notificationHelper.UtilityProvider.DeleteFiles(Path.Combine(addOnFolder, id));
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred at DeleteAllNotifications method with message : {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Runs the upgrade check on the thread pool; it does nothing unless isUpgrade is true.
        /// </summary>
        public async Task StartDbMigrationAsync(bool isUpgrade = false)
        {
            await Task.Run(() => CheckForDbUpgrade(isUpgrade));
        }
        #endregion Public Methods

        #region Private Functions

        /// <summary>
        /// For a supported source version, refreshes add-on files through the migration path and
        /// then restores notification data from the old database. For an upgrade from 4.0 up to but
        /// not including 4.5, where the version in install details is at least 4.5, it only alters
        /// the WAC details. Any other source version does nothing.
        /// </summary>
        private void CheckForDbUpgrade(bool isUpgrade = false)
        {
            Logger.Info($"isupgrade: {isUpgrade}");
            if (isUpgrade)
            {
                // Install details are read twice, once for each field; UpgradedFrom is the version
                // being upgraded from and Version is the one recorded in install details.
                string upgradedFrom = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult().UpgradedFrom;
                Version previousVersion = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult().Version.ConvertStringToVersion();

                Logger.Info("upgrade done from " + upgradedFrom);

                Version upgradingFrom = upgradedFrom.ConvertStringToVersion();
                if (IsUpgradeVersionSupported(upgradingFrom))
                {
                    Logger.Info("starting the upgrade");
                    // Passing false forces MigrationOfAddonsFiles, so add-on files are replaced
                    // before the restore but no add-on script runs here.
                    ProcessCustomAddonsAsync(false).GetAsyncResult();
                    Logger.Info("Add on process done");
                    INotificationDBUpgrade notificationDBUpgrade = UnityResolver.Instance.ServiceProvider.GetService<INotificationDBUpgrade>();
                    Globals globals = _notificationHelper.NotificationProcessor.GetGlobalsAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                    DbDataRestore dbDataRestore = new DbDataRestore(globals, _notificationHelper);
                    // FullPackageDBUpgrade is tried once more when it returns false; the result of
                    // the second try is not checked.
                    if (!dbDataRestore.FullPackageDBUpgrade(_notificationHelper.DynamicCodeExecutor, globals, inBuiltFolder, _notificationHelper.DataAccessService, notificationDBUpgrade))
                    {
                        dbDataRestore.FullPackageDBUpgrade(_notificationHelper.DynamicCodeExecutor, globals, inBuiltFolder, _notificationHelper.DataAccessService, notificationDBUpgrade);
                    }
                }
                else if (upgradingFrom >= new Version(4, 0) && upgradingFrom < new Version(4, 5) && previousVersion >= new Version(4, 5))
                {
                    _notificationHelper.DataAccessService.AlterWacDetails();
                }
            }
        }

        /// <summary>
        /// Writes first-start defaults. The client-signature setting is "true" on a fresh start,
        /// but on an upgrade the value already stored in the central store is read and saved again.
        /// Quiet hours default to a start of "22" and an end of "07".
        /// </summary>
        private void SetDefaultValuesForNotification()
        {
            //Save client Spcific value of signature settings
            string clientSignatureValue = "true".ToString();
            string isUpgrade = _notificationHelper.DependentPluginObject.CentralDataStore.GetAppSettingsValueAsync(EAppSetting.IsUpgrade).ConfigureAwait(false).GetAwaiter().GetResult();
            Logger.Info($"isupgrade: {isUpgrade}");
            if (isUpgrade.GetBoolValueFromString())
            {
                clientSignatureValue = _notificationHelper.DependentPluginObject.CentralDataStore.GetAppSettingsValueAsync(EAppSetting.IsCientSignatureApplied).ConfigureAwait(false).GetAwaiter().GetResult();
            }

            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.IsCientSignatureApplied, clientSignatureValue);
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.EnableOneHourNotification, "true".ToString());
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.EnableThirtyMinsNotification, "true".ToString());
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.EnableSixHourNotification, "true".ToString());
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.EnableTwentyFourHourNotification, "true".ToString());
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.EnableSystemUnlockNotification, "true".ToString());

            //setting up default Quite hours time
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.QuietHourStartTime, 22.ToString());
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.QuietHourEndTime, "07");
        }

        /// <summary>
        /// Registers a one-time job 60 minutes out, and only when the OneHourNotification feature
        /// is available.
        /// </summary>
        private void RegisterandProcessOneHourNotification()
        {
            if (_notificationHelper.NotificationProcessor.IsFeatureAvailable(EFeatureName.OneHourNotification))
            {
                SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
                {
                    PrimaryTriggerCondition = PrimaryTriggerCondition.TimebasedOneTime,
                    TimeIntervalInMinutes = 60
                };
                _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushOneHourNotificationJob.ToString());
                Logger.Debug("Registered for 1hr notification job");
            }
        }

        /// <summary>
        /// Same one-time 60-minute trigger under a separate job name, so the fresh-install handler
        /// and the regular one-hour handler fire on their own.
        /// </summary>
        private void RegisterAndProcessOneHourNotificationFreshInstall()
        {
            if (_notificationHelper.NotificationProcessor.IsFeatureAvailable(EFeatureName.OneHourNotification))
            {
                SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
                {
                    PrimaryTriggerCondition = PrimaryTriggerCondition.TimebasedOneTime,
                    TimeIntervalInMinutes = 60
                };
                _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushOneHourFreshInstallNotificationJob.ToString());
                Logger.Debug("Registered for 1hr fresh installation notification job");
            }
        }

        /// <summary>
        /// Recurs every 30 minutes with no feature check; its handler drives due add-on steps,
        /// re-pushes of unshown notifications and snooze expiry.
        /// </summary>
        private void RegisterandProcessThirtyMinsNotification()
        {

            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.Timebased,
                TimeIntervalInMinutes = 30
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.ThirtyMinNotificationJob.ToString());
            Logger.Debug("Registered for 30mins notification job");
        }

        /// <summary>
        /// Recurs every 360 minutes, that is six hours; its handler reruns predefined add-ons that
        /// have no row yet and deletes the first-hour JSON file.
        /// </summary>
        private void RegisterandProcessSixhoursNotifications()
        {
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.Timebased,
                TimeIntervalInMinutes = 360
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushSixHourNotificationsJob.ToString());
            Logger.Debug("Registered for Six hour notification job");
        }

        /// <summary>
        /// 43200 minutes is 30 days (30 × 24 × 60); the handler deletes the files of old completed
        /// custom add-ons and old databases.
        /// </summary>
        private void RegisterandProcessThirtyDaysNotifications()
        {
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.Timebased,
                TimeIntervalInMinutes = 43200
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushThirtyDaysNotificationJob.ToString());
            Logger.Debug("Registered Thirty days notification job");
        }

        /// <summary>
        /// 1440 minutes is 24 hours; the handler re-pushes persistent notifications and expires
        /// those past their duration.
        /// </summary>
        private void RegisterandProcess24hoursNotifications()
        {
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.Timebased,
                TimeIntervalInMinutes = 1440
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushTwentyFourHourNotificationsJob.ToString());
            Logger.Debug("Registered for 24 hour notification job");
        }

        /// <summary>
        /// Event-based job that fires on OS unlock and shares the valid-and-not-shown handler.
        /// </summary>
        private void RegisterandProcessSystemUnlockNotifications()
        {
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.OsUnlock
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushSystemUnlockNotificationsJob.ToString());
            Logger.Debug("Registered for System Unlock notification job");
        }

        /// <summary>
        /// Has no primary trigger; it combines the session-lock and trigger-occur secondary
        /// conditions, and RegisterAllEventHandlers binds the same valid-and-not-shown handler to
        /// it.
        /// </summary>
        public void RegisterandProcessSystemAcceptsNotifications()
        {
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                SecondaryTriggerConditions = new List<SecondaryTriggerCondition>() { SecondaryTriggerCondition.SeesionLock, SecondaryTriggerCondition.TriggerOccur }
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushSystemAcceptsNotificationsJob.ToString());
        }

        /// <summary>
        /// Registers the for notification time out event if it is of IOT nature.
        /// </summary>
        /// <param name="notificationBehavior">The notification behavior.</param>
        public void RegisterForNotificationTimeOut(NotificationBehavior notificationBehavior)
        {
            // Starts a one-shot thread-pool wait lasting the notification's PersistentDuration in
            // days, turned into milliseconds, plus one second; for example 1 day gives 86,400,000
            // + 1,000 = 86,401,000 ms. Each of the three groups holds one wait, and a new
            // registration in a group replaces the group's earlier wait. Unknown names register
            // nothing.
            if (notificationBehavior != null && Enum.TryParse(notificationBehavior.Name, out ENotificationName eNotificationName))
            {
                Logger.Debug($"Notification timeout registration : {notificationBehavior.Name}");
                switch (eNotificationName)
                {
                    case ENotificationName.ScheduleScanOneDaySnoozeNotification:
                    case ENotificationName.ScheduleScanTwoDaySnoozeNotification:
                    case ENotificationName.ScheduleScanFreshInstallNotification:
                        int timerInterval = Convert.ToInt32(notificationBehavior.PersistentDuration * 24 * 60 * 60 * 1000) + 1000;
                        DisposeNotificationTimeOutTimer();
                        // The AutoResetEvent is never set, so the callback runs only when the wait
                        // times out, and executeOnlyOnce true makes it run once.
                        handleNotificationTimeOut = ThreadPool.RegisterWaitForSingleObject(new AutoResetEvent(false), NotificationTimeOutEvent, notificationBehavior, timerInterval, true);
                        break;
                    case ENotificationName.RunPassiveScanLaterFreshInstallNotification:
                    case ENotificationName.RunPassiveScanLaterOneDaySnoozeNotification:
                    case ENotificationName.RunPassiveScanLaterTwoDaySnoozeNotification:
                    // SacbDtcNotBasedOnPassiveScan shares the passive-scan group and its timer.
                    case ENotificationName.SacbDtcNotBasedOnPassiveScan:
                        int passiveScantimerInterval = Convert.ToInt32(notificationBehavior.PersistentDuration * 24 * 60 * 60 * 1000) + 1000;
                        DisposePassiveScanNotificationTimeOutTimer();
                        handlePassiveNotificationTimeOut = ThreadPool.RegisterWaitForSingleObject(new AutoResetEvent(false), PassiveScanNotificationTimeOutEvent, notificationBehavior, passiveScantimerInterval, true);
                        break;
                    case ENotificationName.RestoreMyPCDownloadWaitMessage:
                    case ENotificationName.RestoreMyPCTransitionMessage:
                    case ENotificationName.RestoreMyPCLanding:
                    case ENotificationName.RestoreMyPCUserTerminated:
                        int systemRestoreTimerInterval = Convert.ToInt32(notificationBehavior.PersistentDuration * 24 * 60 * 60 * 1000) + 1000;
                        DisposeSystemRestoreNotificationTimeOutTimer();
                        handleSystemRestoreNotificationTimeOut = ThreadPool.RegisterWaitForSingleObject(new AutoResetEvent(false), SystemRestoreNotificationTimeOutEvent, notificationBehavior, systemRestoreTimerInterval, true);
                        break;
                }
            }
        }

        /// <summary>
        /// On timeout, RunPassiveScanLater names start the passive scan as if Run Now had been
        /// pressed, and SacbDtc hands the timeout to the IoT plugin; each then completes the queue
        /// entry. The wait is always released in finally.
        /// </summary>
        private void PassiveScanNotificationTimeOutEvent(Object state, bool timedOut)
        {
            try
            {
                NotificationBehavior notificationBehavior = (NotificationBehavior)state;

                if (notificationBehavior != null && Enum.TryParse(notificationBehavior.Name, out ENotificationName eNotificationName))
                {
                    Logger.Debug($"Notification timeout event triggered : {notificationBehavior.Name}");
                    switch (eNotificationName)
                    {
                        case ENotificationName.RunPassiveScanLaterFreshInstallNotification:
                        case ENotificationName.RunPassiveScanLaterOneDaySnoozeNotification:
                        case ENotificationName.RunPassiveScanLaterTwoDaySnoozeNotification:
                            _notificationHelper.DependentPluginObject.IotPlugin.RunPassiveScanOnRunNowButtonClickAsync(eNotificationName).ConfigureAwait(false).GetAwaiter().GetResult();
                            SetNotificationStatusAsCompleted(notificationBehavior.QueueId.ToString());
                            break;
                        case ENotificationName.SacbDtcNotBasedOnPassiveScan:
                            _notificationHelper.DependentPluginObject.IotPlugin.HandleSacbDtcNotificationTimeOutAsync(eNotificationName).ConfigureAwait(false).GetAwaiter().GetResult();
                            SetNotificationStatusAsCompleted(notificationBehavior.QueueId.ToString());
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error($"Error in PassiveScanNotificationTimeOutEvent method : {ex.Message}");
            }
            finally
            {
                DisposePassiveScanNotificationTimeOutTimer();
            }
        }

        /// <summary>
        /// Notifications the time out event.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="timedOut">if set to <c>true</c> [timed out].</param>
        private void NotificationTimeOutEvent(Object state, bool timedOut)
        {
            try
            {
                NotificationBehavior notificationBehavior = (NotificationBehavior)state;

                if (notificationBehavior != null && Enum.TryParse(notificationBehavior.Name, out ENotificationName eNotificationName))
                {
                    Logger.Debug($"Notification timeout event triggered : {notificationBehavior.Name}");
                    // Of these names, RegisterForNotificationTimeOut sends only the schedule-scan
                    // ones to this callback.
                    switch (eNotificationName)
                    {
                        case ENotificationName.RunPassiveScanLaterFreshInstallNotification:
                        case ENotificationName.RunPassiveScanLaterTwoDaySnoozeNotification:
                            _notificationHelper.DependentPluginObject.IotPlugin.RunPassiveScanOnRunNowButtonClickAsync(eNotificationName).ConfigureAwait(false).GetAwaiter().GetResult();
                            SetNotificationStatusAsCompleted(notificationBehavior.QueueId.ToString());
                            break;
                        case ENotificationName.ScheduleScanOneDaySnoozeNotification:
                        case ENotificationName.ScheduleScanTwoDaySnoozeNotification:
                        case ENotificationName.ScheduleScanFreshInstallNotification:
                            // For schedule-scan timeouts the entry is completed before the scan is
                            // triggered.
                            SetNotificationStatusAsCompleted(notificationBehavior.QueueId.ToString());
                            _notificationHelper.DependentPluginObject.ScheduleScan.TriggerScheduleScanAsync(eNotificationName).ConfigureAwait(false).GetAwaiter().GetResult();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in NotificationTimeOutEvent method : {ex.Message}");
            }
            finally
            {
                DisposeNotificationTimeOutTimer();
            }
        }

        /// <summary>
        /// Disposes the Notification timeOut Timer.
        /// </summary>
        private void DisposePassiveScanNotificationTimeOutTimer()
        {
            if (handlePassiveNotificationTimeOut != null)
            {
                handlePassiveNotificationTimeOut.Unregister(null);
                handlePassiveNotificationTimeOut = null;
                Logger.Info("Passive Notification TimeOut Timer Stopped.");
            }
        }

        /// <summary>
        /// Disposes the Notification timeOut Timer.
        /// </summary>
        private void DisposeNotificationTimeOutTimer()
        {
            if (handleNotificationTimeOut != null)
            {
                handleNotificationTimeOut.Unregister(null);
                handleNotificationTimeOut = null;
                Logger.Info("Notification TimeOut Timer Stopped.");
            }
        }

        /// <summary>
        /// Event-based job that fires on user login and shares the valid-and-not-shown handler.
        /// </summary>
        public void RegisterandProcessUserLoggedInNotifications()
        {
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.UserLoggedIn
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushUserLoggedInNotificationsJob.ToString());
            Logger.Debug("Registered for processing user logged-in notification job");
        }

        /// <summary>
        /// Stores DownloadCabOnNetworkAvailable before registering the job, so
        /// RegisterAllEventHandlers binds the handler again on a later start while this retry is
        /// still pending.
        /// </summary>
        public void RegisterandProcessNetworkAvailableNotifications()
        {
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.DownloadCabOnNetworkAvailable, "true");
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.NetworkAvailable
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushNetworkAvailableNotificationsJob.ToString());
            UnregisterAndRegisterEvent();
            Logger.Debug("Registered for network connected notification job");
        }

        /// <summary>
        /// Same pattern for the six-hour missing-id retry, with PushMissingNotificationsFlag as the
        /// stored marker. Unlike the other registrations, this one blocks until the scheduler call
        /// finishes, and it skips registration when there is no scheduler.
        /// </summary>
        public void RegisterAndProcess6HourMissingNotifications()
        {
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.PushMissingNotificationsFlag, "true");
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.Timebased,
                TimeIntervalInMinutes = 360
            };

            IScheduler scheduler = _notificationHelper.DependentPluginObject.Scheduler;
            scheduler?.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.SixHourMissingAddOnNotificationJob.ToString()).ConfigureAwait(false).GetAwaiter().GetResult();

            UnregisterAndRegisterEventForMissingNotification();
            Logger.Debug("Registered for Missing Notifications job");
        }


        /// <summary>
        /// Binds handlers to scheduler job names. The fixed jobs are bound every time; the network,
        /// missing-id and fresh-execution retry handlers are bound only when their stored flag
        /// parses as true, so pending retries carry across restarts.
        /// </summary>
        public void RegisterAllEventHandlers()
        {
            //On registering job for one hour , we are not passing default schedule duration. It will be handled by the schedular.
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushOneHourNotificationJob.ToString(), OneHourNotificationJob);
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushOneHourFreshInstallNotificationJob.ToString(), OneHourFreshInstallNotificationJob);
            //On registering a job for 30mins, we are not passing schedule duration . It will be handled by the schedular.
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.ThirtyMinNotificationJob.ToString(), ProcessThirtyMinsNotificationsJob);
            //on registering job for six hour , we are not passing default schedule duration. It will be handled by the schedular.
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushSixHourNotificationsJob.ToString(), ProcessSixHourNotificationsJob);
            //on registering job for 24 hours , we are not passing default schedule duration. It will be handled by the schedular.
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushTwentyFourHourNotificationsJob.ToString(), Process24HourNotificationsJob);
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushThirtyDaysNotificationJob.ToString(), ProcessThirtyDaysNotificatonsJob);
            //on registering system unlock job
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushSystemUnlockNotificationsJob.ToString(), ProcessAllValidAndNotShownNotificationsJob);
            //on registering system accepts job
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushSystemAcceptsNotificationsJob.ToString(), ProcessAllValidAndNotShownNotificationsJob);
            //on registering user logged in job
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushUserLoggedInNotificationsJob.ToString(), ProcessAllValidAndNotShownNotificationsJob);

            // The utility provider's power adapter event registration also runs on every call.
            _notificationHelper.UtilityProvider.RegisterPowerAdapterNotificationEvent();

            bool shouldRegisterOnNetworkAvailable;
            if (bool.TryParse(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.DownloadCabOnNetworkAvailable), out shouldRegisterOnNetworkAvailable) && shouldRegisterOnNetworkAvailable)
            {
                UnregisterAndRegisterEvent();
            }

            bool shouldRegisterOnMissingCabExtractAvailable;
            if (bool.TryParse(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.PushMissingNotificationsFlag), out shouldRegisterOnMissingCabExtractAvailable) && shouldRegisterOnMissingCabExtractAvailable)
            {
                UnregisterAndRegisterEventForMissingNotification();
            }

            bool shouldRegisterProcessAddonAsyncJob;
            if (bool.TryParse(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.PushProcessAddonAsyncScheduledJob), out shouldRegisterProcessAddonAsyncJob) && shouldRegisterProcessAddonAsyncJob)
            {
                //on registering process addon aysync job
                UnregisterAndRegisterEventForProcessAddonAsyncScheduledJob();
            }
        }

        private void UnregisterAndRegisterEvent()
        {
            PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.PushNetworkAvailableNotificationsJob.ToString(), PushNetworkConnectedNotificationsJob);
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushNetworkAvailableNotificationsJob.ToString(), PushNetworkConnectedNotificationsJob);
        }

        private void UnregisterAndRegisterEventForMissingNotification()
        {
            PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.SixHourMissingAddOnNotificationJob.ToString(), PushMissingNotificationsJob);
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.SixHourMissingAddOnNotificationJob.ToString(), PushMissingNotificationsJob);
        }

        /// <summary>
        /// One-shot retry after the network returns. It unbinds itself, unregisters the job and
        /// clears the flag before doing any work, raises the retry count (stored "2" becomes "3"),
        /// then either reruns the service-start add-on path or processes the stored ids. If the
        /// download fails again, the failing path arms the job again while the count allows.
        /// </summary>
        private void PushNetworkConnectedNotificationsJob(object sender, EventManagerArgs e)
        {
            Logger.Debug("Network connected notification job triggered");
            PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.PushNetworkAvailableNotificationsJob.ToString(), PushNetworkConnectedNotificationsJob);
            _notificationHelper.DependentPluginObject.Scheduler.UnRegisterAsync(EScheulerJobEventName.PushNetworkAvailableNotificationsJob.ToString());

            _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.DownloadCabOnNetworkAvailable);

            int downloadRetryCount = GetDownloadRetryCount() + 1;
            Logger.Debug($"Download retry count increased to: {downloadRetryCount}");
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.AddOnDownloadRetryCount, downloadRetryCount.ToString());

            string notificationTypeIds = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.NotificationTypeIdForNetworkAvailable);
            if (string.IsNullOrWhiteSpace(notificationTypeIds))
            {
                Logger.Debug($"ProcessCustomAddons triggered as part of Network connected notification job");
                // With no stored ids, the service-start path runs again; that path arms this job
                // without storing ids.
                ProcessCustomAddonsAsync().GetAsyncResult();
            }
            else
            {
                Logger.Debug($"ProcessAddOnAsync triggered with notificationTypeIds {notificationTypeIds}");
                // The id list is cleared before processing; if the download fails again,
                // PreAddOnAction stores the ids that are still valid once more.
                _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.NotificationTypeIdForNetworkAvailable);
                ProcessAddOnAsync(notificationTypeIds.Split(',').ToList()).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Same one-shot pattern for ids that were missing from the CAB. It clears its job and
        /// flag, raises the missing-id count, and processes the stored ids; when the list is blank
        /// only the count changes.
        /// </summary>
        private void PushMissingNotificationsJob(object sender, EventManagerArgs e)
        {
            Logger.Debug("Missing Notifications in CAB job triggered");
            PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.SixHourMissingAddOnNotificationJob.ToString(), PushMissingNotificationsJob);
            _notificationHelper.DependentPluginObject.Scheduler.UnRegisterAsync(EScheulerJobEventName.SixHourMissingAddOnNotificationJob.ToString());

            _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.PushMissingNotificationsFlag);

            int missingRetryCount = GetMissingNotificationRetryCount() + 1;
            Logger.Debug($"Missing Notification execution retry count increased to: {missingRetryCount}");
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.AddOnMissingRetryCount, missingRetryCount.ToString());

            string missingNotificationTypeIds = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.MissingNotifications);
            if (!string.IsNullOrWhiteSpace(missingNotificationTypeIds))
            {
                Logger.Info($"ProcessAddOnAsync triggered as part of missing notification in CAB with notificationTypeIds {missingNotificationTypeIds}");
                _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.MissingNotifications);
                // Each retry goes through PreAddOnAction, which downloads the CAB again, so the
                // ids are looked up in the newest package.
                ProcessAddOnAsync(missingNotificationTypeIds.Split(',').ToList()).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Processes the notification push accept with no successful UI operation at the UX end.
        /// </summary>
        /// <param name="queueId"></param>
        public void ProcessNotificationClickWithoutUI(string queueId)
        {
            // Handles a primary button press when no UI page is opened. The queue id must parse as
            // a positive long. The click is logged to the click feed, then known names are routed
            // to the plugin that owns them, each group releasing its own timeout wait. Names
            // outside the enum that belong to an add-on go to the add-on primary-button step.
            Logger.Debug($"primary button action QueueID Value: {queueId}");
            if (!(long.TryParse(queueId, out long queueIdValue) && queueIdValue > 0))
            {
                Logger.Error($"Invalid QueueID Value: {queueId}");
                return;
            }

            NotificationBehavior notificationDetails = _notificationHelper.DataAccessService.GetNotificationDetailsByQueueId(queueId);
            if (notificationDetails == null)
            {
                Logger.Error($"No notification details with QueueId {queueId}");
                return;
            }

            //Adding click feed
            List<ClickFeedLogs> clickFeedLogs = new List<ClickFeedLogs>();
            clickFeedLogs.Add(new ClickFeedLogs()
            {
                page = PluginConstant.NotificationPageName,
                pageSection = notificationDetails.Name,
                details1 = ClickFeedConstants.CLICKED,
                details2 = ClickFeedConstants.NOTIFICATION_SECTION_COMPONENT,
                sessionid = notificationDetails.SessionId
            });

            _notificationHelper.NotificationProcessor.WriteNotificationActionToLog(notificationDetails, clickFeedLogs);

            Logger.Info($"Processing primary button click for Notification type : {notificationDetails.Name}");
            // The name parse here ignores case, unlike the toast-click path.
            if (Enum.TryParse(notificationDetails.Name, true, out ENotificationName eNotificationName))
            {
                switch (eNotificationName)
                {
                    case ENotificationName.ToolNotSupportedNotification:
                    case ENotificationName.ToolNoInternetNotification:
                    case ENotificationName.ToolAVUnknownErrorNotification:
                    case ENotificationName.ToolAntivirusNotInstalled:
                    case ENotificationName.ToolNoOSVersion:
                        {
                            DisposeSystemRestoreNotificationTimeOutTimer();
                            // Tool and restore primary clicks are handed to the IoT plugin without
                            // waiting, and the entry is completed right after.
                            _notificationHelper.DependentPluginObject.IotPlugin.HandleSystemRestorePrimaryButtonClickAsync(eNotificationName);
                            SetNotificationStatusAsCompleted(queueId);
                            break;
                        }
                    case ENotificationName.RestoreMyPCDownloadWaitMessage:
                    case ENotificationName.RestoreMyPCTransitionMessage:
                    case ENotificationName.RestoreMyPCLanding:
                    case ENotificationName.RestoreMyPCUserTerminated:
                        {
                            DisposeSystemRestoreNotificationTimeOutTimer();
                            _notificationHelper.DependentPluginObject.IotPlugin.HandleSystemRestorePrimaryButtonClickAsync(eNotificationName);
                            SetNotificationStatusAsCompleted(queueId);
                            break;
                        }
                    case ENotificationName.ScheduleScanOneDaySnoozeNotification:
                    case ENotificationName.ScheduleScanTwoDaySnoozeNotification:
                    case ENotificationName.ScheduleScanFreshInstallNotification:
                        {
                            // The entry is completed and the schedule-scan timer released before
                            // the scan is triggered.
                            SetNotificationStatusAsCompleted(queueId);
                            DisposeNotificationTimeOutTimer();
                            _notificationHelper.DependentPluginObject.ScheduleScan.TriggerScheduleScanAsync(eNotificationName).ConfigureAwait(false).GetAwaiter().GetResult();
                            break;
                        }
                    case ENotificationName.RunPassiveScanNowPopUpFreshInstallNotification:
                    case ENotificationName.RunPassiveScanNowPopUpOneDaySnoozeNotification:
                    case ENotificationName.RunPassiveScanNowPopUpTwoDaySnoozeNotification:
                    case ENotificationName.RunPassiveScanLaterFreshInstallNotification:
                    case ENotificationName.RunPassiveScanLaterOneDaySnoozeNotification:
                    case ENotificationName.RunPassiveScanLaterTwoDaySnoozeNotification:
                    case ENotificationName.RunPassiveScanAfterInternetTimeOut:
                    case ENotificationName.SacbDtcNotBasedOnPassiveScan:
                        DisposePassiveScanNotificationTimeOutTimer();
                        _notificationHelper.DependentPluginObject.IotPlugin.RunPassiveScanOnRunNowButtonClickAsync(eNotificationName).ConfigureAwait(false).GetAwaiter().GetResult();
                        SetNotificationStatusAsCompleted(queueId);
                        break;
                    case ENotificationName.PCSetupSuccessWarranty:
                        // Opens the retail registration page through the UI helper in the install
                        // bin directory, then completes the queue entry directly, without the
                        // extra flags that SetNotificationStatusAsCompleted passes.
                        string installBinDir = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult().InstallBinDir;
                        _applicationUtility.LaunchUIHelper(installBinDir, $" OpenFile {RetailRegistrationUrl}", true);
                        _notificationHelper.DataAccessService.UpdateNotificationQueueStatus(queueIdValue, ENotificationStatus.Completed);
                        break;
                    case ENotificationName.SanitizationReadyToExecuteNotification:
                    case ENotificationName.SanitizationSuccessShutDownNotification:
                    case ENotificationName.SanitizationSuccessPowerOffNotification:
                        SetNotificationStatusAsCompleted(queueId);
                        DisposeNotificationTimeOutTimer();
                        // The sanitize action is started without waiting for it.
                        _notificationHelper.DependentPluginObject.DataSanitization.HandleNotificationActionAsync(eNotificationName, ESanitizationNotificationAction.SanitizeNow);
                        break;
                    case ENotificationName.WindowsActivationFreshInstallNotification:
                    case ENotificationName.WindowsActivationOneDaySnoozeNotification:
                    case ENotificationName.WindowsActivationTwoDaySnoozeNotification:
                    case ENotificationName.WindowsActivationRunNowPopupFreshInstallNotification:
                    case ENotificationName.WindowsActivationRunNowPopupOneDaySnoozeNotification:
                    case ENotificationName.WindowsActivationRunNowPopupTwoDaySnoozeNotification:
                        DisposeNotificationTimeOutTimer();
                        _notificationHelper.DependentPluginObject.IotPlugin.HandleSacbActivateWindowsClickAsync(eNotificationName);
                        SetNotificationStatusAsCompleted(queueId);
                        break;
                }
            }
            else if ((notificationDetails != null) && (notificationDetails.NotificationType == NotificationType.AddOn))
            {
                // The add-on step is started without awaiting it.
                ProcessAddOnPrimaryBtnWithoutUIRequestAsync(notificationDetails.NotificationTypeId);
            }
        }

        /// <summary>
        /// Cancel-button version of the primary-click path: same queue id checks, and click feed
        /// marked CANCELED, then cancel handling for each name group. The add-on secondary step
        /// runs for any add-on with IsRemBtnActionReqForAddon set, even when its name parses, and
        /// it blocks until the script finishes.
        /// </summary>
        public void ProcessCancelBtnClick(string queueId)
        {
            Logger.Debug($"Cancel action QueueID Value: {queueId}");
            if (!(long.TryParse(queueId, out long queueIdValue) && queueIdValue > 0))
            {
                Logger.Error($"Invalid QueueID Value: {queueId}");
                return;
            }

            NotificationBehavior notificationDetails = _notificationHelper.DataAccessService.GetNotificationDetailsByQueueId(queueId);
            if (notificationDetails == null)
            {
                Logger.Error($"No notification details with QueueId {queueId}");
                return;
            }

            //Adding click feed of cancel button
            List<ClickFeedLogs> clickFeedLogs = new List<ClickFeedLogs>();
            clickFeedLogs.Add(new ClickFeedLogs()
            {
                page = PluginConstant.NotificationPageName,
                pageSection = notificationDetails.Name,
                details1 = ClickFeedConstants.CANCELED,
                details2 = ClickFeedConstants.NOTIFICATION_SECTION_COMPONENT,
                sessionid = notificationDetails.SessionId
            });

            _notificationHelper.NotificationProcessor.WriteNotificationActionToLog(notificationDetails, clickFeedLogs);

            Logger.Info($"Processing Cancel button click for Notification type : {notificationDetails.Name}");
            if (Enum.TryParse(notificationDetails.Name, true, out ENotificationName eNotificationName))
            {
                switch (eNotificationName)
                {
                    case ENotificationName.RunPassiveScanLaterFreshInstallNotification:
                    case ENotificationName.RunPassiveScanLaterOneDaySnoozeNotification:
                    case ENotificationName.RunPassiveScanLaterTwoDaySnoozeNotification:
                    case ENotificationName.WinActivationPopupCanceled:
                    case ENotificationName.EcPFNoSupportPopupCanceled:
                    case ENotificationName.PartnerApprovalPopupCanceled:
                    case ENotificationName.SacbDtcNotBasedOnPassiveScan:
                        _notificationHelper.DependentPluginObject.IotPlugin.HandleCancelBtnClickAsync(eNotificationName).ConfigureAwait(false).GetAwaiter().GetResult();
                        SetNotificationStatusAsCompleted(queueId);
                        DisposePassiveScanNotificationTimeOutTimer();
                        break;
                    case ENotificationName.ScheduleScanOneDaySnoozeNotification:
                    case ENotificationName.ScheduleScanTwoDaySnoozeNotification:
                    case ENotificationName.ScheduleScanFreshInstallNotification:
                        SetNotificationStatusAsCompleted(queueId);
                        DisposeNotificationTimeOutTimer();
                        _notificationHelper.DependentPluginObject.ScheduleScan.RunLaterScheduleScanAsync(eNotificationName).ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    case ENotificationName.WindowsActivationFreshInstallNotification:
                    case ENotificationName.WindowsActivationOneDaySnoozeNotification:
                    case ENotificationName.WindowsActivationTwoDaySnoozeNotification:
                        SetNotificationStatusAsCompleted(queueId);
                        break;
                    case ENotificationName.SanitizationReadyToExecuteNotification:
                    case ENotificationName.SanitizationSuccessPowerOffNotification:
                        // These sanitization cancels are forwarded without waiting and do not
                        // complete the queue entry here.
                        _notificationHelper.DependentPluginObject.DataSanitization.HandleNotificationActionAsync(eNotificationName, ESanitizationNotificationAction.Cancel);
                        break;
                    case ENotificationName.SanitizationSuccessShutDownNotification:
                        // The secondary button of the shutdown-success notification maps to
                        // PowerOff, not Cancel.
                        _notificationHelper.DependentPluginObject.DataSanitization.HandleNotificationActionAsync(eNotificationName, ESanitizationNotificationAction.PowerOff);
                        break;
                    case ENotificationName.ToolNotSupportedNotification:
                    case ENotificationName.ToolNoInternetNotification:
                    case ENotificationName.ToolAVUnknownErrorNotification:
                    case ENotificationName.ToolAntivirusNotInstalled:
                    case ENotificationName.ToolNoOSVersion:
                        {
                            DisposeSystemRestoreNotificationTimeOutTimer();
                            _notificationHelper.DependentPluginObject.IotPlugin.HandleSystemRestoreSecondaryButtonClickAsync(eNotificationName);
                            SetNotificationStatusAsCompleted(queueId);
                            break;
                        }
                }
            }

            if ((notificationDetails != null) && (notificationDetails.NotificationType == NotificationType.AddOn) && notificationDetails.IsRemBtnActionReqForAddon)
            {
                ProcessAddOnSecondaryBtnRequestAsync(notificationDetails.NotificationTypeId).GetAsyncResult();
            }
        }

        /// <summary>
        /// Gets the WAC notification model corresponding to the queueId
        /// </summary>
        /// <param name="queueId">Queue ID</param>
        /// <returns>wac notification model</returns>
        public WacNotificationModel GetWacNotificationModel(string queueId)
        {
            return _notificationHelper.NotificationProcessor.GetWacNotificationModel(queueId);
        }

        /// <summary>
        /// Remediation ids go to the remediation manager; other add-ons run their
        /// HandleSecondaryButtonClick script method.
        /// </summary>
        private async Task<object> ProcessAddOnSecondaryBtnRequestAsync(string id)
        {
            if (Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptConstant.IsNotificationBelongToRemediation(id))
            {
                return await _notificationHelper.DependentPluginObject.RemediationManager.ProcessRemediationSecondaryBtnRequestAsync(id);
            }
            else
            {
                return await GetAddOnSecondaryBtnClickResponseAsync(id);
            }
        }

        /// <summary>
        /// Starts the script at HandleSecondaryButtonClick after the checksum gate. The path is
        /// built from PluginConstant.CodeFileName, not from the script path resolver used by the
        /// other add-on paths.
        /// </summary>
        private async Task<object> GetAddOnSecondaryBtnClickResponseAsync(string notificationId)
        {
            try
            {
                Logger.Info("Processing Notification Script for secondary button click request for NotificationId : " + notificationId);
                if (!IsScriptFileAvailableAndAuthenticated(notificationId))
                {
                    Logger.Error($"Files are modified outside the context of the App in method {nameof(GetAddOnSecondaryBtnClickResponseAsync)}. hence Not processing notification with type id: {notificationId}.");
                    RegisterAddonsForFreshExecution(notificationId);
                    return null;
                }

                Globals globals = await _notificationHelper.NotificationProcessor.GetGlobalsAsync(isbuttonclick, notificationId);
                globals.Action = new ActionResult()
                {
                    NextMethodToExecute = "HandleSecondaryButtonClick"
                };
                string scriptPath = Path.Combine(addOnFolder, notificationId, PluginConstant.CodeFileName);
                return await HandleScriptExecutionAsync(scriptPath, notificationId, globals);
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occurred at GetAddOnSecondaryBtnClickResponseAsync method with msg : " + ex.Message);
                return null;
            }
        }

        private bool IsNotificationSettingsEnabled()
        {
            bool isEnabled = this.IsNotificationsEnabledInSystem();
            Logger.Debug($"Is notification settings disabled: {isEnabled}");

            return isEnabled;
        }

        /// <summary>
        /// Reads the Windows toast setting for the plugin's app id. Only
        /// NotificationSetting.Enabled counts as enabled, and any exception reads as disabled.
        /// </summary>
        public bool IsNotificationsEnabledInSystem()
        {
            bool isNotificationsEnabled = false;
            try
            {
                NotificationSetting setting = ToastNotificationManager.CreateToastNotifier(PluginConstant.NotificationAppId).Setting;
                Logger.Info($"Notification settings in the system is {setting}");

                isNotificationsEnabled = setting == NotificationSetting.Enabled;
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in IsNotificationsEnabledInSystem() method: {ex.Message}");
            }

            return isNotificationsEnabled;
        }

        /// <summary>
        /// Blocks the notification when the first output part parses to a state at or above
        /// SystemInPowerPointPresentation and at or below any of the three listed upper states, and
        /// returns that state through the out value. Enum.TryParse also accepts a numeric string.
        /// Null, empty or unparsable output allows the notification.
        /// </summary>
        private bool IsSystemAcceptsNotification(string[] outputs, out UserNotificationState notificationState)
        {
            bool isSystemAcceptsNotification = true;
            notificationState = UserNotificationState.AllowNotification;
            UserNotificationState parsedEnum;
            if (outputs != null &&
                    outputs.Length != 0 &&
                    Enum.TryParse(outputs[0], out parsedEnum) &&
                    parsedEnum >= UserNotificationState.SystemInPowerPointPresentation
                    && parsedEnum is <= UserNotificationState.SystemPresententationSettingOn or <= UserNotificationState.OSPresentingFullscreenContent or <= UserNotificationState.FulscreenMediaBeingPlayed)
            {
                // Parses the state's name again to copy it into the out parameter; the result
                // equals parsedEnum.
                _ = Enum.TryParse(parsedEnum.ToString(), out notificationState);
                isSystemAcceptsNotification = false;
                Logger.Info($"User Notification State: {parsedEnum}.");
            }

            return isSystemAcceptsNotification;
        }

        /// <summary>
        /// Idle only when the second output part parses as the boolean true; bool.TryParse ignores
        /// case, so "True" and "true" both count. A missing part or other text means not idle.
        /// </summary>
        private static bool IsSytemInactive(string[] outputs)
        {
            bool outResult;
            if (outputs != null && outputs.Length >= 2 && bool.TryParse(outputs[1], out outResult))
            {
                return outResult;
            }

            return false;
        }

        /// <summary>
        /// On One hour notification job.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OneHourNotificationJob(object sender, EventManagerArgs e)
        {
            // One-shot handler: it unregisters its job first. Then, with privacy on, it runs
            // predefined add-ons that have no row yet and, unless this start was a fresh install,
            // processes the upgrade add-on list.
            Logger.Info("Processing One hour Notification job");
            _notificationHelper.DependentPluginObject.Scheduler.UnRegisterAsync(EScheulerJobEventName.PushOneHourNotificationJob.ToString());

            if (!IsPrivacyEnabled())
            {
                Logger.Info("Privacy has not been enabled in this box, so AddOn implementation has been disabled");
                return;
            }
            ProcessAllPredefinedAddons();
            {
                // TryParse is true whenever the flag holds any boolean text, so a stored "false"
                // also counts as a fresh-install run. The flag is deleted either way, so this
                // check applies only to the first run after it was set.
                bool isFreshInstallJobRun = bool.TryParse(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.IsFreshInstallAddonDetection), out _);
                _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.IsFreshInstallAddonDetection);

                if (!isFreshInstallJobRun)
                {
                    // The task is not awaited, so whatever follows its first asynchronous step
                    // finishes after this handler returns.
                    ProcessUpgradedAddonsAsync();
                }
            }
        }

        /// <summary>
        /// Runs the SetupMyPC push and the custom add-on execution on the thread pool and
        /// unregisters the job without waiting for either.
        /// </summary>
        private void OneHourFreshInstallNotificationJob(object sender, EventManagerArgs e)
        {
            Logger.Debug("Processing One hour Fresh Install Notification job");
            Task.Run(() =>
            {
                ProcessSetUpMyPCNotification();
                ProcessAllCustomAddonsAsync().ConfigureAwait(false).GetAwaiter();
            });
            _notificationHelper.DependentPluginObject.Scheduler.UnRegisterAsync(EScheulerJobEventName.PushOneHourFreshInstallNotificationJob.ToString());
        }

        /// <summary>
        /// IsSetupMyPCNotificationPushed is saved once the push call returns, whether or not the
        /// processor showed anything.
        /// </summary>
        private void ProcessSetUpMyPCNotification()
        {
            HandleInBuiltNotificationAsync(ENotificationName.SetupMyPC.ToString()).ConfigureAwait(false).GetAwaiter().GetResult();
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.IsSetupMyPCNotificationPushed, "true");
        }

        private void ProcessOptimizeSystemNotification(string pushwac)
        {
            Logger.Debug("Processing OptimizeSystemNotification");
            HandleInBuiltNotificationAsync(ENotificationName.OptimizeSystem.ToString(), pushwac).ConfigureAwait(false).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Processes notifications for thirty mins job.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ProcessThirtyMinsNotificationsJob(object sender, EventManagerArgs e)
        {
            // Runs under the static lock, so two firings of this job never process add-ons at the
            // same time.
            Logger.Debug("Triggered 30mins notification work-flow job");
            lock (_syncObject)
            {
                var addOnInfo = _notificationHelper.DataAccessService.GetAllScheduledAddOnNotifications();
                foreach (var addOn in addOnInfo)
                {
                    // ModifiedTime is a Unix timestamp; when its text is empty the current time is
                    // used instead, so that add-on is not due on this pass.
                    var modifiedtime = !string.IsNullOrEmpty(addOn.ModifiedTime.ToString()) ? Convert.ToInt64(addOn.ModifiedTime).ConvertToSystemDateTimeFromUnixTimeStamp() : DateTime.Now;
                    // Due when more hours have passed since the last change than
                    // NextTriggerPointInHours, and the next method is not "None". For example,
                    // modified 5.5 hours ago with a trigger point of 4 is due; with 6 it waits for
                    // a later pass.
                    if ((DateTime.Now - modifiedtime).TotalHours.CompareTo(addOn.NextTriggerPointInHours) > 0 && !string.Equals(addOn.NextMethodToExecute, "None", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Logger.Info($"Processing Addon notifications as part of 30 mins workflow for notifificationId : {addOn.NotificationId}");

                        //we need to call the pre predefined addon processing logic here
                        if (CheckAndResetPredefinedAddonStatus(addOn.NotificationId, addOn.AddOnStatus))
                        {
                            // Runs only when CheckAndResetPredefinedAddonStatus allows: predefined
                            // add-ons in the Expired state are reset to their validation step
                            // first and are skipped on this pass if the reset fails.
                            HandleAddOnAsync(addOn.NotificationId).ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                    }
                }

                // After the due add-ons, unshown notifications are pushed again and elapsed
                // snoozes handled, all still under the lock.
                ProcessAllValidNotificationsWhichAreNotShownToUser();
                ProcessSnoozeNotifications();
            }
        }

        /// <summary>
        /// Processes notifications for six hour job.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ProcessSixHourNotificationsJob(object sender, EventManagerArgs e)
        {
            // The predefined pass runs on the thread pool without waiting, and the first-hour JSON
            // file is deleted on each firing where it still exists.
            Logger.Debug("Processing six hour job flow to check for missing predefined addon execution");
            ProcessMissingPredefineAddonsAsync();

            if (!DeleteFirstOneHourInstallAddOnDetailsFile())
            {
                Logger.Info("One hour install file either not exists or delete is failed");
            }
        }

        private void ProcessAllValidNotificationsWhichAreNotShownToUser()
        {
            IEnumerable<NotificationBehavior> notificationBehaviorList = _notificationHelper.DataAccessService.GetAllValidNotificationsWhichAreNotShownToUser();
            if (notificationBehaviorList != null)
            {
                foreach (NotificationBehavior notificationBehavior in notificationBehaviorList)
                {
                    Logger.Info($"Processing valid and not shown notifications for: {notificationBehavior.Name}");
                    PushRequiredNotificationsOnceAgain(notificationBehavior);
                }
            }
        }

        /// <summary>
        /// Deletes the files and checksum rows of custom add-ons completed more than thirty days
        /// ago, then removes old databases through DbDataRestore, built with fresh globals.
        /// </summary>
        private void ProcessThirtyDaysNotificatonsJob(object sender, EventManagerArgs e)
        {
            Logger.Debug("Processing for ThirtyDaysNotificatonsJob");
            IEnumerable<AddOnNotification> completedCustomAddOns = _notificationHelper.DataAccessService.GetThirtyDaysOldCompletedCustomAddons();
            if (completedCustomAddOns != null)
            {
                foreach (var addOn in completedCustomAddOns)
                {
                    _notificationHelper.UtilityProvider.DeleteFilesAndChecksum(addOn.NotificationId);
                }
            }
            DbDataRestore dbDataRestore = new DbDataRestore(_notificationHelper.NotificationProcessor.GetGlobalsAsync().GetAsyncResult(), _notificationHelper);
            dbDataRestore.DeleteOldDb();
        }
        /// <summary>
        /// Processes pending notifications for 24 hour job.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void Process24HourNotificationsJob(object sender, EventManagerArgs e)
        {
            // Only notifications with a positive PersistentDuration in days are looked at. Those
            // still within it are pushed again silently and without click feed; the rest are
            // expired. For example, one created 1.5 days ago with a duration of 2 is pushed again,
            // while with a duration of 1 it is expired. Immediate-action add-ons older than a day
            // are then run again.
            Logger.Debug("Processing pending Notifications as part of 24 hours work-flow");
            IEnumerable<NotificationBehavior> notificationBehaviorList = _notificationHelper.DataAccessService.GetAllValidNotifications();
            if (notificationBehaviorList != null)
            {
                foreach (NotificationBehavior notificationBehavior in notificationBehaviorList)
                {
                    if (notificationBehavior.PersistentDuration > 0)
                    {
                        if ((DateTime.Now - notificationBehavior.CreatedTime).TotalDays.CompareTo(notificationBehavior.PersistentDuration) <= 0)
                        {
                            Logger.Info($"Processing persistent notification for: {notificationBehavior.Name}");
                            PushRequiredNotificationsOnceAgain(notificationBehavior, false, true);
                        }
                        else
                        {
                            Logger.Info($"{notificationBehavior.Name} persistent duration expired.");
                            HandleNotificationExpiredPersistenceDuration(notificationBehavior);
                        }
                    }
                }
            }
            ProcessAllImmediateAddonOlderBy24Hour();
        }

        private void ProcessAllValidAndNotShownNotificationsJob(object sender, EventManagerArgs e)
        {
            ProcessAllValidAndNotShownNotifications();
        }
        /// <summary>
        /// This function is used to process valid and not shown notifications.
        /// </summary>
        public void ProcessAllValidAndNotShownNotifications()
        {
            // Serves the unlock, login and system-accepts jobs and can also be called directly;
            // unlike the thirty-minute job it takes no lock.
            Logger.Debug("Processing all valid and not shown notifications");
            IEnumerable<NotificationBehavior> notificationBehaviorList = _notificationHelper.DataAccessService.GetAllValidNotificationsWhichAreNotShownToUser();
            if (notificationBehaviorList != null)
            {
                foreach (NotificationBehavior notificationBehavior in notificationBehaviorList)
                {
                    Logger.Info($"Processing valid and not shown notification for: {notificationBehavior.Name}");
                    PushRequiredNotificationsOnceAgain(notificationBehavior);
                }
            }
        }

        /// <summary>
        /// Pushes again by source: in-built names rerun the in-built script with the stored
        /// additional id, remediation ids go to the remediation manager, and other add-ons rerun
        /// their NotificationBehavior step. Each call blocks until it is done.
        /// </summary>
        private void PushRequiredNotificationsOnceAgain(NotificationBehavior notificationBehavior, bool isClickFeedRequired = true, bool isSilentPush = false)
        {
            if (notificationBehavior.NotificationType == NotificationType.InBuilt)
            {
                HandleInBuiltNotificationAsync(notificationBehavior.Name, notificationBehavior.AdditionalId, isClickFeedRequired, isSilentPush).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            else if (Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptConstant.IsNotificationBelongToRemediation(notificationBehavior.NotificationTypeId))
            {
                _notificationHelper.DependentPluginObject.RemediationManager.PushRemediationOnceAgainAsync(notificationBehavior.NotificationTypeId, isClickFeedRequired, isSilentPush).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            else
            {
                PushAddOnOnceAgainAsync(notificationBehavior.NotificationTypeId, isClickFeedRequired, isSilentPush).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Records a failed step on the existing add-on row: the script goes back to
        /// ValidationResult in a day with status FailedItemRemediation, and the last executed
        /// method is taken from the row when Globals has none. Predefined add-ons also get a
        /// trigger point of 168 hours, seven days; custom ones keep the value the ActionResult
        /// already held.
        /// </summary>
        private void UpdateFailureInDb(Globals globals, string notificationTypeId)
        {
            AddOnNotification existingAddOn = _notificationHelper.DataAccessService.GetAddOnNotification(notificationTypeId);
            if (existingAddOn == null) return;

            ActionResult response = globals.Action;
            response.LastMethodExecutedStatus = false;
            response.NextMethodToExecute = nameof(ResultType.ValidationResult);

            if (IsPredefinedAddon(notificationTypeId))
            {
                response.NextTriggerPointInHours = 168;
            }

            if (string.IsNullOrWhiteSpace(globals.Action.LastMethodExecuted))
            {
                globals.Action.LastMethodExecuted = existingAddOn.LastMethodExecuted;
            }

            response.LastMethodExecuted = globals.Action.LastMethodExecuted;
            response.NextActionPeriod = ENextActionPeriod.InADay;
            response.AddOnStatus = ENotificationStatus.FailedItemRemediation;

            _notificationHelper.DataAccessService.UpdateAddOnDefinition(response, notificationTypeId);
        }

        /// <summary>
        /// Stores a script step according to the method it reports as last executed. AddOnInput
        /// saves a new definition, and the response must then be a NotificationInput.
        /// NotificationBehavior updates the row and, if both the update and the step succeeded and
        /// the result is a NotificationBehavior, pushes it and waits. Anything else, including a
        /// null ActionResult, only updates the row.
        /// </summary>
        private bool HandleDbOperations(string notificationTypeId, object response, ActionResult actionResult)
        {
            bool returnVal = false;
            switch (actionResult?.LastMethodExecuted)
            {
                case nameof(ResultType.AddOnInput):
                    returnVal = _notificationHelper.DataAccessService.SaveAddOnDefinition((NotificationInput)response, notificationTypeId);
                    break;
                case nameof(ResultType.NotificationBehavior):
                    returnVal = _notificationHelper.DataAccessService.UpdateAddOnDefinition(actionResult, notificationTypeId);
                    if (returnVal && actionResult.LastMethodExecutedStatus && actionResult is NotificationBehavior notificationBehavior)
                    {
                        _notificationHelper.NotificationProcessor.ProcessNotificationAsync(notificationBehavior).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    break;
                default:
                    returnVal = _notificationHelper.DataAccessService.UpdateAddOnDefinition(actionResult, notificationTypeId);
                    break;
            }
            return returnVal;
        }

        /// <summary>
        /// Compares each stored checksum with a fresh hash of the file of the same name in the
        /// add-on folder and stops at the first mismatch. No checksum rows means false, and files
        /// on disk without a stored checksum are not checked.
        /// </summary>
        private bool IsFilesSecured(string notificationTypeId)
        {
            List<FileCheckSum> fileCheckSum = _notificationHelper.DataAccessService.GetNotificationChecksumValues(notificationTypeId).ToList();
            string[] foundFiles = Directory.GetFiles(Path.Combine(addOnFolder, notificationTypeId));
            bool status = fileCheckSum.Count > 0;
            foreach (var file in fileCheckSum)
            {
                string fileName = Path.GetFileName(file.FileName);
                status = HashUtility.GetHashFromFile(foundFiles.FirstOrDefault(x => Path.GetFileName(x) == fileName)) == file.Checksum;
                if (!status)
                {
                    Logger.Error($"Custom add on for notification {file.NotificationId} {file.FileName} file modified");
                    break;
                }
            }
            return status;
        }

        /// <summary>
        /// Active means reset: the toast and notification rows are removed. Any other status is
        /// written to both the add-on row and its queue entry. In both cases a custom add-on's
        /// folder is deleted, while predefined folders stay on disk.
        /// </summary>
        private void CleanUpAddOnData(string notificationTypeId, ENotificationStatus addOnStatus)
        {
            if (addOnStatus == ENotificationStatus.Active)
            {
                RemoveToastAndCleanUpDb(notificationTypeId);
            }
            else
            {
                _notificationHelper.DataAccessService.UpdateAddOnStatus(notificationTypeId, addOnStatus);
                long queueId = _notificationHelper.DataAccessService.GetNotificationQueueId(notificationTypeId, string.Empty);
                _notificationHelper.DataAccessService.UpdateNotificationStatus(queueId, addOnStatus);
            }

            if (!IsPredefinedAddon(notificationTypeId))
                _notificationHelper.UtilityProvider.DeleteFiles(System.IO.Path.Combine(addOnFolder, notificationTypeId));

        }

        /// <summary>
        /// Gets the number of days when Scan All was executed last time.
        /// </summary>
        /// <returns>Returns number of days in string.</returns>
        private string GetNoOfDaysLastRunAll()
        {
            // Counts whole days from the last hardware scan; with no scan recorded, from the OOBE
            // date if it is later than the install date, else from the install date. TimeSpan.Days
            // drops the fraction, so a scan four and a half days ago gives "4". An exception gives
            // "0".
            try
            {
                Globals globals = _notificationHelper.NotificationProcessor.GetGlobalsAsync(isbuttonclick, null).ConfigureAwait(false).GetAwaiter().GetResult();
                DateTime installedDate = globals.InstallDetails.InstallDateTime;
                DateTime oobeDate = globals.DeviceDetails.OOBEDate;
                var lastRunScanTime = _notificationHelper.DependentPluginObject.CentralDataStore.GetLastHwScanTimeAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                if (lastRunScanTime > 0)
                {
                    DateTime today = DateTime.Now;
                    TimeSpan duration = today.Subtract(Extension.ConvertToSystemDateTimeFromUnixTimeStamp(lastRunScanTime));
                    return Convert.ToString(duration.Days);
                }
                else if (DateTime.Compare(oobeDate, installedDate) > 0)
                {
                    DateTime today = DateTime.Now;
                    TimeSpan duration = today.Subtract(oobeDate);
                    return Convert.ToString(duration.Days);
                }
                else
                {
                    DateTime today = DateTime.Now;
                    TimeSpan duration = today.Subtract(installedDate);
                    return Convert.ToString(duration.Days);
                }

            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred while GetNoOfDaysLastRunAll : {ex.Message}");
                return "0";
            }

        }

        /// <summary>
        /// Deletes the notification by queue id and, only when the delete succeeds, removes its
        /// toast on the thread pool. Exceptions are logged and not rethrown.
        /// </summary>
        private void DeleteNotification(string queueId)
        {
            NotificationBehavior notificationBehavior;
            try
            {
                notificationBehavior = _notificationHelper.DataAccessService.GetNotificationDetailsByQueueId(queueId);
                if (notificationBehavior != null && _notificationHelper.DataAccessService.DeleteNotificationDetails(notificationBehavior.NotificationTypeId, string.Empty, Convert.ToInt32(queueId)))
                {
                    Task.Run(() => _notificationHelper.UtilityProvider.RemoveToastNotificationFromWac(notificationBehavior.NotificationTypeId));
                }
            }
            catch (Exception ex)
            {
                Logger.Info("NotificationManager:DeleteNotification- " + queueId + " " + ex.Message);
            }
        }

        /// <summary>
        /// Clears every toast in Windows history for the plugin's app id, not just one
        /// notification.
        /// </summary>
        public void ClearAllToastNotifications()
        {
            Logger.Info("Clearing all toast notifications");
            ToastNotificationHistory history = ToastNotificationManager.History;
            if (history != null)
            {
                history.Clear(PluginConstant.NotificationAppId);
            }
        }

        private bool IsPrivacyEnabled()
        {
            string privacy = _notificationHelper.DependentPluginObject.CentralDataStore.GetAppSettingsValueAsync(EAppSetting.ActivatePresence).ConfigureAwait(false).GetAwaiter().GetResult();
            return privacy.GetBoolValueFromString();
        }

        /// <summary>
        /// Lists every add-on folder whose name is a number above the predefined range, with the
        /// full paths of its top-level files, so their checksums can be stored after a bulk
        /// extraction. Predefined and non-numeric folders are skipped.
        /// </summary>
        private List<CabFileDetails> InsideCabDirectoryDetails()
        {
            List<CabFileDetails> listcabFileDetails = new List<CabFileDetails>();
            foreach (var path in Directory.GetDirectories(addOnFolder))
            {
                if (int.TryParse(new DirectoryInfo(path)?.Name, out int folderName) && folderName > PluginConstant.PredefinedAddOnEndRange)
                {
                    CabFileDetails fileDetails = new CabFileDetails() { Files = new List<string>() };
                    fileDetails.NotificationId = Convert.ToString(folderName);
                    foreach (var filePath in Directory.GetFiles(new DirectoryInfo(path).FullName, "*", SearchOption.TopDirectoryOnly))
                    {
                        FileInfo info = new FileInfo(filePath);
                        fileDetails.Files.Add(info.FullName);
                    }
                    listcabFileDetails.Add(fileDetails);
                }
            }
            return listcabFileDetails;

        }

        /// <summary>
        /// Hashes every listed file and saves all rows in one call. A single missing file stops the
        /// whole save with false, and a null list or one with no files saves nothing and returns
        /// false.
        /// </summary>
        private bool SaveFileCheckSum(List<CabFileDetails> fileDetails)
        {
            bool status = false;
            try
            {
                if (fileDetails != null)
                {
                    List<FileCheckSum> fileCheckSums = new List<FileCheckSum>();

                    foreach (var item in fileDetails)
                    {
                        string notificationId = item.NotificationId;
                        foreach (var fileItem in item.Files)
                        {
                            if (!File.Exists(fileItem))
                            {
                                Logger.Info($"File doesn't exist to save its checksum. File path: {fileItem}.");
                                return false;
                            }
                            var fileHash = HashUtility.GetHashFromFile(fileItem);
                            FileInfo info = new FileInfo(fileItem);
                            fileCheckSums.Add(new FileCheckSum() { Checksum = fileHash, FileName = info.Name, NotificationId = notificationId });
                        }
                    }
                    if (fileCheckSums.Count > 0)
                    {
                        status = _notificationHelper.DataAccessService.SaveNotificationFileDetails(fileCheckSums);
                    }

                }
            }
            catch (Exception ex)
            {
                status = false;
                Logger.Error($"Error occurred at {nameof(SaveFileCheckSum)} :{ex.Message} ");
            }
            return status;
        }

        /// <summary>
        /// Stores checksums for all top-level files of the predefined add-on folders; the save
        /// result is not used.
        /// </summary>
        public void SaveFileCheckSumForPredefinedAddon()
        {
            if (Directory.Exists(addOnFolder))
            {
                List<CabFileDetails> listcabFileDetails = new List<CabFileDetails>();

                Logger.Debug($"Saving file checksum for predefined Addon");
                foreach (var notificationId in Directory.GetDirectories(addOnFolder).Select(Path.GetFileName).ToList().Where(notificationId => IsPredefinedAddon(notificationId)))
                {
                    CabFileDetails cabFileDetails = new CabFileDetails();
                    cabFileDetails.Files = Directory.GetFiles(Path.Combine(addOnFolder, notificationId), "*", SearchOption.TopDirectoryOnly).ToList();
                    cabFileDetails.NotificationId = notificationId;
                    listcabFileDetails.Add(cabFileDetails);
                }
                SaveFileCheckSum(listcabFileDetails);
            }
        }

        /// <summary>
        /// Gate before ProcessAddOnAsync does any work; it returns false when privacy is off.
        /// Otherwise it keeps ids whose stored row is absent or still valid, removes every
        /// requested id from the three pending retry lists, and downloads the CAB. A failed
        /// download stores the kept ids for the network job and arms it while the retry limit
        /// allows.
        /// </summary>
        private (bool, List<string>) PreAddOnAction(List<string> notificationTypeIds)
        {
            List<string> customAddOnNotificationIds = new List<string>();

            if (!IsPrivacyEnabled())
            {
                Logger.Info("Privacy has not been enabled in this box, so AddOn implementation has been disabled");
                return (false, notificationTypeIds);
            }

            // Passing true to IsAddOnValidForProcess also removes the toast, the notification rows
            // and, for custom add-ons, the folder of every existing add-on that passes.
            customAddOnNotificationIds.AddRange(notificationTypeIds.Where(notificationId => IsAddOnValidForProcess(_notificationHelper.DataAccessService.GetAddOnNotification(notificationId), true)));
            
            foreach (var notificationId in notificationTypeIds)
            {
                // Every requested id, valid or not, is removed from the network, missing-id and
                // fresh-execution lists before any retry is set up again.
                ResetProcessNotificationAsyncJob(notificationId);
            }

            if (customAddOnNotificationIds.Count != 0)
            {
                if (!DownloadCABFile())
                {
                    Logger.Error($"Unable to download file {AddOnCabFileName}");

                    _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.NotificationTypeIdForNetworkAvailable, string.Join(',', customAddOnNotificationIds));
                    CheckDownloadRetryCountAndRegisterForNetworkAvailable();
                    return (false, customAddOnNotificationIds);
                }

                return (true, customAddOnNotificationIds);
            }

            return (false, customAddOnNotificationIds);
        }

        /// <summary>
        /// Reuses a compiled script held in Action.ScriptState: the executor calls the next method
        /// on that state, and the state is copied onto the new result so the following step can
        /// reuse it as well.
        /// </summary>
        private void TriggerScriptMethodWithoutLoading(Globals globals)
        {
            ScriptState scriptState = (ScriptState)globals.Action.ScriptState;
            ActionResult actionResult = (ActionResult)_notificationHelper.DynamicCodeExecutor.InvokeMethod(scriptState, globals);
            actionResult.ScriptState = scriptState;
            globals.Action = actionResult;
        }

        /// <summary>
        /// Decides whether an add-on may run; a null row is valid. Completed status, a next method
        /// of "None", or a nonzero success count at its limit ends the add-on's life: it is cleaned
        /// up with its own status and reported. A nonzero failure count at its limit (for example 3
        /// of 3), or an expiry before now, marks it failed or expired and reports it. When
        /// IsRequestedByIOT is true, a valid add-on is first reset with status Active.
        /// </summary>
        private bool IsAddOnValidForProcess(AddOnNotification addOnNotification, bool IsRequestedByIOT)
        {
            if (addOnNotification == null)
            {
                return true;
            }

            if ((addOnNotification.AddOnStatus == ENotificationStatus.Completed.ToString()) || (string.Equals(addOnNotification.NextMethodToExecute, "None", StringComparison.InvariantCultureIgnoreCase)) || (addOnNotification.CurrentNumberOfSuccess != 0 && addOnNotification.CurrentNumberOfSuccess >= addOnNotification.MaxNumberOfSuccess))
            {
                addOnNotification.ErrorMessage = $"AddOn with NotificationId : {addOnNotification.NotificationId} life cycle has been Completed as " +
                    $"AddOn status is {addOnNotification.AddOnStatus}," +
                    $"maximum number of Success is {addOnNotification.MaxNumberOfSuccess}," +
                    $"AddOn Current Number of Success is {addOnNotification.CurrentNumberOfSuccess}," +
                    $"Addon NextMethodToExecute is {addOnNotification.NextMethodToExecute}." +
                    $"Hence Not proceeding further";
                // Enum.Parse throws for status text outside ENotificationStatus; the try blocks of
                // ProcessAddOnAsync and HandleAddOnAsync catch it.
                CleanUpAddOnData(addOnNotification.NotificationId, Enum.Parse<ENotificationStatus>(addOnNotification.AddOnStatus));
                PostAddOnDetailsToTorritixBackEnd(addOnNotification);
                return false;
            }

            if (addOnNotification.CurrentNumberOfFailure != 0 && addOnNotification.CurrentNumberOfFailure >= addOnNotification.MaxNumberOfFailure)
            {
                addOnNotification.ErrorMessage = $"AddOn with NotificationId : {addOnNotification.NotificationId} has Failed as " +
                    $"Maximum Failed Attempt is {addOnNotification.MaxNumberOfFailure} " +
                    $"but AddOn Current Failure Attempt is {addOnNotification.CurrentNumberOfFailure}." +
                    $"Hence Not proceeding further ." + addOnNotification.ErrorMessage;
                // The new status is set on the in-memory row and sent with the report.
                addOnNotification.AddOnStatus = ENotificationStatus.FailedItemRemediation.ToString();
                PostAddOnDetailsToTorritixBackEndCheck(addOnNotification);
                return false;
            }

            // The expiry date and the current time are compared as Unix timestamps.
            if (addOnNotification.ExpiryDate < DateTime.Now.ToUnixTimeStamp())
            {
                addOnNotification.ErrorMessage = $"AddOn with NotificationId : {addOnNotification.NotificationId} has Expired " +
                    $"as expiry date of AddOn was {addOnNotification.ExpiryDate.ConvertToSystemDateTimeFromUnixTimeStamp():d MMMM yyyy}";
                addOnNotification.AddOnStatus = ENotificationStatus.Expired.ToString();
                PostAddOnDetailsToTorritixBackEndCheck(addOnNotification);
                return false;
            }

            if (IsRequestedByIOT)
            {
                CleanUpAddOnData(addOnNotification.NotificationId, ENotificationStatus.Active);
            }
            return true;
        }
        /// <summary>
        /// Cleans up after a failure or expiry report: right away when the upload succeeds, and
        /// after a failed upload only once the row's upload retry count is above 5, so earlier
        /// failures leave the add-on in place to be reported again. The cleanup status is
        /// Completed, or NoVulnerabilityRemaining for ExecuteOnSuccess add-ons, which are also set
        /// up for the next push.
        /// </summary>
        private void PostAddOnDetailsToTorritixBackEndCheck(AddOnNotification addOnNotification)
        {
            if (!PostAddOnDetailsToTorritixBackEnd(addOnNotification))
            {
                if (addOnNotification.TorritixBackendUploadRetryCount > 5)
                {
                    ENotificationStatus status = GetNotificationStatusForBackendUpload(addOnNotification.NotificationId);
                    CleanUpAddOnData(addOnNotification.NotificationId, status);
                }
            }
            else
            {
                ENotificationStatus status = GetNotificationStatusForBackendUpload(addOnNotification.NotificationId);
                CleanUpAddOnData(addOnNotification.NotificationId, status);
            }
        }

        /// <summary>
        /// Update Notification status as per action taken from user
        /// </summary>
        /// <param name="eActionTaken"></param>
        /// <param name="notificationTypeId"></param>
        /// <param name="queId"></param>
        private bool UpdateNotificationStatus(EActionTaken eActionTaken, string notificationTypeId = "", long queId = 0)
        {
            // A positive queue id updates the takeover by queue id; otherwise the queue id is
            // looked up by type id and that notification's action is updated. After a successful
            // update, the queue entry becomes Completed for CancelTakeover, CancelNotifty or
            // CompleteTakeover and Active for any other action, and the toast is removed on the
            // thread pool.
            bool result = false;
            try
            {
                var successUpdate = false;
                if (queId > 0)
                {
                    successUpdate = _notificationHelper.DataAccessService.UpdateTakeoverStatusByQueueId(queId, eActionTaken);
                }
                else if (!string.IsNullOrEmpty(notificationTypeId))
                {
                    queId = _notificationHelper.DataAccessService.GetNotificationQueueId(notificationTypeId, string.Empty);
                    successUpdate = _notificationHelper.DataAccessService.UpdateNotificationActionStatus(notificationTypeId, eActionTaken);
                }

                if (successUpdate && queId != 0)
                {
                    ENotificationStatus eNotificationStatus = ENotificationStatus.Active;
                    if (eActionTaken == EActionTaken.CancelTakeover || eActionTaken == EActionTaken.CancelNotifty || eActionTaken == EActionTaken.CompleteTakeover)
                    {
                        eNotificationStatus = ENotificationStatus.Completed;
                    }
                    if (_notificationHelper.DataAccessService.UpdateNotificationStatusByQueueId(queId.ToString(), eNotificationStatus))
                    {
                        Task.Run(() => _notificationHelper.UtilityProvider.RemoveToastNotificationFromWac(notificationTypeId));
                        result = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error("Error occured while updating Notification status. " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Pushes an add-on again by running its NotificationBehavior step as if validation had
        /// just passed. A NotificationBehavior result goes straight to the processor without
        /// touching the add-on row; any other result is stored like a normal step and may go on
        /// immediately. PowerShell add-ons are handed to the processor directly.
        /// </summary>
        private async Task PushAddOnOnceAgainAsync(string notificationTypeId, bool isClickFeedRequired = true, bool isSilentPush = false)
        {
            Globals globals = await _notificationHelper.NotificationProcessor.GetGlobalsAsync(isbuttonclick, notificationTypeId);
            globals.Action = new ActionResult()
            {
                NextMethodToExecute = nameof(ResultType.NotificationBehavior),
                LastMethodExecutedStatus = true,
                LastMethodExecuted = nameof(ResultType.ValidationResult)
            };

            string scriptPath = Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptUtilityProvider.GetAddOnScriptFilePath(notificationTypeId, addOnFolder);
            if (!IsScriptFileAvailableAndAuthenticated(notificationTypeId))
            {
                RegisterAddonsForFreshExecution(notificationTypeId);
                return;
            }

            if (globals.AddonFileType == AddonFileType.PowershellScript)
            {
                // This push is started without awaiting it.
                _notificationHelper.NotificationProcessor.ProcessNotificationAsync(_notificationHelper.DynamicCodeExecutor.ExecutePowerShellScript(scriptPath, globals) as NotificationBehavior, isClickFeedRequired, isSilentPush);
            }
            else
            {
                ActionResult response = await _notificationHelper.DynamicCodeExecutor.ExecuteCodeAsync(scriptPath, globals);
                if (response == null)
                {
                    Logger.Error("Script response received as null");
                    return;
                }

                if (response is NotificationBehavior)
                {
                    await _notificationHelper.NotificationProcessor.ProcessNotificationAsync(response as NotificationBehavior, isClickFeedRequired, isSilentPush);
                }
                else
                {
                    globals.Action = response;
                    if (!HandleDbOperations(notificationTypeId, response, response))
                    {
                        return;
                    }
                    if (globals.Action.NextActionPeriod == ENextActionPeriod.Immediate)
                    {
                        await HandleScriptExecutionAsync(string.Empty, notificationTypeId, globals);
                    }

                }
            }

        }

        /// <summary>
        /// //Default Addon ids is between 1001 to 10000
        /// </summary>
        /// <param name="notificationId"></param>
        public static bool IsPredefinedAddon(string notificationId)
        {
            // Inclusive range check on the numeric id, using the start and end bounds in
            // PluginConstant; a non-numeric id is never predefined.
            int idToInt;
            if (int.TryParse(notificationId, out idToInt) && idToInt >= PluginConstant.PredefinedAddOnStartRange && idToInt <= PluginConstant.PredefinedAddOnEndRange)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs each predefined add-on folder in addOnFolder that has no add-on row yet, one after
        /// another, blocking on each; add-ons that already have a row are left to the scheduled
        /// jobs.
        /// </summary>
        private void ProcessAllPredefinedAddons()
        {
            if (!IsPrivacyEnabled())
            {
                Logger.Info("Privacy has not been enabled in this box, so AddOn implementation has been disabled");
                return;
            }

            if (Directory.Exists(addOnFolder))
            {
                foreach (var notificationId in Directory.GetDirectories(addOnFolder)
                    .ToArray()
                    .Select(Path.GetFileName).ToList()
                    .Where(notificationId => IsPredefinedAddon(notificationId))
                    .Select(notificationId => new { notificationId, addon = _notificationHelper.DataAccessService.GetAddOnNotification(notificationId) }).Where(c => c.addon == null).Select(c => c.notificationId))
                {
                    HandleAddOnAsync(notificationId).ConfigureAwait(false).GetAwaiter().GetResult();
                }
            }
        }

        /// <summary>
        /// When the registration feature is available: for a user with a non-anonymous registration
        /// id, any open registration takeover and the partner-approval card are marked completed;
        /// otherwise the partner-approval notification is pushed.
        /// </summary>
        private void SaveRegistrationCardAndTakeOverNotificationDetails()
        {
            if (!PreConditionCheck(ETakeOverNotification.Registration))
            {
                Logger.Debug("Registration TakeOver/card notification feature is not available so not inserting in db.");
            }
            else
            {
                RegisterResponse registerResponse = _notificationHelper.DependentPluginObject.CentralDataStore.GetRegistrationDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                if (registerResponse != null
                    && !registerResponse.IsAnonymousRegistration
                    && !string.IsNullOrEmpty(registerResponse.RegistrationId))
                {

                    TakeOverNotificationDetails takeOverDetails = _notificationHelper.DataAccessService.GetAllOpenTakeOverNotifications()?.FirstOrDefault(x => x.Category == ETakeOverNotification.Registration);
                    if (takeOverDetails != null && takeOverDetails.ActionTaken != EActionTaken.CompleteTakeover)
                    {
                        Logger.Info("User is registered, marking registration TakeOver Notification as completed");
                        _notificationHelper.DataAccessService.UpdateNotificationActionStatus(takeOverDetails.NotificationId, EActionTaken.CompleteTakeover);
                    }
                    CardDetails cardDetails = _notificationHelper.DataAccessService.GetAllCardDetails()?.FirstOrDefault(x => x.Name == ENotificationName.PCSettingUpPartnerApproval.ToString());
                    if (cardDetails != null && cardDetails.Action != EActionTaken.CompleteTakeover)
                    {
                        Logger.Info("User is registered, marking registration card as completed");
                        _notificationHelper.DataAccessService.UpdateCardStatus(cardDetails.ID, EActionTaken.CompleteTakeover);
                    }

                }
                else
                {
                    Logger.Debug("Processing RegistrationNotification");
                    HandleInBuiltNotificationAsync(ENotificationName.PCSettingUpPartnerApproval.ToString()).ConfigureAwait(false).GetAwaiter().GetResult();
                }
            }
        }

        /// <summary>
        /// Proxy settings from the central store are passed to the downloader, which reports
        /// success as a boolean.
        /// </summary>
        private bool DownloadCABFile()
        {
            Proxy proxy = _notificationHelper.DependentPluginObject.CentralDataStore.GetProxyAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            return _externalHelper.AutoUpdate.DownloadAddOnCabFile(proxy);
        }

        /// <summary>
        /// Bulk extraction: decompresses the whole CAB into a temp folder, then moves each
        /// top-level folder into addOnFolder, replacing any folder of the same name. A failure
        /// partway through leaves the folders already moved in place and returns false.
        /// </summary>
        private bool ExtractData()
        {

            Logger.Info("Extracting the cab folders");
            string cabFilePath = Path.Combine(addOnFolder, AddOnCabFileName);
            string tempPath = Path.Combine(Path.GetTempPath(), "DordeTor", "AddOns");

            try
            {
                bool decompressStatus = _externalHelper.AutoUpdate.DeCompressCabFile(cabFilePath, tempPath);

                if (!decompressStatus)
                {
                    Logger.Error($"{AddOnCabFileName} did not decompress at location {tempPath}");
                    return false;
                }

                //to check extracted directory
                if (Directory.Exists(tempPath))
                {
                    //iterate over each folder
                    foreach (var item in Directory.GetDirectories(tempPath))
                    {
                        string directoryName = Path.GetFileName(item);
                        DeleteFolder(directoryName);
                        // Directory.Move needs the target to be absent, which is why the folder of
                        // the same name is deleted just before.
                        Directory.Move(item, Path.Combine(addOnFolder, directoryName));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in extracting the folders. {ex.Message}");
                return false;
            }
            return true;


        }

        private void DeleteFolder(string item)
        {
            string folderPath = Path.Combine(addOnFolder, item);

            if (Directory.Exists(folderPath))
            {
                Directory.Delete(folderPath, true);
            }
        }

        /// <summary>
        /// Builds an add-on status report holding the last executed method, the error message and,
        /// only when positive, the failure count, plus name, id, a validity derived from the
        /// status, the status and its code. It returns the upload result.
        /// </summary>
        private bool PostAddOnDetailsToTorritixBackEnd(AddOnNotification addon)
        {

            Dictionary<string, string> addOnDetails = new Dictionary<string, string>();
            addOnDetails.Add(UploadAddOnInfoDetails.LastMethodExecuted.ToString(), addon.LastMethodExecuted);

            if (addon.CurrentNumberOfFailure > 0)
            {
                addOnDetails.Add(UploadAddOnInfoDetails.CurrentNumberOfFailure.ToString(), addon.CurrentNumberOfFailure.ToString());
            }

            addOnDetails.Add(UploadAddOnInfoDetails.ErrorMessage.ToString(), addon.ErrorMessage);
            AddOnDetails addOnInfo = new AddOnDetails
            {
                Name = addon.AddOnName,
                ID = addon.NotificationId,
                IsValid = _notificationHelper.UtilityProvider.CheckIsAddOnValid(addon.AddOnStatus),
                Status = addon.AddOnStatus,
                StatusCode = addon.AddOnStatusCode.ToString(),
                Details = addOnDetails
            };

            Logger.Info($"Sending Data to Torritix backend with message : {addon.ErrorMessage}");
            return _notificationHelper.UtilityProvider.UploadAddOnInfo(addOnInfo);
        }

        /// <summary>
        /// Marks the queue entry expired, then has either the remediation manager or a toast
        /// removal follow up, and for add-ons sends the script back to validation.
        /// </summary>
        private void HandleNotificationExpiredPersistenceDuration(Torritix.DordeTor.Client.DomainModel.Notification.NotificationBehavior notificationBehaviourObj)
        {
            _notificationHelper.DataAccessService.UpdateNotificationStatusByQueueId(notificationBehaviourObj.QueueId.ToString(), ENotificationStatus.Expired);
            if (Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptConstant.IsNotificationBelongToRemediation(notificationBehaviourObj.NotificationTypeId))
            {
                _notificationHelper.DependentPluginObject.RemediationManager.HandleRemediationExpiredPersistenceDuration(notificationBehaviourObj);
            }
            else
            {
                Task.Run(() => _notificationHelper.UtilityProvider.RemoveToastNotificationFromWac(notificationBehaviourObj.NotificationTypeId));
            }
            HandleAddOnNotificationExpiredPersistenceDuration(notificationBehaviourObj);
        }

        /// <summary>
        /// Sends an add-on back to ValidationResult a day later, keeping its last method, last
        /// status flag and status; a status text outside the enum makes Enum.Parse throw.
        /// </summary>
        private void HandleAddOnNotificationExpiredPersistenceDuration(NotificationBehavior notificationBehaviourObj)
        {
            if (notificationBehaviourObj.NotificationType == NotificationType.AddOn)
            {
                AddOnNotification existingAddOn = _notificationHelper.DataAccessService.GetAddOnNotification(notificationBehaviourObj.NotificationTypeId);
                if (existingAddOn == null) return;

                ActionResult actionResult = new ActionResult
                {
                    NextMethodToExecute = nameof(ResultType.ValidationResult),
                    ErrorMessage = "WAC Persistence duration expired",
                    NextActionPeriod = ENextActionPeriod.InADay,
                    NextTriggerPointInHours = 25, //The reason for doing this is to increase AddOn job workflow to max by one day. If persistent notification duration is 1 day
                    LastMethodExecuted = existingAddOn.LastMethodExecuted,
                    LastMethodExecutedStatus = existingAddOn.LastMethodExecutedStatus,
                    AddOnStatus = (ENotificationStatus)Enum.Parse(typeof(ENotificationStatus), existingAddOn.AddOnStatus),
                };
                _notificationHelper.DataAccessService.UpdateAddOnDefinition(actionResult, notificationBehaviourObj.NotificationTypeId);
            }
        }

        /// <summary>
        /// Saves the whole list, replacing the earlier value, then arms the six-hour retry if the
        /// count allows.
        /// </summary>
        private void ScheduleMissingNotifications(List<string> MissingNotificationIds)
        {
            Logger.Info($"Unable to execute notificationId: {string.Join(',', MissingNotificationIds)}");
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.MissingNotifications, string.Join(',', MissingNotificationIds));
            CheckMissingRetryCountAndRegisterForMissingNotificationRetry();
        }

        /// <summary>
        /// Returns the stored comma-separated ids; for example "7001,7002" gives two entries and a
        /// blank value gives an empty list.
        /// </summary>
        private List<string> GetPreviousMissingNotificationIds()
        {
            string missingNotificationIds = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.MissingNotifications);
            if (!string.IsNullOrWhiteSpace(missingNotificationIds))
            {
                return missingNotificationIds.Split(",").ToList();
            }
            return new List<string>();
        }

        /// <summary>
        /// Custom add-ons always pass. A predefined one in Expired status, compared ignoring case,
        /// is reset to its validation step and passes only if that reset works. Other statuses pass
        /// unchanged; an exception blocks the add-on.
        /// </summary>
        private bool CheckAndResetPredefinedAddonStatus(string notificationId, string addonStatus)
        {
            try
            {
                if (!IsPredefinedAddon(notificationId))
                {
                    return true;
                }

                var resetStatusList = new List<string>() {
                    ENotificationStatus.Expired.ToString()
                };

                if (resetStatusList.Any(x => string.Equals(x, addonStatus, StringComparison.InvariantCultureIgnoreCase)))
                {
                    bool isReset = _notificationHelper.DataAccessService.ResetAddOnBackToValidationResult(notificationId);
                    if (!isReset)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occured at CheckAndResetPredefinedAddonStatus() with message : {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Runs again, one after another, the add-ons that the data layer reports as
        /// Immediate-action and older than a day.
        /// </summary>
        private void ProcessAllImmediateAddonOlderBy24Hour()
        {
            var immediateAddOns = _notificationHelper.DataAccessService.GetImmediateActionAddonOlderBy24Hour();

            if (immediateAddOns == null || !immediateAddOns.Any())
            {
                return;
            }

            Logger.Info("Processing Immediate action type addons older by 24 hours");
            foreach (var addOn in immediateAddOns)
            {
                HandleAddOnAsync(addOn.NotificationId).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }
        /// <summary>
        /// True only when ActivatePresence, read with GetBoolValueFromString(true), is false and
        /// the notification's name is in the CSeriesNotificationsToBeDisabled list.
        /// </summary>
        private bool IsDataConsentDisbaled(ENotificationName eNotificationName)
        {
            bool isDisabled = false;
            bool isConsentEnabled = _notificationHelper.DependentPluginObject.CentralDataStore.GetAppSettingsValueAsync(EAppSetting.ActivatePresence).GetAsyncResult().GetBoolValueFromString(true);
            if (!isConsentEnabled)
            {
                List<string> notificationNameList = _notificationHelper.DependentPluginObject.PolicyManager.GetFeatureSettingsAsync(EFeatureSettingKeys.CSeriesNotificationsToBeDisabled).GetAsyncResult();
                if (notificationNameList != null && notificationNameList.Count > 0)
                {
                    isDisabled = notificationNameList.Contains(eNotificationName.ToString());
                }
            }

            return isDisabled;
        }

        /// <summary>
        /// Reads the add-on row again: ExecuteOnSuccess add-ons end as NoVulnerabilityRemaining and
        /// are set up for the next push, all others end as Completed.
        /// </summary>
        private ENotificationStatus GetNotificationStatusForBackendUpload(string notificationId)
        {
            ENotificationStatus status = ENotificationStatus.Completed;
            if (_notificationHelper.DataAccessService.GetAddOnNotification(notificationId).ExecuteOnSuccess)
            {
                status = ENotificationStatus.NoVulnerabilityRemaining;
                UpdateAddOnForNextIOTPush(notificationId);
            }

            return status;
        }

        /// <summary>
        /// Parks the add-on at ValidationResult with a trigger point of int.MaxValue hours, so the
        /// thirty-minute job's hour comparison never makes it due, and sets its failure count back
        /// to 0.
        /// </summary>
        private void UpdateAddOnForNextIOTPush(string notificationId)
        {
            ActionResult actionResult = new ActionResult
            {
                NextMethodToExecute = nameof(ResultType.ValidationResult),
                NextActionPeriod = ENextActionPeriod.InADay,
                NextTriggerPointInHours = int.MaxValue,  //to avoid push of addon after success. Next trigger will be happen on IOT
            };
            _notificationHelper.DataAccessService.UpdateNextTriggerMethod(notificationId, actionResult);
            _notificationHelper.DataAccessService.UpdateAddOnRestrictedProperties(new AddOnNotification() { NotificationId = notificationId, CurrentNumberOfFailure = 0 });
        }

        private async Task ProcessMissingPredefineAddonsAsync()
        {
            await Task.Run(() => ProcessAllPredefinedAddons());
        }
        /// <summary>
        /// Removes one id from the network retry list; for example "7001,7002" without "7001" is
        /// saved as "7002". When the list becomes empty, the download count is set to "0" and the
        /// list, flag, handler and job are all cleared.
        /// </summary>
        private void ResetNotificationNetworkPushJob(string notificationId)
        {
            string notificationTypeIds = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.NotificationTypeIdForNetworkAvailable);

            if (!string.IsNullOrWhiteSpace(notificationTypeIds))
            {
                List<string> notificationIdList = notificationTypeIds.Split(',').ToList();

                if (notificationIdList.Contains(notificationId, StringComparer.InvariantCultureIgnoreCase))
                {
                    Logger.Info($"Resetting notificationId : {notificationId} for network push job");

                    notificationIdList.RemoveAll(id => id == notificationId);

                    string notificationIdToSave = notificationIdList.Count != 0 ? string.Join(',', notificationIdList) : string.Empty;
                    _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.NotificationTypeIdForNetworkAvailable, notificationIdToSave);

                    if (string.IsNullOrWhiteSpace(notificationIdToSave))
                    {
                        Logger.Info($"No notification id is left for trigger hence unregistering network push job");
                        _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.AddOnDownloadRetryCount, 0.ToString());
                        _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.NotificationTypeIdForNetworkAvailable);
                        _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.DownloadCabOnNetworkAvailable);
                        PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.PushNetworkAvailableNotificationsJob.ToString(), PushNetworkConnectedNotificationsJob);
                        _notificationHelper.DependentPluginObject.Scheduler.UnRegisterAsync(EScheulerJobEventName.PushNetworkAvailableNotificationsJob.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Same removal for the missing-id list. When it becomes empty, the missing-id count is set
        /// to "0" and the list, flag, handler and six-hour job are cleared.
        /// </summary>
        private void ResetNotificationMissingCabExtractJob(string notificationId)
        {
            string notificationTypeIds = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.MissingNotifications);

            if (!string.IsNullOrWhiteSpace(notificationTypeIds))
            {
                List<string> notificationIdList = notificationTypeIds.Split(',').ToList();

                if (notificationIdList.Contains(notificationId, StringComparer.InvariantCultureIgnoreCase))
                {
                    Logger.Info($"Resetting notificationId : {notificationId} for CabExtract missing job");

                    notificationIdList.RemoveAll(id => id == notificationId);

                    string notificationIdToSave = notificationIdList.Count != 0 ? string.Join(',', notificationIdList) : string.Empty;
                    _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.MissingNotifications, notificationIdToSave);

                    if (string.IsNullOrWhiteSpace(notificationIdToSave))
                    {
                        Logger.Info($"No notification id is left for trigger hence unregistering network push job");
                        _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.AddOnMissingRetryCount, 0.ToString());
                        _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.MissingNotifications);
                        _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.PushMissingNotificationsFlag);
                        PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.SixHourMissingAddOnNotificationJob.ToString(), PushMissingNotificationsJob);
                        _notificationHelper.DependentPluginObject.Scheduler.UnRegisterAsync(EScheulerJobEventName.SixHourMissingAddOnNotificationJob.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Same removal for the fresh-execution list. When it becomes empty, the list and its flag
        /// are deleted and the one-time job and its handler are removed.
        /// </summary>
        private void ResetNotificationOneHourFreshAddOnJob(string notificationId)
        {
            string notificationTypeIds = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.AddOnNotIdToPushOnFreshInstallJob);

            if (!string.IsNullOrWhiteSpace(notificationTypeIds))
            {
                List<string> notificationIdList = notificationTypeIds.Split(',').ToList();

                if (notificationIdList.Contains(notificationId, StringComparer.InvariantCultureIgnoreCase))
                {
                    Logger.Info($"Resetting notificationId : {notificationId} which doesn't require one hour job push");

                    notificationIdList.RemoveAll(id => id == notificationId);

                    string notificationIdToSave = notificationIdList.Count != 0 ? string.Join(',', notificationIdList) : string.Empty;
                    _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.AddOnNotIdToPushOnFreshInstallJob, notificationIdToSave);

                    if (string.IsNullOrWhiteSpace(notificationIdToSave))
                    {
                        Logger.Info($"No notification id is left for trigger hence unregistering network push job");
                        _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.AddOnNotIdToPushOnFreshInstallJob);
                        _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.PushProcessAddonAsyncScheduledJob);
                        PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.PushProcessAddonAsyncScheduledJob.ToString(), PushProcessAddonAsyncScheduledJob);
                        _notificationHelper.DependentPluginObject.Scheduler.UnRegisterAsync(EScheulerJobEventName.PushProcessAddonAsyncScheduledJob.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Removes the id from all three pending lists, so a request that is now being processed is
        /// not also retried by an older job.
        /// </summary>
        private void ResetProcessNotificationAsyncJob(string notificationId)
        {
            ResetNotificationNetworkPushJob(notificationId);
            ResetNotificationMissingCabExtractJob(notificationId);
            ResetNotificationOneHourFreshAddOnJob(notificationId);
        }

        /// <summary>
        /// Resets the add-on (toast and rows removed, custom folder deleted) and adds its id to the
        /// fresh-execution list without duplicates, then sets the stored flag, registers a one-time
        /// job 60 minutes out and binds its handler.
        /// </summary>
        private void RegisterAddonsForFreshExecution(string notificationId)
        {
            CleanUpAddOnData(notificationId, ENotificationStatus.Active);
            string notificationTypeIds = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.AddOnNotIdToPushOnFreshInstallJob);

            List<string> notificationIds = string.IsNullOrWhiteSpace(notificationTypeIds) ?
                new List<string>() : notificationTypeIds.Split(',').ToList();

            notificationIds.Add(notificationId);
            notificationIds = notificationIds.Distinct().ToList();
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.AddOnNotIdToPushOnFreshInstallJob, string.Join(',', notificationIds));

            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.PushProcessAddonAsyncScheduledJob, "true");
            SchedulerConfiguration schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.TimebasedOneTime,
                TimeIntervalInMinutes = 60
            };
            _notificationHelper.DependentPluginObject.Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, EScheulerJobEventName.PushProcessAddonAsyncScheduledJob.ToString());
            UnregisterAndRegisterEventForProcessAddonAsyncScheduledJob();
        }

        private void UnregisterAndRegisterEventForProcessAddonAsyncScheduledJob()
        {
            PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.PushProcessAddonAsyncScheduledJob.ToString(), PushProcessAddonAsyncScheduledJob);
            PluginConstant.Agent.RegisterForEvent(EScheulerJobEventName.PushProcessAddonAsyncScheduledJob.ToString(), PushProcessAddonAsyncScheduledJob);
        }

        /// <summary>
        /// One-shot handler: it unbinds itself, unregisters the job and clears both settings before
        /// processing, so ids that fail again are queued again by the failing path and not kept
        /// here. Processing is started without waiting for it.
        /// </summary>
        private void PushProcessAddonAsyncScheduledJob(object sender, EventManagerArgs e)
        {
            Logger.Info($"Processing scheduled addon job");
            PluginConstant.Agent.UnregisterForEvent(EScheulerJobEventName.PushProcessAddonAsyncScheduledJob.ToString(), PushProcessAddonAsyncScheduledJob);
            _notificationHelper.DependentPluginObject.Scheduler.UnRegisterAsync(EScheulerJobEventName.PushProcessAddonAsyncScheduledJob.ToString());
            _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.PushProcessAddonAsyncScheduledJob);

            string notificationTypeIds = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.AddOnNotIdToPushOnFreshInstallJob);

            _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.AddOnNotIdToPushOnFreshInstallJob);
            if (!string.IsNullOrWhiteSpace(notificationTypeIds))
            {
                Logger.Info($"ProcessAddOnAsync triggered as part of scheduled notification retry for fresh execution {notificationTypeIds}");
                ProcessAddOnAsync(notificationTypeIds.Split(',').ToList());
            }
        }

        /// <summary>
        /// The script must exist at the resolved path and every stored checksum must match; either
        /// failure logs and returns false.
        /// </summary>
        private bool IsScriptFileAvailableAndAuthenticated(string notificationId)
        {
            string scriptPath = Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptUtilityProvider.GetAddOnScriptFilePath(notificationId, addOnFolder);
            if (!File.Exists(scriptPath))
            {
                Logger.Error($"There is no csx file at path: {scriptPath}");
                return false;
            }

            if (!IsFilesSecured(notificationId))
            {
                Logger.Error($"Files are modified outside the context of the App for notificationId {notificationId}.");
                return false;
            }

            return true;
        }

        private bool CheckExecuteAddOnFlagValidForFreshInstall()
        {
            if (string.IsNullOrWhiteSpace(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.ExecuteAddOnOnFreshInstallation)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshes add-on files without running any script: download, bulk extraction, then
        /// checksums for the custom folders. On failure it sets ExecuteAddOnOnFreshInstallation, so
        /// later service-start calls come back here, and arms the network retry; on success it
        /// clears the flag.
        /// </summary>
        private bool MigrationOfAddonsFiles()
        {
            Logger.Info("Migration of addons started");
            if (!DownloadCABFile() || !ExtractData())
            {
                Logger.Error($"Unable to download file {AddOnCabFileName} or extraction failed");
                _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.ExecuteAddOnOnFreshInstallation, "true");
                CheckDownloadRetryCountAndRegisterForNetworkAvailable();
                return false;
            }

            _notificationHelper.DataAccessService.DeleteAppSettingValue(EAppSetting.ExecuteAddOnOnFreshInstallation);
            List<CabFileDetails> listcabFileDetails = InsideCabDirectoryDetails();
            return SaveFileCheckSum(listcabFileDetails);
        }

        /// <summary>
        /// Processes necessary notifications on Service Start.
        /// </summary>
        /// <returns>True on success processing, False on failure.</returns>
        private async Task<bool> ExecuteAddonsOnFreshInstallAsync()
        {
            // Downloads the CAB, reads this project type's fresh-install id list from the JSON
            // file taken out of it, then extracts, checksums and runs each id that has no row yet,
            // marked as first-hour. An empty list counts as success, and a failed extraction or
            // checksum for one id is skipped without changing the result.
            Logger.Info("Execution of Addons on Service Start for fresh install job");
            bool isSuccess = false;

            if (!DownloadCABFile())
            {
                Logger.Error($"Unable to download file {AddOnCabFileName} as part of fresh install execution");
                CheckDownloadRetryCountAndRegisterForNetworkAvailable();
                return isSuccess;
            }

            // false means the JSON file is extracted from the CAB just downloaded instead of
            // downloading again.
            var (firstOneHourAddOnExecutionList, _) = GetApplicableAddOnFromConfigFile(false);

            if (firstOneHourAddOnExecutionList.Count == 0)
            {
                Logger.Info($"No CustomAddon Notification Id present for processing for fresh install.");
                return true;
            }

            foreach (var notificationId in firstOneHourAddOnExecutionList)
            {
                if (_notificationHelper.DataAccessService.GetAddOnNotification(notificationId) == null)
                {
                    var (status, cabFileDetails) = ExtractAddonCab(notificationId);
                    if (status)
                    {
                        if (SaveFileCheckSum(new List<CabFileDetails>() { cabFileDetails }))
                        {
                            await HandleAddOnAsync(notificationId, true);
                        }
                    }
                }
            }

            isSuccess = true;

            Logger.Info($"Ending execution of Addons on fresh install");
            return isSuccess;
        }

        private void RemoveToastAndCleanUpDb(string notificationTypeId)
        {
            _notificationHelper.UtilityProvider.RemoveToastNotificationFromWac(notificationTypeId);
            _notificationHelper.DataAccessService.DeleteNotificationDetails(notificationTypeId);
        }

        /// <summary>
        /// Loads FirstOneHourInstallAddOnDetails.json from addOnFolder. With cabDownloadRequired it
        /// downloads the CAB and extracts the file; otherwise it extracts from the CAB already on
        /// disk and ignores the result. If the file is still missing, one more download is tried.
        /// Failures return an empty InstallAddOnInfo, whose null lists
        /// GetApplicableAddOnFromConfigFile turns into empty lists.
        /// </summary>
        private InstallAddOnInfo GetInstallAddOnInfo(bool cabDownloadRequired = true)
        {
            try
            {
                string addOnPath = Path.Combine(addOnFolder, "FirstOneHourInstallAddOnDetails.json");
                if (cabDownloadRequired)
                {
                    if (!DownloadInstallAddOnFile($"{nameof(cabDownloadRequired)} is true hence downloading cab for extracting json file"))
                    {
                        Logger.Error($"installAddonInfo file is unable to download");
                        return new InstallAddOnInfo();
                    }
                }
                else
                {
                    ExtractInstallAddOnFile();
                }

                if (!File.Exists(addOnPath) && !DownloadInstallAddOnFile($"{addOnPath} not found hence downloading cab again"))
                {
                    Logger.Error($"installAddonInfo file does not exists and download failed");
                    return new InstallAddOnInfo();
                }

                string installAddOnJsonFile = File.ReadAllText(addOnPath);
                JsonSerializerOptions serializerOptions = JsonSerializerOptionsUtility.JsonSerializeConverterOptions();
                return JsonSerializer.Deserialize<InstallAddOnInfo>(installAddOnJsonFile, serializerOptions);
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred at GetInstallAddOnInfo with message : {ex.Message}");
                return new InstallAddOnInfo();
            }
        }

        private bool DownloadInstallAddOnFile(string downloadInfoMessage)
        {
            Logger.Info($"{downloadInfoMessage}");
            return DownloadCABFile() && ExtractInstallAddOnFile();
        }

        private bool ExtractInstallAddOnFile()
        {
            return new CabExtractor(Path.Combine(addOnFolder, AddOnCabFileName)).ExtractSpecificFileFromCab("FirstOneHourInstallAddOnDetails.json", addOnFolder);
        }

        /// <summary>
        /// Takes the upgrade id list, drops ids that already have an add-on row, and processes the
        /// rest through ProcessAddOnAsync. The CAB is downloaded once through GetInstallAddOnInfo
        /// and again inside ProcessAddOnAsync.
        /// </summary>
        private async Task ProcessUpgradedAddonsAsync()
        {
            try
            {
                var (firstOneHourAddOnExecutionList, upgradingFromAddOnExecutionList) = GetApplicableAddOnFromConfigFile();

                if (upgradingFromAddOnExecutionList.Count == 0)
                {
                    Logger.Info($"No notification id found for first hour job for upgrade addon push");
                    return;
                }

                List<string> filteredNotificationId = new List<string>();
                foreach (string notificationId in upgradingFromAddOnExecutionList)
                {
                    var dataFromDb = _notificationHelper.DataAccessService.GetAddOnNotification(notificationId);
                    if (dataFromDb != null)
                    {
                        filteredNotificationId.Add(notificationId);
                    }
                }

                upgradingFromAddOnExecutionList = upgradingFromAddOnExecutionList.Except(filteredNotificationId).ToList();

                if (upgradingFromAddOnExecutionList.Count > 0)
                {
                    Logger.Info($"Processing first hour job for upgrade addon push for notification ids : {string.Join(',', upgradingFromAddOnExecutionList)}");
                    await ProcessAddOnAsync(upgradingFromAddOnExecutionList);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred at ProcessUpgradedAddonsAsync with message : {ex.Message}");
            }
        }

        /// <summary>
        /// Returns false both when the file is absent and when deletion fails.
        /// </summary>
        private bool DeleteFirstOneHourInstallAddOnDetailsFile()
        {
            string addOnPath = Path.Combine(addOnFolder, "FirstOneHourInstallAddOnDetails.json");
            Logger.Info("Deleting file " + addOnPath);
            if (!File.Exists(addOnPath))
            {
                return false;
            }

            return _notificationHelper.UtilityProvider.DeleteFiles(addOnPath);
        }

        /// <summary>
        /// Returns the fresh-install and upgrade id lists for the current project type:
        /// Commercialized when the utility provider matches that project and sub-client, Consumer
        /// otherwise. Each list has duplicates removed, and a missing section becomes an empty
        /// list.
        /// </summary>
        public (List<string>, List<string>) GetApplicableAddOnFromConfigFile(bool cabDownloadRequired = true)
        {
            List<string> firstOneHourAddOnExecutionList = new List<string>();
            List<string> upgradingFromAddOnExecutionList = new List<string>();

            EProjectType projectType = _notificationHelper.UtilityProvider.IsProjectAndSubClientMatch(EProjectType.Commercialized) ? EProjectType.Commercialized : EProjectType.Consumer;

            InstallAddOnInfo installAddOnInfo = GetInstallAddOnInfo(cabDownloadRequired);

            if (installAddOnInfo == null)
            {
                return (new List<string>(), new List<string>());
            }

            if (projectType == EProjectType.Consumer)
            {
                firstOneHourAddOnExecutionList = installAddOnInfo?.FreshInstallNotificationIdForOneHourJob?.ConsumerNotificationIds?.Distinct().ToList();
                upgradingFromAddOnExecutionList = installAddOnInfo?.UpgradeNotificationIdForOneHourJob?.ConsumerNotificationIds?.Distinct().ToList();
            }
            else
            {
                firstOneHourAddOnExecutionList = installAddOnInfo?.FreshInstallNotificationIdForOneHourJob?.CommercialNotificationIds?.Distinct().ToList();
                upgradingFromAddOnExecutionList = installAddOnInfo?.UpgradeNotificationIdForOneHourJob?.CommercialNotificationIds?.Distinct().ToList();
            }

            return (firstOneHourAddOnExecutionList ?? new List<string>(), upgradingFromAddOnExecutionList ?? new List<string>());
        }

        /// <summary>
        /// Extracts one id's files from the CAB into addOnFolder and returns their full paths,
        /// treating each extracted name as relative to addOnFolder. The extractor's own status is
        /// not used; success means at least one file came out.
        /// </summary>
        private (bool, CabFileDetails) ExtractAddonCab(string notificationTypeId)
        {
            try
            {
                var status = new CabExtractor(Path.Combine(addOnFolder, AddOnCabFileName)).ExtractCabFiles(notificationTypeId, addOnFolder, out List<string> extractedFiles);
                if (extractedFiles == null || extractedFiles.Count == 0)
                {
                    Logger.Info($"No file found in CAB for notificationId {notificationTypeId}");
                    return (false, null);
                }

                List<string> filePaths = new List<string>();
                foreach (string file in extractedFiles)
                {
                    string filePath = Path.Combine(addOnFolder, file);
                    filePaths.Add(filePath);
                }
                return (true, new CabFileDetails
                {
                    NotificationId = notificationTypeId,
                    Files = filePaths
                });
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception occurred in Extracting CAB for notificationId {notificationTypeId} with message : {ex.Message}");
                return (false, null);
            }
        }

        /// <summary>
        /// C# scripts reuse a loaded ScriptState when Globals carries one; any other file type logs
        /// and returns null, which HandleScriptExecutionAsync records as a failure.
        /// </summary>
        private async Task<object> ExecuteCodeScriptAsync(string scriptPath, Globals globals)
        {
            object scriptResponse = null;
            switch (globals.AddonFileType)
            {
                case AddonFileType.PowershellScript:
                    scriptResponse = _notificationHelper.DynamicCodeExecutor.ExecutePowerShellScript(scriptPath, globals);
                    break;

                case AddonFileType.CSharpScript:
                    if (globals.Action.ScriptState != null)
                    {
                        TriggerScriptMethodWithoutLoading(globals);
                        scriptResponse = globals.Action;
                    }
                    else
                    {
                        scriptResponse = await _notificationHelper.DynamicCodeExecutor.ExecuteCodeAsync(scriptPath, globals);
                    }
                    break;

                default:
                    scriptResponse = null;
                    Logger.Error($"AddonFileType is not valid for path : {scriptPath}");
                    break;
            }
            return scriptResponse;
        }

        /// <summary>
        /// Pushes again the valid notifications whose snooze hours have passed since they were last
        /// modified. Convert.ToInt32 rounds the hours to the nearest whole number, so with a 4-hour
        /// snooze 3.6 hours already counts as 4.
        /// </summary>
        private void ProcessSnoozeNotifications()
        {
            Logger.Debug("Processing snoozed notifications as part of notification thirty mins workflow");
            IEnumerable<NotificationBehavior> notificationBehaviorList = _notificationHelper.DataAccessService.GetAllValidNotifications();
            if (notificationBehaviorList != null)
            {
                foreach (NotificationBehavior notificationBehavior in notificationBehaviorList)
                {
                    if (notificationBehavior.SnoozingDuration > 0)
                    {
                        int snoozingDuration = Convert.ToInt32((DateTime.Now - notificationBehavior.ModifiedDate).TotalHours);
                        if (snoozingDuration >= notificationBehavior.SnoozingDuration)
                        {
                            Logger.Info($"Processing snoozed notification for: {notificationBehavior.Name}");
                            PushRequiredNotificationsOnceAgain(notificationBehavior);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remediation ids use the remediation manager's primary-button handler; other add-ons run
        /// their HandlePrimaryButtonClickWithoutUI script method.
        /// </summary>
        private async Task<object> ProcessAddOnPrimaryBtnWithoutUIRequestAsync(string notificationId)
        {
            if (Torritix.DordeTor.Client.Utilities.AddOnUtility.ScriptConstant.IsNotificationBelongToRemediation(notificationId))
            {
                return await _notificationHelper.DependentPluginObject.RemediationManager.ProcessRemediationPrimaryBtnWithoutUIRequestAsync(notificationId);
            }
            else
            {
                return await GetAddOnPrimaryBtnWithoutUIClickResponseAsync(notificationId);
            }
        }

        /// <summary>
        /// Same as the secondary-button path, but the script starts at
        /// HandlePrimaryButtonClickWithoutUI.
        /// </summary>
        private async Task<object> GetAddOnPrimaryBtnWithoutUIClickResponseAsync(string notificationId)
        {
            try
            {
                Logger.Info("Processing Notification Script for primary button click with No UI Open request for NotificationId : " + notificationId);
                if (!IsScriptFileAvailableAndAuthenticated(notificationId))
                {
                    Logger.Error($"Files are modified outside the context of the App in method {nameof(GetAddOnPrimaryBtnWithoutUIClickResponseAsync)}. hence Not processing notification with type id: {notificationId}.");
                    RegisterAddonsForFreshExecution(notificationId);
                    return null;
                }

                Globals globals = await _notificationHelper.NotificationProcessor.GetGlobalsAsync(isbuttonclick, notificationId);
                globals.Action = new ActionResult()
                {
                    NextMethodToExecute = nameof(ResultType.HandlePrimaryButtonClickWithoutUI)
                };
                string scriptPath = Path.Combine(addOnFolder, notificationId, PluginConstant.CodeFileName);
                return await HandleScriptExecutionAsync(scriptPath, notificationId, globals);
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occurred at GetAddOnPrimaryBtnWithoutUIClickResponseAsync method with msg : " + ex.Message);
                return null;
            }
        }

        private void SetFreshInstallStatus()
        {
            _notificationHelper.DataAccessService.SaveAppSettingValue(EAppSetting.IsFreshInstallAddonDetection, "true");
        }

        /// <summary>
        /// Sets the notification status as completed in the db.
        /// </summary>
        /// <param name="queueId">queueId of the notification details.</param>
        public void SetNotificationStatusAsCompleted(string queueId)
        {
            // A non-numeric queue id is ignored without logging; the two extra true flags are
            // passed to the data layer as given.
            bool isvalid = long.TryParse(queueId, out long queueIdValue);
            if (isvalid)
                _notificationHelper.DataAccessService.UpdateNotificationQueueStatus(queueIdValue, ENotificationStatus.Completed, true, true);
        }

        /// <summary>
        /// Page opened only by the PCSetupSuccessWarranty primary button.
        /// </summary>
        private static readonly string RetailRegistrationUrl = "https://www.vendor.example/support/retail-registration/en-us/";

        /// <summary>
        /// The supported range is from 3.11 up to but not including 4.6 for Consumer, and from 3.3
        /// up to but not including 4.5 for other project types. For example, a Consumer upgrade
        /// from 4.2 qualifies, but one from 4.6 does not.
        /// </summary>
        private bool IsUpgradeVersionSupported(Version previousVersion)
        {
            var projectType = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().GetAsyncResult().ProjectType;
            Version minSupportedVersion = projectType == EProjectType.Consumer ? new Version(3, 11) : new Version(3, 3);
            Version firstUnsupportedVersion = projectType == EProjectType.Consumer ? new Version(4, 6) : new Version(4, 5);

            return previousVersion >= minSupportedVersion && previousVersion < firstUnsupportedVersion;
        }
        #endregion Private Functions
    }
}
