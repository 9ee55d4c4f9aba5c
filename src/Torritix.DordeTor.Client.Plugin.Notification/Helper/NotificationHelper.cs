/*
 * Exposes the notification plugin's data access, script execution, dependent-plugin, utility and
 * processor services through properties. Each get resolves the service from the shared
 * UnityResolver.Instance provider.
 */
using Torritix.DordeTor.Client.AutoObjectMapper;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Microsoft.Extensions.DependencyInjection;
using static Torritix.DordeTor.Client.Plugin.Notification.Helper.UnityResolver;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    public class NotificationHelper : INotificationHelper
    {
        public IDataAccessService DataAccessService { get { return Instance.ServiceProvider.GetService<IDataAccessService>(); } }
        /// <summary>
        /// Resolved on every read, so nothing is cached here. The property returns null if
        /// IDynamicCodeExecutor is not registered.
        /// </summary>
        public IDynamicCodeExecutor DynamicCodeExecutor { get { return Instance.ServiceProvider.GetService<IDynamicCodeExecutor>(); } }

        public IDependentPluginObject DependentPluginObject { get { return Instance.ServiceProvider.GetService<IDependentPluginObject>(); } }

        public IUtilityProvider UtilityProvider { get { return Instance.ServiceProvider.GetService<IUtilityProvider>(); } }

        public INotificationProcessor NotificationProcessor { get { return Instance.ServiceProvider.GetService<INotificationProcessor>(); } }
    }
}
