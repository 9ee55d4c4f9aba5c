/*
 * Tests the plug-in's card, takeover, query and delete operations. Notifications are pushed
 * through ProcessNotificationAsync or PushNotificationAsync, or inserted as raw rows for states
 * the plug-in would not create itself. Results are checked through the plug-in's getters and
 * through direct counts in NotificationDetails, WacDetails, CardDetails and TakeOverNotification.
 * The setup leaves pushed toasts unshown, so rows stay in their first state until a test changes
 * them.
 */
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Xunit;

namespace Torritix.DordeTor.Client.Plugin.Notification.Tests
{
    public class CardTakeOverQueryDeleteTests
    {
        /// <summary>
        /// Each constant is an enum member name, used both to push the notification and as its
        /// NotificationTypeId in later calls.
        /// </summary>
        private const string Registration = nameof(ENotificationName.PCSettingUpPartnerApproval), CaseUpdate = nameof(ENotificationName.SupportCaseUpdate), Scan = nameof(ENotificationName.OptimizeSystem);

        /// <summary>
        /// The plug-in after a later start (nothing pushed by itself), its toasts refused for a busy user whichever way the idle answer is read, with support case 42 open.
        /// </summary>
        private static StartedPlugin Start(Action<NotificationHost.NotificationHost> arrange = null)
        {
            return new StartedPlugin(host =>
            {
                host.CentralDataStore.IsFirstServiceStart = false;
                host.CentralDataStore.Cases.Add(new CaseDetails { CaseId = "42", Status = "Open" });
                File.WriteAllText(Path.Combine(host.InstallBinDir, "AppWireState.txt"), "BusyState-true");
                // The test's own setup runs last, so it can add to or override these defaults.
                arrange?.Invoke(host);
            });
        }

        /// <summary>
        /// Enum.Parse throws on a name that is not an ENotificationName. additionalId is the scan
        /// number or the case id, for example "42".
        /// </summary>
        private static async Task<long> PushAsync(StartedPlugin started, string name, string additionalId = "")
        {
            return (await started.Plugin.ProcessNotificationAsync(Enum.Parse<ENotificationName>(name), additionalId)).QueueId;
        }

        /// <summary>
        /// Rows of the queue in NotificationDetails, WacDetails, CardDetails and TakeOverNotification.
        /// </summary>
        private static string RowsOf(StartedPlugin started, long queueId)
        {
            // Gives counts in table order; for example "1,1,0,0" means a notification and toast
            // row but no card or takeover row.
            return string.Join(",", new[] { "NotificationDetails", "WacDetails", "CardDetails", "TakeOverNotification" }
                .Select(table => started.Query($"SELECT COUNT(*) FROM {table} WHERE QueueId = {queueId}").Single()[0]));
        }

        private static void InsertNotification(StartedPlugin started, long queueId, string type, string id, string actionTaken, bool isTakeOver)
        {
            // Created at time 0, priority 9 and a toast but not a card; the action and takeover
            // flag come from the caller.
            started.Query("INSERT INTO NotificationDetails (QueueId, NotificationType, Name, NotificationTypeId, CreatedTime, PersistentDuration, IsTakeOver, Priority, GroupName, " +
                $"TakeoverRequiredOnWacClick, ByPassPreReqCheck, IsCard, IsWac, ActionTaken) VALUES ({queueId}, '{type}', '{id}', '{id}', 0, 1, {(isTakeOver ? 1 : 0)}, 9, 'Login', 0, 0, 0, 1, '{actionTaken}')");
        }

        [Fact]
        public async Task CardsAreListedReadAndTheirActionsUpdated()
        {
            using var started = Start();
            long registration = await PushAsync(started, Registration);
            long scan = await PushAsync(started, Scan, "0");

            List<CardDetails> cards = await started.Plugin.GetAllCardDetailsAsync();
            // Both are cards, listed in push order here.
            Assert.Equal(new[] { registration, scan }, cards.Select(c => c.QueueId));
            CardDetails card = await started.Plugin.GetCardDetailsBasedOnQueueIdAsync(scan);
            // The scan's additional id comes back under the "AdditionalId" key of its card data.
            Assert.Equal((cards[1].ID, Scan, EActionTaken.Generated, "0"), (card.ID, card.Name, card.Action, card.AdditionalData["AdditionalId"]));

            await started.Plugin.UpdateCardDetailsActionAsync(card.ID, EActionTaken.Waiting);
            Assert.Equal(EActionTaken.Waiting, (await started.Plugin.GetCardDetailsBasedOnQueueIdAsync(scan)).Action);
            // Updates by type id rather than card id; the completed card then drops out of the
            // list.
            await started.Plugin.UpdateCardStatusUsingNotificationTypeIdAsync(Registration, EActionTaken.CompleteTakeover);
            Assert.Equal(EActionTaken.CompleteTakeover, (await started.Plugin.GetCardDetailsBasedOnQueueIdAsync(registration)).Action);
            Assert.Equal(new[] { scan }, (await started.Plugin.GetAllCardDetailsAsync()).Select(c => c.QueueId));
        }

        [Fact]
        public async Task CardsGoByPriorityThenOpenActionThenNewestFirst()
        {
            using var started = Start();
            long registration = await PushAsync(started, Registration);
            long olderScan = await PushAsync(started, Scan, "1");
            // Waits more than a second so the two scans' created times differ.
            await Task.Delay(1100);
            long newerScan = await PushAsync(started, Scan, "2");
            long caseUpdate = await PushAsync(started, CaseUpdate, "42");
            // Higher priority comes first: registration, then the case update. The two scans, of
            // equal priority, come newest first.
            Assert.Equal(new[] { registration, caseUpdate, newerScan, olderScan }, (await started.Plugin.GetAllCardDetailsAsync()).Select(c => c.QueueId));

            await started.Plugin.UpdateCardDetailsActionAsync((await started.Plugin.GetCardDetailsBasedOnQueueIdAsync(newerScan)).ID, EActionTaken.Waiting);
            // A card that is no longer open (Waiting) goes behind the open one, despite being
            // newer.
            Assert.Equal(new[] { registration, caseUpdate, olderScan, newerScan }, (await started.Plugin.GetAllCardDetailsAsync()).Select(c => c.QueueId));
        }

        [Fact]
        public async Task TakeOversAreListedWithTheirParametersReadAndTheirActionsStored()
        {
            // Details the remediation manager gives for the add-on takeover "Remediation7"; they
            // show up in its list entry.
            using var started = Start(host => host.RemediationManager.TakeOvers["Remediation7"] = new TakeOverNotificationDetails
            {
                Category = ETakeOverNotification.DordeTorScan,
                FileContents = "<p>Fix</p>",
                Parameters = new Dictionary<string, object> { ["Step"] = "2" }
            });
            long registration = await PushAsync(started, Registration);
            long caseUpdate = await PushAsync(started, CaseUpdate, "42");
            long remediation = (await started.Plugin.PushNotificationAsync(new NotificationBehavior
            {
                Name = "Remediation7", NotificationTypeId = "Remediation7", NotificationType = NotificationType.AddOn, Priority = 5,
                IsWac = true, IsTakeOver = true, Category = ETakeOverNotification.DordeTorScan, WacPushConditionMatched = true
            })).QueueId;

            List<TakeOverNotificationDetails> takeOvers = await started.Plugin.GetTakeOverNotificationListAsync();
            Assert.Equal(new[] { registration, caseUpdate, remediation }, takeOvers.Select(t => t.QueueId));
            // The case update's parameters hold its queue id and the ExistingUser category.
            Assert.Equal((caseUpdate, (object)ETakeOverNotification.ExistingUser), (takeOvers[1].Parameters["QueueId"], takeOvers[1].Parameters["Category"]));
            // Case 42 is open in the store and gives status "STATUS3".
            Assert.Equal(new Dictionary<string, object> { ["CaseId"] = "42", ["CaseStatus"] = "STATUS3" }, takeOvers[1].Parameters["CaseDetails"]);
            Assert.Equal(("Remediation7", (object)NotificationType.AddOn, "<p>Fix</p>"), (takeOvers[2].NotificationId, takeOvers[2].Parameters["NotificationType"], takeOvers[2].Parameters["FileContents"]));
            // The remediation's own parameters are listed under the "CaseDetails" key.
            Assert.Equal(new Dictionary<string, object> { ["Step"] = "2" }, takeOvers[2].Parameters["CaseDetails"]);

            TakeOverNotificationDetails byQueue = await started.Plugin.GetTakeOverDetailsBasedOnQueueIdAsync(caseUpdate);
            Assert.Equal((CaseUpdate, ETakeOverNotification.ExistingUser, 2), (byQueue.NotificationId, byQueue.Category, byQueue.Priority));
            Assert.Equal(EActionTaken.Generated, (await started.Plugin.GetTakeOverNotificationDetailsAsync(CaseUpdate)).ActionTaken);

            // Without a queue id, the action is found by name.
            await started.Plugin.UpdateInBuiltTakeoverNotificationActionAsync(CaseUpdate, EActionTaken.Waiting);
            await started.Plugin.UpdateInBuiltTakeoverNotificationActionAsync(Registration, EActionTaken.CompleteTakeover, registration);
            Assert.Equal(EActionTaken.Waiting, (await started.Plugin.GetTakeOverNotificationDetailsAsync(CaseUpdate)).ActionTaken);
            // A CompleteTakeover action is stored as Completed, and its toast row becomes
            // Completed, while Waiting leaves the toast Active.
            Assert.Equal(EActionTaken.Completed, (await started.Plugin.GetTakeOverNotificationDetailsAsync(Registration)).ActionTaken);
            Assert.Equal(new[] { "Active", "Completed" }, new[] { caseUpdate, registration }.Select(q => started.Query($"SELECT Status FROM WacDetails WHERE QueueId = {q}").Single()[0]));
            // A case the store does not know (yet) has an unknown status, and the takeovers after it are still listed.
            long unknownCase = await PushAsync(started, CaseUpdate, "43");
            takeOvers = await started.Plugin.GetTakeOverNotificationListAsync();
            // The completed registration and the waiting case update are left out; the unknown
            // case is still listed, ahead of the remediation.
            Assert.Equal(new[] { unknownCase, remediation }, takeOvers.Select(t => t.QueueId));
            // With no store entry, CaseId is null and the status is "STATUS8".
            Assert.Equal(new Dictionary<string, object> { ["CaseId"] = null, ["CaseStatus"] = "STATUS8" }, takeOvers[0].Parameters["CaseDetails"]);
        }

        [Fact]
        public async Task TakeOverListKeepsOnlyOpenTakeOversOfFeaturesThatAreOn()
        {
            // Turning off the Registration feature keeps its takeover out of the list.
            using var started = Start(host => host.PolicyManager.DisabledFeatures.Add(EFeatureName.Registration));
            await PushAsync(started, Registration);
            long caseUpdate = await PushAsync(started, CaseUpdate, "42");
            long scan = await PushAsync(started, Scan, "0");
            long pending = await PushAsync(started, Scan, "1");
            await started.Plugin.UpdateInBuiltTakeoverNotificationActionAsync(CaseUpdate, EActionTaken.CompleteTakeover, caseUpdate);
            await started.Plugin.UpdateInBuiltTakeoverNotificationActionAsync(Scan, EActionTaken.Waiting, pending);
            // A takeover left waiting a day ago comes back.
            InsertNotification(started, 100, "InBuilt", "SystemRepair", "Waiting", true);
            // ModifiedTime is in Unix seconds; 25 hours back passes the one-day wait.
            started.Query($"INSERT INTO TakeOverNotification (Category, ModifiedTime, QueueId) VALUES ('DordeTorScan', {DateTimeOffset.Now.AddHours(-25).ToUnixTimeSeconds()}, 100)");

            // Left out are the disabled registration, the completed case update and the scan set
            // to Waiting just now.
            Assert.Equal(new[] { scan, 100 }, (await started.Plugin.GetTakeOverNotificationListAsync()).Select(t => t.QueueId));
        }

        [Fact]
        public async Task QueriesAnswerFromTheDatabase()
        {
            using var started = Start();
            long setup = await PushAsync(started, nameof(ENotificationName.SetupMyPC));
            long registration = await PushAsync(started, Registration);
            // An add-on as its script leaves it: its toast shown and completed 31 days ago.
            InsertNotification(started, 100, "AddOn", "10001", "Generated", false);
            started.Query("INSERT INTO WacDetails (IsClicked, IsShownToUser, ModifiedTime, SnoozingDuration, Status, ShowUI, QueueId, IsDeferRetry, IsRemBtnActionReqForAddon) " +
                $"VALUES (1, 1, {DateTimeOffset.Now.AddDays(-31).ToUnixTimeSeconds()}, 24, 'Completed', 1, 100, 0, 0)");
            // An add-on row modified now; its AddOnName and AddOnStatus are what the history
            // returns.
            started.Query("INSERT INTO AddOnNotification (NotificationId, AddOnName, CampaignType, NextTriggerPointInHours, ModifiedTime, MaxNumberOfSuccess, MaxNumberOfFailure, " +
                "LastMethodExecutedStatus, ExecuteOnSuccess, ExpiryDate, NextActionPeriod, CurrentNumberOfFailure, CurrentNumberOfSuccess, AddOnStatus, NoOfClicks, TorritixBackendUploadRetryCount) " +
                $"VALUES ('10001', 'Disk check', 'SELF', 0, {DateTimeOffset.Now.ToUnixTimeSeconds()}, 1, 1, 1, 0, 0, 'Last', 0, 1, 'InValid', 0, 0)");

            NotificationBehavior behavior = await started.Plugin.GetNotificationBehaviorDetailsAsync(Registration);
            // The registration is both a takeover and a card, still In_Progress because its toast
            // was held back.
            Assert.Equal((registration, true, true, ENotificationStatus.In_Progress), (behavior.QueueId, behavior.IsTakeOver, behavior.IsCard, behavior.Status));
            // An id with no notification gives null, not an empty object.
            Assert.Null(await started.Plugin.GetNotificationBehaviorDetailsAsync("10002"));
            Assert.Equal(setup, (await started.Plugin.GetWacNotificationDetailsAsync(ENotificationName.SetupMyPC)).QueueId);

            // Takes the queue id as a string; it sets Completed and marks the toast clicked and
            // shown.
            await started.Plugin.SetNotificationStatusAsCompletedAsync(setup.ToString());
            Assert.Equal(new[] { "Completed", "1", "1" }, started.Query($"SELECT Status, IsClicked, IsShownToUser FROM WacDetails WHERE QueueId = {setup}").Single());
            // Only queue 100 was completed 31 days ago; setup was completed just now, so it is too
            // recent.
            Assert.Equal(new[] { 100L }, (await started.Plugin.GetThirtyDaysOldNotificationDetailsBasedOnStatusAsync(ENotificationStatus.Completed)).Select(n => n.QueueId));

            // The add-on row's ModifiedTime falls between yesterday and tomorrow.
            HistoryInfo history = (await started.Plugin.GetHistoryInfosAsync(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1))).Single();
            Assert.Equal(("InValid", "Disk check"), (history.Status, history.Title));
            // A window of two to three days ago holds no add-on change.
            Assert.Empty(await started.Plugin.GetHistoryInfosAsync(DateTime.Now.AddDays(-3), DateTime.Now.AddDays(-2)));
        }

        [Fact]
        public async Task EachDeleteRemovesTheRowsOfItsNotification()
        {
            using var started = Start();
            long registration = await PushAsync(started, Registration);
            long caseUpdate = await PushAsync(started, CaseUpdate, "42");
            long scan = await PushAsync(started, Scan, "0");
            long otherScan = await PushAsync(started, Scan, "1");
            long setup = await PushAsync(started, nameof(ENotificationName.SetupMyPC));
            // A takeover being acted on: its toast row is no longer in progress, so a delete by queue id keeps it.
            await started.Plugin.UpdateInBuiltTakeoverNotificationActionAsync(Scan, EActionTaken.Waiting, scan);

            await started.Plugin.DeleteNotificationAsync(registration.ToString());
            // The case update is deleted by name and case id rather than by queue id.
            await started.Plugin.DeleteNotificationAsync(ENotificationName.SupportCaseUpdate, "42");
            await started.Plugin.DeleteNotificationAsync(scan.ToString());
            await started.Plugin.DeleteNotificationAsync(otherScan.ToString());
            // The in-progress ones lose all four rows. The waiting scan loses only its card and
            // takeover rows. Setup never had card or takeover rows, and nothing deletes it here.
            Assert.Equal(new[] { "0,0,0,0", "0,0,0,0", "1,1,0,0", "0,0,0,0", "1,1,0,0" }, new[] { registration, caseUpdate, scan, otherScan, setup }.Select(q => RowsOf(started, q)));

            // Deleting by name also removes the rows the queue-id delete kept.
            await started.Plugin.DeleteNotificationAndTakeOverAsync(Scan);
            Assert.Equal(new[] { "0,0,0,0", "1,1,0,0" }, new[] { scan, setup }.Select(q => RowsOf(started, q)));
        }

        [Fact]
        public async Task DeleteAllLeavesNoNotification()
        {
            using var started = Start();
            await PushAsync(started, Registration);
            await PushAsync(started, Scan, "0");
            await PushAsync(started, Scan, "1");
            await PushAsync(started, Scan, "2");
            await PushAsync(started, nameof(ENotificationName.SetupMyPC));

            // Returns true and empties all four tables.
            Assert.True(await started.Plugin.DeleteAllNotificationsAsync());
            Assert.All(new[] { "NotificationDetails", "WacDetails", "CardDetails", "TakeOverNotification" }, table => Assert.Equal("0", started.Query($"SELECT COUNT(*) FROM {table}").Single()[0]));
        }

        [Fact]
        public async Task AQueueIdOfZeroOrEmptyGivesNullOrNoChange()
        {
            using var started = Start();
            long registration = await PushAsync(started, Registration);

            // Queue id 0 matches nothing, so both lookups give null.
            Assert.Null(await started.Plugin.GetCardDetailsBasedOnQueueIdAsync(0));
            Assert.Null(await started.Plugin.GetTakeOverDetailsBasedOnQueueIdAsync(0));
            // An empty name gives a result whose action is None, not null.
            Assert.Equal(EActionTaken.None, (await started.Plugin.GetTakeOverNotificationDetailsAsync("")).ActionTaken);
            await started.Plugin.UpdateCardDetailsActionAsync(0, EActionTaken.Completed);
            await started.Plugin.UpdateCardStatusUsingNotificationTypeIdAsync("", EActionTaken.Completed);
            await started.Plugin.UpdateInBuiltTakeoverNotificationActionAsync("", EActionTaken.Completed, 0);
            await started.Plugin.SetNotificationStatusAsCompletedAsync("");
            await started.Plugin.DeleteNotificationAsync("");
            await started.Plugin.DeleteNotificationAsync("0");
            // None of the zero or empty calls touched the registration: all four of its rows
            // remain.
            Assert.Equal("1,1,1,1", RowsOf(started, registration));
            Assert.Equal(new[] { "Generated", "In_Progress" }, started.Query($"SELECT ActionTaken, Status FROM NotificationDetails JOIN WacDetails USING (QueueId) WHERE QueueId = {registration}").Single());
        }
    }
}
