/*
 * Runs the plug-in's add-on handling end to end against a real CAB. AddOnCab writes the given
 * files to a temp folder, packs them with gcab and serves the bytes over HTTP on a loopback port.
 * Each test starts the plug-in with AutoUpdate.AddOnCabUrl pointed at that server, then drives it
 * through ProcessAddOnAsync, takeover and button calls, or by raising scheduled job events. The
 * scripted add-ons steer the plug-in through the step fields they return. The tests check the
 * toast lines in AppWireToasts.txt, the AddOnNotification and related rows, the extracted files
 * and the scheduler's jobs. Where a test needs changed data, Restart stops the plug-in, runs SQL
 * on its database and starts it again on the same data folder, while the same server keeps serving
 * the last built CAB.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Torritix.DordeTor.Client.AutoUpdateUtilities;
using Torritix.DordeTor.Client.DomainModel;
using Xunit;

namespace Torritix.DordeTor.Client.Plugin.Notification.Tests
{
    /// <summary>
    /// An add-on CAB, made with gcab from files the test gives, served from 127.0.0.1.
    /// </summary>
    public sealed class AddOnCab : IDisposable
    {
        /// <summary>
        /// Lives as long as the object; Dispose closes it, which makes the pending GetContextAsync
        /// in Serve throw and so ends the serving loop.
        /// </summary>
        private readonly HttpListener _listener = new();
        /// <summary>
        /// Replaced by each Build; until the first Build a request for the CAB gets a 200 response
        /// with an empty body.
        /// </summary>
        private byte[] _cab = Array.Empty<byte>();

        public AddOnCab()
        {
            // Binding to port 0 lets the OS pick a free port, which is read back and reused for
            // the HttpListener prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            // The probe is released before HttpListener claims the same port, since both cannot
            // hold it at once.
            probe.Stop();
            // HttpListener prefixes must end with "/", so the file name is appended to Url only
            // after the prefix is registered.
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Url becomes the full file address that add-ons and the plug-in download; Serve
            // answers only this path.
            Url += "DordeTorAddOn_V4.cab";
            // Not awaited: Serve keeps running in the background until the listener is closed.
            Task.Run(Serve);
        }

        public string Url { get; }
        /// <summary>
        /// Counts only requests for the CAB path; requests that get a 404 are not counted.
        /// </summary>
        public int Downloads { get; private set; }

        /// <summary>
        /// A C# add-on: AddOnInput, then at once NotificationBehavior (a toast whose title comes from its locale file and whose
        /// text from its add-on data), then, after the given hours, its next step; each later step (a takeover action, a button)
        /// downloads and unpacks the CAB, writes and reads the plug-in's database, asks for OS recovery and asks the host; the step "Unknown" gives nothing.
        /// </summary>
        public static string CSharpAddOn(string id, string cabUrl, double hours = 1, string nextStep = "TakeOverNotificationDetails") => """
            Func<Globals, object> Invoke = g =>
            {
                string step = g.Action.NextMethodToExecute;
                if (step == "AddOnInput")
                    return new NotificationInput { LastMethodExecuted = step, LastMethodExecutedStatus = true, NextMethodToExecute = "NotificationBehavior", NextActionPeriod = ENextActionPeriod.Immediate, AddOnStatus = ENotificationStatus.In_Progress, ExpiryDate = DateTime.Now.AddDays(30), MaxNumberOfSuccess = 2, MaxNumberOfFailure = 2 };
                if (step == "NotificationBehavior")
                {
                    g.Utilities.GetAddOnData("ID", AddOnDataOperation.AddKey, new KeyValuePair<string, string>("Pushed", g.Utilities.GetResouceValue("Yes", g.SALanguage)));
                    object pushed = g.Utilities.GetAddOnData("ID", AddOnDataOperation.FindKey, new KeyValuePair<string, string>("Pushed", "")).Item1?.FirstOrDefault();
                    g.Utilities.GetAddOnData("ID", AddOnDataOperation.DeleteKey, new KeyValuePair<string, string>("Pushed", ""));
                    string title = g.Utilities.GetAddOnWacInfoDetails("ID")?.WacInfo?.FirstOrDefault(x => x.Key == "Title")?.Value ?? "no locale";
                    return new NotificationBehavior { LastMethodExecuted = step, LastMethodExecutedStatus = true, NextMethodToExecute = "NEXT", NextActionPeriod = ENextActionPeriod.Scheduled, NextTriggerPointInHours = HOURS, AddOnStatus = ENotificationStatus.Valid, PersistentDuration = 1, IsRemBtnActionReqForAddon = true, WacPushConditionMatched = true, IsWac = true, NotificationType = NotificationType.AddOn, NotificationTypeId = "ID", Name = "AddOnID", Title = title, Description = pushed?.ToString() ?? "no data", SubTextId = "", ButtonId = "", ReminderButtonId = "", HeroicImageFileName = "", ToastDuration = "" };
                }
                if (step == "Unknown")
                    return null;
                string copy = Path.Combine(g.AddOnDownloadPath, "ID", "copy", "addons.cab");
                string error = g.Utilities.Download("URL", copy);
                bool unpacked = error == null && g.Utilities.DecompressCAB(copy);
                bool updated = g.Utilities.UpdateDordeTorDB(DordeTorDB.NOTIFICATION, new[] { "INSERT INTO AppSettings (Key, Value, IsEncrypted) VALUES ('ID', 'written', 0)" });
                object read = g.Utilities.ReadDordeTorDB(DordeTorDB.NOTIFICATION, "SELECT Value FROM AppSettings WHERE Key = 'ID'")?.FirstOrDefault();
                int addOns = g.Utilities.ReadDordeTorDB(DordeTorDB.NOTIFICATION, "SELECT NotificationId FROM AddOnNotification").Count;
                var preSetup = g.Utilities.CheckOsRecoveryPreSetup(false);
                string recovery = $"{g.Utilities.GetOsRecoveryDetails(false)?.RecoveryStatus} {preSetup.IsOsPluginInstalled} {preSetup.ErrorOccured} {preSetup.Result} {g.Utilities.InitiateSystemReImage(false)?.RecoveryStatus}";
                g.Utilities.IncrementAddOnSuccessCount("ID");
                Torritix.DordeTor.Client.Plugin.Notification.Interfaces.IUtilityProvider.MessageTracker.UnRegister(EMessageTrackerkey.ResetOrRemediate);
                string message = $"download {error ?? "ok"}, unpacked {unpacked}, db {updated} {read} {addOns}, recovery {recovery}, presence {g.Utilities.ReadCdsAppSettingValue(EAppSetting.ActivatePresence)}";
                return new ActionResult { LastMethodExecuted = step, LastMethodExecutedStatus = true, NextMethodToExecute = "PostAction", NextActionPeriod = ENextActionPeriod.Scheduled, NextTriggerPointInHours = 1, AddOnStatus = ENotificationStatus.Success, AddOnData = g.Utilities.GenerateAddOnMessage(message) };
            };
            """.Replace("ID", id).Replace("URL", cabUrl).Replace("HOURS", hours.ToString(System.Globalization.CultureInfo.InvariantCulture)).Replace("NEXT", nextStep);

        /// <summary>
        /// A PowerShell add-on: AddOnInput, then at once NotificationBehavior.
        /// </summary>
        public static string PowerShellAddOn(string id) => """
            param($Globals)
            $step = $Globals.Action.NextMethodToExecute
            if ($step -eq 'AddOnInput') {
                $r = [Torritix.DordeTor.Client.DomainModel.NotificationInput]::new()
                $r.ExpiryDate = [DateTime]::Now.AddDays(30); $r.MaxNumberOfSuccess = 2; $r.MaxNumberOfFailure = 2
                $r.NextMethodToExecute = 'NotificationBehavior'; $r.NextActionPeriod = 'Immediate'; $r.AddOnStatus = 'In_Progress'
            } else {
                $r = [Torritix.DordeTor.Client.DomainModel.Notification.NotificationBehavior]::new()
                $r.WacPushConditionMatched = $true; $r.IsWac = $true; $r.NotificationType = 'AddOn'; $r.NotificationTypeId = 'ID'; $r.Name = 'AddOnID'
                foreach ($p in 'Title', 'Description', 'SubTextId', 'ButtonId', 'ReminderButtonId', 'HeroicImageFileName', 'ToastDuration') { $r.$p = 'PowerShell' }
                $r.NextMethodToExecute = 'PostAction'; $r.NextActionPeriod = 'Scheduled'; $r.AddOnStatus = 'Valid'
            }
            $r.LastMethodExecuted = $step; $r.LastMethodExecutedStatus = $true
            $r
            """.Replace("ID", id);

        /// <summary>
        /// Remakes the CAB from files named by their path inside it.
        /// </summary>
        public void Build(Dictionary<string, string> files)
        {
            // A fresh GUID-named folder per build keeps builds from mixing files; it is deleted
            // once the CAB bytes are read.
            string folder = Path.Combine(Path.GetTempPath(), "NotificationTests", "cab-" + Guid.NewGuid().ToString("N"));
            foreach (var file in files)
            {
                // Keys may hold a subfolder, as in "10001/Notification.csx", so its directory is
                // created first; a plain name like the JSON file lands in the folder itself.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file.Key)));
                File.WriteAllText(Path.Combine(folder, file.Key), file.Value);
            }
            // gcab runs inside the folder so the relative keys become the paths stored in the
            // cabinet; ArgumentList passes each key as a separate argument with no manual quoting.
            var gcab = new ProcessStartInfo("gcab") { WorkingDirectory = folder };
            // Builds "-c addons.cab" followed by every key, telling gcab to create addons.cab from
            // those files.
            foreach (string argument in new[] { "-c", "addons.cab" }.Concat(files.Keys))
            {
                gcab.ArgumentList.Add(argument);
            }
            using (Process process = Process.Start(gcab))
            {
                process.WaitForExit();
                // A failed gcab run fails the test here, before _cab is replaced, so the server
                // keeps sending the previous CAB and the temp folder stays.
                Assert.Equal(0, process.ExitCode);
            }
            // From the next request on, Serve sends these bytes.
            _cab = File.ReadAllBytes(Path.Combine(folder, "addons.cab"));
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Handles one request at a time until the listener stops; each request is fully answered
        /// before the next is accepted.
        /// </summary>
        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Throws once Dispose closes the listener; returning here ends the loop
                    // without an unobserved failure.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // Only the exact CAB path counts; any other path, such as Url + ".gone" in the
                // download retry test, gets a 404 with no body.
                if (context.Request.Url.AbsolutePath == "/DordeTorAddOn_V4.cab")
                {
                    Downloads++;
                    await context.Response.OutputStream.WriteAsync(_cab);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                // Close sends the response and ends the request; without it the client would wait
                // for the body to finish.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// Each test makes its own AddOnCab and plug-in, so servers, ports and data folders are not
    /// shared between tests.
    /// </summary>
    public class AddOnTests
    {
        /// <summary>
        /// Name of the JSON placed at the CAB root; it lists 10001 as the fresh-install id and
        /// 10002 as the upgrade id for the first-hour jobs.
        /// </summary>
        private const string Json = "FirstOneHourInstallAddOnDetails.json";

        /// <summary>
        /// With no ids, returns the full default CAB content; otherwise keeps the entries whose key
        /// starts with one of the ids. For example, Files(cab, "10002") keeps only
        /// "10002/Notify.ps1" and drops 10001's files and the JSON.
        /// </summary>
        private static Dictionary<string, string> Files(AddOnCab cab, params string[] ids)
        {
            var files = new Dictionary<string, string>
            {
                ["10001/Notification.csx"] = AddOnCab.CSharpAddOn("10001", cab.Url),
                ["10001/en-US.json"] = """{"WacInfo":[{"Key":"Title","Value":"Localised title"}]}""",
                ["10002/Notify.ps1"] = AddOnCab.PowerShellAddOn("10002"),
                [Json] = """{"FreshInstallNotificationIdForOneHourJob":{"ConsumerNotificationIds":["10001"]},"UpgradeNotificationIdForOneHourJob":{"ConsumerNotificationIds":["10002"]}}"""
            };
            return ids.Length == 0 ? files : files.Where(f => ids.Any(id => f.Key.StartsWith(id))).ToDictionary(f => f.Key, f => f.Value);
        }

        /// <summary>
        /// On a first start, the default CAB is built before the plug-in starts. On a restart
        /// (dataFolder given), the server keeps whatever was built before. The CAB URL is set on
        /// every start, so the plug-in downloads from this test's server.
        /// </summary>
        private static StartedPlugin Start(AddOnCab cab, Action<NotificationHost.NotificationHost> arrange = null, string dataFolder = null)
        {
            if (dataFolder == null)
            {
                cab.Build(Files(cab));
            }
            return new StartedPlugin(host =>
            {
                AutoUpdate.AddOnCabUrl = cab.Url;
                // The test's own setup runs after the URL is set.
                arrange?.Invoke(host);
            }, dataFolder);
        }

        /// <summary>
        /// Stops the plug-in, changes its database and starts it again on the same data folder, as after a restart of the agent.
        /// </summary>
        private static StartedPlugin Restart(StartedPlugin started, AddOnCab cab, string sql)
        {
            // The plug-in is stopped before the SQL runs, so the next start reads the edited rows.
            started.Dispose();
            started.Query(sql);
            return Start(cab, dataFolder: started.Host.DataFolder);
        }

        /// <summary>
        /// Matches the quoted "TypeId":"id" form, so asking for "1002" does not pick up toasts of
        /// "10002"; with no toast file there are no toasts.
        /// </summary>
        private static string[] Toasts(StartedPlugin started, string id)
        {
            string file = Path.Combine(started.Host.InstallBinDir, "AppWireToasts.txt");
            return File.Exists(file) ? File.ReadAllLines(file).Where(x => x.Contains($"\"TypeId\":\"{id}\"")).ToArray() : Array.Empty<string>();
        }

        /// <summary>
        /// Returns null when the add-on has no row; SingleOrDefault throws if more than one row
        /// matches.
        /// </summary>
        private static string AddOn(StartedPlugin started, string id, string column) =>
            started.Query($"SELECT {column} FROM AddOnNotification WHERE NotificationId = '{id}'").SingleOrDefault()?[0];

        /// <summary>
        /// An empty id gives the AddOns folder itself, as used for the JSON check.
        /// </summary>
        private static string AddOnFolder(StartedPlugin started, string id) => Path.Combine(started.Host.ProgramDataDir, "AddOns", id);

        private static void Fire(StartedPlugin started, string job)
        {
            // The event must be registered before RaiseEvent can take it, so the loop waits for
            // it; RaiseEvent must then report true.
            StartedPlugin.WaitUntil(() => started.Host.Agent.RegisteredEvents.Contains(job));
            Assert.True(started.Host.Agent.RaiseEvent(job));
        }

        [Fact]
        public async Task ProcessAddOnRunsTheCSharpAndPowerShellAddOnsOfTheCab()
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);

            // An empty id list returns before any download, so the served CAB is never fetched.
            await started.Plugin.ProcessAddOnAsync(new List<string>());
            Assert.Equal(0, cab.Downloads);

            // 10003 is not in the CAB; the other two ids run their AddOnInput and then, since it
            // asks for Immediate, their NotificationBehavior step.
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10001", "10002", "10003" });
            string toast = Assert.Single(Toasts(started, "10001"));
            // The title comes from 10001/en-US.json packed beside the script.
            Assert.Contains("\"TitleId\":\"Localised title\"", toast);
            // "Yes" is the resource value the script stores under the "Pushed" key and reads back
            // before it deletes the key.
            Assert.Contains("\"DescriptionId\":\"Yes\"", toast);
            Assert.Contains("PowerShell", Assert.Single(Toasts(started, "10002")));
            // The script deleted its only key, so the stored add-on data ends up empty.
            Assert.Equal("", AddOn(started, "10001", "AddOnData"));
            foreach (string id in new[] { "10001", "10002" })
            {
                // Both stop after NotificationBehavior: 10001 waits the scheduled hour, and 10002
                // is scheduled for PostAction.
                Assert.Equal("NotificationBehavior", AddOn(started, id, "LastMethodExecuted"));
                // A checksum row per extracted add-on is what later runs compare the files
                // against.
                Assert.NotEmpty(started.Query($"SELECT CheckSumValue FROM AddOnFileDetails WHERE NotificationId = '{id}'"));
            }
            // The id missing from the CAB is recorded in the MissingNotifications setting.
            Assert.Equal("10003", await started.Plugin.GetAppSettingsValueAsync(EAppSetting.MissingNotifications));
        }

        [Fact]
        public async Task TheTakeoverActionRunsTheAddOnsNextStep()
        {
            using var cab = new AddOnCab();
            // These recovery details are what the script's recovery calls report back in its
            // message.
            using var started = Start(cab, host => host.OsRecovery.Details = new OsRecoveryDetails { PreSetupResult = "Partitioned", RecoveryStatus = "Applied" });
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10001" });
            // Stored from the script's NEXT default, so the takeover below is what triggers the
            // next step.
            Assert.Equal("TakeOverNotificationDetails", AddOn(started, "10001", "NextMethodToExecute"));

            await started.Plugin.UpdateAddOnTakeoverNotificationActionAsync("10001", EActionTaken.CompleteTakeover);
            // The script echoes the step name it was given, and "ExecuteAction" is not one of its
            // named steps, so the takeover runs its later-step branch under that name.
            Assert.Equal("ExecuteAction", AddOn(started, "10001", "LastMethodExecuted"));
            // Counted by the script's IncrementAddOnSuccessCount call.
            Assert.Equal("1", AddOn(started, "10001", "CurrentNumberOfSuccess"));
            // Traced from the script: the download error is null ("ok"); the CAB unpacks; the
            // insert succeeds and reads back "written"; AddOnNotification holds one row (10001);
            // then RecoveryStatus Applied, IsOsPluginInstalled True, ErrorOccured False, Result
            // Partitioned and the re-image status Applied; and the presence setting is true.
            // Contains is used because GenerateAddOnMessage may wrap the text.
            Assert.Contains("download ok, unpacked True, db True written 1, recovery Applied True False Partitioned Applied, presence true", AddOn(started, "10001", "AddOnData"));
            Assert.Equal("written", started.Query("SELECT Value FROM AppSettings WHERE Key = '10001'").Single()[0]);
            // Database writes go to the plug-in's database, not to a NOTIFICATION.db file in the
            // data folder.
            Assert.False(File.Exists(Path.Combine(started.Host.DataFolder, "NOTIFICATION.db")));
            // The script unpacked its downloaded copy of the CAB inside its own add-on folder, so
            // 10002's script appears under copy/10002.
            Assert.True(File.Exists(Path.Combine(AddOnFolder(started, "10001"), "copy", "10002", "Notify.ps1")));
        }

        [Theory]
        [InlineData("HandleSecondaryButtonClick")]
        [InlineData("HandlePrimaryButtonClickWithoutUI")]
        public async Task AToastButtonRunsTheAddOnsButtonStep(string step)
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10001" });
            // The button handlers take the queue id of the toast the add-on pushed.
            string queueId = started.Query("SELECT QueueId FROM NotificationDetails WHERE NotificationTypeId = '10001'").Single()[0];

            await (step == "HandleSecondaryButtonClick" ? started.Plugin.ProcessCancelBtnClickAsync(queueId) : started.Plugin.ProcessNotificationClickWithoutUIAsync(queueId));
            // Waits because the button step may finish after the call returns; the script stores
            // the step name it was run with.
            StartedPlugin.WaitUntil(() => AddOn(started, "10001", "LastMethodExecuted") == step);
        }

        [Fact]
        public async Task AFileChangedAfterExtractionStopsTheAddOnUntilTheRetryJobExtractsItAgain()
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10001" });
            // One added space changes the file, so it no longer matches the checksum saved at
            // extraction.
            File.AppendAllText(Path.Combine(AddOnFolder(started, "10001"), "en-US.json"), " ");

            await started.Plugin.UpdateAddOnTakeoverNotificationActionAsync("10001", EActionTaken.CompleteTakeover);
            // The add-on row is gone rather than advanced, and its folder is removed.
            Assert.Null(AddOn(started, "10001", "LastMethodExecuted"));
            Assert.False(Directory.Exists(AddOnFolder(started, "10001")));
            Assert.Contains("PushProcessAddonAsyncScheduledJob", started.Host.Scheduler.Jobs.Keys);

            Fire(started, "PushProcessAddonAsyncScheduledJob");
            // The retry job extracts and runs 10001 again, adding a second toast beside the first.
            StartedPlugin.WaitUntil(() => Toasts(started, "10001").Length == 2);
        }

        [Fact]
        public async Task FirstOneHourProcessingRunsTheFreshInstallIdsOfTheJson()
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            // Only the fresh-install list in the JSON (10001) is run; the upgrade id 10002 is not.
            await started.Plugin.ProcessAddonsOnFirstOneHourAsync();
            Assert.Single(Toasts(started, "10001"));
            Assert.Empty(Toasts(started, "10002"));
        }

        [Fact]
        public async Task FirstOneHourProcessingOnlyUnpacksTheCabWhileItsMigrationIsPending()
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            // With this setting "true", first-hour processing only extracts the CAB: files and
            // checksums appear, no add-on runs, and the setting is cleared.
            await started.Plugin.SaveAppSettingValueAsync(EAppSetting.ExecuteAddOnOnFreshInstallation, "true", false);
            await started.Plugin.ProcessAddonsOnFirstOneHourAsync();
            Assert.True(File.Exists(Path.Combine(AddOnFolder(started, "10002"), "Notify.ps1")));
            Assert.NotEmpty(started.Query("SELECT Id FROM AddOnFileDetails WHERE NotificationId = '10001'"));
            Assert.Empty(Toasts(started, "10001"));
            Assert.Equal(string.Empty, await started.Plugin.GetAppSettingsValueAsync(EAppSetting.ExecuteAddOnOnFreshInstallation) ?? string.Empty);
        }

        [Theory]
        [InlineData("ExpiryDate = 1", false)]
        [InlineData("CurrentNumberOfSuccess = 2", false)]
        [InlineData("CurrentNumberOfFailure = 2", false)]
        [InlineData("AddOnStatus = 'Completed'", false)]
        [InlineData("CurrentNumberOfFailure = 1", true)]
        public async Task AnAddOnRunsAgainOnlyWhileItIsValid(string change, bool runsAgain)
        {
            using var cab = new AddOnCab();
            // Not in a using block, because Restart disposes it.
            var first = Start(cab);
            await first.Plugin.ProcessAddOnAsync(new List<string> { "10001" });

            // The UPDATE has no WHERE, but only 10001's row exists. The script allows 2 successes
            // and 2 failures, so counts of 2 stop it while 1 failure does not; ExpiryDate 1 is
            // earlier than now.
            using var started = Restart(first, cab, $"UPDATE AddOnNotification SET {change}");
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10001" });
            // The toast file still holds the first run's line, so a second run makes 2 and no run
            // leaves 1.
            Assert.Equal(runsAgain ? 2 : 1, Toasts(started, "10001").Length);
        }

        [Fact]
        public async Task TheThirtyMinuteJobRunsTheNextStepOfTheScheduledAddOnsWhoseTimeCame()
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            var files = Files(cab);
            // 0.0001 hours is 0.36 seconds, so the next step is due almost at once.
            files["10004/Notification.csx"] = AddOnCab.CSharpAddOn("10004", cab.Url, 0.0001);
            // Its next step "Unknown" makes the script return null, which the test expects to
            // count as one failure and move it on to ValidationResult.
            files["10005/Notification.csx"] = AddOnCab.CSharpAddOn("10005", cab.Url, 0.0001, "Unknown");
            cab.Build(files);
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10001", "10004", "10005" });

            StartedPlugin.WaitUntil(() =>
            {
                // Raised on each poll, because the job only runs what is due at the moment it
                // fires.
                Fire(started, "ThirtyMinNotificationJob");
                // Their times come in the second each was stored.
                return AddOn(started, "10004", "LastMethodExecuted") == "TakeOverNotificationDetails" && AddOn(started, "10005", "NextMethodToExecute") == "ValidationResult";
            });
            // 10001's next step is an hour away, so the job leaves it alone.
            Assert.Equal("NotificationBehavior", AddOn(started, "10001", "LastMethodExecuted"));
            Assert.Equal("1", AddOn(started, "10005", "CurrentNumberOfFailure"));
        }

        [Theory]
        [InlineData("PushSystemUnlockNotificationsJob")]
        [InlineData("PushUserLoggedInNotificationsJob")]
        [InlineData("PushSystemAcceptsNotificationsJob")]
        [InlineData("PushTwentyFourHourNotificationsJob")]
        public async Task AToastRefusedWhileTheUserWasIdleIsShownWhenTheJobFires(string job)
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            string state = Path.Combine(started.Host.InstallBinDir, "AppWireState.txt");
            // While this state file is present, the add-on's toast is not written.
            File.WriteAllText(state, "AllowNotification-true");
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10001" });
            Assert.Empty(Toasts(started, "10001"));

            // With the state gone, each of these jobs pushes the held toast.
            File.Delete(state);
            Fire(started, job);
            Assert.Single(Toasts(started, "10001"));
        }

        [Theory]
        [InlineData(EAppSetting.AddOnDownloadRetryCount, "PushNetworkAvailableNotificationsJob")]
        [InlineData(EAppSetting.AddOnMissingRetryCount, "SixHourMissingAddOnNotificationJob")]
        public async Task ARetryJobRunsTheAddOnOnceTheCabHasIt(EAppSetting retryCount, string job)
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            // Starts the retry count at 0 before the failing run.
            await started.Plugin.SaveAppSettingValueAsync(retryCount, "0", false);
            if (retryCount == EAppSetting.AddOnDownloadRetryCount)
            {
                // The ".gone" path gets a 404, so the download fails.
                AutoUpdate.AddOnCabUrl = cab.Url + ".gone";
            }
            else
            {
                // A CAB without 10001 makes the add-on missing.
                cab.Build(Files(cab, "10002"));
            }
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10001" });
            Assert.Empty(Toasts(started, "10001"));
            Assert.Contains(job, started.Host.Scheduler.Jobs.Keys);

            // Both the URL and the CAB are restored before the job fires, so the retry succeeds
            // and the job is removed.
            AutoUpdate.AddOnCabUrl = cab.Url;
            cab.Build(Files(cab));
            Fire(started, job);
            Assert.Single(Toasts(started, "10001"));
            Assert.DoesNotContain(job, started.Host.Scheduler.Jobs.Keys);
        }

        [Fact]
        public void TheOneAndSixHourJobsRunThePredefinedAddOnsNotRunYetAndTheUpgradeIds()
        {
            using var cab = new AddOnCab();
            // The predefined add-ons the install put in place have their checksums saved at the first service start; one put there later has none.
            string folder = null;
            using var started = Start(cab, host =>
            {
                // Runs inside Start's setup callback, before the plug-in begins, so 1001 and 1002
                // are in place at its first start.
                host.CentralDataStore.SaveAppSettingValueAsync(EAppSetting.DBInstallationFlag, "true", false);
                folder = Path.Combine(host.ProgramDataDir, "AddOns");
                foreach (string id in new[] { "1001", "1002" })
                {
                    Directory.CreateDirectory(Path.Combine(folder, id));
                    File.WriteAllText(Path.Combine(folder, id, "Notification.csx"), AddOnCab.CSharpAddOn(id, cab.Url));
                }
            });
            // Relies on the setup callback having run by the time Start returns; otherwise folder
            // would still be null here. 1003 arrives after the start, so it has no saved checksum.
            Directory.CreateDirectory(Path.Combine(folder, "1003"));
            File.WriteAllText(Path.Combine(folder, "1003", "Notification.csx"), AddOnCab.CSharpAddOn("1003", cab.Url));
            Fire(started, "PushOneHourNotificationJob");
            StartedPlugin.WaitUntil(() => Toasts(started, "1002").Length == 1);
            // With its row gone, 1002 counts as not run yet again.
            started.Query("DELETE FROM AddOnNotification WHERE NotificationId = '1002'");
            Fire(started, "PushSixHourNotificationsJob");
            // The six-hour job reruns 1002 and also runs the upgrade id 10002 from the CAB's JSON.
            StartedPlugin.WaitUntil(() => Toasts(started, "1002").Length == 2 && Toasts(started, "10002").Length == 1);
            // 1001 still has its row, so it is not run a second time.
            Assert.Single(Toasts(started, "1001"));
            Assert.Empty(Toasts(started, "1003"));
            // The JSON is read from the CAB but not left in the AddOns folder.
            Assert.False(File.Exists(Path.Combine(AddOnFolder(started, ""), Json)));
        }

        [Fact]
        public async Task TheFreshInstallOneHourJobPushesSetupMyPcAndTheFreshInstallAddOns()
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            Fire(started, "PushOneHourFreshInstallNotificationJob");
            StartedPlugin.WaitUntil(() => Toasts(started, "10001").Length == 1);
            Assert.Equal("true", await started.Plugin.GetAppSettingsValueAsync(EAppSetting.IsSetupMyPCNotificationPushed));
            // The job removes itself after pushing SetupMyPC and the fresh-install add-ons.
            Assert.DoesNotContain("PushOneHourFreshInstallNotificationJob", started.Host.Scheduler.Jobs.Keys);
        }

        [Fact]
        public async Task AnAddOnThatKeepsAskingToRunAgainAtOnceIsStoppedAsFailed()
        {
            using var cab = new AddOnCab();
            using var started = Start(cab);
            // This CAB holds only this script, which returns Immediate with step "Again" every
            // time, so the plug-in would run it forever unless it stops it.
            cab.Build(new Dictionary<string, string> { ["10006/Notification.csx"] = "Func<Globals, object> Invoke = g => new NotificationInput { LastMethodExecuted = g.Action.NextMethodToExecute, " +
                "LastMethodExecutedStatus = true, NextMethodToExecute = \"Again\", NextActionPeriod = ENextActionPeriod.Immediate, AddOnStatus = ENotificationStatus.In_Progress, ExpiryDate = DateTime.Now.AddDays(30), MaxNumberOfSuccess = 2, MaxNumberOfFailure = 2 };" });
            await started.Plugin.ProcessAddOnAsync(new List<string> { "10006" });
            Assert.Equal("FailedItemRemediation", AddOn(started, "10006", "AddOnStatus"));
        }

        [Fact]
        public async Task TheTwentyFourHourJobExpiresNotificationsShownLongerThanTheirPersistence()
        {
            using var cab = new AddOnCab();
            var first = Start(cab);
            var files = Files(cab);
            files["10004/Notification.csx"] = AddOnCab.CSharpAddOn("10004", cab.Url);
            cab.Build(files);
            await first.Plugin.ProcessAddOnAsync(new List<string> { "10001", "10004" });
            // Both in progress for two days, a day longer than they persist; the first one's add-on row is gone.
            using var started = Restart(first, cab, "DELETE FROM AddOnNotification WHERE NotificationId = '10001'; " +
                "UPDATE NotificationDetails SET CreatedTime = CreatedTime - 2 * 86400 WHERE NotificationType = 'AddOn'; UPDATE WacDetails SET Status = 'In_Progress'");

            Fire(started, "PushTwentyFourHourNotificationsJob");
            // Both expected values are the same, so the row order does not matter. 10001 is
            // expired even though its add-on row was deleted.
            Assert.Equal(new[] { "Expired", "Expired" }, started.Query("SELECT Status FROM WacDetails JOIN NotificationDetails USING (QueueId) WHERE NotificationTypeId IN ('10001', '10004')").Select(r => r[0]));
            // 10004's add-on row still exists, so expiry moves it on to ValidationResult.
            Assert.Equal("ValidationResult", AddOn(started, "10004", "NextMethodToExecute"));
        }

        [Fact]
        public async Task TheThirtyDayJobDeletesTheFilesOfACustomAddOnCompletedLongAgo()
        {
            using var cab = new AddOnCab();
            var first = Start(cab);
            await first.Plugin.ProcessAddOnAsync(new List<string> { "10001", "10002" });

            // Times are in Unix seconds, so 31 * 86400 puts the completion 31 days back, past the
            // job's thirty days.
            using var started = Restart(first, cab, "UPDATE AddOnNotification SET AddOnStatus = 'Completed', ModifiedTime = ModifiedTime - 31 * 86400 WHERE NotificationId = '10001'");
            Fire(started, "PushThirtyDaysNotificationJob");
            Assert.False(Directory.Exists(AddOnFolder(started, "10001")));
            Assert.Empty(started.Query("SELECT Id FROM AddOnFileDetails WHERE NotificationId = '10001'"));
            // 10002 is not completed, so its folder stays.
            Assert.True(Directory.Exists(AddOnFolder(started, "10002")));
        }
    }
}
