/*
 * Each test writes a database at NotificationDBUpgrade.OldDbFilePath through CreateOldDb. It then
 * starts the plug-in through StartedPlugin, with Upgrade setting the install details, calls
 * StartDbMigrationAsync and checks both the old file and the plug-in's own database. A finished
 * migration deletes the old file and a failed step keeps it, so whether the file still exists is
 * the main verdict. The old file lies outside the per-test data folder, so the constructor and
 * Dispose clean it and its folder around every test. xUnit builds a new instance of the class for
 * each test.
 */
using Torritix.DordeTor.Client.DataStore;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification;
using Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification.Entities;
using Torritix.DordeTor.Client.Plugin.Policy;
using Torritix.DordeTor.Client.SecurityHelper;
using Torritix.DordeTor.Client.Utilities;
using Xunit;

namespace Torritix.DordeTor.Client.Plugin.Notification.Tests
{
    /// <summary>
    /// The previous version's database, left by the installer at the fixed backup path, migrated on StartDbMigrationAsync.
    /// </summary>
    public sealed class DbMigrationTests : IDisposable
    {
        /// <summary>
        /// Stored as DClientKey in every old database. The encrypted setting in the first test is
        /// made with this key, and the migration must read back "secret language" from it.
        /// </summary>
        private const string ClientKey = "old-client-key";
        /// <summary>
        /// Folder of the old database file, kept so Dispose can remove it when a test created it.
        /// </summary>
        private readonly string _oldDbFolder = Path.GetDirectoryName(NotificationDBUpgrade.OldDbFilePath);
        private readonly bool _oldDbFolderExisted;

        public DbMigrationTests()
        {
            // Recorded before any test writes the old database, so Dispose deletes the folder only
            // if it did not exist beforehand and leaves an existing one alone.
            _oldDbFolderExisted = Directory.Exists(_oldDbFolder);
        }

        [Fact]
        public async Task AnUpgradeMovesSettingsAddOnsAndNotificationsIntoTheCurrentDb()
        {
            CreateOldDb(oldDb =>
            {
                // Encrypted with the same key CreateOldDb stores, so the migrated value must come
                // back decrypted.
                oldDb.Repository<AppSettings>().Create(new AppSettings { Key = "SALanguage", Value = new EncryptionDecryption().EncryptString("secret language", ClientKey), IsEncrypted = true });
                oldDb.Repository<AddOnNotification>().Create(new AddOnNotification { NotificationId = "1001", AddOnName = "Old add-on", AddOnStatus = "Active", CurrentNumberOfSuccess = 2 });
                // The add-on's own notification came first; its script is not delivered, so it is not re-created and the queue ids move.
                oldDb.Repository<NotificationDetails>().Create(new NotificationDetails { NotificationType = "AddOn", NotificationTypeId = "1001", Name = "Old add-on", Status = "Completed" });
                oldDb.Repository<NotificationDetails>().Create(new NotificationDetails { NotificationType = "DordeTor", NotificationTypeId = "PCSettingUpPartnerApproval", Name = "PCSettingUpPartnerApproval", Status = "Active", IsClicked = true, IsShownToUser = true, CreatedTime = 1700000000, ModifiedTime = 1700000100 });
                // QueueId 2 is the second details row above, the takeover. Its ActionTaken must
                // follow that row even though the row gets a new QueueId in the current database.
                oldDb.Repository<TakeOverNotification>().Create(new TakeOverNotification { QueueId = 2, ActionTaken = "Acknowledged" });
            });
            using var started = new StartedPlugin(host => Upgrade(host, "4.2"));

            await started.Plugin.StartDbMigrationAsync(true);

            // A completed migration removes the old file.
            Assert.False(File.Exists(NotificationDBUpgrade.OldDbFilePath));
            Assert.Equal("secret language", await started.Plugin.GetAppSettingsValueAsync(EAppSetting.SALanguage));
            // The add-on's own record is carried over even though its notification row is not
            // re-created.
            Assert.Equal("Old add-on|Active|2", string.Join("|", started.Query("SELECT AddOnName, AddOnStatus, CurrentNumberOfSuccess FROM AddOnNotification WHERE NotificationId = '1001'").Single()));
            string[] notification = started.Query("SELECT QueueId, ActionTaken, IsTakeOver, IsCard FROM NotificationDetails WHERE NotificationTypeId = 'PCSettingUpPartnerApproval'").Single();
            // Skip(1) drops the QueueId, which is reassigned. The takeover's action and the
            // IsTakeOver and IsCard values of 1 carry over.
            Assert.Equal("Acknowledged|1|1", string.Join("|", notification.Skip(1)));
            // The new QueueId read from the details row links the WAC, takeover and card rows, so
            // these lookups also check that every related row was written under the same new id.
            Assert.Equal("Active|1|1", string.Join("|", started.Query($"SELECT Status, IsClicked, IsShownToUser FROM WacDetails WHERE QueueId = {notification[0]}").Single()));
            Assert.Equal("Registration", started.Query($"SELECT Category FROM TakeOverNotification WHERE QueueId = {notification[0]}").Single()[0]);
            Assert.Contains("AdditionalId", started.Query($"SELECT AdditionalData FROM CardDetails WHERE QueueId = {notification[0]}").Single()[0]);
        }

        /// <summary>
        /// Versions 3.11 and 4.2 lie inside the window, while 3.10 and 4.6 lie outside it. A start
        /// that is not an upgrade does not migrate, even from 4.2.
        /// </summary>
        [Theory]
        [InlineData("3.11", true, true)]
        [InlineData("3.10", true, false)]
        [InlineData("4.6", true, false)]
        [InlineData("4.2", false, false)]
        public async Task OnlyAnUpgradeFromInsideTheWindowMigrates(string upgradedFrom, bool isUpgrade, bool migrates)
        {
            CreateOldDb(oldDb => oldDb.Repository<AppSettings>().Create(new AppSettings { Key = "Locale", Value = "fr-FR" }));
            using var started = new StartedPlugin(host => Upgrade(host, upgradedFrom));

            await started.Plugin.StartDbMigrationAsync(isUpgrade);

            Assert.Equal(!migrates, File.Exists(NotificationDBUpgrade.OldDbFilePath));
            // A missing setting may come back null, so ?? maps it to empty and the not-migrated
            // cases compare against an empty string.
            Assert.Equal(migrates ? "fr-FR" : string.Empty, await started.Plugin.GetAppSettingsValueAsync(EAppSetting.Locale) ?? string.Empty);
        }

        [Fact]
        public async Task OldRowsThatGiveNothingAreSkippedAndTheRestMigrate()
        {
            // No client key; an add-on whose script gives no behaviour, then an in-built takeover whose card script is missing.
            CreateOldDb(oldDb =>
            {
                // CreateOldDb always seeds the key, so it is removed here to run a migration
                // without one. Locale is stored unencrypted and still migrates.
                oldDb.Repository<AppSettings>().Delete(oldDb.Repository<AppSettings>().Read().Single(x => x.Key == "DClientKey"));
                oldDb.Repository<AppSettings>().Create(new AppSettings { Key = "Locale", Value = "fr-FR" });
                oldDb.Repository<NotificationDetails>().Create(new NotificationDetails { NotificationType = "AddOn", NotificationTypeId = "2001", Name = "AddOn2001", Status = "Active" });
                oldDb.Repository<NotificationDetails>().Create(new NotificationDetails { NotificationType = "DordeTor", NotificationTypeId = "PCSettingUpPartnerApproval", Name = "PCSettingUpPartnerApproval", Status = "Active" });
                oldDb.Repository<NotificationDetails>().Create(new NotificationDetails { NotificationType = "DordeTor", NotificationTypeId = "SetupMyPC", Name = "SetupMyPC", Status = "Active" });
            });
            using var started = new StartedPlugin(host =>
            {
                Upgrade(host, "4.2");
                // Add-on folder named after the row's NotificationTypeId, holding a script whose
                // Invoke returns null, so the add-on row gives no behaviour.
                string addOnFolder = Directory.CreateDirectory(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.TorritixNotifications, host.ProgramDataDir), "2001")).FullName;
                File.WriteAllText(Path.Combine(addOnFolder, "Notification.csx"), "Func<Globals, object> Invoke = g => null;");
                // Removes the card script from the in-built add-on folder before the plug-in
                // starts.
                File.Delete(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.InBuiltAddOn, host.ProgramDataDir), PolicyManager.CardScriptFileName));
            });

            await started.Plugin.StartDbMigrationAsync(true);

            Assert.False(File.Exists(NotificationDBUpgrade.OldDbFilePath));
            Assert.Equal("fr-FR", await started.Plugin.GetAppSettingsValueAsync(EAppSetting.Locale));
            // Only these two rows exist, in QueueId order, and the add-on row 2001 is gone.
            // Dropping it does not fail the migration, since the old file is still deleted.
            Assert.Equal("PCSettingUpPartnerApproval|SetupMyPC", string.Join("|", started.Query("SELECT NotificationTypeId FROM NotificationDetails ORDER BY QueueId").Select(row => row[0])));
        }

        [Fact]
        public async Task AFailedStepKeepsTheOldDb()
        {
            // A setting marked encrypted whose value does not decrypt.
            CreateOldDb(oldDb => oldDb.Repository<AppSettings>().Create(new AppSettings { Key = "Locale", Value = "fr-FR", IsEncrypted = true }));
            using var started = new StartedPlugin(host => Upgrade(host, "4.2"));

            await started.Plugin.StartDbMigrationAsync(true);

            // Unlike the successful cases, the old file remains when one step fails.
            Assert.True(File.Exists(NotificationDBUpgrade.OldDbFilePath));
        }

        private static void Upgrade(NotificationHost.NotificationHost host, string upgradedFrom)
        {
            // Not the first start: no first-start notifications are pushed beside the migration.
            host.CentralDataStore.IsFirstServiceStart = false;
            // The version the migration window is checked against, as the theory's cases show.
            host.CentralDataStore.InstallDetails.UpgradedFrom = upgradedFrom;
        }

        private static void CreateOldDb(Action<IUnitOfWork<NotificationDBUpgrade>> fill)
        {
            var oldDb = new UnitOfWork<NotificationDBUpgrade>(NotificationDBUpgrade.OldDbFilePath, false);
            oldDb.BeginTransaction();
            // Every old database gets the client key first, then the test's rows. Everything is
            // written in one transaction that is committed before the plug-in starts.
            oldDb.Repository<AppSettings>().Create(new AppSettings { Key = "DClientKey", Value = ClientKey });
            fill(oldDb);
            oldDb.CommitTransaction();
            // Releases the connection before the plug-in opens the same file.
            oldDb.DisposeUnitOfWork();
        }

        public void Dispose()
        {
            // File.Delete does not throw when the migration has already removed the file.
            File.Delete(NotificationDBUpgrade.OldDbFilePath);
            if (!_oldDbFolderExisted && Directory.Exists(_oldDbFolder))
            {
                Directory.Delete(_oldDbFolder, true);
            }
        }
    }
}
