using Torritix.DordeTor.Client.AgentContracts;

namespace Torritix.DordeTor.Client.Plugin.Notification.Interfaces
{
    /// <summary>
    /// Interface for NotificationHelper object to be used in CSX files.
    /// </summary>
    public interface IDependentPluginObject
    {
        /// <summary>
        /// Object to access the methods in the centralDataStore plugin.
        /// </summary>
        ICentralDataStore CentralDataStore { get; }

        /// <summary>
        /// Object to access the methods in the scheduler plugin.
        /// </summary>
        IScheduler Scheduler { get; }

        /// <summary>
        /// Object to access the methods in the warranty plugin.
        /// </summary>
        IWarranty Warranty { get; }

        /// <summary>
        /// Object to access the methods in the myAccount plugin.
        /// </summary>
        IMyAccount MyAccount { get; }

        /// <summary>
        /// Object to access the methods in the Hardware Diagnostics plugin.
        /// </summary>
        IHardwareDiagnostics HardwareDiagnostics { get; }

        /// <summary>
        /// Object to access the methods in the DriverManager plugin
        /// </summary>
        IDriverManager DriverManager { get; }

        /// <summary>
        /// Object to access the methods in the SRE Diagnostics plugin
        /// </summary>
        ISreDiagnostics SreDiagnostics { get; }

        /// <summary>
        /// Object to access the methods in the RegistrationManager plugin.
        /// </summary>
        IRegistrationManager RegistrationManager { get; }

        /// <summary>
        /// Object to access the methods in the SiteConfigurationManager plugin.
        /// </summary>
        ISiteConfigurationManager SiteConfigurationManager { get; }

        /// <summary>
        /// Object to access the methods in the policy manager plugin.
        /// </summary>
        IPolicyManager PolicyManager { get; }
        
        /// <summary>
        /// Object to access the methods in AlertManagement plugin.
        /// </summary>
        IAlertManagement AlertManager { get; }

        /// <summary>
        /// Object to access the methods in SRS plugin
        /// </summary>
        IScheduleScan ScheduleScan { get; }

        /// <summary>
        /// Object to access the methods in UIPlugin.
        /// </summary>
        IUIPlugin UIPlugin { get; }

        /// <summary>
        /// Object to access the methods in IotPlugin.
        /// </summary>
        IIotPlugin IotPlugin { get; }

        /// <summary>
        ///  Object to access the methods in FileUpload.
        /// </summary>
        IFileUpload FileUpload { get; }

        /// <summary>
        ///  Object to access the methods in RemediationManager.
        /// </summary>
        IDordeTorRemediationManager RemediationManager { get; }

        /// <summary>
        ///  Object to access the methods in Esupport.
        /// </summary>
        IEsupport ESupport { get; }

        /// <summary>
        ///  Object to access the methods in NotificationManager.
        /// </summary>
        INotificationManager NotificationManager { get; }

        /// <summary>
        ///  Object to access the methods in WmiManager.
        /// </summary>
        IWmiManager WmiManager { get; }

        /// <summary>
        /// Object to access the methods in SelfDiagnosis.
        /// </summary>
        ISelfDiagnosis SelfDiagnosis { get; }

        /// <summary>
        /// Object to access the methods in DataMigration.
        /// </summary>
        IDataMigration DataMigration { get; }

        /// <summary>
        /// Object to access the methods in BiosCredentialManager.
        /// </summary>
        IBiosCredentialManager BiosCredentialManager { get; }

        /// <summary>
        /// Object to access the methods in OsRecovery.
        /// </summary>
        IOsRecovery OsRecovery { get; }

        /// <summary>
        /// Object to access the methods in DataSanitization.
        /// </summary>
        IDataSanitization DataSanitization { get; }

    }
}
