// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: launching the UI helper in the user's session (logged, never done).
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Utilities.Contracts;

namespace Torritix.DordeTor.Client.Utilities
{
    public class ApplicationUtility : IApplicationUtility
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ApplicationUtility));

        public void LaunchUIHelper(string installBinDir, string arguments, bool waitForExit) =>
            Logger.Info($"Asked to launch the UI helper from {installBinDir} with '{arguments}' (wait: {waitForExit})");
    }
}
