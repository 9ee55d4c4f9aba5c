/*
 * Gives the notification plugin typed access to other plugins, each looked up through
 * IPluginResolver on every property read rather than cached. Most lookups go through
 * GetInternalPlugin; HardwareDiagnostics, SreDiagnostics, DataMigration and OsRecovery go through
 * GetExternalPlugin with EServiceType.HDS. Each result is cast with as, so a caller gets null when
 * the resolver returns nothing of the requested interface. The agent passed to the resolver comes
 * from PluginConstant.Agent, captured once at construction for the first group of properties and
 * read fresh on each call from ESupport onward.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.ServiceRegistry;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    public class DependentPluginObject : IDependentPluginObject
    {
        /// <summary>
        /// Captured once from PluginConstant.Agent; if that value later changes, the properties
        /// using this field keep resolving against the captured agent.
        /// </summary>
        private readonly IAgent _NotificationAgent;
        private readonly IPluginResolver _pluginResolver;
        /// <summary>
        /// Static, so a single lock is shared by all instances; only the SreDiagnostics getter
        /// takes it.
        /// </summary>
        private static object _syncObj = new();
        public DependentPluginObject(IPluginResolver pluginResolver)
        {
            _NotificationAgent = PluginConstant.Agent;
            _pluginResolver = pluginResolver;
        }
        #region IDependentPluginObject Members

        public ICentralDataStore CentralDataStore
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(ICentralDataStore)) as ICentralDataStore; }
        }

        public IScheduler Scheduler
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IScheduler)) as IScheduler; }
        }

        public IWarranty Warranty
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IWarranty)) as IWarranty; }
        }

        public IIotPlugin IotPlugin
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IIotPlugin)) as IIotPlugin; }
        }

        public IHardwareDiagnostics HardwareDiagnostics
        {
            // Resolved as an external HDS service without the lock that SreDiagnostics uses.
            get { return _pluginResolver.GetExternalPlugin(_NotificationAgent, typeof(IHardwareDiagnostics), EServiceType.HDS) as IHardwareDiagnostics; }
        }

        public IFileUpload FileUpload
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IFileUpload)) as IFileUpload; }
        }

        public IDriverManager DriverManager
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IDriverManager)) as IDriverManager; }
        }

        public ISreDiagnostics SreDiagnostics
        {
            get
            {
                // Serializes SreDiagnostics resolution across all threads and instances, so only
                // one external lookup for it runs at a time.
                lock (_syncObj)
                {
                    return _pluginResolver.GetExternalPlugin(_NotificationAgent, typeof(ISreDiagnostics), EServiceType.HDS) as ISreDiagnostics;
                }
            }
        }


        public IRegistrationManager RegistrationManager
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IRegistrationManager)) as IRegistrationManager; }
        }

        public IPolicyManager PolicyManager
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IPolicyManager)) as IPolicyManager; }
        }

        public ISiteConfigurationManager SiteConfigurationManager
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(ISiteConfigurationManager)) as ISiteConfigurationManager; }
        }

        public IMyAccount MyAccount
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IMyAccount)) as IMyAccount; }
        }

        public IAlertManagement AlertManager
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IAlertManagement)) as IAlertManagement; }
        }

        public IScheduleScan ScheduleScan
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IScheduleScan)) as IScheduleScan; }
        }

        public IUIPlugin UIPlugin
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IUIPlugin)) as IUIPlugin; }
        }

        public IDordeTorRemediationManager RemediationManager
        {
            get { return _pluginResolver.GetInternalPlugin(_NotificationAgent, typeof(IDordeTorRemediationManager)) as IDordeTorRemediationManager; }
        }

        public IEsupport ESupport
        {
            // From here on the agent is read from PluginConstant.Agent at each call instead of the
            // captured _NotificationAgent.
            get { return _pluginResolver.GetInternalPlugin(PluginConstant.Agent, typeof(IEsupport)) as IEsupport; }
        }

        public INotificationManager NotificationManager
        {
            get { return _pluginResolver.GetInternalPlugin(PluginConstant.Agent, typeof(INotificationManager)) as INotificationManager; }
        }

        /// <summary>
        /// Get Wmi Manager Plugin
        /// </summary>
        public IWmiManager WmiManager
        {
            get { return _pluginResolver.GetInternalPlugin(PluginConstant.Agent, typeof(IWmiManager)) as IWmiManager; }
        }

        public ISelfDiagnosis SelfDiagnosis
        {
            get { return _pluginResolver.GetInternalPlugin(PluginConstant.Agent, typeof(ISelfDiagnosis)) as ISelfDiagnosis; }
        }

        public IDataMigration DataMigration
        {
            // External HDS lookup; like the others, it returns null when the resolver result is
            // not an IDataMigration.
            get { return _pluginResolver.GetExternalPlugin(PluginConstant.Agent, typeof(IDataMigration), EServiceType.HDS) as IDataMigration; }
        }

        public IBiosCredentialManager BiosCredentialManager
        {
            get { return _pluginResolver.GetInternalPlugin(PluginConstant.Agent, typeof(IBiosCredentialManager)) as IBiosCredentialManager; }
        }

        public IOsRecovery OsRecovery
        {
            get { return _pluginResolver.GetExternalPlugin(PluginConstant.Agent, typeof(IOsRecovery), EServiceType.HDS) as IOsRecovery; }
        }

        public IDataSanitization DataSanitization
        {
            get { return _pluginResolver.GetInternalPlugin(PluginConstant.Agent, typeof(IDataSanitization)) as IDataSanitization; }
        }
        #endregion
    }
}
