// Stand-in for the agent's policy manager plug-in (Torritix.DordeTor.Client.Plugin.Policy): feature states (on unless the host turns one off) and the in-built notification scripts.
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Utilities;

namespace Torritix.DordeTor.Client.Plugin.Policy
{
    public class PolicyManager : IPolicyManager
    {
        public const string WacScriptFileName = "NotificationWac.csx";
        public const string CardScriptFileName = "NotificationCard.csx";
        private readonly string _programDataDir;

        public PolicyManager(string programDataDir)
        {
            _programDataDir = programDataDir;
        }

        public HashSet<EFeatureName> DisabledFeatures { get; } = new();

        public Task<bool> GetFeatureStateAsync(EFeatureName featureName, ELaunchContext launchContext = ELaunchContext.Full)
        {
            lock (DisabledFeatures)
            {
                return Task.FromResult(!DisabledFeatures.Contains(featureName));
            }
        }

        public Task<(string, string)> GetWacAndCardFileNameAsync() => Task.FromResult((WacScriptFileName, CardScriptFileName));

        public Task<(EScriptFile, EScriptFile)> GetScriptFileValueForWacCardAsync() => Task.FromResult((EScriptFile.NotificationWac, EScriptFile.NotificationCard));

        public Task<bool> ValidateFileAsync(EScriptFile scriptFile)
        {
            string fileName = scriptFile == EScriptFile.NotificationWac ? WacScriptFileName : CardScriptFileName;
            return Task.FromResult(File.Exists(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.InBuiltAddOn, _programDataDir), fileName)));
        }

        public Task<List<string>> GetFeatureSettingsAsync(EFeatureSettingKeys featureSettingKey) => Task.FromResult(new List<string>());
    }
}
