// Stand-in for the agent's data sanitization plug-in (Torritix.DordeTor.Client.Plugin.DataSanitization): logs the notification actions it is asked to handle.
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Logger;

namespace Torritix.DordeTor.Client.Plugin.DataSanitization
{
    public class DataSanitizationManager : IDataSanitization
    {
        private readonly ILogger Logger = LogManager.GetLogger(typeof(DataSanitizationManager));

        public Task HandleNotificationActionAsync(ENotificationName notificationName, ESanitizationNotificationAction action)
        {
            Logger.Info($"Asked to handle {action} of {notificationName}");
            return Task.CompletedTask;
        }
    }
}
