// Stand-in for the absent agent contracts (Torritix.DordeTor.Client.AgentContracts): the interfaces of the agent's plug-ins that the notification plug-in calls.
using Torritix.Client.Framework.Common;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Utilities;

namespace Torritix.DordeTor.Client.AgentContracts
{
    public interface ICentralDataStore
    {
        Task<InstallDetails> GetInstallDetailsAsync();
        Task<WarrantyDetails> GetWarrantyAsync();
        Task<List<WarrantyDetails>> GetWarrantyListAsync();
        Task<DeviceDetails> GetDeviceDetailsAsync();
        Task<AssetDetails> GetAssetDetailsAsync();
        Task<EProjectType> GetSubClientTypeAsync();
        Task<string> GetAppSettingsValueAsync(EAppSetting appSetting);
        Task<bool> SaveAppSettingValueAsync(EAppSetting appSetting, string value, bool needsEncryption);
        Task<bool> IsUIConnectedAsync();
        Task<bool> IsUIBusyAsync();
        Task<bool> CheckIfFirstServiceStartAsync();
        Task<List<CaseDetails>> GetCaseDetailsAsync();
        Task<long> GetLastHwScanTimeAsync();
        Task<RegisterResponse> GetRegistrationDetailsAsync();
        Task<Proxy> GetProxyAsync();
    }

    public interface IScheduler
    {
        Task RegisterOrUpdateAsync(SchedulerConfiguration schedulerConfiguration, string eventName, int delayInMinutes = 0, bool isPersistent = true);
        Task UnRegisterAsync(string eventName);
    }

    public interface IPolicyManager
    {
        Task<bool> GetFeatureStateAsync(EFeatureName featureName, ELaunchContext launchContext = ELaunchContext.Full);
        Task<(string, string)> GetWacAndCardFileNameAsync();
        Task<(EScriptFile, EScriptFile)> GetScriptFileValueForWacCardAsync();
        Task<bool> ValidateFileAsync(EScriptFile scriptFile);
        Task<List<string>> GetFeatureSettingsAsync(EFeatureSettingKeys featureSettingKey);
    }

    public interface IScheduleScan
    {
        Task TriggerScheduleScanAsync(ENotificationName notificationName);
        Task RunLaterScheduleScanAsync(ENotificationName notificationName);
    }

    public interface IIotPlugin
    {
        Task<string> GetPageNameOnNotificationClickAsync();
        Task HandleCancelBtnClickAsync(ENotificationName notificationName);
        Task HandleSacbActivateWindowsClickAsync(ENotificationName notificationName);
        Task HandleSacbDtcNotificationTimeOutAsync(ENotificationName notificationName);
        Task HandleSystemRestorePrimaryButtonClickAsync(ENotificationName notificationName);
        Task HandleSystemRestoreSecondaryButtonClickAsync(ENotificationName notificationName);
        Task RunPassiveScanOnRunNowButtonClickAsync(ENotificationName notificationName);
    }

    public interface IDordeTorRemediationManager
    {
        Task<TakeOverNotificationDetails> GetRemediationTakeOverDetailsAsync(string notificationId);
        void HandleRemediationExpiredPersistenceDuration(NotificationBehavior notificationBehavior);
        Task<ActionResult> ProcessIntermediateStepAsync(string notificationId);
        Task<object> ProcessRemediationPrimaryBtnWithoutUIRequestAsync(string notificationId);
        Task<object> ProcessRemediationSecondaryBtnRequestAsync(string notificationId);
        Task PushRemediationOnceAgainAsync(string notificationId, bool isClickFeedRequired, bool isSilentPush);
    }

    public interface IDataSanitization
    {
        Task HandleNotificationActionAsync(ENotificationName notificationName, ESanitizationNotificationAction action);
    }

    public interface IOsRecovery
    {
        event EventHandler<MessageResponse> OnResponseReceived;
        Task ApplyOSResetAsync(string requestId);
        Task PreSetupAsync(string requestId, bool isNotification);
        Task GetOsRecoveryDetailsAsync(string requestId);
    }

    public interface INotificationManager
    {
        Task<List<TakeOverNotificationDetails>> GetTakeOverNotificationListAsync();
        Task ProcessAddOnAsync(List<string> notificationTypeIds);
        Task UpdateInBuiltTakeoverNotificationActionAsync(string notificationTypeId, EActionTaken eActionTaken, long queueId = 0);
        Task<NotificationBehavior> ProcessNotificationAsync(ENotificationName notificationName, string additionalId = "");
        Task UpdateAddOnTakeoverNotificationActionAsync(string notificationTypeId, EActionTaken eActionTaken);
        Task DeleteNotificationAsync(string QueueId);
        Task DeleteNotificationAsync(ENotificationName notificationName, string additionalId = "");
        Task ProcessAddonsOnFirstOneHourAsync();
        Task<bool> UpdateWacNotificationStatusAsync(string queueId, ENotificationStatus eNotificationStatus);
        Task<bool> UpdateWacNotificationStatusAsync(ENotificationName notificationName, ENotificationStatus eNotificationStatus, string additionalId = "");
        Task<NotificationBehavior> GetWacNotificationDetailsAsync(ENotificationName notificationName);
        Task<List<HistoryInfo>> GetHistoryInfosAsync(DateTime startDate, DateTime endDate);
        Task<Tuple<bool, string, ENotificationName>> GetWacNotificationActionAsync(string queueId);
        Task ProcessCancelBtnClickAsync(string queueId);
        Task ProcessNotificationClickWithoutUIAsync(string queueId);
        Task ClearAllToastNotificationsAsync();
        Task<UserNotificationState> GetNotificationStateAsync(int idleTimeInSecs = 300);
        Task RegisterandProcessSystemAcceptsNotificationsAsync();
        Task<WacNotificationModel> GetWacNotificationModelAsync(string queueId);
        Task<string> GetAppSettingsValueAsync(EAppSetting appSetting);
        Task<bool> SaveAppSettingValueAsync(EAppSetting appSetting, string value, bool needsEncryption);
        Task<List<CardDetails>> GetAllCardDetailsAsync();
        Task<CardDetails> GetCardDetailsBasedOnQueueIdAsync(long queueId);
        Task UpdateCardDetailsActionAsync(long cardId, EActionTaken actionTaken);
        Task<List<NotificationBehavior>> GetThirtyDaysOldNotificationDetailsBasedOnStatusAsync(ENotificationStatus status);
        Task<TakeOverNotificationDetails> GetTakeOverNotificationDetailsAsync(string notificationId);
        Task<TakeOverNotificationDetails> GetTakeOverDetailsBasedOnQueueIdAsync(long queueId);
        Task UpdateCardStatusUsingNotificationTypeIdAsync(string notificationTypeId, EActionTaken actionTaken);
        Task SetNotificationStatusAsCompletedAsync(string queueId);
        Task<NotificationBehavior> PushNotificationAsync(NotificationBehavior notificationBehavior, bool isClickFeedRequired = true, bool isSilentPush = false);
        Task DeleteNotificationAndTakeOverAsync(string notificationTypeId);
        Task<NotificationBehavior> GetNotificationBehaviorDetailsAsync(string notificationId, bool checkNotificationStatus = true);
        Task<bool> UpdateWACNotificationStatusAsync(string notificationTypeId, ENotificationStatus status, bool isClicked = true, bool isShownToUser = true, bool isRemoveToast = true);
        Task RemoveToastNotificationFromWacAsync(string notificationTypeId);
        Task<bool> IsWindowsNotificationSettingEnabledAsync();
        Task<bool> DeleteAllNotificationsAsync();
        Task StartDbMigrationAsync(bool isUpgrade = false);
    }

    public interface IDordeTorPluginType
    {
        AgentPluginInfo GetAgentPluginInfo();
        void OnStartPlugin();
        void OnStopPlugin();
        Task<EServiceType> GetServiceTypeAsync();
        Task NotifyAsync(BaseCommand eventMessage);
        Task NotifyAsync(MessageResponse eventMessage);
    }

    public class AgentPluginInfo
    {
        public string PluginName { get; set; }
        public Guid PluginGuid { get; set; }
        public string PluginVersion { get; set; }
        public string PluginDescription { get; set; }
        public string PluginApiVersion { get; set; }
    }

    // Plug-ins the notification plug-in resolves but calls no member of.
    public interface IWarranty { }
    public interface IMyAccount { }
    public interface IHardwareDiagnostics { }
    public interface IDriverManager { }
    public interface ISreDiagnostics { }
    public interface IRegistrationManager { }
    public interface ISiteConfigurationManager { }
    public interface IAlertManagement { }
    public interface IUIPlugin { }
    public interface IFileUpload { }
    public interface IEsupport { }
    public interface IWmiManager { }
    public interface ISelfDiagnosis { }
    public interface IDataMigration { }
    public interface IBiosCredentialManager { }
}
