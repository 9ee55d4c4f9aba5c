// Stand-in for the agent's central data store plug-in (Torritix.DordeTor.Client.Plugin.CentralDataStore): install, device, warranty, asset, case and registration details the host gives, and its own app settings.
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;

namespace Torritix.DordeTor.Client.Plugin.CentralDataStore
{
    public class CentralDataStore : ICentralDataStore
    {
        // The user has turned presence on, which add-ons need.
        private readonly Dictionary<EAppSetting, string> _appSettings = new() { { EAppSetting.ActivatePresence, "true" } };

        public CentralDataStore(string programDataDir, string installBinDir)
        {
            InstallDetails = new InstallDetails
            {
                ProgramDataDir = programDataDir,
                InstallBinDir = installBinDir,
                InstallDateTime = DateTime.Now,
                ProjectType = EProjectType.Consumer,
                Version = "4.0.0"
            };
        }

        public InstallDetails InstallDetails { get; }
        public DeviceDetails DeviceDetails { get; } = new DeviceDetails { Platform = "Laptop", OOBEDate = DateTime.Now };
        public RegisterResponse Registration { get; set; } = new RegisterResponse();
        public List<CaseDetails> Cases { get; } = new();
        public bool IsFirstServiceStart { get; set; } = true;

        public Task<InstallDetails> GetInstallDetailsAsync() => Task.FromResult(InstallDetails);
        public Task<WarrantyDetails> GetWarrantyAsync() => Task.FromResult(new WarrantyDetails());
        public Task<List<WarrantyDetails>> GetWarrantyListAsync() => Task.FromResult(new List<WarrantyDetails> { new WarrantyDetails() });
        public Task<DeviceDetails> GetDeviceDetailsAsync() => Task.FromResult(DeviceDetails);
        public Task<AssetDetails> GetAssetDetailsAsync() => Task.FromResult(new AssetDetails());
        public Task<EProjectType> GetSubClientTypeAsync() => Task.FromResult(InstallDetails.ProjectType);
        public Task<bool> IsUIConnectedAsync() => Task.FromResult(false);
        public Task<bool> IsUIBusyAsync() => Task.FromResult(false);
        public Task<bool> CheckIfFirstServiceStartAsync() => Task.FromResult(IsFirstServiceStart);
        public Task<List<CaseDetails>> GetCaseDetailsAsync() => Task.FromResult(Cases);
        public Task<long> GetLastHwScanTimeAsync() => Task.FromResult(0L);
        public Task<RegisterResponse> GetRegistrationDetailsAsync() => Task.FromResult(Registration);
        public Task<Proxy> GetProxyAsync() => Task.FromResult(new Proxy());

        public Task<string> GetAppSettingsValueAsync(EAppSetting appSetting)
        {
            lock (_appSettings)
            {
                return Task.FromResult(_appSettings.GetValueOrDefault(appSetting));
            }
        }

        public Task<bool> SaveAppSettingValueAsync(EAppSetting appSetting, string value, bool needsEncryption)
        {
            lock (_appSettings)
            {
                _appSettings[appSetting] = value;
            }
            return Task.FromResult(true);
        }
    }
}
