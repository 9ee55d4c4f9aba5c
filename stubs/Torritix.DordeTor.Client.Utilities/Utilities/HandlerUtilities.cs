// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: bookkeeping of requests sent to other plug-ins.
using System.Collections.Concurrent;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Logger;

namespace Torritix.DordeTor.Client.Utilities
{
    public static class HandlerUtilities
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(HandlerUtilities));
        private static readonly ConcurrentDictionary<string, EApiMessageId> PendingJobs = new();

        public static void AddJobDetails(string requestId, EApiMessageId messageId)
        {
            Logger.Debug($"Pending request {requestId} for {messageId}");
            PendingJobs[requestId ?? string.Empty] = messageId;
        }

        // A null request id ends every pending request of that message id.
        public static void RemoveJobDetailsOnCompletion(string requestId, EApiMessageId messageId)
        {
            foreach (var job in PendingJobs.Where(x => x.Value == messageId && (requestId == null || x.Key == requestId)).ToList())
            {
                PendingJobs.TryRemove(job);
            }
            Logger.Debug($"Completed request {requestId ?? "(all)"} for {messageId}");
        }
    }
}
