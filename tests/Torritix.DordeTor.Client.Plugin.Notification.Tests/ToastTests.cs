/*
 * Drives the plug-in's notification path through the example host and reads the effects back from
 * the files and doubles it exposes. Toasts the plug-in shows are recorded as JSON lines in
 * AppWireToasts.txt, and AppWireState.txt scripts what the host answers when asked for the user's
 * notification state. Tests push notifications by name, then check the row's status through
 * GetNotificationBehaviorDetailsAsync, the recorded toasts, ToastNotificationManager.History, and
 * the request lists of the schedule-scan and IoT doubles. UserSetting is static, so the test that
 * disables it restores it in a finally block.
 */
using System.Text.Json;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Windows.UI.Notifications;
using Xunit;

namespace Torritix.DordeTor.Client.Plugin.Notification.Tests
{
    public class ToastTests
    {
        /// <summary>
        /// Reads one serialized WacNotificationModel per line. An absent file means no toast was
        /// recorded yet, and gives an empty list instead of an exception.
        /// </summary>
        private static List<WacNotificationModel> RecordedToasts(StartedPlugin started)
        {
            string file = Path.Combine(started.Host.InstallBinDir, "AppWireToasts.txt");
            return File.Exists(file) ? File.ReadAllLines(file).Select(line => JsonSerializer.Deserialize<WacNotificationModel>(line)).ToList() : new List<WacNotificationModel>();
        }

        /// <summary>
        /// Overwrites the state file, so only the latest answer applies to the next
        /// GetNotificationStateAsync.
        /// </summary>
        private static void AppWireAnswers(StartedPlugin started, string answer) => File.WriteAllText(Path.Combine(started.Host.InstallBinDir, "AppWireState.txt"), answer);

        private static async Task<ENotificationStatus> StatusAsync(StartedPlugin started, string typeId) => (await started.Plugin.GetNotificationBehaviorDetailsAsync(typeId)).Status;

        [Fact]
        public async Task InBuiltNotificationsAreShownAsToasts()
        {
            using var started = new StartedPlugin();
            // The start already inserts rows, so new queue ids are compared against this maximum.
            long lastQueueId = long.Parse(started.Query("SELECT MAX(QueueId) FROM NotificationDetails").Single()[0]);

            NotificationBehavior setup = await started.Plugin.ProcessNotificationAsync(ENotificationName.SetupMyPC);
            NotificationBehavior restore = await started.Plugin.ProcessNotificationAsync(ENotificationName.RestoreMyPCUserTerminated, "7");

            Assert.True(setup.IsShownToUser && restore.IsShownToUser);
            // Queue ids grow in the order the notifications are processed.
            Assert.True(setup.QueueId > lastQueueId && restore.QueueId > setup.QueueId);
            var toasts = RecordedToasts(started);
            // The recorded toast carries the queue id as a string, the same form later calls use
            // to address a notification.
            Assert.Contains(toasts, t => t.NotificationQueueID == setup.QueueId.ToString() && t.Name == "SetupMyPC" && t.TitleId == setup.Title);
            Assert.Contains(toasts, t => t.NotificationQueueID == restore.QueueId.ToString() && t.Name == "RestoreMyPCUserTerminated");
            Assert.Equal(ENotificationStatus.Triggered, await StatusAsync(started, "SetupMyPC"));
            WacNotificationModel model = await started.Plugin.GetWacNotificationModelAsync(restore.QueueId.ToString());
            Assert.Equal(("RestoreMyPCUserTerminated", restore.Description), (model.Name, model.DescriptionId));
            // A name that yields nothing returns null instead of a behaviour.
            Assert.Null(await started.Plugin.ProcessNotificationAsync(ENotificationName.DriverUpdate));
        }

        [Fact]
        public async Task StatusAndActionCallsChangeTheRowsTheyName()
        {
            using var started = new StartedPlugin();
            string setup = (await started.Plugin.ProcessNotificationAsync(ENotificationName.SetupMyPC)).QueueId.ToString();
            // Puts a toast in the history tagged with the queue id, so the status update below can
            // be seen removing it.
            ToastNotificationManager.History.Add(setup, "SetupMyPC", PluginConstant.NotificationAppId);

            // With both flags false the row is left not shown to the user, and its toast leaves
            // the history.
            Assert.True(await started.Plugin.UpdateWACNotificationStatusAsync("SetupMyPC", ENotificationStatus.In_Progress, false, false));
            NotificationBehavior row = await started.Plugin.GetNotificationBehaviorDetailsAsync("SetupMyPC");
            Assert.Equal((ENotificationStatus.In_Progress, false), (row.Status, row.IsShownToUser));
            Assert.DoesNotContain(ToastNotificationManager.History.GetHistory(), t => t.Tag == setup);
            // The same status change is reachable by queue id here and by notification name below.
            Assert.True(await started.Plugin.UpdateWacNotificationStatusAsync(setup, ENotificationStatus.Expired));
            Assert.Equal(ENotificationStatus.Expired, await StatusAsync(started, "SetupMyPC"));
            // Each later check starts from In_Progress again, so the status seen comes only from
            // the call under test.
            await started.Plugin.UpdateWACNotificationStatusAsync("SetupMyPC", ENotificationStatus.In_Progress, false, false);
            Assert.True(await started.Plugin.UpdateWacNotificationStatusAsync(ENotificationName.SetupMyPC, ENotificationStatus.Triggered));
            Assert.Equal(ENotificationStatus.Triggered, await StatusAsync(started, "SetupMyPC"));

            await started.Plugin.UpdateWACNotificationStatusAsync("SetupMyPC", ENotificationStatus.In_Progress, false, false);
            // The argument is the queue id followed by ",1". The call returns the panel name and
            // notification, and completes the row.
            var action = await started.Plugin.GetWacNotificationActionAsync(setup + ",1");
            Assert.Equal((false, "SetupPCPanel", ENotificationName.SetupMyPC), (action.Item1, action.Item2, action.Item3));
            Assert.Equal(ENotificationStatus.Completed, await StatusAsync(started, "SetupMyPC"));

            string scan = (await started.Plugin.ProcessNotificationAsync(ENotificationName.ScheduleScanFreshInstallNotification)).QueueId.ToString();
            // An empty queue id only logs a message and never reaches the schedule-scan service.
            await started.Plugin.ProcessCancelBtnClickAsync("");
            Assert.Empty(started.Host.ScheduleScan.Requests);
            Assert.Contains("Invalid QueueID Value: ", File.ReadAllText(Path.Combine(started.Host.DataFolder, "NotificationManager.log")));
            // A real queue id asks the schedule-scan double to run the scan later and completes
            // the notification.
            await started.Plugin.ProcessCancelBtnClickAsync(scan);
            Assert.Equal(new[] { "RunLaterScheduleScanAsync:ScheduleScanFreshInstallNotification" }, started.Host.ScheduleScan.Requests);
            Assert.Equal(ENotificationStatus.Completed, await StatusAsync(started, "ScheduleScanFreshInstallNotification"));

            string restore = (await started.Plugin.ProcessNotificationAsync(ENotificationName.RestoreMyPCTransitionMessage)).QueueId.ToString();
            // A click handled without UI is routed to the IoT plug-in's restore handler.
            await started.Plugin.ProcessNotificationClickWithoutUIAsync(restore);
            Assert.Contains("HandleSystemRestorePrimaryButtonClickAsync:RestoreMyPCTransitionMessage", started.Host.IotPlugin.Requests);
            Assert.Equal(ENotificationStatus.Completed, await StatusAsync(started, "RestoreMyPCTransitionMessage"));

            ToastNotificationManager.History.Add(restore, "RestoreMyPCTransitionMessage", PluginConstant.NotificationAppId);
            ToastNotificationManager.History.Add("other", "OtherType", PluginConstant.NotificationAppId);
            // Only toasts in this notification's group are removed; the unrelated toast stays
            // until the clear below.
            await started.Plugin.RemoveToastNotificationFromWacAsync("RestoreMyPCTransitionMessage");
            Assert.Equal(new[] { "other" }, ToastNotificationManager.History.GetHistory().Select(t => t.Tag));
            await started.Plugin.ClearAllToastNotificationsAsync();
            Assert.Empty(ToastNotificationManager.History.GetHistory());
        }

        [Fact]
        public async Task NotificationStateFollowsAppWireAndTheWindowsSetting()
        {
            using var started = new StartedPlugin();
            // With no state file, the host reports that notifications are allowed.
            Assert.Equal(UserNotificationState.AllowNotification, await started.Plugin.GetNotificationStateAsync());
            AppWireAnswers(started, "AllowNotification-true");
            // Each answer written to the state file maps to the state asserted after it.
            Assert.Equal(UserNotificationState.SystemIsIdle, await started.Plugin.GetNotificationStateAsync());
            AppWireAnswers(started, "SystemInPowerPointPresentation-false");
            Assert.Equal(UserNotificationState.SystemInPowerPointPresentation, await started.Plugin.GetNotificationStateAsync());

            AppWireAnswers(started, "AllowNotification-false");
            // With AppWire answering "AllowNotification-false", the disabled Windows setting
            // decides the state.
            ToastNotificationManager.UserSetting = NotificationSetting.DisabledForUser;
            try
            {
                Assert.False(await started.Plugin.IsWindowsNotificationSettingEnabledAsync());
                Assert.Equal(UserNotificationState.NotificationSettingsDisabled, await started.Plugin.GetNotificationStateAsync());
            }
            finally
            {
                // UserSetting is process-wide, so it is restored even when an assertion fails.
                ToastNotificationManager.UserSetting = NotificationSetting.Enabled;
            }
            Assert.True(await started.Plugin.IsWindowsNotificationSettingEnabledAsync());

            // This job is not registered at start; the call below registers it in the background,
            // hence the wait.
            Assert.DoesNotContain(EScheulerJobEventName.PushSystemAcceptsNotificationsJob.ToString(), started.Host.Scheduler.Jobs.Keys);
            await started.Plugin.RegisterandProcessSystemAcceptsNotificationsAsync();
            StartedPlugin.WaitUntil(() => started.Host.Scheduler.Jobs.ContainsKey(EScheulerJobEventName.PushSystemAcceptsNotificationsJob.ToString()));
        }

        [Fact]
        public async Task APushedToastReachesItsTimeOutHandler()
        {
            using var started = new StartedPlugin();
            const string name = "ScheduleScanOneDaySnoozeNotification";
            // The persistent duration is tiny, so the toast's time-out is reached almost at once.
            NotificationBehavior pushed = await started.Plugin.PushNotificationAsync(new NotificationBehavior
            {
                Name = name, NotificationTypeId = name, NotificationType = NotificationType.InBuilt, GroupName = NotificationGroup.Login,
                Title = "Scan", Description = "Scan soon", SubTextId = "", ButtonId = "Now", ReminderButtonId = "Later", HeroicImageFileName = "", ToastDuration = "short",
                PersistentDuration = 0.00001, CreatedTime = DateTime.Now, ModifiedDate = DateTime.Now, IsWac = true, WacPushConditionMatched = true
            });

            Assert.True(pushed.IsShownToUser);
            Assert.Contains(RecordedToasts(started), t => t.Name == name);
            // The time-out handler runs in the background. For this notification it triggers a
            // scheduled scan and completes the row.
            StartedPlugin.WaitUntil(() => started.Host.ScheduleScan.Requests.Contains($"TriggerScheduleScanAsync:{name}"));
            Assert.Equal(ENotificationStatus.Completed, await StatusAsync(started, name));
        }

        /// <summary>
        /// Each case sets one precondition on a fresh plug-in. The notification must then be held
        /// back, report the given state, leave no recorded toast, and keep its status at
        /// In_Progress.
        /// </summary>
        [Theory]
        [InlineData("feature off", ENotificationName.SetupMyPC, UserNotificationState.NotSupportedFeature)]
        [InlineData("group disallowed", ENotificationName.ScheduleScanFreshInstallNotification, UserNotificationState.ENotificationEnabled)]
        [InlineData("snooze window", ENotificationName.SetupMyPC, UserNotificationState.AllowNotification)]
        [InlineData("idle", ENotificationName.SetupMyPC, UserNotificationState.UserInIdle)]
        [InlineData("certificate", ENotificationName.SetupMyPC, UserNotificationState.ENotificationEnabled)]
        public async Task APreConditionKeepsTheToastFromBeingShown(string rule, ENotificationName name, UserNotificationState state)
        {
            using var started = new StartedPlugin();
            switch (rule)
            {
                case "feature off":
                    // Turns the feature off in the host's policy double before processing.
                    started.Host.PolicyManager.DisabledFeatures.Add(EFeatureName.SetupMyPC);
                    break;
                case "group disallowed":
                    // Stored through the plug-in itself, as in the snooze case, so the check reads
                    // it from the plug-in's settings.
                    await started.Plugin.SaveAppSettingValueAsync(EAppSetting.AllowNotifications, "true", false);
                    break;
                case "snooze window":
                    // From 0 h to 0 h: the whole day.
                    await started.Plugin.SaveAppSettingValueAsync(EAppSetting.Snooze, "true", false);
                    await started.Plugin.SaveAppSettingValueAsync(EAppSetting.SnoozeStartTime, "0", false);
                    await started.Plugin.SaveAppSettingValueAsync(EAppSetting.SnoozeEndTime, "0", false);
                    break;
                case "idle":
                    // The same answer that makes GetNotificationStateAsync report SystemIsIdle in
                    // the state test.
                    AppWireAnswers(started, "AllowNotification-true");
                    break;
                case "certificate":
                    // Replaces the file named by Constants.DordeTorAppWire in the install folder
                    // with an empty one.
                    File.WriteAllText(Path.Combine(started.Host.InstallBinDir, Torritix.DordeTor.Client.Constants.DordeTorAppWire), string.Empty);
                    break;
            }

            NotificationBehavior behavior = await started.Plugin.ProcessNotificationAsync(name);

            Assert.False(behavior.IsShownToUser);
            // NotificationState is cast to the enum to compare with the expected state.
            Assert.Equal(state, (UserNotificationState)behavior.NotificationState);
            Assert.DoesNotContain(RecordedToasts(started), t => t.Name == name.ToString());
            Assert.Equal(ENotificationStatus.In_Progress, await StatusAsync(started, name.ToString()));
        }
    }
}
