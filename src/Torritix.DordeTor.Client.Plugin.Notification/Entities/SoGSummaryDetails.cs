/*
 * Holds a summary as pairs of raw counts and their display strings, plus flags for whether space,
 * files and drivers were optimized.
 */
namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    public class SoGSummaryDetails
    {
        public string SpaceRecoveredString { get; set; }

        public long VirusCount { get; set; }

        public string VirusCountString { get; set; }

        public int DriversCount { get; set; }

        public string DriversCountString { get; set; }

        public long FilesOptimized { get; set; }

        public string FilesOptimizedString { get; set; }

        public bool IsSpaceOptimized { get; set; }

        public bool IsFilesOptimized { get; set; }

        public bool IsDriversOptimized { get; set; }

        /// <summary>
        /// Defaults to "0", while the other string properties start as null.
        /// </summary>
        public string SpaceRecovered { get; set; } = "0";
    }
}
