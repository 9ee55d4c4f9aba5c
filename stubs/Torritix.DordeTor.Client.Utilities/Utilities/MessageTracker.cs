// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: time-outs of requests awaiting another plug-in's answer.
using System.Collections.Concurrent;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Utilities.Contracts;

namespace Torritix.DordeTor.Client.Utilities
{
    public class MessageTracker : IMessageTracker
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(MessageTracker));
        private readonly ConcurrentDictionary<EMessageTrackerkey, Tracked> _tracked = new();

        private sealed class Tracked
        {
            public Action OnTimeout;
            public TimeSpan Timeout;
            public Timer Timer;
        }

        // Calls onTimeout once, timeoutInSeconds from now (or from the last ResetProgress), unless UnRegister comes first.
        public void Register(EMessageTrackerkey key, Action onTimeout, int timeoutInSeconds)
        {
            UnRegister(key);
            var tracked = new Tracked { OnTimeout = onTimeout, Timeout = TimeSpan.FromSeconds(Math.Max(0, timeoutInSeconds)) };
            tracked.Timer = new Timer(_ => OnTimer(key, tracked));
            _tracked[key] = tracked;
            tracked.Timer.Change(tracked.Timeout, System.Threading.Timeout.InfiniteTimeSpan);
        }

        public void UnRegister(EMessageTrackerkey key)
        {
            if (_tracked.TryRemove(key, out Tracked tracked))
            {
                tracked.Timer.Dispose();
            }
        }

        public void ResetProgress(EMessageTrackerkey key)
        {
            try
            {
                if (_tracked.TryGetValue(key, out Tracked tracked))
                {
                    tracked.Timer.Change(tracked.Timeout, System.Threading.Timeout.InfiniteTimeSpan);
                }
            }
            catch (ObjectDisposedException)
            {
                // unregistered meanwhile
            }
        }

        private void OnTimer(EMessageTrackerkey key, Tracked tracked)
        {
            if (!_tracked.TryRemove(new KeyValuePair<EMessageTrackerkey, Tracked>(key, tracked)))
            {
                return;
            }
            tracked.Timer.Dispose();
            Logger.Warning($"Time-out for {key}");
            try
            {
                tracked.OnTimeout?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.Error($"Time-out handler for {key} failed: {ex.Message}");
            }
        }
    }
}
