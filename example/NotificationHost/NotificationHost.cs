/*
 * Sets up a data folder and an Agent that holds the plug-ins the notification plug-in asks for,
 * then starts that plug-in and waits until it is ready. The constructor points process-wide static
 * settings (log file, data store folder, add-on cab URL and path, current directory) at this
 * folder. It copies the bundled scripts in, registers each plug-in under its contract, and marks
 * the store as not first-start when an earlier database exists. Start must run after construction;
 * it adds the NotificationManager last and polls it.
 */
using Torritix.DordeTor.Client.Agent;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.AutoUpdateUtilities;
using Torritix.DordeTor.Client.DataStore;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Plugin.CentralDataStore;
using Torritix.DordeTor.Client.Plugin.DataSanitization;
using Torritix.DordeTor.Client.Plugin.Notification;
using Torritix.DordeTor.Client.Plugin.Policy;
using Torritix.DordeTor.Client.Utilities;

namespace NotificationHost
{
    /// <summary>
    /// The agent's side of the plug-in: folders, the stand-in agent with its plug-ins, and the plug-in started on them.
    /// </summary>
    public class NotificationHost
    {
        private const string InBuiltScriptsFolder = "Scripts";

        public NotificationHost(string dataFolder, string addOnCabUrl = null)
        {
            // Resolved before the current directory changes further down, so a relative dataFolder
            // still means the caller's working directory.
            DataFolder = Path.GetFullPath(dataFolder);
            ProgramDataDir = Path.Combine(DataFolder, "ProgramData");
            InstallBinDir = Path.Combine(DataFolder, "bin");
            // CreateDirectory also creates any missing parents, including DataFolder, and does
            // nothing for a folder that already exists.
            Directory.CreateDirectory(ProgramDataDir);
            Directory.CreateDirectory(InstallBinDir);
            LogManager.LogFilePath = Path.Combine(DataFolder, "NotificationManager.log");
            DataStoreSettings.DataFolder = DataFolder;

            string inBuiltFolder = FolderPath.GetFolderPath(EFeaurePath.InBuiltAddOn, ProgramDataDir);
            // Every file in the Scripts folder beside the executable is copied; overwrite true
            // replaces copies from an earlier run, and a missing Scripts folder makes GetFiles
            // throw.
            foreach (string script in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, InBuiltScriptsFolder)))
            {
                File.Copy(script, Path.Combine(inBuiltFolder, Path.GetFileName(script)), true);
            }
            string appWire = Path.Combine(InstallBinDir, Torritix.DordeTor.Client.Constants.DordeTorAppWire);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "DordeTorAppWire.sh"), appWire, true);
            // Adds execute rights for user, group and others while keeping the file's other mode
            // bits; .NET throws PlatformNotSupportedException for these Unix mode calls on
            // Windows.
            File.SetUnixFileMode(appWire, File.GetUnixFileMode(appWire) | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
            AutoUpdate.AddOnCabUrl = addOnCabUrl;
            AutoUpdate.AddOnCabFilePath = Path.Combine(FolderPath.GetFolderPath(EFeaurePath.NotificationAddOn, ProgramDataDir), "DordeTorAddOn_V4.cab");
            // Process-wide: from here on, relative paths anywhere in the process resolve against
            // the program's folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            // Created before the database check below, because that check writes into this store.
            CentralDataStore = new CentralDataStore(ProgramDataDir, InstallBinDir);
            PolicyManager = new PolicyManager(ProgramDataDir);
            // The agent's store keeps these across service starts: a folder that holds the plug-in's database was started on before.
            if (File.Exists(Path.Combine(DataFolder, "NotificationManager.db")))
            {
                CentralDataStore.IsFirstServiceStart = false;
                CentralDataStore.SaveAppSettingValueAsync(EAppSetting.DBInstallationFlag, "true", false);
            }
            // Each plug-in is keyed by its contract type, so a later AddPlugin with the same
            // contract replaces the earlier one.
            Agent.AddPlugin<ICentralDataStore>(CentralDataStore);
            Agent.AddPlugin<IPolicyManager>(PolicyManager);
            Agent.AddPlugin<IScheduler>(Scheduler);
            Agent.AddPlugin<IIotPlugin>(IotPlugin);
            Agent.AddPlugin<IScheduleScan>(ScheduleScan);
            Agent.AddPlugin<IDordeTorRemediationManager>(RemediationManager);
            Agent.AddPlugin<IOsRecovery>(OsRecovery);
            Agent.AddPlugin<IDataSanitization>(new DataSanitizationManager());
        }

        public string DataFolder { get; }
        public string ProgramDataDir { get; }
        public string InstallBinDir { get; }
        public Agent Agent { get; } = new Agent();
        public CentralDataStore CentralDataStore { get; }
        public PolicyManager PolicyManager { get; }
        public Torritix.DordeTor.Client.Plugin.Scheduler.Scheduler Scheduler { get; } = new();
        public IotPlugin IotPlugin { get; } = new();
        public ScheduleScan ScheduleScan { get; } = new();
        public RemediationManager RemediationManager { get; } = new();
        public OsRecovery OsRecovery { get; } = new() { Details = new OsRecoveryDetails { PreSetupResult = "Success", RecoveryStatus = "Ready" } };
        /// <summary>
        /// Stays null until Start runs.
        /// </summary>
        public NotificationManager NotificationManager { get; private set; }

        /// <summary>
        /// Loads and starts the plug-in, then waits until it answers and has registered for the agent's events.
        /// </summary>
        public NotificationManager Start()
        {
            NotificationManager = new NotificationManager(Agent);
            Agent.AddPlugin<INotificationManager>(NotificationManager);
            NotificationManager.OnStartPlugin();
            // Polling every 100 ms checks readiness about 600 times before the minute runs out.
            // Ready means both that NotificationIdleTime has a non-empty value and that at least
            // one agent event has a handler.
            DateTime deadline = DateTime.Now.AddMinutes(1);
            while (DateTime.Now < deadline)
            {
                // GetResult blocks this thread and rethrows a failed task's exception directly,
                // not wrapped in an AggregateException.
                if (!string.IsNullOrEmpty(NotificationManager.GetAppSettingsValueAsync(EAppSetting.NotificationIdleTime).GetAwaiter().GetResult()) && Agent.RegisteredEvents.Count > 0)
                {
                    return NotificationManager;
                }
                Thread.Sleep(100);
            }
            // On timeout the plug-in has already been started and stays registered with the Agent.
            throw new TimeoutException("The notification plug-in did not answer within a minute.");
        }
    }
}
