/*
 * Plugin facade that exposes notification operations to the host and hands almost all of the work
 * to an INotificationUtility. The constructor stores the agent in the shared PluginConstant.Agent.
 * OnStartPlugin resolves the utility from the service provider and then starts a background task
 * that reads the install and service flags, registers scheduled notification events, and processes
 * pending notifications. Every other member reads _notificationUtility, so it depends on
 * OnStartPlugin having run first. Most wrappers catch exceptions, log them, and return null, false
 * or an empty result, so callers see these fallbacks rather than exceptions.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.Interfaces;
using Torritix.Client.Framework.Interfaces;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Plugin.Notification.Helper;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Threading.Tasks;


namespace Torritix.DordeTor.Client.Plugin.Notification
{
    /// <summary>
    /// Implements the default notification manager.
    /// </summary>
    [SupportedOSPlatform("windows")]
    [Plugin("{403AE8A6-016E-47CE-BEF7-CDD2FE571A5D}", PluginName, Version = PluginVersion)]
    [Descriptor(Description = PluginDesc)]
    [Publisher(Name = PublisherCompany, Website = PublisherWebsite, Support = PublisherSupport)]
    [PublishedUnelevatedInterface(typeof(INotificationManager))]
    [PluginRequires(Id = "{7c9e6679-7425-40de-944b-e07fc1f90ae7}", Version = "1.0")]
    [PluginRequires(Id = "{90fc112c-d4d6-48f7-8388-17bd13e16a38}", Version = "1.0")]
    [PluginRequires(Id = "{fbe3f4b8-4ca0-45ee-bfc4-042defafa9cc}", Version = "1.0")]
    public sealed class NotificationManager : INotificationManager, IDordeTorPluginType
    {
        /// <summary>
        /// One logger shared by the startup task and every wrapper; errors are logged by message
        /// only, without the stack trace.
        /// </summary>
        private readonly ILogger Logger = LogManager.GetLogger(typeof(NotificationManager));
        /// <summary>
        /// Set only in OnStartPlugin and null until then; every forwarding method dereferences it
        /// without a check, so a call that arrives before startup throws NullReferenceException.
        /// </summary>
        private INotificationUtility _notificationUtility;
        /// <summary>
        /// These constants feed both the class attributes and GetAgentPluginInfo, so changing one
        /// changes both; PluginId must stay the same string as the GUID in the Plugin attribute.
        /// </summary>
        private const string PluginName = "NotificationManager", PluginVersion = "1.0", PluginId = "{403AE8A6-016E-47CE-BEF7-CDD2FE571A5D}",
            PluginDesc = "Notification Manager Plugin", PublisherCompany = "Torritix Inc.", PublisherWebsite = "https://publisher.example",
            PublisherSupport = "DordeTor Client";

        public AgentPluginInfo GetAgentPluginInfo()
        {
            // The Guid constructor parses the braced PluginId and would throw FormatException if
            // that text were malformed; PluginApiVersion reuses PluginVersion, so both report
            // "1.0".
            return new AgentPluginInfo()
            {
                PluginName = PluginName,
                PluginGuid = new Guid(PluginId),
                PluginVersion = PluginVersion,
                PluginDescription = PluginDesc,
                PluginApiVersion = PluginVersion
            };
        }

        /// <summary>
        /// OnStartPlugin method will be invoked when NotificationManager plugin is started.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void OnStartPlugin()
        {
            // This is logged before the utility is resolved, so it appears even if resolution or
            // the startup work later fails.
            Logger.Info("Notification Manager Plugin Started.");
            // GetService returns null when INotificationUtility is not registered; the failure
            // then appears later, inside the background task below, as a NullReferenceException.
            _notificationUtility = UnityResolver.Instance.ServiceProvider.GetService<INotificationUtility>();
            // Task.Run lets plugin start return at once; the steps below run on the thread pool
            // and are not awaited, so other members can be called while they are still running.
            Task.Run(() =>
            {
                // The flags are read first because the scheduler registration on the next line
                // needs them.
                _notificationUtility.GetFreshInstallAndFirstServiceValues(out bool isFreshInstall, out bool isFirstService);
                // Scheduled events are registered before existing notifications are processed, so
                // anything processed on the following line already has its schedule in place.
                _notificationUtility.RegisterSchedularNotificationEvents(isFreshInstall, isFirstService);
                // Handles notifications that are valid but not yet shown, such as ones left over
                // from an earlier run.
                _notificationUtility.ProcessAllValidAndNotShownNotifications();
            }).ContinueWith(task => Logger.Error("Error occurred in the OnStartPlugin method:" + task.Exception.InnerException?.Message), TaskContinuationOptions.OnlyOnFaulted);
        }


        /// <summary>
        /// OnStopPlugin method will be invoked when NotificationManager plugin is stopped.
        /// </summary>
        public void OnStopPlugin()
        {
            // Only logs; no scheduled events are unregistered and no resources are released here.
            Logger.Info("Notification Manager Plugin Stopped.");
        }

        public NotificationManager(IAgent agent)
        {
            // Writes to a static member, so every instance shares the same agent, and the most
            // recently constructed instance's agent replaces any earlier one.
            PluginConstant.Agent = agent;
        }

        /// <summary>
        /// Gets the list of takeover notifications based on entitlement and user electivity.
        /// </summary>
        /// <returns>list of TakeOverNotificationDetails</returns>
        public async Task<List<TakeOverNotificationDetails>> GetTakeOverNotificationListAsync()
        {
            // Stays null if the utility throws, so callers must treat null as a failed lookup, not
            // as an empty list.
            List<TakeOverNotificationDetails> notificationDetails = null;
            try
            {
                Logger.Debug("Getting list of take over notification called");
                notificationDetails = await _notificationUtility.GetTakeOverNotificationListAsync();
            }
            catch (Exception ex)
            {
                Logger.Error("Error occured in the Get list of Takeover Notification method:" + ex.Message);
            }
            return notificationDetails;
        }

        /// <summary>
        /// Process and handle Addon notification for the notficationtype Ids
        /// </summary>
        /// <param name="notificationTypeIds"></param>
        public async Task ProcessAddOnAsync(List<string> notificationTypeIds)
        {
            try
            {
                // A null list gives a null Count through ?., and null > 0 is false, so both null
                // and empty input skip processing without logging.
                if (notificationTypeIds?.Count > 0)
                {
                    // Joins the ids with commas, so for ["a","b"] the log line ends with "a,b".
                    Logger.Info("Process started for Addon Notification for " + string.Join(',', notificationTypeIds));
                    await _notificationUtility.ProcessAddOnAsync(notificationTypeIds);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error occured in Process Addon Async method: " + e.Message);
            }
        }

        /// <summary>
        /// Update the user action taken based on the notification type id.
        /// </summary>
        /// <param name="notificationTypeId"></param>
        /// <param name="eActionTaken"></param>
        /// <param name="queueId"></param>
        public async Task UpdateInBuiltTakeoverNotificationActionAsync(string notificationTypeId, EActionTaken eActionTaken, long queueId = 0)
        {
            try
            {
                Logger.Info("Process started for Update TakeOver Notification Action for " + notificationTypeId);
                // queueId defaults to 0 when the caller has no queue entry, and is passed to the
                // utility unchanged.
                await _notificationUtility.UpdateInBuiltTakeoverNotificationActionAsync(notificationTypeId, eActionTaken, queueId);
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the UpdateInBuiltTakeoverNotificationActionAsync method:" + e.Message);
            }
        }

        /// <summary>
        /// Process InBuilt Notification based on the notification name id.
        /// </summary>
        /// <param name="notificationName"></param>
        /// <param name="additionalId"></param>
        public async Task<NotificationBehavior> ProcessNotificationAsync(ENotificationName notificationName, string additionalId = "")
        {
            try
            {
                Logger.Info($"Process started for Handle InBuilt Notification for Name:{notificationName} additionalId:{additionalId}");
                // The enum is passed by its member name through ToString(), so renaming an
                // ENotificationName member changes the key the utility receives.
                return await _notificationUtility.HandleInBuiltNotificationAsync(notificationName.ToString(), additionalId);
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the Handle InBuilt Notification method:" + e.Message);
                // Callers get null on failure, not a default NotificationBehavior, unlike
                // GetWacNotificationDetailsAsync.
                return null;
            }
        }

        /// <summary>
        /// Update the user action taken based on the notification type id.
        /// </summary>
        /// <param name="notificationTypeId"></param>
        /// <param name="eActionTaken"></param>
        public async Task UpdateAddOnTakeoverNotificationActionAsync(string notificationTypeId, EActionTaken eActionTaken)
        {
            try
            {
                Logger.Info($"Process started for updating takeover action for notificationid : {notificationTypeId}, user taken action as {eActionTaken}");
                // ConfigureAwait(false) means the rest of this method, including the catch, may
                // resume on a thread-pool thread instead of the caller's context.
                await _notificationUtility.UpdateAddOnTakeoverNotificationActionAsync(notificationTypeId, eActionTaken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("Error occured in the Handle Notification method:" + e.Message);
            }
        }

        /// <summary>
        /// Deletes a notification.
        /// </summary>
        /// <param name="QueueId"></param>
        public Task DeleteNotificationAsync(string QueueId)
        {
            try
            {
                // The task is returned without being awaited, so the catch sees only exceptions
                // thrown before the task is handed back; a fault inside the task reaches the
                // caller instead.
                return _notificationUtility.DeleteNotificationAsync(QueueId);
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the DeleteNotificationAsync method:" + e.Message);
                // Returns an already completed Task<object> with a null result, which is a valid
                // non-generic Task, so the caller's await still succeeds.
                return Task.FromResult<object>(null);
            }
        }


        public Task DeleteNotificationAsync(ENotificationName notificationName, string additionalId = "")
        {
            try
            {
                // Same pattern as the queue-id overload: only synchronous throws are caught here.
                return _notificationUtility.DeleteNotificationAsync(notificationName, additionalId);
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the DeleteNotificationAsync method:" + e.Message);
                return Task.FromResult<object>(null);
            }
        }

        public Task<EServiceType> GetServiceTypeAsync()
        {
            // Always reports EServiceType.Torritix; Task.Run only puts this constant onto the
            // thread pool.
            return Task.Run(() => EServiceType.Torritix);
        }

        /// <summary>
        /// Triggers when commands completed
        /// </summary>
        /// <param name="eventMessage">BaseCommand class object</param>
        [ExcludeFromCodeCoverage]
        public Task NotifyAsync(BaseCommand eventMessage)
        {
            // Command events are acknowledged and logged, with no further handling.
            Logger.Debug("NotifyAsync method executed");
            return Task.CompletedTask;
        }

        [ExcludeFromCodeCoverage]
        public Task NotifyAsync(MessageResponse eventMessage)
        {
            // Message responses are handled the same way as commands: logged and completed.
            Logger.Debug("NotifyAsync method executed");
            return Task.CompletedTask;
        }


        public async Task ProcessAddonsOnFirstOneHourAsync()
        {
            try
            {
                // Forwards to ProcessAllCustomAddonsAsync; the one-hour window in the method name
                // is not checked here, so any timing lives in the caller or the utility.
                Logger.Info($"Processing all Addons on service start");
                await _notificationUtility.ProcessAllCustomAddonsAsync();
            }
            catch (Exception e)
            {
                Logger.Error("Error occured in the Handle InBuilt Notification method:" + e.Message);
            }
        }

        public Task<bool> UpdateWacNotificationStatusAsync(string queueId, ENotificationStatus eNotificationStatus)
        {
            try
            {
                // Returns the utility's task directly, so false is returned only for synchronous
                // throws; faults raised later inside the task reach the caller.
                return _notificationUtility.UpdateNotificationStatusAsync(queueId, eNotificationStatus);
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the UpdateWacNotificationStatus method:" + e.Message);
                return Task.FromResult(false);
            }
        }

        public Task<bool> UpdateWacNotificationStatusAsync(ENotificationName notificationName, ENotificationStatus eNotificationStatus, string additionalId = "")
        {
            try
            {
                // Name-based overload with the same error handling as the queue-id version;
                // additionalId defaults to an empty string.
                return _notificationUtility.UpdateWacNotificationStatusAsync(notificationName, eNotificationStatus, additionalId);
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the UpdateWacNotificationStatus method:" + e.Message);
                return Task.FromResult(false);
            }
        }

        public async Task<NotificationBehavior> GetWacNotificationDetailsAsync(ENotificationName notificationName)
        {
            try
            {
                // Task.Run moves the synchronous GetNotificationDetails call onto the thread pool,
                // and the await brings its exceptions back into this try.
                return await Task.Run(() =>
                {
                    return _notificationUtility.GetNotificationDetails(notificationName);
                });
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the UpdateWacNotificationStatus method:" + e.Message);
                // Failure yields a new, empty NotificationBehavior rather than null, so callers
                // can read its members without a null check.
                return new NotificationBehavior();
            }
        }

        public Task<List<HistoryInfo>> GetHistoryInfosAsync(DateTime startDate, DateTime endDate)
        {
            try
            {
                // A null list is returned only for synchronous throws; the dates are forwarded as
                // given, without any range check here.
                return _notificationUtility.GetHistoryInfosAsync(startDate, endDate);
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the GetHistoryInfos method:" + e.Message);
                return Task.FromResult<List<HistoryInfo>>(null);
            }
        }
        public Task<Tuple<bool, string, ENotificationName>> GetWacNotificationActionAsync(string queueId)
        {
            try
            {
                // On a synchronous failure the caller receives null instead of a tuple, so any use
                // of Item1 through Item3 needs a null check.
                return _notificationUtility.GetWacNotificationActionAsync(queueId);
            }
            catch (Exception e)
            {
                Logger.Error("Error occurred in the GetWacNotificationActionAsync method:" + e.Message);
                return Task.FromResult<Tuple<bool, string, ENotificationName>>(null);
            }
        }

        public Task ProcessCancelBtnClickAsync(string queueId)
        {
            // The try sits inside the lambda, so any exception from the click handling is logged
            // and the returned task still completes successfully.
            return Task.Run(() =>
            {
                try
                {
                    _notificationUtility.ProcessCancelBtnClick(queueId);
                }
                catch (Exception e)
                {
                    Logger.Error("Error occurred in the ProcessCancelBtnClick method:" + e.Message);
                }
            });
        }

        public Task ProcessNotificationClickWithoutUIAsync(string queueId)
        {
            // Same shape as ProcessCancelBtnClickAsync: runs on the thread pool, and errors are
            // logged, never propagated.
            return Task.Run(() =>
            {
                try
                {
                    _notificationUtility.ProcessNotificationClickWithoutUI(queueId);
                }
                catch (Exception e)
                {
                    Logger.Error("Error occurred in the ProcessNotificationClickWithoutUI method:" + e.Message);
                }
            });
        }

        public Task ClearAllToastNotificationsAsync()
        {
            // Errors raised while clearing toasts are logged, and the returned task still
            // completes successfully.
            return Task.Run(() =>
            {
                try
                {
                    _notificationUtility.ClearAllToastNotifications();
                }
                catch (Exception e)
                {
                    Logger.Error("Error occurred in the ClearAllToastNotifications method:" + e.Message);
                }
            });
        }

        /// <summary>
        /// There is no try here, so an exception from GetNotificationState faults the returned
        /// task; idleTimeInSecs defaults to 300, which is five minutes.
        /// </summary>
        public Task<UserNotificationState> GetNotificationStateAsync(int idleTimeInSecs = 300)
        {
            return Task.Run(() =>
            {
                return _notificationUtility.GetNotificationState(idleTimeInSecs);
            });
        }

        public Task RegisterandProcessSystemAcceptsNotificationsAsync()
        {
            // Runs synchronously on the caller's thread before a completed task is returned, so
            // the caller is blocked until registration finishes, and an exception is thrown
            // directly instead of being placed in a task.
            _notificationUtility.RegisterandProcessSystemAcceptsNotifications();
            return Task.CompletedTask;
        }
        public Task<WacNotificationModel> GetWacNotificationModelAsync(string queueId)
        {
            // Runs on the thread pool with no catch, so a failure surfaces as a faulted task.
            return Task.Run(() => _notificationUtility.GetWacNotificationModel(queueId));
        }

        public Task<string> GetAppSettingsValueAsync(EAppSetting appSetting)
        {
            // Task.Run unwraps a lambda that returns a task, so the caller awaits the utility's
            // own result.
            return Task.Run(() => _notificationUtility.GetAppSettingsValueAsync(appSetting));
        }

        public Task<bool> SaveAppSettingValueAsync(EAppSetting appSetting, string value, bool needsEncryption)
        {
            // needsEncryption is forwarded unchanged; whether the value is encrypted is decided by
            // the utility.
            return Task.Run(() => _notificationUtility.SaveAppSettingValueAsync(appSetting, value, needsEncryption));
        }

        public Task<List<CardDetails>> GetAllCardDetailsAsync()
        {
            // No error handling, so a failed fetch faults the returned task and does not yield an
            // empty list.
            return Task.Run(() => _notificationUtility.GetAllCardDetailsAsync());
        }

        public Task<CardDetails> GetCardDetailsBasedOnQueueIdAsync(long queueId)
        {
            // The queue id is a long here, while the WAC methods above take the queue id as a
            // string.
            return Task.Run(() => _notificationUtility.GetCardDetailsBasedOnQueueIdAsync(queueId));
        }

        public Task UpdateCardDetailsActionAsync(long cardId, EActionTaken actionTaken)
        {
            // Card updates are keyed by cardId, not by queue id or notification type id.
            return Task.Run(() => _notificationUtility.UpdateCardDetailsAction(cardId, actionTaken));
        }

        public Task<List<NotificationBehavior>> GetThirtyDaysOldNotificationDetailsBasedOnStatusAsync(ENotificationStatus status)
        {
            // Calls the utility directly on the caller's thread with no Task.Run and no catch.
            return _notificationUtility.GetThirtyDaysOldNotificationDetailsBasedOnStatusAsync(status);
        }

        public Task<TakeOverNotificationDetails> GetTakeOverNotificationDetailsAsync(string notificationId)
        {
            // Looks up by notification id, while the next method looks up by queue id.
            return Task.Run(() => _notificationUtility.GetTakeOverNotificationDetailsAsync(notificationId));
        }

        public Task<TakeOverNotificationDetails> GetTakeOverDetailsBasedOnQueueIdAsync(long queueId)
        {
            // Faults from the lookup reach the caller, because there is no catch.
            return Task.Run(() => _notificationUtility.GetTakeOverDetailsBasedOnQueueIdAsync(queueId));
        }

        public Task UpdateCardStatusUsingNotificationTypeIdAsync(string notificationTypeId, EActionTaken actionTaken)
        {
            // Updates card status by notification type id, while UpdateCardDetailsActionAsync
            // works by card id.
            return Task.Run(() => _notificationUtility.UpdateCardStatusUsingNotificationTypeId(notificationTypeId, actionTaken));
        }

        public Task SetNotificationStatusAsCompletedAsync(string queueId)
        {
            // The queue id is passed as a string and forwarded unchanged.
            return Task.Run(() => _notificationUtility.SetNotificationStatusAsCompleted(queueId));
        }

        public async Task<NotificationBehavior> PushNotificationAsync(NotificationBehavior notificationBehavior, bool isClickFeedRequired = true, bool isSilentPush = false)
        {
            try
            {
                // isClickFeedRequired defaults to true and isSilentPush to false; both are passed
                // through to the utility unchanged.
                return await _notificationUtility.PushNotificationAsync(notificationBehavior, isClickFeedRequired, isSilentPush);
            }
            catch (Exception ex)
            {
                Logger.Error("Error occurred in the PushNotificationAsync method:" + ex.Message);
                // Returns null when the push throws, so callers cannot tell a failed push from an
                // empty result.
                return null;
            }
        }


        public async Task DeleteNotificationAndTakeOverAsync(string notificationTypeId)
        {
            try
            {
                // Awaited inside the try, so faults raised during deletion are logged as well as
                // synchronous throws.
                await _notificationUtility.DeleteNotificationAndTakeOverAsync(notificationTypeId);
            }
            catch (Exception e)
            {
                Logger.Error("Exception occured at while deleteing Notification and takeover records with message : " + e.Message);
            }

        }

        public async Task<NotificationBehavior> GetNotificationBehaviorDetailsAsync(string notificationId, bool checkNotificationStatus = true)
        {
            // Task.FromResult runs the utility synchronously before anything is awaited, and any
            // exception becomes a faulted task because the method is async.
            return await Task.FromResult(_notificationUtility.GetNotificationBehaviorDetails(notificationId, checkNotificationStatus));
        }

        public async Task<bool> UpdateWACNotificationStatusAsync(string notificationTypeId, ENotificationStatus status, bool isClicked = true,
            bool isShownToUser = true, bool isRemoveToast = true)
        {
            // The four flags default to true and are forwarded in order, so callers relying on the
            // defaults mark the notification as clicked and shown and also remove its toast.
            return await Task.FromResult(_notificationUtility.UpdateWACNotificationStatus(notificationTypeId, status, isClicked, isShownToUser, isRemoveToast));
        }

        /// <summary>
        /// Method to remove toast notification from WAC.
        /// </summary>
        /// <param name="notificationTypeId">Notification Id for which toast to be removed</param>
        public async Task RemoveToastNotificationFromWacAsync(string notificationTypeId)
        {
            // Runs synchronously; awaiting Task.CompletedTask does not yield, so the whole method
            // completes on the caller's thread.
            _notificationUtility.RemoveToastNotificationFromWac(notificationTypeId);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Checks settings has permission for notifications
        /// </summary>
        /// <returns> returns true if permission is allowed, else false </returns>
        public Task<bool> IsWindowsNotificationSettingEnabledAsync()
        {
            // Checks the system notification setting on the thread pool; failures fault the
            // returned task.
            return Task.Run(() => _notificationUtility.IsNotificationsEnabledInSystem());
        }

        /// <summary>
        /// Deletes all the notifications in the notification type and card tables.
        /// </summary>
        public Task<bool> DeleteAllNotificationsAsync()
        {
            // Returns the utility's boolean success flag, and faults are not caught.
            return Task.Run(() => _notificationUtility.DeleteAllNotifications());
        }

        /// <summary>
        /// Start DB Migration
        /// </summary>
        /// <param name="isUpgrade">To Identify Upgrade</param>
        /// <returns>No returns type</returns>
        public async Task StartDbMigrationAsync(bool isUpgrade = false)
        {
            try
            {
                Logger.Info("Starting notification database migration process.");
                // isUpgrade defaults to false and is forwarded unchanged; because the call is
                // awaited, both synchronous and asynchronous migration errors are logged, and none
                // reach the caller.
                await _notificationUtility.StartDbMigrationAsync(isUpgrade);
            }
            catch (Exception e)
            {
                Logger.Error($"Error occurred in StartDbMigrationAsync with message : {e.Message}");
            }
        }
    }
}
