// Stand-in for the absent product download libraries (Torritix.DordeTor.Client.DownloadManager, Torritix.DordeTor.Client.AutoUpdateUtilities): HTTP downloads and CAB decompression with Debian's gcab.
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DownloadManager;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Utilities.CabLib;

namespace Torritix.DordeTor.Client.DownloadManager
{
    public enum EBaseLocation
    {
        Temp
    }

    public enum EDownloadStatus
    {
        Completed,
        Error,
        Cancel
    }

    public class ProgressEventArgs : EventArgs
    {
        public EDownloadStatus Status { get; set; }
        public string Message { get; set; }
    }

    public interface IDownloadManager
    {
        event EventHandler<ProgressEventArgs> DownloadCompleted;
        void DownLoad(string url, EBaseLocation baseLocation, string outputFile, IWebProxy webProxy = null);
    }

    /// <summary>
    /// Downloads a file over HTTP; a relative output file lands under the base location.
    /// </summary>
    public class HttpDownloadManager : IDownloadManager
    {
        private readonly ILogger Logger = LogManager.GetLogger(typeof(HttpDownloadManager));

        public event EventHandler<ProgressEventArgs> DownloadCompleted;

        public void DownLoad(string url, EBaseLocation baseLocation, string outputFile, IWebProxy webProxy = null)
        {
            Task.Run(() =>
            {
                var args = new ProgressEventArgs { Status = EDownloadStatus.Completed };
                try
                {
                    string filePath = Path.Combine(Path.GetTempPath(), outputFile);
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    File.WriteAllBytes(filePath, HttpDownload.GetBytes(url, webProxy));
                }
                catch (Exception ex)
                {
                    Logger.Error($"Download of {url} failed: {ex.Message}");
                    args = new ProgressEventArgs { Status = EDownloadStatus.Error, Message = ex.Message };
                }
                DownloadCompleted?.Invoke(this, args);
            });
        }
    }

    public static class DownloadManagerServiceCollectionExtensions
    {
        public static IServiceCollection AddDownloadManager(this IServiceCollection services)
        {
            return services.AddSingleton<IDownloadManager, HttpDownloadManager>();
        }
    }

    internal static class HttpDownload
    {
        internal static byte[] GetBytes(string url, IWebProxy webProxy)
        {
            using var handler = new HttpClientHandler { Proxy = webProxy, UseProxy = webProxy != null };
            using var client = new HttpClient(handler);
            return client.GetByteArrayAsync(url).GetAwaiter().GetResult();
        }
    }
}

namespace Torritix.DordeTor.Client.AutoUpdateUtilities
{
    public interface IAutoUpdate
    {
        bool DownloadAddOnCabFile(Proxy proxy);
        bool DeCompressCabFile(string cabFilePath, string destinationFolder);
    }

    public class AutoUpdate : IAutoUpdate
    {
        private readonly ILogger Logger = LogManager.GetLogger(typeof(AutoUpdate));

        /// <summary>
        /// Address of the add-on CAB; a setting of the host.
        /// </summary>
        public static string AddOnCabUrl { get; set; }

        /// <summary>
        /// Where the add-on CAB is saved (the plug-in's add-on folder); a setting of the host.
        /// </summary>
        public static string AddOnCabFilePath { get; set; }

        public bool DownloadAddOnCabFile(Proxy proxy)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(AddOnCabFilePath));
                File.WriteAllBytes(AddOnCabFilePath, HttpDownload.GetBytes(AddOnCabUrl, null));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"Download of the add-on CAB from {AddOnCabUrl} failed: {ex.Message}");
                return false;
            }
        }

        public bool DeCompressCabFile(string cabFilePath, string destinationFolder)
        {
            return CabExtractor.ExtractAll(cabFilePath, destinationFolder);
        }
    }
}
