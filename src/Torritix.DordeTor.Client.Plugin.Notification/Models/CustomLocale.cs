/*
 * Holds two key/value lists, and GetAddOnWacInfoDetails in IUtilityProvider returns this type.
 */
using System.Collections.Generic;

namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{
    public class CustomLocale
    {
        public List<WacInfo> WacInfo { get; set; }
        public List<TakeOverInfo> TakeOverInfo { get; set; }
    }
}
