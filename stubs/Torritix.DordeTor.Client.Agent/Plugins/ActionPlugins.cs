// Stand-in for the agent's IoT, schedule-scan, remediation and OS recovery plug-ins: each logs what the notification plug-in asked of it; the remediation plug-in answers the takeovers of its notifications that the host gives, the OS recovery plug-in (which resets nothing) the recovery details the host gives.
using Torritix.Client.Framework.Common;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Logger;

namespace Torritix.DordeTor.Client.Agent
{
    /// <summary>
    /// Keeps each request in <see cref="Requests"/> ("Member:argument") and logs it.
    /// </summary>
    public abstract class LoggingPlugin
    {
        private readonly ILogger Logger;

        protected LoggingPlugin()
        {
            Logger = LogManager.GetLogger(GetType());
        }

        public List<string> Requests { get; } = new();

        protected Task Record(string member, object argument)
        {
            lock (Requests)
            {
                Requests.Add($"{member}:{argument}");
            }
            Logger.Info($"Asked to {member} for {argument}");
            return Task.CompletedTask;
        }
    }

    public class IotPlugin : LoggingPlugin, IIotPlugin
    {
        public Task<string> GetPageNameOnNotificationClickAsync() => Task.FromResult("Home");
        public Task HandleCancelBtnClickAsync(ENotificationName notificationName) => Record(nameof(HandleCancelBtnClickAsync), notificationName);
        public Task HandleSacbActivateWindowsClickAsync(ENotificationName notificationName) => Record(nameof(HandleSacbActivateWindowsClickAsync), notificationName);
        public Task HandleSacbDtcNotificationTimeOutAsync(ENotificationName notificationName) => Record(nameof(HandleSacbDtcNotificationTimeOutAsync), notificationName);
        public Task HandleSystemRestorePrimaryButtonClickAsync(ENotificationName notificationName) => Record(nameof(HandleSystemRestorePrimaryButtonClickAsync), notificationName);
        public Task HandleSystemRestoreSecondaryButtonClickAsync(ENotificationName notificationName) => Record(nameof(HandleSystemRestoreSecondaryButtonClickAsync), notificationName);
        public Task RunPassiveScanOnRunNowButtonClickAsync(ENotificationName notificationName) => Record(nameof(RunPassiveScanOnRunNowButtonClickAsync), notificationName);
    }

    public class ScheduleScan : LoggingPlugin, IScheduleScan
    {
        public Task TriggerScheduleScanAsync(ENotificationName notificationName) => Record(nameof(TriggerScheduleScanAsync), notificationName);
        public Task RunLaterScheduleScanAsync(ENotificationName notificationName) => Record(nameof(RunLaterScheduleScanAsync), notificationName);
    }

    public class RemediationManager : LoggingPlugin, IDordeTorRemediationManager
    {
        /// <summary>
        /// The takeover of each remediation notification, by notification id, as the host gives them.
        /// </summary>
        public Dictionary<string, TakeOverNotificationDetails> TakeOvers { get; } = new();

        public Task<TakeOverNotificationDetails> GetRemediationTakeOverDetailsAsync(string notificationId)
        {
            Record(nameof(GetRemediationTakeOverDetailsAsync), notificationId);
            TakeOverNotificationDetails takeOver;
            lock (TakeOvers)
            {
                takeOver = TakeOvers.GetValueOrDefault(notificationId);
            }
            // A copy, as a plug-in's answer crosses the agent: the caller changes what it gets.
            return Task.FromResult(takeOver == null ? null : new TakeOverNotificationDetails
            {
                NotificationId = takeOver.NotificationId,
                NotificationType = takeOver.NotificationType,
                Category = takeOver.Category,
                ActionTaken = takeOver.ActionTaken,
                Priority = takeOver.Priority,
                LastModifiedTime = takeOver.LastModifiedTime,
                FileContents = takeOver.FileContents,
                Parameters = takeOver.Parameters == null ? null : new Dictionary<string, object>(takeOver.Parameters)
            });
        }

        public void HandleRemediationExpiredPersistenceDuration(NotificationBehavior notificationBehavior) => Record(nameof(HandleRemediationExpiredPersistenceDuration), notificationBehavior?.NotificationTypeId);

        public Task<ActionResult> ProcessIntermediateStepAsync(string notificationId)
        {
            Record(nameof(ProcessIntermediateStepAsync), notificationId);
            return Task.FromResult<ActionResult>(null);
        }

        public Task<object> ProcessRemediationPrimaryBtnWithoutUIRequestAsync(string notificationId)
        {
            Record(nameof(ProcessRemediationPrimaryBtnWithoutUIRequestAsync), notificationId);
            return Task.FromResult<object>(null);
        }

        public Task<object> ProcessRemediationSecondaryBtnRequestAsync(string notificationId)
        {
            Record(nameof(ProcessRemediationSecondaryBtnRequestAsync), notificationId);
            return Task.FromResult<object>(null);
        }

        public Task PushRemediationOnceAgainAsync(string notificationId, bool isClickFeedRequired, bool isSilentPush) => Record(nameof(PushRemediationOnceAgainAsync), notificationId);
    }

    public class OsRecovery : LoggingPlugin, IOsRecovery
    {
        /// <summary>
        /// The recovery details each request is answered with, as the host gives them.
        /// </summary>
        public OsRecoveryDetails Details { get; set; } = new();

        public event EventHandler<MessageResponse> OnResponseReceived;

        public Task ApplyOSResetAsync(string requestId) => Answer(nameof(ApplyOSResetAsync), requestId);
        public Task PreSetupAsync(string requestId, bool isNotification) => Answer(nameof(PreSetupAsync), requestId);
        public Task GetOsRecoveryDetailsAsync(string requestId) => Answer(nameof(GetOsRecoveryDetailsAsync), requestId);

        private Task Answer(string member, string requestId)
        {
            Record(member, requestId);
            OnResponseReceived?.Invoke(this, new MessageResponse { RequestDetails = new List<object> { requestId }, Progress = 100, ResponseData = Details });
            return Task.CompletedTask;
        }
    }
}
