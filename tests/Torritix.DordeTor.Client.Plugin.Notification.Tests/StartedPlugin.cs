using System.Data.SQLite;
using System.Reflection;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Plugin.Notification;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torritix.DordeTor.Client.Plugin.Notification.Tests
{
    /// <summary>
    /// The plug-in started by the example host on a data folder of its own, as the agent starts it.
    /// </summary>
    public sealed class StartedPlugin : IDisposable
    {
        /// <summary>
        /// With no dataFolder each start gets a new temp folder, so nothing an earlier test wrote
        /// is read back.
        /// </summary>
        public StartedPlugin(Action<NotificationHost.NotificationHost> arrange = null, string dataFolder = null)
        {
            // A plug-in started before goes on in the background (its start re-pushes what was not shown) and reaches the services
            // of whichever start came last: wait until its log has been quiet for a while.
            if (File.Exists(LogManager.LogFilePath ?? string.Empty))
            {
                WaitUntil(() => DateTime.Now - File.GetLastWriteTime(LogManager.LogFilePath) > TimeSpan.FromSeconds(2));
            }
            // The plug-in keeps its services in a process-wide singleton; a new start gets new ones, as in a new agent process.
            typeof(NotificationManager).Assembly.GetType("Torritix.DordeTor.Client.Plugin.Notification.Helper.UnityResolver")
                .GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Host = new NotificationHost.NotificationHost(dataFolder ?? Path.Combine(Path.GetTempPath(), "NotificationTests", Guid.NewGuid().ToString("N")));
            // Runs before Start, so whatever it sets on the host is already in place while the
            // plug-in starts.
            arrange?.Invoke(Host);
            Plugin = Host.Start();
        }

        public NotificationHost.NotificationHost Host { get; }
        public NotificationManager Plugin { get; }
        public string DbFile => Path.Combine(Host.DataFolder, "NotificationManager.db");

        /// <summary>
        /// Rows of a query on the plug-in's database, each row's columns as strings.
        /// </summary>
        public List<string[]> Query(string sql)
        {
            using var connection = new SQLiteConnection($"Data Source={DbFile}");
            connection.Open();
            using var command = new SQLiteCommand(sql, connection);
            using var reader = command.ExecuteReader();
            var rows = new List<string[]>();
            while (reader.Read())
            {
                // Convert.ToString turns a NULL column (DBNull) into an empty string, so MAX over
                // no rows yields "" rather than null.
                rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i))).ToArray());
            }
            return rows;
        }

        /// <summary>
        /// Waits for what the plug-in does in the background (its start, scheduler registrations, time-outs).
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int seconds = 30)
        {
            // The condition is tried once before the deadline counts; after that it is polled
            // every 100 ms until the local clock passes the deadline.
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out waiting for the plug-in");
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            Plugin.OnStopPlugin();
        }
    }
}
