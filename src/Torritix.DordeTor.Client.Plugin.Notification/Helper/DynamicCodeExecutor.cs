/*
 * Loads script files from disk and runs them, either as C# scripts compiled by Roslyn or as
 * PowerShell scripts, and returns what the script produces as an ActionResult,
 * NotificationBehavior or CardDetails. For C# scripts, ReadScript and GetScriptStateAsync run the
 * whole script first, then an InvokeMethod overload reads the script's top-level Invoke variable,
 * casts it to a delegate and calls it with the Globals and optional names. For PowerShell,
 * GetPsScriptResponse runs the script with Globals as a parameter and returns its last non-null
 * output. Most failures are logged and turned into a null result, not thrown to the caller.
 */
using Torritix.DordeTor.Client.DomainModel.Notification;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Plugin.Notification.Models;
using Torritix.DordeTor.Client.Utilities;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Runtime.Versioning;
using Torritix.DordeTor.Client.Plugin.Notification.Entities;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Utilities.AddOnUtility;
using System.IO;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using static Torritix.DordeTor.Client.DomainModel.Constants;
using CardDetails = Torritix.DordeTor.Client.DomainModel.CardDetails;

namespace Torritix.DordeTor.Client.Plugin.Notification.Helper
{
    /// <summary>
    /// Marked Windows-only because the PowerShell runspace types used below are tied to that
    /// platform, so platform analyzers warn about calls from code not limited to Windows.
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal class DynamicCodeExecutor : IDynamicCodeExecutor
    {
        /// <summary>
        /// Logger scoped to this type, created once per instance and shared by every method.
        /// </summary>
        private readonly ILogger Logger;
        public DynamicCodeExecutor()
        {
            this.Logger = LogManager.GetLogger(typeof(DynamicCodeExecutor));
        }
        /// <summary>
        /// Execute the code present in .csx file
        /// </summary>
        /// <param name="csxPath"></param>
        /// <returns></returns>
        public async Task<ActionResult> ExecuteCodeAsync(string csxPath, Globals globals)
        {
            try
            {
                // Reading globals.Action inside the try means a null globals or Action is caught
                // below and becomes a null result.
                Logger.Info($"Started execution for actiontype as {globals.Action.NextMethodToExecute} ");
                string? scriptContents = ReadScript(csxPath);
                if (!string.IsNullOrWhiteSpace(scriptContents))
                {
                    // Runs the whole script body here, so any top-level statements in the file
                    // execute before Invoke is called.
                    var scriptState = await GetScriptStateAsync(scriptContents);
                    // GetScriptStateAsync returns null on a compile or run error, which it has
                    // already logged.
                    if (scriptState == null)
                    {
                        Logger.Info("Script response is null");
                        return null;
                    }
                    // The script's Invoke must be a Func<Globals, object> whose result is an
                    // ActionResult. Any other return type makes this cast throw, and that is
                    // caught below and becomes null.
                    ActionResult response = (ActionResult)InvokeMethod(scriptState, globals);

                    if (response == null)
                    {
                        Logger.Info("Script has returned null.");
                        return null;
                    }

                    // Attaches the executed script state to the result handed back to the caller.
                    response.ScriptState = scriptState;

                    // A false status is only logged; the result is still returned so the caller
                    // sees ErrorMessage.
                    if (!response.LastMethodExecutedStatus)
                    {
                        Logger.Error($"Error while executing Script:{response.ErrorMessage}");
                    }
                    return response;
                }
                else
                {
                    Logger.Error("Script file content is null or empty");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in executing the code:{ex.Message}");
            }
            return null;
        }


        /// <summary>
        /// Has no try of its own: globals must be non-null here, while errors inside the PowerShell
        /// run are caught in GetPsScriptResponse and come back as an error message.
        /// </summary>
        public ActionResult ExecutePowerShellScript(string psPath, Globals globals)
        {
            ActionResult actionResult = null;
            Logger.Info($"Started execution for actiontype as {globals.Action.NextMethodToExecute} ");
            string? scriptContents = ScriptUtilityProvider.ReadScript(psPath);
            if (!string.IsNullOrWhiteSpace(scriptContents))
            {
                var (errorMsg, rawResult) = GetPsScriptResponse(scriptContents, globals);

                // Any text written to the error stream counts as failure, even when the script
                // also produced output.
                if (rawResult == null || !string.IsNullOrWhiteSpace(errorMsg))
                {
                    Logger.Error($"Script response is null with errorMessage : {errorMsg}");
                    return null;
                }

                // If the script wrote no output, rawResult is still the plain object created in
                // GetPsScriptResponse, not null, so it passes the check above and this cast yields
                // null with no error logged.
                actionResult = rawResult as ActionResult;

                if (actionResult != null && !actionResult.LastMethodExecutedStatus)
                {
                    Logger.Error($"Error while executing Script:{actionResult.ErrorMessage}");
                }
            }
            else
            {
                actionResult = null;
                Logger.Error($"Script file content is null or empty for filePath : {psPath}");
            }
            return actionResult;
        }

        /// <summary>
        /// Execute the notification code present in .csx file
        /// </summary>
        /// <param name="csxPath"></param>
        /// <returns></returns>
        public async Task<NotificationBehavior> ExecuteNotificationScriptAsync(string csxPath, Globals globals, string notificationName, string additionalId = "")
        {
            try
            {
                string? scriptContents = ReadScript(csxPath);
                if (!string.IsNullOrWhiteSpace(scriptContents))
                {
                    var scriptState = await GetScriptStateAsync(scriptContents);
                    // If GetScriptStateAsync returned null, InvokeMethod throws on the null state;
                    // the catch below logs it and the method returns null.
                    return InvokeMethod(scriptState, globals, notificationName, additionalId);
                }
                else
                {
                    Logger.Error("Script file content is null or empty");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in executing the code:{ex.Message}");
                Logger.Debug(ex.StackTrace);
            }
            return null;
        }

        public async Task<CardDetails> CardDetailsScriptAsync(string csxPath, Globals globals, string notificationName, string additionalId = "")
        {
            try
            {
                string? scriptContents = ReadScript(csxPath);
                if (!string.IsNullOrWhiteSpace(scriptContents))
                {
                    var scriptState = await GetScriptStateAsync(scriptContents);
                    // Same flow as ExecuteNotificationScriptAsync, but the script's Invoke must
                    // return CardDetails.
                    return InvokeMethodCardDetails(scriptState, globals, notificationName, additionalId);
                }
                else
                {
                    Logger.Error("Script file content is null or empty");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in executing the code:{ex.Message}");
                Logger.Debug(ex.StackTrace);
            }
            return null;
        }
        /// <summary>
        /// A missing or unreadable file is logged and returns null, which callers treat like an
        /// empty script.
        /// </summary>
        private string ReadScript(string path)
        {
            try
            {
                Logger.Debug($"Getting the script code from the path {path}");
                return File.ReadAllText(path);
            }
            catch (Exception e)
            {
                Logger.Error($"Error while reading script content:{e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Get state of the Script code
        /// </summary>
        /// <param name="codeScript"></param>
        /// <returns></returns>
        private async Task<ScriptState> GetScriptStateAsync(string codeScript)
        {
            try
            {
                // Create script state
                var options = ScriptOptions.Default;
                var systemAssembly = typeof(object).Assembly;
                var globalsAssembly = typeof(Globals).Assembly;
                var systemCore = typeof(Enumerable).Assembly;
                var systemJson = typeof(JsonSerializer).Assembly;  //System.Text.Json
                // Only these four assemblies are referenced, so a script can use only types from
                // the runtime core, LINQ, System.Text.Json and the assembly that defines Globals.
                options = options.AddReferences(systemAssembly, systemCore, globalsAssembly, systemJson);
                // Lets script code use these namespaces without its own using directives.
                options = options.AddImports(
                    "System",
                    "System.Linq",
                    "System.Collections.Generic",
                    "System.Diagnostics",
                    "System.IO",
                    "System.Text.Json",
                    "Torritix.DordeTor.Client.DomainModel.Notification",
                    "Torritix.DordeTor.Client.Plugin.Notification.Helper",
                    "Torritix.DordeTor.Client.Plugin.Notification.Models",
                    "Torritix.DordeTor.Client.DomainModel",
                    "System.Text.Json.Serialization",
                    "Torritix.DordeTor.Client.Plugin.Notification.Entities",
                    "Torritix.DordeTor.Client.DomainModel.FullSysInfo",
                    "Torritix.DordeTor.Client.Utilities");

                Logger.Info("Script execution started..");

                //Run script
                var scriptState = await CSharpScript.RunAsync(codeScript, options);
                Logger.Info("Execution ended for the dynamic script.");
                return scriptState;
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in executing the script state code:{ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Invoke Method
        /// </summary>
        /// <param name="state"></param>
        /// <param name="globals"></param>
        /// <returns></returns>
        public object InvokeMethod(ScriptState state, Globals globals)
        {
            Logger.Debug("Returning the response for specific result");
            // GetVariable looks up the script's top-level variable named Invoke. If it is missing,
            // .Value throws; if its type differs, the cast throws.
            var lambdaMethod = (Func<Globals, object>)state.GetVariable("Invoke").Value;
            return lambdaMethod(globals);
        }

        /// <summary>
        /// Invokes specific method of custom plugin
        /// </summary>
        /// <param name="globals"></param>
        /// <param name="notificationName"></param>
        /// <returns></returns>
        private NotificationBehavior InvokeMethod(ScriptState state, Globals globals, string notificationName, string additionalId = "")
        {
            Logger.Info("Returning the response for Inbuilt specific result");
            // The delegate takes globals, notificationName and additionalId in that order, with
            // additionalId defaulting to an empty string.
            var lambdaMethod = (Func<Globals, string, string, NotificationBehavior>)state.GetVariable("Invoke").Value;
            return lambdaMethod(globals, notificationName, additionalId);
        }

        private CardDetails InvokeMethodCardDetails(ScriptState state, Globals globals, string notificationName, string additionalId = "")
        {
            Logger.Info("Returning the response for Inbuilt specific result");
            var lambdaMethod = (Func<Globals, string, string, CardDetails>)state.GetVariable("Invoke").Value;
            return lambdaMethod(globals, notificationName, additionalId);
        }

        private (string, object) GetPsScriptResponse(string scriptContents, Globals globals)
        {
            // Starts as a non-null placeholder, so with no output the caller gets this object, not
            // null.
            object response = new();
            try
            {
                // The runspace pool and the PowerShell instance are both disposed when this method
                // returns, so each call gets a fresh, isolated session.
                using (var runspacePool = RunspaceFactory.CreateRunspacePool())
                {
                    runspacePool.Open();
                    using (var powerShell = PowerShell.Create())
                    {
                        string errorMsg = string.Empty;
                        powerShell.RunspacePool = runspacePool;

                        // Loads these three assemblies into the session before the script runs, so
                        // the script can use their types.
                        powerShell.AddCommand("Add-Type").AddParameter("Path", @"Torritix.DordeTor.Client.Utilities.dll");
                        powerShell.AddCommand("Add-Type").AddParameter("Path", @"Torritix.DordeTor.Client.DomainModel.dll");
                        powerShell.AddCommand("Add-Type").AddParameter("Path", @"Torritix.DordeTor.Client.Plugin.Notification.dll");
                        powerShell.AddScript(scriptContents);
                        // Binds globals to a parameter named Globals, which the script's param
                        // block has to declare.
                        powerShell.AddParameter("Globals", globals);

                        PSDataCollection<PSObject> outputCollection = new PSDataCollection<PSObject>();

                        // Each new error record replaces errorMsg, so only the last error written
                        // is reported.
                        powerShell.Streams.Error.DataAdded += (sender, e) =>
                            errorMsg = ((PSDataCollection<ErrorRecord>)sender)[e.Index].ToString();

                        // BeginInvoke followed at once by EndInvoke blocks until the script
                        // finishes; output is gathered into outputCollection.
                        IAsyncResult result = powerShell.BeginInvoke<PSObject, PSObject>(null, outputCollection);

                        powerShell.EndInvoke(result);

                        // Later non-null items overwrite earlier ones, so the last output object
                        // wins. For example, outputs "log", null, result give result.
                        foreach (var val in outputCollection)
                        {
                            if (val is not null)
                            {
                                response = val.BaseObject;
                            }
                        }
                        powerShell.Commands.Clear();
                        return (errorMsg, response);

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in executing the script state code with message :{ex.Message}");
                return (ex.Message, null);

            }
        }
    }
}
