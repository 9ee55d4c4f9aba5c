/// <summary>
/// Contracts of the plug-in's helpers; NotificationUtility imports this namespace.
/// </summary>
namespace Torritix.DordeTor.Client.Plugin.Notification.Helper.Contracts
{
}
