/*
 * Checks a fresh start of the plug-in on an empty data folder, a second start on the same folder,
 * and the identity the plug-in reports to its host. The first start must create the tables, seed
 * its app settings, and register its scheduler jobs and agent events in the background. The
 * restart must keep saved settings, skip some one-time jobs, and not duplicate the
 * partner-approval row.
 */
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Utilities;
using Xunit;

namespace Torritix.DordeTor.Client.Plugin.Notification.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartCreatesTheDatabaseRegistersTheJobsAndReopensTheDatabase()
        {
            string dataFolder;
            // The using block stops the plug-in before the restart opens the same database.
            using (var started = new StartedPlugin())
            {
                dataFolder = started.Host.DataFolder;
                var tables = started.Query("SELECT name FROM sqlite_master WHERE type = 'table'").Select(r => r[0]).ToList();
                // Superset allows tables beyond this list.
                Assert.Superset(new HashSet<string> { "AppSettings", "NotificationDetails", "WacDetails", "TakeOverNotification", "CardDetails", "AddOnNotification", "AddOnFileDetails", "NotificationGroupDetails" }, tables.ToHashSet());
                foreach (var key in new[] { EAppSetting.RandomSecureKey, EAppSetting.NotificationIdleTime, EAppSetting.NotificationSessionCount, EAppSetting.NotificationLastActiveSessionId })
                {
                    // Each of these settings must be given a value by the start itself.
                    Assert.NotEmpty(await started.Plugin.GetAppSettingsValueAsync(key));
                }
                var jobs = new[]
                {
                    EScheulerJobEventName.PushOneHourNotificationJob, EScheulerJobEventName.PushOneHourFreshInstallNotificationJob, EScheulerJobEventName.PushSixHourNotificationsJob,
                    EScheulerJobEventName.PushTwentyFourHourNotificationsJob, EScheulerJobEventName.ThirtyMinNotificationJob, EScheulerJobEventName.PushThirtyDaysNotificationJob,
                    EScheulerJobEventName.PushSystemUnlockNotificationsJob, EScheulerJobEventName.PushUserLoggedInNotificationsJob
                }.Select(j => j.ToString()).ToList();
                // Registration happens in the background, so the test polls instead of asserting
                // at once.
                StartedPlugin.WaitUntil(() => jobs.All(started.Host.Scheduler.Jobs.ContainsKey));
                Assert.Equal(PrimaryTriggerCondition.OsUnlock, started.Host.Scheduler.Jobs[EScheulerJobEventName.PushSystemUnlockNotificationsJob.ToString()].PrimaryTriggerCondition);
                // Every job except the fresh-install one is also registered as an agent event.
                StartedPlugin.WaitUntil(() => jobs.Where(j => j != EScheulerJobEventName.PushOneHourFreshInstallNotificationJob.ToString()).All(started.Host.Agent.RegisteredEvents.Contains));
                // A value saved here must be read back after the restart.
                Assert.True(await started.Plugin.SaveAppSettingValueAsync(EAppSetting.Locale, "de-DE", false));
            }

            // Passing the same data folder reopens the same database file.
            using (var restarted = new StartedPlugin(dataFolder: dataFolder))
            {
                Assert.Equal("de-DE", await restarted.Plugin.GetAppSettingsValueAsync(EAppSetting.Locale));
                Assert.DoesNotContain(EScheulerJobEventName.PushSixHourNotificationsJob.ToString(), restarted.Host.Scheduler.Jobs.Keys);
                Assert.DoesNotContain(EScheulerJobEventName.PushOneHourFreshInstallNotificationJob.ToString(), restarted.Host.Scheduler.Jobs.Keys);
                // Single shows that the restart did not insert this notification a second time.
                Assert.Single(restarted.Query($"SELECT QueueId FROM NotificationDetails WHERE Name = '{ENotificationName.PCSettingUpPartnerApproval}'"));
            }
        }

        [Fact]
        public async Task PluginAnswersAsItsHostExpects()
        {
            using var started = new StartedPlugin();
            var info = started.Plugin.GetAgentPluginInfo();
            Assert.Equal("NotificationManager", info.PluginName);
            Assert.Equal(new Guid("403AE8A6-016E-47CE-BEF7-CDD2FE571A5D"), info.PluginGuid);
            Assert.Equal(EServiceType.Torritix, await started.Plugin.GetServiceTypeAsync());

            // The agent may call a plug-in as soon as it has started it.
            var startedAgain = new NotificationManager(started.Host.Agent);
            startedAgain.OnStartPlugin();
            // A non-null list shows that the second manager answers right after OnStartPlugin
            // returns.
            Assert.NotNull(await startedAgain.GetTakeOverNotificationListAsync());
        }
    }
}
