// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: system restart (logged, never done).
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Utilities.Contracts;

namespace Torritix.DordeTor.Client.Utilities
{
    public class ProcessUtility : IProcessUtility
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ProcessUtility));

        public void RestartSystem(string seconds) => Logger.Info($"Asked to restart the system in {seconds} s");
    }
}
