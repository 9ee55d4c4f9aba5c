/*
 * Builds, on demand, the dependency-injection container that the notification plugin uses to
 * resolve its services. Callers go through the static Instance property, which creates the single
 * UnityResolver the first time it is read. They then read ServiceProvider, which calls Configure
 * on its first read to register each interface-to-class mapping as a singleton and build the
 * provider. Later reads return the same provider, so resolved services are shared for as long as
 * this resolver lives. The static Agent property is held here, but the registration code does not
 * touch it.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Utilities;
using Torritix.DordeTor.Client.Utilities.Contracts;
using Torritix.DordeTor.Client.AutoUpdateUtilities;
using Torritix.DordeTor.Client.SecurityHelper;
using Torritix.DordeTor.Client.ServiceRegistry;
using Microsoft.Extensions.DependencyInjection;
using IServiceProvider = System.IServiceProvider;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DiagsHelper;
using Torritix.DordeTor.Client.DownloadManager;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    /// <summary>
    /// IOC Class
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal class UnityResolver
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        private readonly ILogger Logger = LogManager.GetLogger(typeof(UnityResolver));

        /// <summary>
        /// Service provider created by this resolver.
        /// </summary>
        private IServiceProvider _serviceProvider;

        /// <summary>
        /// Agent instance
        /// </summary>
        public static IAgent Agent { get; set; }

        /// <summary>
        /// Singleton instance of this class
        /// </summary>
        private static UnityResolver instance;

        /// <summary>
        /// Prevents creating instances from outside this class.
        /// </summary>
        private UnityResolver()
        {
        }

        /// <summary>
        /// Gets Service Provider
        /// </summary>
        public IServiceProvider ServiceProvider
        {
            get
            {
                // A null field means Configure has not run yet. Configure assigns the field at its
                // end, so later reads skip straight to the return.
                if (_serviceProvider == null)
                {
                    Configure();
                }

                return _serviceProvider;
            }
        }

        /// <summary>
        /// Returns instance of UnityResolver class
        /// </summary>
        public static UnityResolver Instance
        {
            get
            {
                // The constructor is private, so this is the only place an instance is created.
                // The first read creates it and every later read returns that same object.
                if (instance == null)
                {
                    instance = new UnityResolver();
                }
                return instance;
            }
        }

        /// <summary>
        /// configures notification view plugin interfaces to classes
        /// </summary>
        private void Configure()
        {
            Logger.Info("Registering the entities");
            // Each Configure call fills a fresh collection. The getter calls Configure only while
            // the provider is null, so in sequential use this happens once.
            IServiceCollection services = new ServiceCollection();
            services.AddSingleton<IPluginResolver, PluginResolver>();
            services.AddSingleton<IDataAccessService, DataAccessService>(); // register data access service
            services.AddSingleton<IUtilityProvider, UtilityProvider>();
            services.AddSingleton<INotificationUtility, NotificationUtility>();
            services.AddSingleton<IDynamicCodeExecutor, DynamicCodeExecutor>();
            services.AddSingleton<IEncryptionDecryption, EncryptionDecryption>();
            services.AddSingleton<ICertificateUtility, CertificateUtility>();

            services.AddSingleton<IHttpClientFactoryExtn, HttpClientFactoryExtn>();
            // AddDownloadManager is an extension on IServiceCollection. It adds the download
            // manager's own registrations to this same collection, so those services come from the
            // same provider as the rest.
            services.AddDownloadManager();
            services.AddSingleton<IServiceWindowLauncher, ServiceWindowLauncher>(); // registration for window launcher utility.
            services.AddSingleton<IDllImports, DllImports>(); // registration for dll import utility class.
            services.AddSingleton<IPluginResolver, PluginResolver>();
            services.AddSingleton<INotificationProcessor, NotificationProcessor>();
            services.AddSingleton<IAutoUpdate, AutoUpdate>();
            services.AddSingleton<IRegistryUtility, RegistryUtility>();
            services.AddSingleton<IClickFeedUtility, ClickFeedUtility>();
            services.AddSingleton<INetworkConnectionChecker, NetworkConnectionChecker>();
            services.AddSingleton<IProcessUtility, ProcessUtility>();
            services.AddSingleton<IApplicationUtility, ApplicationUtility>();
            services.AddSingleton<INotificationDBUpgrade, NotificationDBUpgrade>();
            services.AddSingleton<IDependentPluginObject, DependentPluginObject>();
            services.AddSingleton<INotificationHelper, NotificationHelper>();
            services.AddSingleton<IDataSanitization, Plugin.DataSanitization.DataSanitizationManager>();
            services.AddSingleton<IExternalHelper, ExternalHelper>();
            services.AddSingleton<IMessageTracker, MessageTracker>();
            services.AddSingleton<ITerminateAgents, TerminateAgents>();
            services.AddSingleton<IDiagnosticDataTransformer, DiagnosticDataTransformer>();
            services.AddSingleton<IDiagsHelper, DiagsHelper.DiagsHelper>();
            // Building the provider fixes the set of registrations. Singletons are created on
            // their first resolution, and their constructor parameters are filled from this same
            // provider. Anything added to the collection after this line is not visible through
            // it.
            _serviceProvider = services.BuildServiceProvider();
        }
    }
}
