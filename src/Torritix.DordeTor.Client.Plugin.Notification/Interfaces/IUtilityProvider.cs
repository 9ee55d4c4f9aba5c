/*
 * Declares one contract that gathers process launching, file and CAB handling, add-on notification
 * state, database and registry reads, OS recovery, power-adapter events and accessors to other
 * agent components. Globals keeps an instance in its Utilities property, so code holding a Globals
 * reaches all of these through one reference. The interface has only signatures apart from two
 * static members that forward to Helper.UtilityProvider. It enforces no order of calls, so
 * matching members such as the power-adapter register and unregister calls must be balanced by
 * callers.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DiagsHelper;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Entities;
using static Torritix.DordeTor.Client.Plugin.Notification.Helper.ScriptHelperEntity;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.Utilities.AddOnUtility;
using Torritix.DordeTor.Client.Utilities.Contracts;
using Torritix.DordeTor.Client.XmlSchemaDefinition.Generated;

namespace Torritix.DordeTor.Client.Plugin.Notification.Interfaces
{
    public interface IUtilityProvider
    {
        string Download(string url, string outputFile);
        (bool, int) LaunchProcessInUserContext(string fileName, string arguments, bool waitForExit);
        /// <summary>
        /// runAs and workingDirectory are optional, so a call with only three arguments passes null
        /// for both.
        /// </summary>
        int StartProcess(string fileName, string arguments, bool waitForExit, string? runAs = null,
            string? workingDirectory = null);
        bool DeleteFiles(string path);
        string GetResouceValue(string key, string saLanguage);
        bool UploadAddOnInfo(DomainModel.AddOnDetails addOnDetails);
        CustomLocale GetAddOnWacInfoDetails(string NotificationId);
        AddOnNotification GetAddOnNotification(string notificationId);
        /// <summary>
        /// Returns dynamic, so member access on the result is bound at run time and a wrong member
        /// name fails only when that line runs.
        /// </summary>
        dynamic GetDynamicData(string tableName);
        DomainModel.ESoftwareScanType GetScanTypewhichHasOptimizationsAvailable();
        NotificationDetails GetNotificationBasedonAdditionalId(string additionalId);
        bool IsCardAvailableForAdditionalId(string additionalId);
        TakeOverNotificationDetails? GetTakeOverNotificationDetails(string notificationId);
        bool VerifyFileSignature(string FilePath);
        void RemoveToastNotificationFromWac(string notificationTypeId);
        DomainModel.FullSysInfo.SysInfoModel GetFull_sysinfo_Object();
        string GetIotScanName();     
        void ScriptLogging(Models.LogLevel level, string content);
        DomainModel.HistorySummary Get90DaysHistorySummaryforSOG();
        NotificationBehavior GetNotificationDetailsByName(string notificationName);
        DomainModel.ELob GetLOBDetails(string deviceModel);
        bool DecompressCAB(string FilePath);
        /// <summary>
        /// The three trailing flags all default to true, so a call that gives only the id and
        /// status passes true for isClicked, isShownToUser and isRemoveToast. Pass false explicitly
        /// to change any one of them.
        /// </summary>
        bool UpdateWACNotificationStatus(string notificationTypeId, DomainModel.ENotificationStatus status, bool isClicked = true, bool isShownToUser = true, bool isRemoveToast = true);
        bool IsAlertDetailsPresentForCaseId(string caseId);
        NotificationBehavior GetNotificationBehaviorDetails(string notificationId,bool checkNotificationStatus = true);
        bool ResetAddOnRestrictedProperties(AddOnNotification addOnNotification);
        DomainModel.WarrantyDetails GetWarrantyDetailsBeforeExpiry();
        bool CheckIsAddOnValid(string addOnStatus);
        bool IncrementAddOnSuccessCount(string notificationId);
        /// <summary>
        /// Takes any number of queries but returns a single bool, so a false result does not say
        /// which query it concerns.
        /// </summary>
        bool UpdateDordeTorDB(DomainModel.DordeTorDB dordeTorDB, IEnumerable<string> sqlQueries);
        /// <summary>
        /// Rows come back as dynamic, so column names are checked only at run time.
        /// </summary>
        List<dynamic> ReadDordeTorDB(DomainModel.DordeTorDB dordeTorDB, string sqlQuery);
        List<dynamic> GenerateAddOnMessage(string message);
        string ReadAddOnDataKeyValue(string AddOnData, string addonDataKey);
        DomainModel.Notification.ActionResult PerformAddOnPostAction(AddOnPostActionConfig config);
        bool CreateAndUploadAddOnInfo(string notificationId, DomainModel.Notification.ActionResult actionResult, string torritixBackendMessage = "");
        bool UpdateNotificationActionStatus(string notificationId, DomainModel.EActionTaken eActionTaken);
        /// <summary>
        /// Interface members are public by default, so the modifier here changes nothing.
        /// </summary>
        public bool CheckForUIBusy();
        void RestartSystem(int restartInSeconds = 10);        
        bool UpdateAddOnErrorMessageField(string notificationId, string newMessage);
        bool UploadDebugLogs(List<string> filePaths);
        bool DeleteFilesAndChecksum(string notificationId);
        /// <summary>
        /// Static member with a body: it is reached as IUtilityProvider.MessageTracker rather than
        /// through an instance, implementers do not supply it, and each access reads
        /// Helper.UtilityProvider.MessageTracker again.
        /// </summary>
        public static IMessageTracker MessageTracker => Helper.UtilityProvider.MessageTracker;
        string GetUtcDateFormatString();
        List<DomainModel.DriverUpdate.DriverScanDetails> GetLastScanDriverDetails();
        /// <summary>
        /// Same pattern as MessageTracker: a static pass-through to
        /// Helper.UtilityProvider.TerminateAgents, shared rather than per implementation.
        /// </summary>
        public static ITerminateAgents TerminateAgents => Helper.UtilityProvider.TerminateAgents;
        List<DomainModel.PupGroup> GetAntiVirusPupDetails();
        DCSA_Summary_Log GetDDVFileSummaryInfo();
        (bool status, DCSA_Summary_LogSoftware_InventoryApplication retrievedApp) IsApplicationExistsInDdvSummaryFile(IEnumerable<string> applicationList, bool searchByExactWord = true);
        bool IsOpenCasesExists();
        bool IsActionableHardwareFailureExists();
        bool IsPowerAdapterConnected();
        /// <summary>
        /// Returns a Task, so callers await it to see completion and any exception; the signature
        /// gives no unit for waitingTime.
        /// </summary>
        Task RegisterAndPushPowerAdapterNotificationAsync(string notificationId, int waitingTime);
        /// <summary>
        /// Registration and UnRegisterPowerAdapterNotificationEvent are separate members, and
        /// nothing in the contract pairs them.
        /// </summary>
        void RegisterPowerAdapterNotificationEvent();
        bool IsDriverInstallFailedDueToResultCode(DomainModel.DriverUpdate.DriverUpdateProgressResponse driverUpdateProgressResponse,
            string resultCode);
        IEnumerable<DomainModel.HardwareDiagResults> GetHardwareScanDetails();
        bool UpdateNextTriggerMethod(string notificationId, DomainModel.Notification.ActionResult actionResult);               
        bool WriteToJsonFile(string filePath, object obj);        
        void InitiateOsRecoverySetupStatus();
        (bool status, object result) ReadRegistryKey(string registryPath, string propertyName);
        /// <summary>
        /// This method, CheckOsRecoveryPreSetup and GetOsRecoveryDetails each default
        /// unloadExternalPlugin to true, as UnLoadExternalPlugins defaults unloadRequired to true.
        /// A call without that argument therefore passes true.
        /// </summary>
        DomainModel.OsRecoveryDetails InitiateSystemReImage(bool unloadExternalPlugin = true);
        OsRecoveryPreSetUpResponse CheckOsRecoveryPreSetup(bool unloadExternalPlugin = true);
        DomainModel.OsRecoveryDetails GetOsRecoveryDetails(bool unloadExternalPlugin = true);
        Task PushInbuiltNotificationAsync(DomainModel.ENotificationName notificationName);
        (List<object>? filtereAddOnDataList, bool isErrorOccured) GetAddOnData(string notificationId, AddOnDataOperation operation, KeyValuePair<string, string> inputKeyValuePair);
        bool UpdateAddOnData(string notificationId, List<object> addOnData);
        string GetUserProfileAppDataPath();
        bool DeleteNotifications(string notificationId);
        void UnRegisterPowerAdapterNotificationEvent();
        string GetLatestDdvSummaryFilePath();
        void UnLoadExternalPlugins(bool unloadRequired = true);
        string GetTakeoverHtmlContents(string NotificationId);
        string ReadCdsAppSettingValue(DomainModel.EAppSetting key);
        bool SaveCdsAppSettingValue(DomainModel.EAppSetting key, string value, bool needsEncryption);
        bool UploadOobeCollections();
        bool IsProjectAndSubClientMatch(DomainModel.EProjectType eProject);
        /// <summary>
        /// The properties from here on expose other agent components through the same provider, so
        /// holders of IUtilityProvider need no separate reference to each one.
        /// </summary>
        IFileUpload FileUpload { get; }
        ICentralDataStore CentralDataStore { get; }
        IIotPlugin IotPlugin { get; }
        IUIPlugin UIPlugin { get; }
        IPolicyManager PolicyProcessor { get; }
        IWarranty WarrantyPlugin { get; }
        IScheduler Scheduler { get; }
        IScheduleScan ScheduleScan { get; }
        IEsupport Esupport { get; }
        IDriverManager DriverManager { get; }
        IMyAccount MyAccount { get; }
        INotificationManager NotificationManager { get; }
        IRegistrationManager RegistrationManager { get; }
        ISiteConfigurationManager SiteConfigurationManager { get; }
        IAlertManagement AlertManager { get; }
        IWmiManager Wmi { get; }
        ISreDiagnostics SreDiagnostics { get; }
        ISelfDiagnosis SelfDiagnosis { get; }
        IOsRecovery OsRecovery { get; }
        IHardwareDiagnostics HardwareDiagnostics { get; }
        IDataMigration DataMigration { get; }
        IBiosCredentialManager BiosCredentialManager { get; }
        bool IsServiceBusy();
    }
}
