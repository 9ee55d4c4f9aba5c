// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: the helpers add-on scripts and the plug-in call (add-on files, JSON, processes, agent data).
using System.Diagnostics;
using System.Globalization;
using System.Text.Json;
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.DriverUpdate;
using Torritix.DordeTor.Client.DomainModel.FullSysInfo;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.SecurityHelper;
using Torritix.DordeTor.Client.Utilities.Contracts;
using Torritix.DordeTor.Client.XmlSchemaDefinition.Generated;

namespace Torritix.DordeTor.Client.Utilities.AddOnUtility
{
    // Hardware, DDV summary files, the registry, uploads and the other plug-ins' own data can't be had here: those members give
    // false, null, default or an empty list.
    public static class ScriptUtilityProvider
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ScriptUtilityProvider));
        private const string CSharpScriptFileName = "Notification.csx";
        // The data store's member that runs a SELECT and returns its rows, reached by reflection like the others.
        private const string SelectQueryMethodName = "RunSqlSelectQuery";
        private static readonly EnumerationOptions AnyCase = new() { MatchCasing = MatchCasing.CaseInsensitive };

        public static string ReadScript(string path)
        {
            try
            {
                return System.IO.File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not read script {path}: {ex.Message}");
                return null;
            }
        }

        public static AddonFileType GetAddonFileType(string notificationId, string folder) => FindAddOnFile(notificationId, folder).fileType;

        public static string GetAddOnScriptFilePath(string notificationId, string folder) => FindAddOnFile(notificationId, folder).path;

        // <folder>/<id>/Notification.csx, else its first .ps1, .cab or .html; with none of them, the path the .csx would have.
        private static (AddonFileType fileType, string path) FindAddOnFile(string notificationId, string folder)
        {
            string addOnFolder = Path.Combine(folder ?? string.Empty, notificationId ?? string.Empty);
            string csxPath = Path.Combine(addOnFolder, CSharpScriptFileName);
            try
            {
                if (!Directory.Exists(addOnFolder))
                {
                    return (AddonFileType.HtmlCode, csxPath);
                }
                string csx = Directory.GetFiles(addOnFolder, CSharpScriptFileName, AnyCase).FirstOrDefault();
                if (csx != null)
                {
                    return (AddonFileType.CSharpScript, csx);
                }
                foreach (var (fileType, pattern) in new[] { (AddonFileType.PowershellScript, "*.ps1"), (AddonFileType.Cab, "*.cab"), (AddonFileType.HtmlCode, "*.html") })
                {
                    string file = Directory.GetFiles(addOnFolder, pattern, AnyCase).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault();
                    if (file != null)
                    {
                        return (fileType, file);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not look into {addOnFolder}: {ex.Message}");
            }
            return (AddonFileType.HtmlCode, csxPath);
        }

        // A file or a whole folder; false when nothing was there or it could not be deleted.
        public static bool DeleteFiles(string path)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                    return true;
                }
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    return true;
                }
                Logger.Info($"Nothing to delete at {path}");
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not delete {path}: {ex.Message}");
            }
            return false;
        }

        public static bool WriteToJsonFile(string filePath, object obj)
        {
            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                Directory.CreateDirectory(folder);
                System.IO.File.WriteAllText(filePath, JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), new JsonSerializerOptions { WriteIndented = true }));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not write JSON file {filePath}: {ex.Message}");
                return false;
            }
        }

        // <folder of featurePath>/<id>/<Locale>.html, else the first .html there.
        public static string GetTakeoverHtmlContents(string notificationId, ICentralDataStore centralDataStore, EFeaurePath featurePath)
        {
            try
            {
                string folder = Path.Combine(FolderPath.GetFolderPath(featurePath, centralDataStore.GetInstallDetailsAsync().GetAsyncResult()?.ProgramDataDir), notificationId);
                string locale = centralDataStore.GetAppSettingsValueAsync(EAppSetting.Locale).GetAsyncResult();
                string localised = Path.Combine(folder, $"{(string.IsNullOrWhiteSpace(locale) ? "en-US" : locale)}.html");
                string file = System.IO.File.Exists(localised) ? localised : Directory.Exists(folder) ? Directory.GetFiles(folder, "*.html", AnyCase).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault() : null;
                return file == null ? null : System.IO.File.ReadAllText(file);
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not read the takeover html of {notificationId}: {ex.Message}");
                return null;
            }
        }

        public static string GetUserProfileAppDataPath() => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        // Add-on data is a JSON array of {"Key":..,"Value":..}; its elements come back as JsonElements.
        public static object ConvertAddOnDataStringToObject(string addOnData)
        {
            try
            {
                return JsonSerializer.Deserialize<List<object>>(addOnData) ?? new List<object>();
            }
            catch (Exception ex)
            {
                Logger.Error($"Add-on data is not a JSON array: {ex.Message}");
                return new List<object>();
            }
        }

        // The add-on data that carries a message for the backend (read back with ReadAddOnDataKeyValue).
        public static List<object> GenerateAddOnMessage(string message) =>
            new() { new KeyValuePair<string, string>(nameof(UploadAddOnInfoDetails.TorritixBackendLastMessage), message) };

        // The value of key in add-on data: an array of {"Key","Value"} entries, or a plain JSON object.
        public static string ReadAddOnDataKeyValue(string addOnData, string key)
        {
            if (string.IsNullOrWhiteSpace(addOnData) || string.IsNullOrWhiteSpace(key))
            {
                return null;
            }
            try
            {
                using JsonDocument document = JsonDocument.Parse(addOnData);
                JsonElement root = document.RootElement;
                if (root.ValueKind == JsonValueKind.Object)
                {
                    return root.TryGetProperty(key, out JsonElement value) ? AsString(value) : null;
                }
                if (root.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in root.EnumerateArray())
                    {
                        if (item.ValueKind == JsonValueKind.Object && item.TryGetProperty("Key", out JsonElement itemKey) && itemKey.ValueKind == JsonValueKind.String
                            && itemKey.GetString() == key && item.TryGetProperty("Value", out JsonElement value))
                        {
                            return AsString(value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not read {key} from add-on data: {ex.Message}");
            }
            return null;
        }

        private static string AsString(JsonElement value) => value.ValueKind switch
        {
            JsonValueKind.String => value.GetString(),
            JsonValueKind.Null or JsonValueKind.Undefined => null,
            _ => value.GetRawText()
        };

        // The product's string tables are absent: the key stands for its text in every language.
        public static string GetResouceValue(string key, string saLanguage) => key;

        // Valid unless InValid (any case) or no status.
        public static bool CheckIsAddOnValid(string addOnStatus) =>
            !string.IsNullOrWhiteSpace(addOnStatus) && !string.Equals(addOnStatus.Trim(), nameof(ENotificationStatus.InValid), StringComparison.OrdinalIgnoreCase);

        public static string GetUtcDateFormatString() => DateTime.UtcNow.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);

        public static void ScriptLogging(Enum level, string content)
        {
            switch (level?.ToString())
            {
                case "Error":
                    Logger.Error(content);
                    break;
                case "Warning":
                    Logger.Warning(content);
                    break;
                case "Debug":
                    Logger.Debug(content);
                    break;
                default:
                    Logger.Info(content);
                    break;
            }
        }

        // Runs a SELECT on the database through UnitOfWork<T>, T being the named class of the plug-in's assembly (as DataAccessService.RunSqlCommand does for updates).
        public static List<object> ProcessDordeTorDbRead(DordeTorDB dordeTorDB, string sqlQuery, Type pluginType, string fullClassName, Type unboundUnitOfWork)
        {
            try
            {
                Type marker = pluginType?.Assembly.GetType(fullClassName);
                if (marker == null || unboundUnitOfWork == null)
                {
                    Logger.Error($"No class {fullClassName} in the assembly of {pluginType?.FullName ?? "(no plug-in)"}");
                    return new List<object>();
                }
                Type type = unboundUnitOfWork.MakeGenericType(marker);
                if (type.GetMethod(SelectQueryMethodName) == null)
                {
                    Logger.Error($"The data store has no {SelectQueryMethodName}(string)");
                    return new List<object>();
                }
                // The notification plug-in's database is its own file; the other plug-ins' are named after their database.
                object unitOfWork = Activator.CreateInstance(type, dordeTorDB == DordeTorDB.NOTIFICATION ? "NotificationManager.db" : dordeTorDB + ".db", false);
                type.GetMethod("BeginTransaction").Invoke(unitOfWork, null);
                try
                {
                    var rows = (System.Collections.IEnumerable)type.GetMethod(SelectQueryMethodName).Invoke(unitOfWork, new object[] { sqlQuery });
                    List<object> result = rows?.Cast<object>().ToList() ?? new List<object>();
                    type.GetMethod("CommitTransaction").Invoke(unitOfWork, null);
                    return result;
                }
                catch
                {
                    type.GetMethod("RollbackTransaction").Invoke(unitOfWork, null);
                    throw;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not read {dordeTorDB} with '{sqlQuery}': {(ex.InnerException ?? ex).Message}");
                return new List<object>();
            }
        }

        // There is no other user session here: the program runs as this process does. The number is the exit code, or the process id when not waited for.
        public static (bool, int) LaunchProcessInUserContext(string fileName, string arguments, bool waitForExit, IServiceWindowLauncher serviceWindowLauncher) =>
            RunProcess(fileName, arguments, waitForExit, null);

        // Exit code (or process id when not waited for); -1 when it could not start. A user to run as can't be switched to here.
        public static int StartProcess(string fileName, string arguments, bool waitForExit, IServiceWindowLauncher serviceWindowLauncher, string runAs, string workingDirectory)
        {
            if (!string.IsNullOrWhiteSpace(runAs))
            {
                Logger.Info($"Asked to run {fileName} as {runAs}; it runs as the current user");
            }
            return RunProcess(fileName, arguments, waitForExit, workingDirectory).Item2;
        }

        private static (bool, int) RunProcess(string fileName, string arguments, bool waitForExit, string workingDirectory)
        {
            try
            {
                using Process process = Process.Start(new ProcessStartInfo(fileName, arguments ?? string.Empty) { UseShellExecute = false, WorkingDirectory = workingDirectory ?? string.Empty });
                if (!waitForExit)
                {
                    return (true, process.Id);
                }
                process.WaitForExit();
                return (true, process.ExitCode);
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not start {fileName}: {ex.Message}");
                return (false, -1);
            }
        }

        public static void RestartSystem(IProcessUtility processUtility, int restartInSeconds) => processUtility?.RestartSystem(restartInSeconds.ToString(CultureInfo.InvariantCulture));

        public static bool VerifyFileSignature(string filePath, ICertificateUtility certificateUtility) => certificateUtility?.ValidateFileCertificate(filePath) ?? false;

        public static string ReadCdsAppSettingValue(EAppSetting key, ICentralDataStore centralDataStore) =>
            FromCentralDataStore(() => centralDataStore.GetAppSettingsValueAsync(key).GetAsyncResult(), null);

        public static bool SaveCdsAppSettingValue(EAppSetting key, string value, bool needsEncryption, ICentralDataStore centralDataStore) =>
            FromCentralDataStore(() => centralDataStore.SaveAppSettingValueAsync(key, value, needsEncryption).GetAsyncResult(), false);

        public static bool CheckForUIBusy(ICentralDataStore centralDataStore) => FromCentralDataStore(() => centralDataStore.IsUIBusyAsync().GetAsyncResult(), false);

        // The agent's own busy state (scans, installs of other plug-ins) is not kept by anything here.
        public static bool IsServiceBusy(ICentralDataStore centralDataStore) => false;

        // Both the install's project type and the sub-client type are the one asked about.
        public static bool IsProjectAndSubClientMatch(ICentralDataStore centralDataStore, EProjectType projectType) => FromCentralDataStore(() =>
            centralDataStore.GetInstallDetailsAsync().GetAsyncResult()?.ProjectType == projectType && centralDataStore.GetSubClientTypeAsync().GetAsyncResult() == projectType, false);

        public static bool IsAlertDetailsPresentForCaseId(string caseId, ICentralDataStore centralDataStore) => FromCentralDataStore(() =>
            centralDataStore.GetCaseDetailsAsync().GetAsyncResult()?.Any(x => string.Equals(x.CaseId, caseId, StringComparison.OrdinalIgnoreCase)) ?? false, false);

        private static T FromCentralDataStore<T>(Func<T> read, T neutral)
        {
            try
            {
                return read();
            }
            catch (Exception ex)
            {
                Logger.Error($"CentralDataStore call failed: {ex.Message}");
                return neutral;
            }
        }

        public static bool UploadAddOnInfo(AddOnDetails addOnDetails, IFileUpload fileUpload)
        {
            Logger.Info($"Asked to upload the info of add-on {addOnDetails?.ID} ({addOnDetails?.Status}); there is no backend here");
            return false;
        }

        public static bool UploadDebugLogs(List<string> filePaths, IFileUpload fileUpload)
        {
            Logger.Info($"Asked to upload {string.Join(", ", filePaths ?? new List<string>())}; there is no backend here");
            return false;
        }

        public static bool UploadOobeCollections(IFileUpload fileUpload)
        {
            Logger.Info("Asked to upload the OOBE collections; there is no backend here");
            return false;
        }

        public static void InitiateOsRecoverySetupStatus(IUIPlugin uiPlugin) => Logger.Info("Asked to initiate the OS recovery setup status");

        public static object GetDynamicData(string tableName, ICentralDataStore centralDataStore) => null;

        public static ESoftwareScanType GetScanTypewhichHasOptimizationsAvailable(ICentralDataStore centralDataStore) => default;

        public static SysInfoModel GetFull_sysinfo_Object(ICentralDataStore centralDataStore) => null;

        public static string GetIotScanName(IIotPlugin iotPlugin) => null;

        public static HistorySummary Get90DaysHistorySummaryforSOG(IUIPlugin uiPlugin) => null;

        public static ELob GetLOBDetails(string deviceModel) => default;

        public static WarrantyDetails GetWarrantyDetailsBeforeExpiry(IWarranty warranty) => null;

        public static List<DriverScanDetails> GetLastScanDriverDetails(ICentralDataStore centralDataStore) => new();

        public static List<PupGroup> GetAntiVirusPupDetails(ICentralDataStore centralDataStore) => new();

        public static DCSA_Summary_Log GetDDVFileSummaryInfo() => null;

        public static (bool, DCSA_Summary_LogSoftware_InventoryApplication) IsApplicationExistsInDdvSummaryFile(IEnumerable<string> applicationList, bool searchByExactWord) => (false, null);

        public static string GetLatestDdvSummaryFilePath() => null;

        public static bool IsOpenCasesExists(IAlertManagement alertManagement) => false;

        public static bool IsActionableHardwareFailureExists(ICentralDataStore centralDataStore) => false;

        public static bool IsPowerAdapterConnected(ICentralDataStore centralDataStore) => false;

        public static bool IsDriverInstallFailedDueToResultCode(DriverUpdateProgressResponse response, string resultCode, IDriverManager driverManager) => false;

        public static IEnumerable<HardwareDiagResults> GetHardwareScanDetails(ICentralDataStore centralDataStore) => new List<HardwareDiagResults>();

        public static (bool, object) ReadRegistryKey(string registryPath, string propertyName) => (false, null);
    }
}
