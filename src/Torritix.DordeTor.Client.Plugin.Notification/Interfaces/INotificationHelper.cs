using Torritix.DordeTor.Client.Plugin.Notification.Models;

namespace Torritix.DordeTor.Client.Plugin.Notification.Interfaces
{
    /// <summary>
    /// Interface for providing an instance of the Notification Helper class.
    /// </summary>
    public interface INotificationHelper
    {
        /// <summary>
        /// Instance of class used for performing database operations.
        /// </summary>
        IDataAccessService DataAccessService { get; }

        /// <summary>
        /// Instance of class used for dynamically executing a script.
        /// </summary>
        IDynamicCodeExecutor DynamicCodeExecutor { get; }

        /// <summary>
        /// Instance of class used for triggering the other plugin methods.
        /// </summary>
        IDependentPluginObject DependentPluginObject { get; }

        /// <summary>
        /// Get-only like the other members; the implementation supplies the instance.
        /// </summary>
        IUtilityProvider UtilityProvider { get; }

        /// <summary>
        /// Processor that runs notifications, exposed here so holders of this helper can reach it.
        /// </summary>
        INotificationProcessor NotificationProcessor { get; }
    }
}
