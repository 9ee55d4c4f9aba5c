/*
 * Keeps plugin-wide values in one static class. Agent, CodeFileName and CabFileName are settable
 * static properties, so a change made anywhere is seen by every user in the process. The rest are
 * compile-time constants and two enums.
 */
using Torritix.Client.Framework.Interfaces;

namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{
    public static class PluginConstant
    {
        /// <summary>
        /// Has no initial value, so it is null until something assigns it.
        /// </summary>
        public static IAgent Agent { get; set; }
        public static string CodeFileName { get; set; } = "Notification.csx";
        public static string CabFileName { get; set; } = "Notification.cab";
        public const string NotificationAppId = "TorritixInc.TorritixDordeTorforPCs_htrsf667h5kn2!App";
        public const string NotificationPageName = "Notification";

        /// <summary>
        /// Constants are copied into calling assemblies at compile time, so changing a range bound
        /// requires recompiling the code that uses it.
        /// </summary>
        public const int PredefinedAddOnStartRange = 1001;

        public const int PredefinedAddOnEndRange = 10000;

        /// <summary>
        /// No explicit values are given, so members number from zero in declaration order:
        /// Maximized is 0, Normal 1 and Minimized 2.
        /// </summary>
        public enum LaunchMode
        {
            Maximized,
            Normal,
            Minimized
        }
        /// <summary>
        /// Members number from zero in order, from Home as 0 to SlowPerformanceBot as 37. Inserting
        /// or reordering members shifts every later value.
        /// </summary>
        public enum LaunchAction
        {
            Home,
            ScheduleScanConfirm,
            ScheduleScanRun,
            eSupportDefaultScan,
            eSupportFullScan,
            eSupportComponentScan,
            UpdateDriver,
            Troubleshoot,
            SetupPCPanel,
            RestoreMyPC,
            HwIssueDetails,
            GetSupport,
            Settings,
            Restart,
            OpenCaseUI,
            DriverDetails,
            OptimizeSystem,
            ttkComponentScan,
            FixPup,
            WacHome,
            NotifyAsync,
            ScheduleScanProgress,
            HomeFromNotification,
            MigrationHome,
            SettingsExpandSystemRepair,
            MigrateEraseLandingPage,
            OsRecoveryInProgress,
            OsRecoveryCompleted,
            iottermsandcondition,
            IotExpandDriverDownloadScan,
            IotExpanddriverdetails,
            IotExpandHardwareScan,
            IotExpandFULLHWSCAN,
            IotExpandhwremediation,
            premiumsupportplusupgradeoffer,
            prosupportplusupgradeoffer,
            dssupgradeoffer,
            SlowPerformanceBot
        }
        public const string AddOnName = "[#$AddOnName]";
    }
}
