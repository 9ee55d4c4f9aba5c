// Stand-in for the absent product library Torritix.DordeTor.Client.NotificationDatabaseUpgrade: opens the previous version's notification database.
using Torritix.DordeTor.Client.DataStore;

namespace Torritix.DordeTor.Client.NotificationDatabaseUpgrade.Notification
{
    public interface INotificationDBUpgrade
    {
        IUnitOfWork<NotificationDBUpgrade> StartDbUpgrade();
    }

    /// <summary>
    /// The previous version's database, kept at CommonApplicationData/DordeTorDbBackup/NotificationManager.db.
    /// </summary>
    public class NotificationDBUpgrade : INotificationDBUpgrade
    {
        public static string OldDbFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DordeTorDbBackup", "NotificationManager.db");

        public IUnitOfWork<NotificationDBUpgrade> StartDbUpgrade()
        {
            return new UnitOfWork<NotificationDBUpgrade>(OldDbFilePath, false);
        }
    }
}
