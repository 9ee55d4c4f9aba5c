/*
 * Copies notification data from an older notification store into the current data access service
 * during an upgrade. FullPackageDBUpgrade saves its collaborators in properties and opens the old
 * unit of work. It then copies app settings, add-on definitions and notifications in that order,
 * disposes the old store and deletes its file. Each copy step reads old rows inside a short
 * transaction on the old unit of work and writes through the new unit of work or
 * DataAccessService; on failure it logs, rolls back and rethrows, so FullPackageDBUpgrade returns
 * false. Notifications are rebuilt by running scripts rather than copied field by field, and
 * take-over and card details are attached by the new queue id. The public step methods read
 * properties that only FullPackageDBUpgrade sets, so they depend on being called from it.
 */
using Torritix.DordeTor.Client.AutoObjectMapper;
using Torritix.DordeTor.Client.DataStore;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Entities;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification;
using Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification.Entities;
using Torritix.DordeTor.Client.SecurityHelper;
using Torritix.DordeTor.Client.Utilities;
using AppSettings = Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification.Entities.AppSettings;
using System.Runtime.Versioning;
using CardDetails = Torritix.DordeTor.Client.DomainModel.CardDetails;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    [SupportedOSPlatform("windows")]
    public class DbDataRestore
    {
        private readonly ILogger _logger = LogManager.GetLogger(typeof(DbDataRestore));
        private readonly EncryptionDecryption EncryptionDecryption = new();

        /// <summary>
        /// Target of the add-on definition copy; set from dataAccessService.UnitOfWork in
        /// FullPackageDBUpgrade.
        /// </summary>
        private IUnitOfWork<DataAccessService> UnitOfWorkNewDb { get; set; }
        /// <summary>
        /// Source store opened by notificationDBUpgrade.StartDbUpgrade; every old-data read goes
        /// through it, and it is disposed before the old file is deleted.
        /// </summary>
        private IUnitOfWork<NotificationDBUpgrade> UnitOfWorkOldDb { get; set; }
        private IDynamicCodeExecutor DynamicCodeExecutor { get; set; }
        private IDataAccessService DataAccessService { get; set; }
        private Models.Globals Globals { get; set; }
        /// <summary>
        /// Folder holding the built-in scripts; combined with InBuiltCSXFileName for notifications
        /// and with InBuiltCardCsxFileName for cards.
        /// </summary>
        private string InbuiltPath { get; set; } = string.Empty;
        private string InBuiltCSXFileName { get; set; }
        private string InBuiltCardCsxFileName { get; set; }

        /// <summary>
        /// The script file names are fetched from the policy manager here, through GetAsyncResult,
        /// so they stay fixed for the lifetime of this instance; Globals set here is replaced by
        /// the value passed to FullPackageDBUpgrade.
        /// </summary>
        public DbDataRestore(Models.Globals globals, INotificationHelper notificationHelper)
        {
            Globals = globals;

            var (wacFileName, cardFileName) = notificationHelper.DependentPluginObject.PolicyManager.GetWacAndCardFileNameAsync().GetAsyncResult(false);

            InBuiltCSXFileName = wacFileName;
            InBuiltCardCsxFileName = cardFileName;
        }

        /// <summary>
        /// Main Db upgrade method here it start the db upgrade to new DB otherwise not performing any tasks. 
        /// </summary>
        /// <param name="dynamicCodeExecutor"></param>
        /// <param name="globals"></param>
        /// <param name="csxPath"></param>
        /// <param name="dataAccessService"></param>
        /// <param name="notificationDBUpgrade"></param>
        /// <returns></returns>
        public bool FullPackageDBUpgrade(IDynamicCodeExecutor dynamicCodeExecutor, Models.Globals globals, string csxPath, IDataAccessService dataAccessService, INotificationDBUpgrade notificationDBUpgrade)
        {
            try
            {
                _logger.Info($"starting the upgrade");
                UnitOfWorkNewDb = dataAccessService.UnitOfWork; /// here it create the new database migration as we know we are executing the next
                /// version 
                DynamicCodeExecutor = dynamicCodeExecutor;
                InbuiltPath = csxPath;
                Globals = globals;
                DataAccessService = dataAccessService;

                // Must come after the properties above are set, because every step below reads
                // them.
                UnitOfWorkOldDb = notificationDBUpgrade.StartDbUpgrade(); /// here only starting connection to the old datastore
                // The steps run in sequence, and an exception in any of them skips the rest,
                // including disposal and file deletion.
                AppSettingsDBUpgrade();
                AddOnNotificationUpgrade();
                NotificationUpgrade();
                // The old unit of work is released before DeleteOldDb removes the file it was
                // opened on.
                DisposeOldDb();
                DeleteOldDb();
                return true;


            }
            catch (Exception e)
            {
                _logger.Error($"Exception in the db upgrade {e.Message}");
                // Null-conditional because the exception may come from StartDbUpgrade, before
                // UnitOfWorkOldDb is assigned.
                UnitOfWorkOldDb?.DisposeUnitOfWork();
                return false;
            }


        }


        /// <summary>
        /// Perform AppSettings Db Upgrade.
        /// </summary>
        private void AppSettingsDBUpgrade()
        {
            try
            {

                _logger.Info($"App settings started");
                UnitOfWorkOldDb.BeginTransaction();
                List<AppSettings> appSettings = UnitOfWorkOldDb.Repository<AppSettings>().Read()?.ToList<AppSettings>();
                
                // The transaction covers only the read; all writes go through DataAccessService,
                // outside the old store.
                UnitOfWorkOldDb.CommitTransaction();
                
                // A null or empty result migrates nothing and is not an error.
                if (appSettings != null && appSettings.Count !=0)
                {
                    _logger.Info($"data found");
                    
                    // dclient key check
                    var key = appSettings.FirstOrDefault(x => x.Key == EAppSetting.DClientKey.ToString())?.Value;

                    /// here running foreach on app setting than check it is the dclient key if yes skip it, otherwise
                    /// decrypt if needed and save
                    foreach (AppSettings appSetting in appSettings)
                    {


                        // The DClientKey row itself is not migrated; its value is only used as the
                        // key for decrypting the other rows.
                        if (appSetting.Key != EAppSetting.DClientKey.ToString()) /// verify dclient key exist or not
                        {


                            if (appSetting.IsEncrypted)
                            {
                                // The value is decrypted here but saved with its original
                                // IsEncrypted flag, so how it is stored afterwards depends on
                                // SaveAppSettingValue.
                                appSetting.Value = EncryptionDecryption.DecryptString(appSetting.Value, key);
                            }

                            // Keys that are not EAppSetting member names are dropped without
                            // logging.
                            if (Enum.TryParse(appSetting.Key, out EAppSetting appSettingEnum))
                            {
                                DataAccessService.SaveAppSettingValue(appSettingEnum, appSetting.Value, appSetting.IsEncrypted);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception occurred while fetching old DB AppSettings: {ex.Message}");
                _logger.Debug(ex.StackTrace);
                // Only the old store is rolled back; settings already saved through
                // DataAccessService stay saved.
                UnitOfWorkOldDb.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// this addonnotification is Db model of the old db lik eagent.Entities
        /// here we perfomr the only addonnotification definition upgrade 
        /// </summary>
        public void AddOnNotificationUpgrade()
        {
            try
            {
                _logger.Info($"doing for addon definistion");
                UnitOfWorkOldDb.BeginTransaction();
                // Unlike the app-settings read, Read() is not null-checked, so a null result
                // throws here and is handled by the catch.
                List<NotificationDatabaseUpgrade.Notification.Entities.AddOnNotification> oldAddOnNotifications = UnitOfWorkOldDb.Repository<NotificationDatabaseUpgrade.Notification.Entities.AddOnNotification>().Read().ToList();
                UnitOfWorkOldDb.CommitTransaction();
                
                
                if (oldAddOnNotifications != null)
                {
                    _logger.Info("found data");

                    // All inserts share one new-store transaction, so a failure on any row rolls
                    // back every add-on row written in this step.
                    UnitOfWorkNewDb.BeginTransaction();
                    foreach (NotificationDatabaseUpgrade.Notification.Entities.AddOnNotification item in oldAddOnNotifications)
                    {
                        Entities.AddOnNotification addOnNotification = new Entities.AddOnNotification();
                        // Field mapping from the old entity to the new one is done by the CopyTo
                        // extension from AutoObjectMapper.
                        item.CopyTo(addOnNotification);
                       
                        UnitOfWorkNewDb.Repository<Entities.AddOnNotification>().Create(addOnNotification);
                    }
                    UnitOfWorkNewDb.CommitTransaction();
                    _logger.Info("All done for add on def");
                }

            }
            catch (Exception ex)
            {
                _logger.Error($"Exception occurred while AddOnNotificationUpgrade DbUpgrade: {ex.Message}");
                _logger.Debug(ex.StackTrace);
                // Both stores are rolled back, because the failure may come from either the read
                // or the inserts.
                UnitOfWorkNewDb.RollbackTransaction();
                UnitOfWorkOldDb.RollbackTransaction();
                throw;
            }

        }

        /// <summary>
        /// Notificationupgrade method TOP perform the  notification upgrade from Db
        /// </summary>
        public void NotificationUpgrade()
        {
            try
            {
                _logger.Info($"Notification db upgrade method");
                UnitOfWorkOldDb.BeginTransaction();
                List<NotificationDatabaseUpgrade.Notification.Entities.NotificationDetails> oldNotifications = UnitOfWorkOldDb.Repository<NotificationDatabaseUpgrade.Notification.Entities.NotificationDetails>().Read().ToList();
                UnitOfWorkOldDb.CommitTransaction();

                if (oldNotifications != null)
                {
                    _logger.Info($"daat found {oldNotifications.Count}");
                    foreach (NotificationDatabaseUpgrade.Notification.Entities.NotificationDetails item in oldNotifications)
                    {
                        _logger.Info($"{item.NotificationType} and {item.NotificationTypeId}");

                        NotificationBehavior notificationBehavior = null;

                        // here we check only Notification type becouse we only have the one type of the nft only but code have
                        // 18 different
                        if (item.NotificationType == NotificationType.DordeTor.ToString())
                        {
                            // Built-in notifications are rebuilt by the built-in script, which
                            // receives the notification name and additional id.
                            string actionPath = Path.Combine(InbuiltPath, InBuiltCSXFileName);
                            notificationBehavior = DynamicCodeExecutor.ExecuteNotificationScriptAsync(actionPath, Globals, item.Name, item.AdditionalId).ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                        else
                        {
                            // Other types run their own code file, located at <notifications
                            // folder>/<NotificationTypeId>/<CodeFileName> under the program data
                            // directory.
                            string actionPath = FolderPath.GetFolderPath(EFeaurePath.TorritixNotifications, Globals.InstallDetails?.ProgramDataDir);

                            // The shared Globals tells the executed code which method to run;
                            // HandleCardInfoAsync later overwrites it with "CardDetails", so this
                            // value has to be set again before each notification's call.
                            Globals.Action = new() { NextMethodToExecute = "NotificationBehavior" };

                            string codeFilePath = Path.Combine(actionPath, item.NotificationTypeId, PluginConstant.CodeFileName);

                            // A type whose code file is gone is skipped silently, and that
                            // notification is not migrated.
                            if (!File.Exists(codeFilePath))
                            {
                                continue;
                            }
                            // The as cast turns a result of any other type into null, which the
                            // next check skips.
                            notificationBehavior = DynamicCodeExecutor.ExecuteCodeAsync(codeFilePath, Globals).ConfigureAwait(false).GetAwaiter().GetResult() as NotificationBehavior;
                        }

                        if (notificationBehavior == null)
                        {
                            continue;
                        }

                        // If the old status text is not an ENotificationStatus name, the status
                        // the script set is kept.
                        if (Enum.TryParse(item.Status, out ENotificationStatus notificationStatus))
                        {
                            notificationBehavior.Status = notificationStatus;
                        }
                        // The old store keeps times as Unix timestamps.
                        notificationBehavior.CreatedTime = item.CreatedTime.ConvertToSystemDateTimeFromUnixTimeStamp();
                        notificationBehavior.ModifiedDate = item.ModifiedTime.ConvertToSystemDateTimeFromUnixTimeStamp();
                        // Saving yields the new queue id; a null id becomes 0 through
                        // GetValueOrDefault, and HandleTakeOver then does nothing.
                        long? queueid = DataAccessService.SaveNotificationQueue(notificationBehavior);
                        notificationBehavior.QueueId = queueid.GetValueOrDefault();

                        // The new id is used for writes and the old id for finding the matching
                        // take-over row in the old store.
                        HandleTakeOver(notificationBehavior, queueid, item.QueueId);

                        // Runs after QueueId is set because the saved card is linked to it.
                        HandleCardInfoAsync(notificationBehavior).ConfigureAwait(false).GetAwaiter().GetResult();
                        /// here we update the data value to New Db for dashboard display
                        _logger.Info($"card and take over done now updating");
                        // The clicked and shown flags from the old row are applied to the new
                        // queue entry.
                        DataAccessService.UpdateNotificationQueueStatus(queueid.GetValueOrDefault(), notificationBehavior.Status, item.IsClicked, item.IsShownToUser);
                        DataAccessService.UpdateNotificationStatus(queueid.GetValueOrDefault(), notificationBehavior.Status, item.AdditionalId);
                        _logger.Info($"All done for nft {notificationBehavior.NotificationTypeId}");

                    }
                    _logger.Info($"All done for db upgrade");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception occurred while NotificationUpgrade DbUpgrade: {ex.Message}");
                _logger.Debug(ex.StackTrace);
                // Notifications saved before the failing one stay in the new store; only the old
                // store is rolled back.
                UnitOfWorkOldDb.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Migrates the take-over action for a take-over notification. It does nothing when the new
        /// queue id is null or not positive (a null queueid makes queueid &gt; 0 false), when no
        /// old row has the old queue id, or when its ActionTaken text is not an EActionTaken name.
        /// </summary>
        private void HandleTakeOver(NotificationBehavior notificationBehavior, long? queueid, long oldQueueId)
        {
            if (notificationBehavior.IsTakeOver)
            {
                if (queueid > 0)
                {
                    UnitOfWorkOldDb.BeginTransaction();
                    NotificationDatabaseUpgrade.Notification.Entities.TakeOverNotification takeoverObj = UnitOfWorkOldDb.Repository<NotificationDatabaseUpgrade.Notification.Entities.TakeOverNotification>().Read().FirstOrDefault(x => x.QueueId == oldQueueId);
                    UnitOfWorkOldDb.CommitTransaction();
                    if (takeoverObj != null)
                    {
                        _logger.Debug("Saving Takeover notification details while pushing WAC notification");
                        if (Enum.TryParse(takeoverObj.ActionTaken, out EActionTaken actionTaken))
                        {
                            var details = new TakeOverNotificationDetails
                            {
                                NotificationId = notificationBehavior.NotificationTypeId,
                                Category = notificationBehavior.Category,
                                NotificationType = notificationBehavior.NotificationType,
                                ActionTaken = actionTaken,
                                Priority = notificationBehavior.Priority
                            };
                            DataAccessService.SaveTakeOverNotificationDetails(details, "");
                            // The take-over status is written to the new queue entry, keyed by the
                            // new queue id.
                            DataAccessService.UpdateTakeoverStatusByQueueId(queueid.GetValueOrDefault(), details.ActionTaken);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves card details for card notifications. DordeTor and InBuilt types run the built-in
        /// card script and skip saving when it returns null. Other types run their own code file
        /// and copy only AdditionalData into a new CardDetails, so a null result still saves a card
        /// with null AdditionalData.
        /// </summary>
        private async Task HandleCardInfoAsync(NotificationBehavior notificationBehavior)
        {
            if (notificationBehavior.IsCard)
            {
                CardDetails cardDetails = new CardDetails();

                if (notificationBehavior.NotificationType is NotificationType.DordeTor or NotificationType.InBuilt)
                {
                    var cardfilePath = Path.Combine(InbuiltPath, InBuiltCardCsxFileName);

                    _logger.Debug("Saving Card Details while pushing WAC notification");
                    cardDetails = await DynamicCodeExecutor.CardDetailsScriptAsync(cardfilePath, Globals, notificationBehavior.Name, notificationBehavior.AdditionalId);
                    if (cardDetails == null)
                    {
                        return;
                    }
                }
                else
                {
                    _logger.Info($"saving card for add on");
                    string actionPath = FolderPath.GetFolderPath(EFeaurePath.TorritixNotifications, Globals.InstallDetails?.ProgramDataDir);
                    Globals.Action = new() { NextMethodToExecute = "CardDetails" };

                    string codeFilePath = Path.Combine(actionPath, notificationBehavior.NotificationTypeId, PluginConstant.CodeFileName);

                    CardDetails card = await DynamicCodeExecutor.ExecuteCodeAsync(codeFilePath, Globals) as CardDetails;
                    cardDetails.AdditionalData = card?.AdditionalData;
                }
                _logger.Info($"all done for card");
                // Links the card to the queue id set in NotificationUpgrade.
                cardDetails.QueueId = notificationBehavior.QueueId;
                DataAccessService.SaveCardDetails(cardDetails);
            }
        }


        /// <summary>
        /// Delete the OldDB
        /// </summary>
        public void DeleteOldDb()
        {
            // Removes NotificationManager.db from the DordeTorDbBackup folder under the common
            // application data folder. Errors are logged at Info level and not rethrown, so
            // FullPackageDBUpgrade still returns true.
            try
            {
                string folderName = "DordeTorDbBackup";

                string oldDbFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), folderName, "NotificationManager.db");
                if (File.Exists(oldDbFilePath))
                {
                    File.Delete(oldDbFilePath);
                }
            }
            catch (Exception ex)
            {
                _logger.Info($"unable to cleanup OldDB with message : {ex.Message}");
            }

        }

        /// <summary>
        /// to dispose the old Db.
        /// </summary>
        private void DisposeOldDb()
        {
            UnitOfWorkOldDb.DisposeUnitOfWork();
        }
    }
}
