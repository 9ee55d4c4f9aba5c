// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: click-feed telemetry (logged, never sent).
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Utilities.Contracts;

namespace Torritix.DordeTor.Client.Utilities
{
    public class ClickFeedUtility : IClickFeedUtility
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ClickFeedUtility));

        public void GenerateClickFeedData(List<ClickFeedLogs> clickFeedLogs, DeviceDetails deviceDetails, WarrantyDetails warrantyDetails, InstallDetails installDetails)
        {
            foreach (ClickFeedLogs log in clickFeedLogs ?? new List<ClickFeedLogs>())
            {
                Logger.Info($"Click feed: {log.page}/{log.pageSection}/{log.details1}/{log.details2} session {log.sessionid}");
            }
        }
    }
}
