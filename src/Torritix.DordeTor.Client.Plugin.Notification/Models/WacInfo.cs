namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{
    /// <summary>
    /// One key/value string pair; CustomLocale keeps a list of these.
    /// </summary>
    public class WacInfo
    {
        public string Key { get; set; }
        public string Value { get; set; }

    }
}
