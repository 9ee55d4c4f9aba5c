// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: namespaces the plug-in only imports (one placeholder type each, nothing of them is used).
namespace Torritix.DordeTor.Client.Utilities.SettingsMonitor.Contracts
{
    public static class SettingsMonitorContractsNamespace
    {
    }
}

namespace Torritix.DordeTor.Client.Utilities.Scheduler.Factories
{
    public static class SchedulerFactoriesNamespace
    {
    }
}

namespace Torritix.DordeTor.Client.Utilities.Models.PluginMessages.Scheduler
{
    public static class PluginMessagesSchedulerNamespace
    {
    }
}

namespace Torritix.DordeTor.Client.Utilities.Helpers
{
    public static class HelpersNamespace
    {
    }
}

namespace Torritix.DordeTor.Client.Utilities.File
{
    public static class FileNamespace
    {
    }
}
