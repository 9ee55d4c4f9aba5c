// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: the service's launcher of user-session programs (DordeTorAppWire.exe), over System.Diagnostics.Process.
using System.Diagnostics;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Utilities.Contracts;

namespace Torritix.DordeTor.Client.Utilities
{
    public class ServiceWindowLauncher : IServiceWindowLauncher
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ServiceWindowLauncher));
        private static readonly TimeSpan MaxRunTime = TimeSpan.FromMinutes(2);

        // Runs ExePath with Arguments (there is no other user session here: it runs as this process does), waits, puts the
        // trimmed standard output into Output; true when it ran and exited with 0.
        public bool LaunchProcessAndReadStdOutput(LaunchProcessArguments arguments)
        {
            if (string.IsNullOrWhiteSpace(arguments?.ExePath))
            {
                Logger.Error("No program given to launch");
                return false;
            }
            try
            {
                var startInfo = new ProcessStartInfo(arguments.ExePath, arguments.Arguments ?? string.Empty)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using Process process = Process.Start(startInfo);
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                Task<string> error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(MaxRunTime))
                {
                    process.Kill(true);
                    Logger.Error($"{arguments.ExePath} did not end within {MaxRunTime.TotalSeconds} s and was stopped");
                    return false;
                }
                arguments.Output = output.GetAwaiter().GetResult().Trim();
                string errorText = error.GetAwaiter().GetResult().Trim();
                if (process.ExitCode != 0)
                {
                    Logger.Error($"{arguments.ExePath} exited with {process.ExitCode}: {errorText}");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not launch {arguments.ExePath}: {ex.Message}");
                return false;
            }
        }

        // Root on Unix, an elevated administrator on Windows.
        public bool CheckAdminPrivilegesForCurrentUser() => Environment.IsPrivilegedProcess;
    }
}
