using Torritix.DordeTor.Client.AutoUpdateUtilities;
using Torritix.DordeTor.Client.DownloadManager;
using Torritix.DordeTor.Client.SecurityHelper;
using Torritix.DordeTor.Client.Utilities.Contracts;

namespace Torritix.DordeTor.Client.Plugin.Notification.Interfaces
{
    /// <summary>
    /// Groups shared utility services behind get-only members, so consumers receive the
    /// implementation's instances and cannot replace them. These cover downloads, service window
    /// launch, certificates, auto update, process launch and encryption.
    /// </summary>
    public interface IExternalHelper
    {
        /// <summary>
        /// Download manager object.
        /// </summary>
        IDownloadManager DownloadManager { get; }
        
        /// <summary>
        /// Instance of class used for launching service window.
        /// </summary>
        IServiceWindowLauncher ServiceWindowLauncher { get; }

        /// <summary>
        /// Instance of class used to download internet or internal certificates.
        /// </summary>
        ICertificateUtility CertificateUtility { get; }

        /// <summary>
        /// Instance of class used for auto update 
        /// </summary>
        IAutoUpdate AutoUpdate { get; }

        /// <summary>
        /// Instance of class used to launch any process.
        /// </summary>
        IProcessUtility ProcessUtility { get; }

        /// <summary>
        /// Instance of class used to encrypt or decrypt the text.
        /// </summary>
        IEncryptionDecryption EncryptionDecryption { get; }
    }
}
