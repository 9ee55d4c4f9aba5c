using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Microsoft.CodeAnalysis.Scripting;
using System.Threading.Tasks;

namespace Torritix.DordeTor.Client.Plugin.Notification.Interfaces
{
    /// <summary>
    /// interface for implementing DynamicCodeExecutor
    /// </summary>
    public interface IDynamicCodeExecutor
    {
        /// <summary>
        /// executes Code file
        /// </summary>
        /// <param name="csxPath"></param>
        /// <param name="globals"></param>
        /// <returns></returns>
        Task<ActionResult> ExecuteCodeAsync(string csxPath, Globals globals);

        /// <summary>
        /// Executes the CSX script asynchronously to evaluate the Notification win behavior.
        /// </summary>
        /// <param name="csxPath">The file path to the CSX script.</param>
        /// <param name="globals">The globals passed to the script.</param>
        /// <param name="notificationName">Name of the notification</param>
        /// <param name="additionalId">Additional Id</param>
        /// <returns>The NotificationWinBehavior object that contains "how to notify" and "when to close the notification" knobs.</returns>
        Task<NotificationBehavior> ExecuteNotificationScriptAsync(string csxPath, Globals globals, string notificationName, string additionalId = "");

        /// <summary>
        /// Executes the Csx script to fetch the card details.
        /// </summary>
        /// <param name="csxPath">Script path</param>
        /// <param name="globals">The globals passed to the script.</param>
        /// <param name="notificationName">Name of the notification</param>
        /// <param name="additionalId">Additional Id</param>
        /// <returns>Card details.</returns>
        Task<CardDetails> CardDetailsScriptAsync(string csxPath, Globals globals, string notificationName, string additionalId = "");

        /// <summary>
        /// invokes Script file
        /// </summary>
        /// <param name="state"></param>
        /// <param name="globals"></param>
        /// <returns></returns>
        object InvokeMethod(ScriptState state, Globals globals);

        /// <summary>
        /// Executes powershell script
        /// </summary>
        /// <param name="psPath"></param>
        /// <param name="globals"></param>
        /// <returns>result in form of Action result</returns>
        ActionResult ExecutePowerShellScript(string psPath, Globals globals);
    }
}
