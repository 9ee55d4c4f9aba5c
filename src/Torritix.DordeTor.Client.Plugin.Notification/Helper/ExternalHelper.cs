/*
 * Gives scripts and plugin code typed access to update, process, certificate, encryption, download
 * and window-launching services. Each property resolves its service from the shared
 * UnityResolver.Instance container.
 */
using Torritix.DordeTor.Client.AutoObjectMapper;
using Torritix.DordeTor.Client.AutoUpdateUtilities;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DownloadManager;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.SecurityHelper;
using Torritix.DordeTor.Client.Utilities.Contracts;
using Microsoft.Extensions.DependencyInjection;
using static Torritix.DordeTor.Client.Plugin.Notification.Helper.UnityResolver;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    public class ExternalHelper : IExternalHelper
    {
        /// <summary>
        /// Every access asks the container again, so the lifetime depends on how the service was
        /// registered. If the service is not registered, GetService returns null.
        /// </summary>
        public IAutoUpdate AutoUpdate { get { return Instance.ServiceProvider.GetService<IAutoUpdate>(); } }
        public IProcessUtility ProcessUtility { get { return Instance.ServiceProvider.GetService<IProcessUtility>(); } }
        public ICertificateUtility CertificateUtility { get { return Instance.ServiceProvider.GetService<ICertificateUtility>(); } }
        public IEncryptionDecryption EncryptionDecryption { get { return Instance.ServiceProvider.GetService<IEncryptionDecryption>(); } }
        public IDownloadManager DownloadManager { get { return Instance.ServiceProvider.GetService<IDownloadManager>(); } }
        public IServiceWindowLauncher ServiceWindowLauncher { get { return Instance.ServiceProvider.GetService<IServiceWindowLauncher>(); } }
    }
}
