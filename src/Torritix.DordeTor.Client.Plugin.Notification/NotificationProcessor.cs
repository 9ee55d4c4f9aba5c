/*
 * Decides whether a notification may be shown and, if so, shows it as a toast by starting a helper
 * executable with the notification serialized as JSON. ProcessNotificationAsync is the entry
 * point. It queues the notification, saves takeover and card details, runs PreConditionsCheck and
 * then ProcessNotificationInternal, which updates the queue status, starts the helper and writes a
 * click-feed entry. Silent pushes go through SilentPush instead: it reuses a stored queue id and
 * skips the queue save and most preconditions. Each toast model that is shown is held in a
 * dictionary keyed by queue id until GetWacNotificationModel takes it out once.
 */
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.DomainModel.Utilities.Constants;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Plugin.Notification.Helper;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.Utilities;
using Torritix.DordeTor.Client.Utilities.Contracts;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Threading.Tasks;
using static Torritix.DordeTor.Client.Utilities.Constants;
namespace Torritix.DordeTor.Client.Plugin.Notification
{
    /// <summary>
    /// Every piece of data comes from the helper's DependentPluginObject (CentralDataStore,
    /// PolicyManager) and DataAccessService, and several methods block on async calls with
    /// GetAwaiter().GetResult(). The paths set in the constructor are shared by the toast launch,
    /// the idle check, the certificate check and the script runs.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class NotificationProcessor : INotificationProcessor
    {
        private readonly Logger.ILogger Logger = LogManager.GetLogger(typeof(NotificationProcessor));
        /// <summary>
        /// Full path of the helper executable in the install bin directory. The same executable
        /// shows the toast, answers the idle and state query, and has its certificate checked
        /// before any push.
        /// </summary>
        private readonly string _appWirePath;
        /// <summary>
        /// Root folder of the add-ons. Each add-on's code file sits in a subfolder named after its
        /// NotificationTypeId, and scripts receive this path as AddOnDownloadPath.
        /// </summary>
        private readonly string addOnFolder;
        private readonly INotificationHelper _notificationHelper;
        private readonly IExternalHelper _externalHelper;
        public string InBuiltCardCsxFileName { get; }
        public string InBuiltCSXPath { get; }
        /// <summary>
        /// Holds the model sent to the helper for each shown toast, keyed by the queue id as a
        /// string. A second push with the same queue id overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, WacNotificationModel> NotificationToastModelList { get; set; } = new Dictionary<string, WacNotificationModel>();
        public NotificationProcessor(IExternalHelper externalHelper, INotificationHelper notificationHelper)
        {
            _notificationHelper = notificationHelper;
            _externalHelper = externalHelper;
            // When CentralDataStore is null, none of the paths or file names are set and they stay
            // null. Later path combinations and certificate checks then work with null values.
            if (_notificationHelper.DependentPluginObject.CentralDataStore != null)
            {
                // Blocks on the async install-details call, so the constructor finishes only after
                // the data store has answered.
                _appWirePath = Path.Combine(_notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult().InstallBinDir, "DordeTorAppWire.exe");
                var installDetails = _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                string cardCsxFolder = FolderPath.GetFolderPath(EFeaurePath.SAWacScripts, installDetails?.ProgramDataDir);
                addOnFolder = FolderPath.GetFolderPath(EFeaurePath.SAWac, installDetails?.ProgramDataDir);
                (string csxFileName, string cardCsxFileName) = _notificationHelper.DependentPluginObject.PolicyManager.GetWacAndCardFileNameAsync().GetAsyncResult();
                InBuiltCardCsxFileName = cardCsxFileName;
                InBuiltCSXPath = Path.Combine(cardCsxFolder, InBuiltCardCsxFileName);
            }
        }
        /// <summary>
        /// Gathers device, warranty, install, language, asset and privilege data into one Globals
        /// object for the card and add-on scripts. Any exception is logged and yields null instead
        /// of a partial object.
        /// </summary>
        public async Task<Globals> GetGlobalsAsync(bool isButtonClick = false, string notificationId = null)
        {
            try
            {
                Logger.Info("Setting globals object");
                Globals scriptGlobals = new Globals();
                WarrantyDetails warranty = await _notificationHelper.DependentPluginObject.CentralDataStore.GetWarrantyAsync();
                DeviceDetails devicdetails = await _notificationHelper.DependentPluginObject.CentralDataStore.GetDeviceDetailsAsync();
                string SaLanguage = await _notificationHelper.DependentPluginObject.CentralDataStore.GetAppSettingsValueAsync(EAppSetting.SALanguage);
                InstallDetails installDetails = await _notificationHelper.DependentPluginObject.CentralDataStore.GetInstallDetailsAsync();
                List<WarrantyDetails> warrantyList = await _notificationHelper.DependentPluginObject.CentralDataStore.GetWarrantyListAsync();
                // The end-of-life day count is written onto the same DeviceDetails instance that
                // the store returned, and scripts read it as SystemEndOfLife.
                int systemEOL = CommonUtility.EndOfLifeRemainingDays(devicdetails);
                scriptGlobals.DeviceDetails = devicdetails;
                scriptGlobals.DeviceDetails.SystemEndOfLife = systemEOL;
                scriptGlobals.WarrantyData = warranty;
                scriptGlobals.InstallDetails = installDetails;
                scriptGlobals.AddOnDownloadPath = addOnFolder;
                scriptGlobals.Utilities = _notificationHelper.UtilityProvider;
                scriptGlobals.WarrantyList = warrantyList;
                // An empty or whitespace language setting falls back to "en-US", so scripts always
                // get a language tag.
                scriptGlobals.SALanguage = !string.IsNullOrWhiteSpace(SaLanguage) ? SaLanguage : "en-US";
                scriptGlobals.AssetDetails = await _notificationHelper.DependentPluginObject.CentralDataStore.GetAssetDetailsAsync();
                scriptGlobals.dependentPluginObject = _notificationHelper.DependentPluginObject;
                scriptGlobals.isWACButtonClick = isButtonClick;
                // Reports whether the current user has admin privileges, so scripts can branch on
                // it.
                scriptGlobals.IsAdmin = _externalHelper.ServiceWindowLauncher.CheckAdminPrivilegesForCurrentUser();
                // Without a notification id the file type defaults to Cab. Otherwise it is read
                // from the add-on's folder under addOnFolder.
                scriptGlobals.AddonFileType = string.IsNullOrWhiteSpace(notificationId) ? AddOnUtility.AddonFileType.Cab : AddOnUtility.ScriptUtilityProvider.GetAddonFileType(notificationId, addOnFolder);
                scriptGlobals.SubClientType = _notificationHelper.DependentPluginObject.CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
                return scriptGlobals;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occurred during setting globals " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Process Notification Based On Windows Version
        /// </summary>
        public async Task<NotificationBehavior> ProcessNotificationAsync(NotificationBehavior notificationBehavior, bool isClickFeedRequired = true, bool isSilentPush = false)
        {
            // Returns null for a null input, for an unmatched push condition and on any exception.
            // It returns the behavior with IsShownToUser false when preconditions fail. A behavior
            // that is not WAC but passes the checks comes back unchanged and is never launched.
            try
            {
                if (notificationBehavior == null)
                {
                    return null;
                }
                if (!notificationBehavior.WacPushConditionMatched)
                {
                    // When the push condition did not match, the add-on definition is still
                    // updated before the method gives up. The notification itself is neither
                    // queued nor shown.
                    _notificationHelper.DataAccessService.UpdateAddOnDefinition(notificationBehavior, notificationBehavior.NotificationTypeId);
                    return null;
                }
                // The session id is assigned before the silent and normal paths split, so the
                // click-feed entry written on either path carries it.
                notificationBehavior.SessionId = CreateGuid.GenerateSessionId(CreateGuid.SessionIdKey.Notification);
                if (isSilentPush)
                {
                    // Silent pushes skip the queue save, takeover, card and precondition steps.
                    // Among the checks they keep only the feature test inside SilentPush.
                    notificationBehavior = SilentPush(notificationBehavior, isClickFeedRequired, isSilentPush);
                    return notificationBehavior;
                }
                // A null queue id from the save becomes 0, and 0 turns off the takeover and card
                // steps below, which need a saved queue row.
                notificationBehavior.QueueId = _notificationHelper.DataAccessService.SaveNotificationQueue(notificationBehavior) ?? 0;
                if (notificationBehavior.IsTakeOver && notificationBehavior.QueueId > 0)
                {
                    Logger.Debug("Saving Takeover notification details while pushing WAC notification");
                    TakeOverNotificationDetails notificationDetails = new TakeOverNotificationDetails()
                    {
                        NotificationId = notificationBehavior.NotificationTypeId,
                        Category = notificationBehavior.Category,
                        NotificationType = notificationBehavior.NotificationType,
                        ActionTaken = EActionTaken.None,
                        Priority = notificationBehavior.Priority
                    };
                    // The takeover record starts with ActionTaken None and is linked by
                    // AdditionalId.
                    _notificationHelper.DataAccessService.SaveTakeOverNotificationDetails(notificationDetails, notificationBehavior.AdditionalId);
                }
                Logger.Debug($"Is Notification has Card : {notificationBehavior.IsCard}");
                if (notificationBehavior.IsCard && notificationBehavior.QueueId > 0)
                {
                    await UpdateCardDetailsAsync(notificationBehavior);
                }
                // The card details are saved before the preconditions run, so a notification that
                // fails the checks still has its queue row and card row.
                if (!PreConditionsCheck(notificationBehavior))
                {
                    notificationBehavior.IsShownToUser = false;
                    return notificationBehavior;
                }
                if (notificationBehavior.IsWac)
                {
                    notificationBehavior = ProcessNotificationInternal(notificationBehavior, isClickFeedRequired);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error occurred while Processing Notification Based On Windows Version: " + ex.Message);
                return null;
            }
            return notificationBehavior;
        }

        /// <summary>
        /// Saves card details for a queued notification, but only after the card script file passes
        /// PolicyManager validation. In-built notifications get the whole CardDetails from the
        /// in-built card script. Other types get a fresh CardDetails whose AdditionalData comes
        /// from the add-on's own code file.
        /// </summary>
        private async Task UpdateCardDetailsAsync(NotificationBehavior notificationBehavior)
        {
            (EScriptFile csxFileName, EScriptFile cardCsxFileName) = _notificationHelper.DependentPluginObject.PolicyManager.GetScriptFileValueForWacCardAsync().GetAsyncResult();
            // If validation fails, nothing is saved and the notification continues without card
            // details. The log names InBuiltCSXPath even though the validated file is chosen by
            // the enum value.
            if (!_notificationHelper.DependentPluginObject.PolicyManager.ValidateFileAsync(cardCsxFileName).GetAsyncResult())
            {
                Logger.Error(InBuiltCSXPath + " checksum failed");
                return;
            }
            CardDetails cardDetails = new CardDetails();
            // The Globals object is built without the button-click flag and without a notification
            // id, so AddonFileType is Cab here.
            Globals scriptGlobals = await GetGlobalsAsync(false);
            if (notificationBehavior.NotificationType == NotificationType.InBuilt)
            {
                Logger.Debug("Saving Card Details while pushing WAC notification");
                cardDetails = await _notificationHelper.DynamicCodeExecutor.CardDetailsScriptAsync(InBuiltCSXPath, scriptGlobals, notificationBehavior.Name, notificationBehavior.AdditionalId);
                // A null script result ends the method with nothing saved.
                if (cardDetails == null)
                {
                    Logger.Warning($"CardDetails is null for notification {notificationBehavior.Name}");
                    return;
                }
            }
            if (notificationBehavior.NotificationType != NotificationType.InBuilt)
            {
                // Setting NextMethodToExecute to "CardDetails" tells the executed add-on code
                // which method to run. If the result is not a CardDetails, the as-cast gives null
                // and AdditionalData stays null.
                scriptGlobals.Action = new ActionResult { NextMethodToExecute = "CardDetails" };
                var filePath = Path.Combine(addOnFolder, notificationBehavior.NotificationTypeId, PluginConstant.CodeFileName);
                var res = await _notificationHelper.DynamicCodeExecutor.ExecuteCodeAsync(filePath, scriptGlobals) as CardDetails;
                cardDetails.AdditionalData = res?.AdditionalData;
            }
            // The card row is tied to the queue row through QueueId, which is always positive here
            // because the caller checks it.
            cardDetails.QueueId = notificationBehavior.QueueId;
            _notificationHelper.DataAccessService.SaveCardDetails(cardDetails);
        }
        /// <summary>
        ///Notifications such as IosRel and RecScan will not push from persistent scheduler and therefore need another way of triggering SilentPush
        ///When a system event occurs such as BootReboot, cross-checking whether the result which we are going to push exists already in db,
        ///if it exists update the queue shown to user and calling process notification.
        /// </summary>
        private NotificationBehavior SilentPush(NotificationBehavior notificationBehavior, bool isClickFeedRequired, bool isSilentPush = false)
        {
            // The lookup by Name runs before the feature check. Its QueueId is reused, so the
            // status update and the toast refer to the row already stored. When no row exists, the
            // queue id becomes 0.
            var result = _notificationHelper.DataAccessService.GetNotificationDetailsByName(notificationBehavior.Name);
            // A failed feature check returns the behavior unchanged and nothing is shown. The
            // NotificationState set by the check explains why.
            if (!IsNotificationFeatureAvailable(notificationBehavior))
            {
                return notificationBehavior;
            }
            notificationBehavior.QueueId = result != null ? result.QueueId : 0;
            return ProcessNotificationInternal(notificationBehavior, isClickFeedRequired, isSilentPush);
        }
        /// <summary>
        /// Returns null only when the toast model cannot be built. Otherwise it returns the
        /// behavior, with IsShownToUser true if the helper launch reported success.
        /// </summary>
        private NotificationBehavior ProcessNotificationInternal(NotificationBehavior notificationBehavior, bool isClickFeedRequired = true, bool isSilentPush = false)
        {
            Logger.Info("Launch UWP toast Notification");
            // ModifiedDate is refreshed only when the queue status update succeeds. That date is
            // then sent to the helper as a Unix timestamp.
            if (UpdateDBNotificationShown(notificationBehavior))
            {
                notificationBehavior.ModifiedDate = System.DateTime.Now;
            }
            if (isSilentPush)
            {
                // For silent pushes the flag is set before the model is built, so the serialized
                // model already says "True".
                notificationBehavior.IsShownToUser = true;
            }
            WacNotificationModel notificationModel = GetWacNotificationDetails(notificationBehavior);
            if (notificationModel == null)
            {
                return null;
            }
            notificationModel.SystemPlatform = GetSystemPlatform();
            // The model is stored before the launch, so it stays retrievable through
            // GetWacNotificationModel even when the launch fails.
            NotificationToastModelList[notificationModel.NotificationQueueID] = notificationModel;
            string notificationdetails = JsonSerializer.Serialize(notificationModel);
            // Each double quote in the JSON is escaped with a backslash, so the whole payload
            // reaches the helper as one argument and command-line quote parsing does not strip or
            // split it.
            notificationdetails = notificationdetails.Replace("\"", "\\\"");
            Logger.Debug($"Notification details: {notificationdetails}");
            LaunchProcessArguments arguments = new LaunchProcessArguments()
            {
                ExePath = _appWirePath,
                Arguments = " " + notificationdetails,
                IsElevationRequired = false,
            };
            // A null launcher or a failed launch leaves IsShownToUser as it was, with no click
            // feed and no timeout registration.
            if (_externalHelper.ServiceWindowLauncher != null && _externalHelper.ServiceWindowLauncher.LaunchProcessAndReadStdOutput(arguments))
            {
                notificationBehavior.IsShownToUser = true;
                if (isClickFeedRequired)
                {
                    List<ClickFeedLogs> clickFeedData = new List<ClickFeedLogs>();
                    // The section is the upper-cased Name, so a null Name would throw here. In
                    // practice that case already failed while the model was being built.
                    clickFeedData.Add(new ClickFeedLogs { page = "TOASTNOTIFICATION", pageSection = notificationBehavior.Name.ToUpper(), details1 = "SHOWN", details2 = "NOTIFICATION", sessionid = notificationBehavior.SessionId });
                    WriteNotificationActionToLog(notificationBehavior, clickFeedData);
                }
                // Registration happens only after a successful launch, so a timeout is tracked
                // only for toasts that were actually started.
                RegisterForNotificationTimeOut(notificationBehavior);
            }
            return notificationBehavior;
        }
        private void RegisterForNotificationTimeOut(NotificationBehavior notificationBehavior)
        {
            Logger.Debug("registering the timeout.");
            //Register for customer interaction
            UnityResolver.Instance.ServiceProvider.GetService<INotificationUtility>().RegisterForNotificationTimeOut(notificationBehavior);
        }

        /// <summary>
        /// Returns one of two fixed platform labels. The default is kept when the store or the
        /// device details are missing, and the other label is chosen when the device's Platform
        /// string contains it.
        /// </summary>
        private string GetSystemPlatform()
        {
            string systemPlatform = "Torritix";
            DeviceDetails details = _notificationHelper.DependentPluginObject.CentralDataStore?.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if (details != null)
            {
                systemPlatform = details.Platform.Contains("Alienware") ? "Alienware" : "Torritix";
            }
            return systemPlatform;
        }

        /// <summary>
        /// Writing to click feed logs for Notification shown
        /// </summary>
        public void WriteNotificationActionToLog(NotificationBehavior notificationBehavior, List<ClickFeedLogs> clickFeedData)
        {
            // A null behavior writes nothing. When CentralDataStore is null, the device, install
            // and warranty details passed to the click-feed utility are null too.
            Logger.Info("BEGIN : Writing ActionLogs for Notification.");
            if (notificationBehavior != null)
            {

                DeviceDetails deviceDetails = _notificationHelper.DependentPluginObject.CentralDataStore?.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                InstallDetails installDetails = _notificationHelper.DependentPluginObject.CentralDataStore?.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                WarrantyDetails warranty = _notificationHelper.DependentPluginObject.CentralDataStore?.GetWarrantyAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                UnityResolver.Instance.ServiceProvider.GetService<IClickFeedUtility>().GenerateClickFeedData(clickFeedData, deviceDetails, warranty, installDetails);
            }
        }
        private bool UpdateDBNotificationShown(NotificationBehavior notificationBehavior)
        {
            // A positive PersistentDuration marks the row Triggered and not yet shown, while zero
            // or less marks it TakenAction and shown. For example, a duration of 30 gives
            // Triggered and isShown false.
            var triggerQueued = notificationBehavior.PersistentDuration > 0 ? ENotificationStatus.Triggered : ENotificationStatus.TakenAction;
            var isShown = notificationBehavior.PersistentDuration <= 0;
            return _notificationHelper.DataAccessService.UpdateNotificationQueueStatus(notificationBehavior.QueueId, triggerQueued, isShown,true);
        }
        /// <summary>
        /// The checks run in a fixed order and the first one that fails returns false: feature
        /// availability for in-built notifications, the helper certificate, the user preferences,
        /// the snooze window, then idle and presence state. Later checks never run after a failure,
        /// so their NotificationState values are not set.
        /// </summary>
        private bool PreConditionsCheck(NotificationBehavior notificationBehavior)
        {
            bool isCriteriaSatisfied = true;
            if (notificationBehavior.NotificationType == NotificationType.InBuilt && !IsNotificationFeatureAvailable(notificationBehavior))
            {
                return false;
            }
            // Add-on notifications only log here. The feature check above applies to in-built
            // notifications alone, and other types fall through to the shared checks.
            if (notificationBehavior.NotificationType == NotificationType.AddOn)
            {
                Logger.Info("Its a custom add on so skipping the feature check.");
            }
            // The helper certificate is checked on every push. A failure also blocks the idle
            // query that would start the same executable.
            if (!_externalHelper.CertificateUtility.ValidateFileCertificate(_appWirePath))
            {
                isCriteriaSatisfied = false;
                Logger.Error("App wire certificate is not valid");
                notificationBehavior.NotificationState = (int)UserNotificationState.ENotificationEnabled;
                return isCriteriaSatisfied;
            }
            if (!CheckForValidNotificationsToPush(notificationBehavior))
            {
                isCriteriaSatisfied = false;
                Logger.Error("Notification not enabled ");
                notificationBehavior.NotificationState = (int)UserNotificationState.ENotificationEnabled;
                return isCriteriaSatisfied;
            }
            if (!SnoozeNotification(notificationBehavior))
            {
                isCriteriaSatisfied = false;
                Logger.Error("Notifications Are Not Valid");
                return isCriteriaSatisfied;
            }

            if (!CheckIsSystemAcceptsNotificationsAndIsNotIdle(notificationBehavior))
            {
                Logger.Error($"Not Pushing Notication for QueueId: {notificationBehavior.QueueId} as state is {notificationBehavior.NotificationState}");
                isCriteriaSatisfied = false;
                // For groups other than Login, a rejection caused by idle or presence state
                // registers a handler to process notifications again once the system accepts them.
                // Login notifications are simply dropped.
                if (notificationBehavior.GroupName != NotificationGroup.Login)
                {
                    UnityResolver.Instance.ServiceProvider.GetService<INotificationUtility>().RegisterandProcessSystemAcceptsNotifications();
                }
                return isCriteriaSatisfied;
            }
            Logger.Info($"Processing notification type :{notificationBehavior.Name}");

            return isCriteriaSatisfied;
        }
        /// <summary>
        /// Method to check if system accepting the Notification and User is not Idle
        /// </summary>
        private bool CheckIsSystemAcceptsNotificationsAndIsNotIdle(NotificationBehavior notificationBehavior)
        {
            // The skip flag bypasses both the helper launch and the presence state parsing, and
            // NotificationState is left untouched.
            if (notificationBehavior.CanSkipUserIdleAndStateCheck)
            {
                Logger.Info("User idle and state check is not required for the " + notificationBehavior.Name);
                return true;
            }
            string idletimespan = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.NotificationIdleTime);
            LaunchProcessArguments arguements = new LaunchProcessArguments()
            {
                ExePath = _appWirePath,
                Arguments = " IsIdleAndStateCheck " + idletimespan
            };
            // The helper writes its answer into arguements.Output. If the launcher is null, Output
            // stays unset and the empty-output branch below rejects the push.
            _externalHelper.ServiceWindowLauncher?.LaunchProcessAndReadStdOutput(arguements);

            string processOutput = arguements.Output;
            if (string.IsNullOrWhiteSpace(processOutput))
            {
                Logger.Error("Launch process returned output as empty");
                return false;
            }
            // The output is read as "state-flag": the part before the dash is a
            // UserNotificationState name, and the part after it says whether the user is idle.
            var result = processOutput?.Split('-');
            // The user counts as idle only when a second part exists and parses as true. For
            // example, "PassiveState-True" means idle, while "PassiveState-false",
            // "PassiveState-x" or a lone "PassiveState" all count as not idle.
            var isNotIdle = !(result.Length >= 2 && !string.IsNullOrEmpty(result[1]) && bool.TryParse(result[1].ToString().ToLower(), out var value) && value);
            Logger.Info($"isNotIdle value: {isNotIdle}");
            if (!isNotIdle)
            {
                notificationBehavior.NotificationState = (int)UserNotificationState.UserInIdle;
                return isNotIdle;
            }
            // check if user allows notifications based on the active, passive etc
            return IsUserNotificationStateValid(result[0], notificationBehavior);
        }
        private bool IsUserNotificationStateValid(string receivedUserState, NotificationBehavior notificationBehavior)
        {
            bool isSystemAcceptsNotifications = true;
            Logger.Info("User Notification State: " + receivedUserState + ".");
            // A state name that does not parse rejects the push and stores ENotificationEnabled as
            // the reason.
            var succeeded = Enum.TryParse(receivedUserState, out UserNotificationState userNotificationstate);
            if (!succeeded)
            {
                isSystemAcceptsNotifications = false;
                notificationBehavior.NotificationState = (int)UserNotificationState.ENotificationEnabled;
                return isSystemAcceptsNotifications;
            }
            notificationBehavior.NotificationState = (int)userNotificationstate;
            // Passive, RDP, presentation, busy and the taskbar-creation failure state block the
            // push. Any other parsed state allows it, and in every parsed case the state is
            // recorded on the behavior.
            if (userNotificationstate == UserNotificationState.PassiveState || userNotificationstate == UserNotificationState.RDPState || userNotificationstate == UserNotificationState.PresentationState || userNotificationstate == UserNotificationState.BusyState || userNotificationstate == UserNotificationState.HelperStateTaskbarCreationFailure)
            {
                isSystemAcceptsNotifications = false;
                Logger.Info($"Notification not shown as IsSystemAcceptsNotifications returned: {isSystemAcceptsNotifications}");
                return isSystemAcceptsNotifications;
            }
            return isSystemAcceptsNotifications;
        }
        /// <summary>
        /// Method To Check Notification To Push According To User Pref Applied
        /// </summary>
        private bool CheckForValidNotificationsToPush(NotificationBehavior notificationBehavior)
        {
            // Only the Software, SASuggestions, Escalation and FFUIISPreload groups need both the
            // global AllowNotifications setting and their own group setting. Every other group
            // passes.
            bool isValid = true;
            bool IsNotificationEnable = _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.AllowNotifications).GetBoolValueFromString();
            var group = notificationBehavior.GroupName;
            switch (group)
            {
                case NotificationGroup.Software:
                case NotificationGroup.SASuggestions:
                case NotificationGroup.Escalation:
                case NotificationGroup.FFUIISPreload:
                    isValid = IsNotificationEnable && CheckNotificationsAllowedOrNot(notificationBehavior.GroupName);
                    break;
                default:
                    Logger.Info($"Notifications Will Be Pushed By Default For This Category: {notificationBehavior.GroupName.ToString()}");
                    break;
            }
            return isValid;
        }
        /// <summary>
        /// Method To Check Notification To Allowed Or Not According To User Pref
        /// </summary>
        private bool CheckNotificationsAllowedOrNot(NotificationGroup group)
        {
            bool isAllowed = false;
            // The group is mapped to the app setting of the same enum member name. A group with no
            // matching EAppSetting member is treated as disabled, as is a setting that does not
            // read as true.
            var canParse = Enum.TryParse<EAppSetting>(group.ToString(), out var appSetting);
            if (canParse && _notificationHelper.DataAccessService.GetAppSettingValue(appSetting).GetBoolValueFromString())
            {
                isAllowed = true;
            }
            else
            {
                Logger.Info($"Notifications Are Disabled For This Category: {group.ToString()}");
            }
            return isAllowed;
        }
        private bool SnoozeNotification(NotificationBehavior notificationBehavior)
        {
            bool isValid = true;
            // ByPassDisable skips the snooze window entirely, and the window is checked only while
            // the Snooze setting reads as true. The start and end settings are whole hours, and
            // Convert.ToInt32 throws on text that is not a number.
            if (!notificationBehavior.ByPassDisable && _notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.Snooze).GetBoolValueFromString())
            {
                var sleepTimeHours = Convert.ToInt32(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.SnoozeStartTime));
                var snoozeUptoHours = Convert.ToInt32(_notificationHelper.DataAccessService.GetAppSettingValue(EAppSetting.SnoozeEndTime));
                DateTime sleepTime = DateTime.Now.ChangeTime(sleepTimeHours, 0, 0, 0);
                // When the start hour is not before the end hour, the window crosses midnight and
                // the end moves to the next day. With 22 and 7, the window runs from 22:00 today
                // to 07:00 tomorrow.
                DateTime wakeUpTime = sleepTimeHours >= snoozeUptoHours ? DateTime.Now.ChangeTime(snoozeUptoHours, 0, 0, 0).AddDays(1) : DateTime.Now.ChangeTime(snoozeUptoHours, 0, 0, 0);
                // Before today's end hour, the window that still applies began yesterday, so both
                // ends move back a day. With 22 and 7 at 03:00, the window becomes 22:00 yesterday
                // to 07:00 today, and 03:00 falls inside it.
                if (sleepTimeHours >= snoozeUptoHours && DateTime.Now < DateTime.Now.ChangeTime(snoozeUptoHours, 0, 0, 0))
                {
                    sleepTime = sleepTime.AddDays(-1);
                    wakeUpTime = wakeUpTime.AddDays(-1);
                }
                var isFeatureAvailable = _notificationHelper.DependentPluginObject.PolicyManager.GetFeatureStateAsync(EFeatureName.WACSnooze).GetAsyncResult();
                // Snoozing applies only while the WACSnooze feature is on. For example, with a
                // 9-to-17 window at 12:00 and the feature on, the push is deferred.
                if (isFeatureAvailable && sleepTime <= DateTime.Now && wakeUpTime >= DateTime.Now)
                {
                    isValid = false;
                    Logger.Info("Notifications Will Be Pushed Afterwards,As this is in Snooze Period ");
                }
                else
                {
                    Logger.Info("Notifications Will Be Pushed");
                }
            }
            return isValid;
        }
        /// <summary>
        /// Checks if inbuilt notifications are enabled in both App settings and feature availability.
        /// Only applies to inbuilt notifications; skips check for others.
        /// </summary>
        private bool IsNotificationFeatureAvailable(NotificationBehavior notificationBehavior)
        {
            // Name must parse as an EFeatureName, and an in-built notification whose name does not
            // is always rejected.
            if (notificationBehavior.NotificationType != NotificationType.InBuilt)
            {
                return true;
            }
            var isValidFeatureName = Enum.TryParse(notificationBehavior.Name, out EFeatureName featureName);
            // The switch blocks only when AllowNotifications parses as a bool and is false. Text
            // that does not parse leaves notifications allowed at this step.
            bool isNotficationsEnabled = bool.TryParse(_notificationHelper.DependentPluginObject.CentralDataStore.GetAppSettingsValueAsync(EAppSetting.AllowNotifications).ConfigureAwait(false).GetAwaiter().GetResult(), out bool val);
            // Features in the always-allowed list ignore the AllowNotifications switch. For
            // example, with the setting "False", "Article" passes this test but a listed-out
            // feature name is rejected with AllowNotificationFalse.
            if (!isValidFeatureName || (!IsNotificationsAllowedAlways(featureName) && isNotficationsEnabled && !val))
            {
                notificationBehavior.NotificationState = (int)UserNotificationState.AllowNotificationFalse;
                Logger.Info("Either feature conversion is not success or notifications are not enabled :" + notificationBehavior.Name);
                return false;
            }
            // Even always-allowed features must still have their PolicyManager feature state
            // turned on.
            if (!IsFeatureAvailable(featureName))
            {
                notificationBehavior.NotificationState = (int)UserNotificationState.NotSupportedFeature;
                Logger.Info("Feature not available for notification type :" + notificationBehavior.Name);
                return false;
            }
            return true;
        }
        /// <summary>
        /// A missing PolicyManager counts as the feature being off, not as an error that stops the
        /// caller.
        /// </summary>
        public bool IsFeatureAvailable(EFeatureName feature)
        {
            if (_notificationHelper.DependentPluginObject.PolicyManager == null)
            {
                Logger.Error("Policy manager is null");
                return false;
            }
            if (!_notificationHelper.DependentPluginObject.PolicyManager.GetFeatureStateAsync(feature).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                Logger.Debug($"Feature not available: {feature}");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Lists the features whose notifications ignore the user's global AllowNotifications
        /// setting. Every other feature returns false.
        /// </summary>
        private static bool IsNotificationsAllowedAlways(EFeatureName featureName)
        {
            bool isFeatureFound = false;
            switch (featureName)
            {
                case EFeatureName.SMARTASSIST:
                case EFeatureName.WarrantyCancelNotifications:
                case EFeatureName.WarrantyExpiredNotification:
                case EFeatureName.AutoUpdate:
                case EFeatureName.Notifications:
                case EFeatureName.Article:
                case EFeatureName.FFU_RunScan:
                case EFeatureName.FFU_RunRecommendedScan:
                case EFeatureName.FFU_IsScanOptimizationsEnabled:
                case EFeatureName.FFU_Alienware:
                case EFeatureName.FFU_DPSC:
                    isFeatureFound = true;
                    break;
                default:
                    isFeatureFound = false;
                    break;
            }
            return isFeatureFound;
        }
        /// <summary>
        /// Each stored model can be taken out only once. The entry is removed on read, so a second
        /// call with the same queue id, or a call with an unknown queue id, returns null.
        /// </summary>
        public WacNotificationModel GetWacNotificationModel(string queueId)
        {
            WacNotificationModel wacNotificationModel = NotificationToastModelList.GetValueOrDefault(queueId);
            NotificationToastModelList.Remove(queueId);
            return wacNotificationModel;
        }
        private WacNotificationModel GetWacNotificationDetails(NotificationBehavior notificationBehavior)
        {
            // Converts the behavior into the all-string model the helper receives. Any field that
            // is null and has ToString called on it throws, and the catch turns that into null,
            // which stops the push in ProcessNotificationInternal.
            WacNotificationModel notificationModel = new WacNotificationModel();
            try
            {               
                notificationModel.NotificationQueueID = notificationBehavior.QueueId.ToString();
                notificationModel.TitleId = notificationBehavior.Title.ToString();
                notificationModel.DescriptionId = notificationBehavior.Description.ToString();
                notificationModel.SnoozingDuration = notificationBehavior.SnoozingDuration.ToString();
                notificationModel.PersistanceDuration = notificationBehavior.PersistentDuration.ToString();
                notificationModel.IsShownToUser = notificationBehavior.IsShownToUser.ToString();
                notificationModel.Name = notificationBehavior.Name.ToString();
                // ModifiedDate is sent as Unix-timestamp text and not as a formatted date.
                long modifiedDateUnixTimestamp = notificationBehavior.ModifiedDate.ToUnixTimeStamp();
                notificationModel.ModifiedDate = modifiedDateUnixTimestamp.ToString();
                notificationModel.TypeId = notificationBehavior.NotificationTypeId.ToString();
                notificationModel.ToastDuration = notificationBehavior.ToastDuration.ToString();
                notificationModel.ReminderButtonId = notificationBehavior.ReminderButtonId.ToString();
                notificationModel.HeroicImageFileName = notificationBehavior.HeroicImageFileName.ToString();
                // ButtonId and SummaryOfGood are copied as they are, without ToString, so null
                // values pass through here without throwing.
                notificationModel.ButtonId = notificationBehavior.ButtonId;
                notificationModel.SubTextId = notificationBehavior.SubTextId.ToString();
                notificationModel.SummaryOfGood = notificationBehavior.SummaryOfGood;
                notificationModel.ShowUI = notificationBehavior.ShowUI.ToString();
                return notificationModel;
            }
            catch (Exception ex)
            {
                Logger.Error("NotificationCommand: Error occurred while getting WacNotificationDetails" + ex.Message);
                return null;
            }
        }
    }
}
