// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: contracts of the agent's utility services.
using Torritix.DordeTor.Client.DomainModel;

namespace Torritix.DordeTor.Client.Utilities.Contracts
{
    public interface IServiceWindowLauncher
    {
        bool LaunchProcessAndReadStdOutput(LaunchProcessArguments arguments);
        bool CheckAdminPrivilegesForCurrentUser();
    }

    public interface IProcessUtility
    {
        void RestartSystem(string seconds);
    }

    public interface IApplicationUtility
    {
        void LaunchUIHelper(string installBinDir, string arguments, bool waitForExit);
    }

    public interface IClickFeedUtility
    {
        void GenerateClickFeedData(List<ClickFeedLogs> clickFeedLogs, DeviceDetails deviceDetails, WarrantyDetails warrantyDetails, InstallDetails installDetails);
    }

    public interface IMessageTracker
    {
        void Register(EMessageTrackerkey key, Action onTimeout, int timeoutInSeconds);
        void UnRegister(EMessageTrackerkey key);
        void ResetProgress(EMessageTrackerkey key);
    }

    public interface IHttpClientFactoryExtn
    {
    }

    public interface IDllImports
    {
    }

    public interface IRegistryUtility
    {
    }

    public interface INetworkConnectionChecker
    {
    }
}
