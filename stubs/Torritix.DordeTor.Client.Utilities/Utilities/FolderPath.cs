// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: folder paths of the agent's features.
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Logger;

namespace Torritix.DordeTor.Client.Utilities
{
    public static class FolderPath
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(FolderPath));

        // An add-on is written under NotificationAddOn and read under SAWac and SCRIPT: one folder. InBuiltAddOn and SAWacScripts
        // hold the in-built scripts. The folder is created when missing.
        public static string GetFolderPath(EFeaurePath feature, string programDataDir)
        {
            if (string.IsNullOrWhiteSpace(programDataDir))
            {
                Logger.Error($"No ProgramData folder given for {feature}");
                return null;
            }
            string folder = Path.Combine(programDataDir, feature switch
            {
                EFeaurePath.NotificationAddOn or EFeaurePath.SAWac or EFeaurePath.SCRIPT => "AddOns",
                EFeaurePath.InBuiltAddOn or EFeaurePath.SAWacScripts => "InBuiltScripts",
                EFeaurePath.TorritixNotifications => "TorritixNotifications",
                _ => feature.ToString()
            });
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not create folder {folder}: {ex.Message}");
            }
            return folder;
        }
    }
}
