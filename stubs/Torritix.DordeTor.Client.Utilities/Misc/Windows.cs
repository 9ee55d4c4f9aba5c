// Stand-in for Windows' toast API (Windows.UI.Notifications): the action centre's history as an in-memory list, and the user's notification setting.
namespace Windows.UI.Notifications
{
    public enum NotificationSetting
    {
        Enabled,
        DisabledForApplication,
        DisabledForUser
    }

    public static class ToastNotificationManager
    {
        /// <summary>
        /// The user's notification setting for every app; the host may turn it off.
        /// </summary>
        public static NotificationSetting UserSetting { get; set; } = NotificationSetting.Enabled;

        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory();

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier { Setting = UserSetting };
        }
    }

    public class ToastNotifier
    {
        public NotificationSetting Setting { get; init; }
    }

    /// <summary>
    /// Toasts in the action centre, by tag, group and app id.
    /// </summary>
    public class ToastNotificationHistory
    {
        private readonly List<(string Tag, string Group, string ApplicationId)> _toasts = new();

        public void Add(string tag, string group, string applicationId)
        {
            lock (_toasts)
            {
                _toasts.Add((tag, group, applicationId));
            }
        }

        public List<(string Tag, string Group, string ApplicationId)> GetHistory()
        {
            lock (_toasts)
            {
                return _toasts.ToList();
            }
        }

        public void Remove(string tag, string group, string applicationId)
        {
            lock (_toasts)
            {
                _toasts.RemoveAll(t => t.Tag == tag && t.Group == group && t.ApplicationId == applicationId);
            }
        }

        public void Clear(string applicationId)
        {
            lock (_toasts)
            {
                _toasts.RemoveAll(t => t.ApplicationId == applicationId);
            }
        }
    }
}

// The plug-in imports this namespace but uses none of its types.
namespace Windows.Data.Xml.Dom
{
    public static class ImportedNamespace
    {
    }
}
