// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: CAB extraction, over Debian's gcab (`gcab -x -C <dir> <file.cab>`).
using System.Diagnostics;
using Torritix.DordeTor.Client.Logger;

namespace Torritix.DordeTor.Client.Utilities.CabLib
{
    public class CabExtractor
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(CabExtractor));
        private readonly string _cabPath;

        public CabExtractor(string cabPath)
        {
            _cabPath = cabPath;
        }

        // Copies the cab's folder <notificationId>/ into destination; files are given relative to destination ("<id>/Notification.csx").
        public bool ExtractCabFiles(string notificationId, string destination, out List<string> files)
        {
            files = new List<string>();
            string temp = ExtractToTemp();
            if (temp == null || string.IsNullOrWhiteSpace(notificationId))
            {
                DeleteTemp(temp);
                return false;
            }
            try
            {
                string source = Path.Combine(temp, notificationId);
                if (!Directory.Exists(source))
                {
                    Logger.Info($"{_cabPath} holds no folder {notificationId}");
                    return false;
                }
                foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    string relative = Path.GetRelativePath(temp, file);
                    Copy(file, Path.Combine(destination, relative));
                    files.Add(relative);
                }
                return files.Count > 0;
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not extract {notificationId} from {_cabPath}: {ex.Message}");
                return false;
            }
            finally
            {
                DeleteTemp(temp);
            }
        }

        // Copies the file of that name (a path inside the cab, or just a file name, the shallowest match winning) to destination/<fileName>.
        public bool ExtractSpecificFileFromCab(string fileName, string destination)
        {
            string temp = ExtractToTemp();
            if (temp == null || string.IsNullOrWhiteSpace(fileName))
            {
                DeleteTemp(temp);
                return false;
            }
            try
            {
                string wanted = fileName.Replace('\\', '/');
                string match = Directory.GetFiles(temp, "*", SearchOption.AllDirectories)
                    .Select(x => Path.GetRelativePath(temp, x).Replace('\\', '/'))
                    .Where(x => string.Equals(x, wanted, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileName(x), Path.GetFileName(wanted), StringComparison.OrdinalIgnoreCase))
                    .OrderBy(x => string.Equals(x, wanted, StringComparison.OrdinalIgnoreCase) ? 0 : 1).ThenBy(x => x.Count(c => c == '/'))
                    .FirstOrDefault();
                if (match == null)
                {
                    Logger.Info($"{_cabPath} holds no file {fileName}");
                    return false;
                }
                Copy(Path.Combine(temp, match), Path.Combine(destination, wanted));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not extract {fileName} from {_cabPath}: {ex.Message}");
                return false;
            }
            finally
            {
                DeleteTemp(temp);
            }
        }

        // The whole cab into a fresh temporary folder; null when gcab fails.
        private string ExtractToTemp()
        {
            if (!System.IO.File.Exists(_cabPath))
            {
                Logger.Error($"CAB file {_cabPath} not found");
                return null;
            }
            string temp = Path.Combine(Path.GetTempPath(), "DordeTorCab-" + Guid.NewGuid().ToString("N"));
            if (ExtractAll(_cabPath, temp))
            {
                return temp;
            }
            DeleteTemp(temp);
            return null;
        }

        // The whole cab into destination with gcab; false when gcab fails.
        internal static bool ExtractAll(string cabPath, string destination)
        {
            try
            {
                Directory.CreateDirectory(destination);
                var startInfo = new ProcessStartInfo("gcab") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (string argument in new[] { "-x", "-C", destination, cabPath })
                {
                    startInfo.ArgumentList.Add(argument);
                }
                using Process process = Process.Start(startInfo);
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                output.GetAwaiter().GetResult();
                if (process.ExitCode == 0)
                {
                    return true;
                }
                Logger.Error($"gcab could not extract {cabPath} (exit {process.ExitCode}): {error.Trim()}");
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not run gcab on {cabPath}: {ex.Message}");
            }
            return false;
        }

        private static void Copy(string source, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            System.IO.File.Copy(source, target, true);
        }

        private static void DeleteTemp(string temp)
        {
            try
            {
                if (temp != null && Directory.Exists(temp))
                {
                    Directory.Delete(temp, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not delete {temp}: {ex.Message}");
            }
        }
    }
}
