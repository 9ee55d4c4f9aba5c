// Stand-in for the absent product library Torritix.DordeTor.Client.DomainModel: enums the notification plug-in uses.
namespace Torritix.DordeTor.Client.DomainModel
{
    public enum DordeTorDB
    {
        CDS,
        SCHEDULER,
        UI_PLUGIN,
        FILEUPLOAD,
        PLUGINMANAGER,
        NOTIFICATION,
        IOTPLUGIN,
        REMEDIATIONPLUGIN
    }

    // Cards are sorted by this value (DataAccessService.GetAllCardDetails): open states first.
    public enum EActionTaken
    {
        None,
        Generated,
        Waiting,
        Acknowledged,
        Completed,
        CompleteTakeover,
        CancelTakeover,
        CancelNotifty
    }

    // Software, SASuggestions, Escalation and FFUIISPreload are the NotificationGroup names that
    // NotificationProcessor.CheckNotificationsAllowedOrNot parses into an app setting.
    public enum EAppSetting
    {
        SALanguage,
        Locale,
        DefaultContentLanguageTag,
        NotificationIdleTime,
        AllowNotifications,
        IsNotificationEnabled,
        Software,
        SASuggestions,
        Escalation,
        FFUIISPreload,
        Snooze,
        SnoozeStartTime,
        SnoozeEndTime,
        QuietHourStartTime,
        QuietHourEndTime,
        DClientKey,
        RandomSecureKey,
        ActivatePresence,
        AddOnDownloadRetryCount,
        AddOnMissingRetryCount,
        AddOnNotIdToPushOnFreshInstallJob,
        DBInstallationFlag,
        DownloadCabOnNetworkAvailable,
        EnableOneHourNotification,
        EnableSixHourNotification,
        EnableSystemUnlockNotification,
        EnableThirtyMinsNotification,
        EnableTwentyFourHourNotification,
        ExecuteAddOnOnFreshInstallation,
        IotPowerAdapterNotificationId,
        IsAdminRightEnabled,
        IsCientSignatureApplied,
        IsFreshInstallAddonDetection,
        IsRemoteConfigurationDisabled,
        IsSetupMyPCNotificationPushed,
        IsToastWithoutActionCenterEnabled,
        IsUpgrade,
        MissingNotifications,
        NotificationLastActiveSessionId,
        NotificationSessionCount,
        NotificationTypeIdForNetworkAvailable,
        PushMissingNotificationsFlag,
        PushProcessAddonAsyncScheduledJob
    }

    public enum ENotificationName
    {
        DriverUpdate,
        DssUpgradeOffer,
        EcPFNoSupportPopupCanceled,
        HardwareIssue,
        MigrateErase,
        Migration,
        MigrationReminder,
        OptimizeSystem,
        OsRecoveryDownloadCompleted,
        OsRecoveryInProgress,
        OsRecoveryRebootPending,
        PCSettingUpPartnerApproval,
        PCSetupSuccessWarranty,
        PartnerApprovalPopupCanceled,
        PremiumSupportPlusUpgradeOffer,
        PupDetected,
        PupRemoval,
        RestoreMyPC,
        RestoreMyPCDownloadWaitMessage,
        RestoreMyPCLanding,
        RestoreMyPCTransitionMessage,
        RestoreMyPCUserTerminated,
        RunPassiveScanAfterInternetTimeOut,
        RunPassiveScanLaterFreshInstallNotification,
        RunPassiveScanLaterOneDaySnoozeNotification,
        RunPassiveScanLaterTwoDaySnoozeNotification,
        RunPassiveScanNowPopUpFreshInstallNotification,
        RunPassiveScanNowPopUpOneDaySnoozeNotification,
        RunPassiveScanNowPopUpTwoDaySnoozeNotification,
        SacbDtcNotBasedOnPassiveScan,
        SanitizationReadyToExecuteNotification,
        SanitizationSuccessPowerOffNotification,
        SanitizationSuccessShutDownNotification,
        ScheduleScanFreshInstallNotification,
        ScheduleScanOneDaySnoozeNotification,
        ScheduleScanTwoDaySnoozeNotification,
        SetupMyPC,
        SilentInstallRestartNotification,
        SlowPerformance,
        SupportCaseUpdate,
        SystemRepair,
        ToolAVUnknownErrorNotification,
        ToolAntivirusNotInstalled,
        ToolNoInternetNotification,
        ToolNoOSVersion,
        ToolNotSupportedNotification,
        WinActivationPopupCanceled,
        WindowsActivationFreshInstallNotification,
        WindowsActivationOneDaySnoozeNotification,
        WindowsActivationRunNowPopupFreshInstallNotification,
        WindowsActivationRunNowPopupOneDaySnoozeNotification,
        WindowsActivationRunNowPopupTwoDaySnoozeNotification,
        WindowsActivationTwoDaySnoozeNotification
    }

    public enum ENotificationStatus
    {
        None,
        In_Progress,
        Active,
        Triggered,
        TakenAction,
        Validating,
        Valid,
        InValid,
        Success,
        SuccessAndWaitingForClosure,
        FileUploadSuccess,
        NoVulnerabilityRemaining,
        Completed,
        Expired,
        Failed,
        FailedItemRemediation,
        UnInstalled
    }

    public enum EProjectType
    {
        Consumer,
        Commercialized
    }

    public enum ELob
    {
    }

    public enum ESoftwareScanType
    {
    }

    public enum EFeatureName
    {
        Notifications,
        WACSnooze,
        SMARTASSIST,
        WarrantyCancelNotifications,
        WarrantyExpiredNotification,
        AutoUpdate,
        Article,
        FFU_RunScan,
        FFU_RunRecommendedScan,
        FFU_IsScanOptimizationsEnabled,
        FFU_Alienware,
        FFU_DPSC,
        IOTAddonScriptDownload,
        LowHealthScanPoc,
        OneHourNotification,

        // Each takeover category is a feature of its own name (NotificationUtility.PreConditionCheck parses the category).
        ExistingUser,
        DordeTorScan,
        Registration,

        // Each in-built notification is a feature of its own name (NotificationProcessor parses the name).
        DriverUpdate,
        DssUpgradeOffer,
        EcPFNoSupportPopupCanceled,
        HardwareIssue,
        MigrateErase,
        Migration,
        MigrationReminder,
        OptimizeSystem,
        OsRecoveryDownloadCompleted,
        OsRecoveryInProgress,
        OsRecoveryRebootPending,
        PCSettingUpPartnerApproval,
        PCSetupSuccessWarranty,
        PartnerApprovalPopupCanceled,
        PremiumSupportPlusUpgradeOffer,
        PupDetected,
        PupRemoval,
        RestoreMyPC,
        RestoreMyPCDownloadWaitMessage,
        RestoreMyPCLanding,
        RestoreMyPCTransitionMessage,
        RestoreMyPCUserTerminated,
        RunPassiveScanAfterInternetTimeOut,
        RunPassiveScanLaterFreshInstallNotification,
        RunPassiveScanLaterOneDaySnoozeNotification,
        RunPassiveScanLaterTwoDaySnoozeNotification,
        RunPassiveScanNowPopUpFreshInstallNotification,
        RunPassiveScanNowPopUpOneDaySnoozeNotification,
        RunPassiveScanNowPopUpTwoDaySnoozeNotification,
        SacbDtcNotBasedOnPassiveScan,
        SanitizationReadyToExecuteNotification,
        SanitizationSuccessPowerOffNotification,
        SanitizationSuccessShutDownNotification,
        ScheduleScanFreshInstallNotification,
        ScheduleScanOneDaySnoozeNotification,
        ScheduleScanTwoDaySnoozeNotification,
        SetupMyPC,
        SilentInstallRestartNotification,
        SlowPerformance,
        SupportCaseUpdate,
        SystemRepair,
        ToolAVUnknownErrorNotification,
        ToolAntivirusNotInstalled,
        ToolNoInternetNotification,
        ToolNoOSVersion,
        ToolNotSupportedNotification,
        WinActivationPopupCanceled,
        WindowsActivationFreshInstallNotification,
        WindowsActivationOneDaySnoozeNotification,
        WindowsActivationRunNowPopupFreshInstallNotification,
        WindowsActivationRunNowPopupOneDaySnoozeNotification,
        WindowsActivationRunNowPopupTwoDaySnoozeNotification,
        WindowsActivationTwoDaySnoozeNotification
    }

    public enum EServiceType
    {
        Torritix,
        HDS,
        Notification
    }

    // The first member is the default. NotificationUtility.IsSystemAcceptsNotification treats every state from
    // SystemInPowerPointPresentation up to FulscreenMediaBeingPlayed as "the system does not accept notifications",
    // so those four come last, together; every other state lies below that range.
    public enum UserNotificationState
    {
        AllowNotification,
        ENotificationEnabled,
        AllowNotificationFalse,
        NotSupportedFeature,
        NotificationSettingsDisabled,
        NotificationFailedToCheckUserStatus,
        UserInIdle,
        SystemIsIdle,
        PassiveState,
        RDPState,
        PresentationState,
        BusyState,
        HelperStateTaskbarCreationFailure,
        SystemInPowerPointPresentation,
        SystemPresententationSettingOn,
        OSPresentingFullscreenContent,
        FulscreenMediaBeingPlayed
    }

    public enum CampaignType
    {
        SELF,
        SELFCOMPLETE
    }

    public enum EFeaurePath
    {
        SAWacScripts,
        SAWac,
        TorritixNotifications,
        SCRIPT,
        NotificationAddOn,
        InBuiltAddOn
    }

    public enum NotificationType
    {
        InBuilt,
        AddOn,
        DordeTor,
        Events
    }

    public enum NotificationGroup
    {
        Login,
        Software,
        SASuggestions,
        Escalation,
        FFUIISPreload
    }

    // The plug-in names no member; the policy-manager stand-in needs one value per in-built script
    // (GetScriptFileValueForWacCardAsync / ValidateFileAsync).
    public enum EScriptFile
    {
        NotificationWac,
        NotificationCard
    }

    public enum ETakeOverNotification
    {
        ExistingUser,
        DordeTorScan,
        Registration
    }

    public enum ELaunchContext
    {
        Full,
        Notification
    }

    public enum ENextActionPeriod
    {
        Last,
        Immediate,
        InADay,
        Scheduled
    }

    public enum EMethodName
    {
        None,
        NotificationBehavior,
        PostAction,
        ValidationResult
    }

    public enum ResultType
    {
        ValidationResult,
        NotificationBehavior,
        AddOnInput,
        HandlePrimaryButtonClickWithoutUI,
        TakeOverNotificationDetails
    }

    public enum ECaseStatus
    {
        Unknown,
        Pending,
        Recommendation,
        Open,
        Requested,
        Searching,
        Scheduled,
        Dispatched,
        Cancelled,
        Closed,
        ClientClose
    }

    public enum ETakeoverNotificationKeys
    {
        QueueId,
        NotificationID,
        Category,
        NotificationType,
        FileContents,
        CaseDetails
    }

    public enum InBuiltTakeoverKey
    {
        NoOfDays
    }

    public enum UploadAddOnInfoDetails
    {
        LastMethodExecuted,
        CurrentNumberOfFailure,
        ErrorMessage,
        RetryCount,
        TorritixBackendLastMessage
    }

    public enum EScheulerJobEventName
    {
        PowerAdapter30MinsJob,
        PushOneHourNotificationJob,
        PushOneHourFreshInstallNotificationJob,
        ThirtyMinNotificationJob,
        PushSixHourNotificationsJob,
        PushSystemUnlockNotificationsJob,
        PushSystemAcceptsNotificationsJob,
        PushNetworkAvailableNotificationsJob,
        PushProcessAddonAsyncScheduledJob,
        PushThirtyDaysNotificationJob,
        PushTwentyFourHourNotificationsJob,
        PushUserLoggedInNotificationsJob,
        SixHourMissingAddOnNotificationJob
    }

    public enum EApiMessageId
    {
        OsRecoveryApplySnapshot,
        OsRecoveryPreSetup,
        GetOsRecoveryDetail
    }

    public enum EMessageTrackerkey
    {
        ResetOrRemediate,
        OsRecoveryPreSetup
    }

    public enum GracefulOutcome
    {
        InstallServiceNotAvailable
    }

    public enum OsRecoveryPreSetupResult
    {
        ERROR
    }

    public enum EFeatureSettingKeys
    {
        CSeriesNotificationsToBeDisabled
    }

    public enum ESanitizationNotificationAction
    {
        SanitizeNow,
        Cancel,
        PowerOff
    }
}
