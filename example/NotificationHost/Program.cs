/*
 * Runs an interactive console host around the notification plug-in. Main builds a NotificationHost
 * over a data folder and calls Start to get the manager object. It then reads standard input one
 * line at a time. A line starting with "fire" goes to the agent's RaiseEvent. Any other line is a
 * method name plus words, which CallAsync matches to an overload on the two contract interfaces,
 * turning each word into an argument with Convert. Each result is printed as JSON using the shared
 * JsonOptions, and each failure is printed as its base exception's message.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Torritix.DordeTor.Client.AgentContracts;

namespace NotificationHost
{
    /// <summary>
    /// Usage: NotificationHost [data folder] [add-on CAB URL] [version the agent was upgraded from]. Reads one command a line from standard input:
    /// an INotificationManager or IDordeTorPluginType method and its arguments (enums by name, lists comma-separated, objects as JSON),
    /// printed as JSON when awaited; or "fire &lt;event name&gt;" to raise an agent event the plug-in registered.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Enums are written by name, and reference cycles are cut instead of throwing. Any
        /// property named ScriptState is dropped from every type's contract, both when results are
        /// printed and when Convert deserializes JSON arguments.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            Converters = { new JsonStringEnumConverter() },
            ReferenceHandler = ReferenceHandler.IgnoreCycles,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers = { typeInfo => typeInfo.Properties.Where(p => p.Name == "ScriptState").ToList().ForEach(p => typeInfo.Properties.Remove(p)) }
            }
        };

        public static async Task Main(string[] args)
        {
            // With no argument, the folder is a new, uniquely named directory under the temp path.
            string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "NotificationHost", Guid.NewGuid().ToString("N"));
            var host = new NotificationHost(dataFolder, args.Length > 1 ? args[1] : null);
            host.CentralDataStore.InstallDetails.UpgradedFrom = args.Length > 2 ? args[2] : null;
            var notificationManager = host.Start();
            Console.WriteLine($"started, data folder {host.DataFolder}");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Because words are split on spaces, no argument can contain one, so JSON objects
                // must be typed without spaces. For "fire", the remaining words are joined back
                // together, so event names may contain spaces.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                try
                {
                    object result = words[0] == "fire" ? host.Agent.RaiseEvent(string.Join(' ', words.Skip(1))) : await CallAsync(notificationManager, words[0], words.Skip(1).ToArray());
                    Console.WriteLine(JsonSerializer.Serialize(result, JsonOptions));
                }
                catch (Exception ex)
                {
                    // GetBaseException unwraps the TargetInvocationException added by reflection's
                    // Invoke, so the plug-in's own message is shown. The loop then goes on to the
                    // next line.
                    Console.WriteLine($"error: {ex.GetBaseException().Message}");
                }
            }
        }

        /// <summary>
        /// Calls the first overload of the named method whose parameters take the words, and awaits it.
        /// </summary>
        private static async Task<object> CallAsync(object notificationManager, string methodName, string[] words)
        {
            foreach (MethodInfo method in typeof(INotificationManager).GetMethods().Concat(typeof(IDordeTorPluginType).GetMethods()).Where(m => m.Name == methodName))
            {
                ParameterInfo[] parameters = method.GetParameters();
                // An overload is skipped if there are more words than parameters, or if any
                // parameter after the given words has no default. For example, two words fit
                // (string, int, bool = false) but not (string, int, bool).
                if (words.Length > parameters.Length || parameters.Skip(words.Length).Any(p => !p.HasDefaultValue))
                {
                    continue;
                }
                object[] arguments = new object[parameters.Length];
                bool converted = true;
                for (int i = 0; i < parameters.Length && converted; i++)
                {
                    arguments[i] = i < words.Length ? Convert(words[i], parameters[i].ParameterType, out converted) : parameters[i].DefaultValue;
                }
                if (!converted)
                {
                    continue;
                }
                object result = method.Invoke(notificationManager, arguments);
                if (result is Task task)
                {
                    await task;
                    // A Task<T> exposes its value only through the Result property of its runtime
                    // type, so it is read by reflection. A plain Task yields null.
                    return method.ReturnType.IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                }
                return result;
            }
            // This is reached when no method has the name, or when every overload with that name
            // was rejected.
            throw new ArgumentException($"no method {methodName} takes {words.Length} argument(s) like these");
        }

        private static object Convert(string word, Type type, out bool converted)
        {
            converted = true;
            if (type == typeof(string))
            {
                // The two-character word "" stands for an empty string, because splitting drops
                // empty words.
                return word == "\"\"" ? string.Empty : word;
            }
            if (type.IsEnum)
            {
                // TryParse without ignoreCase is case-sensitive, and it also accepts numeric
                // values.
                converted = Enum.TryParse(type, word, out object value);
                return value;
            }
            if (type == typeof(List<string>))
            {
                // "a,,b" gives [a, b], and a lone comma gives an empty list.
                return word.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            try
            {
                // ChangeType parses with the current culture, and it throws InvalidCastException
                // for Nullable types, so overloads taking those are rejected.
                return word.StartsWith('{') ? JsonSerializer.Deserialize(word, type, JsonOptions) : System.Convert.ChangeType(word, type);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is JsonException)
            {
                // Other exceptions are not caught here and reach Main as an error instead of
                // moving on to the next overload, such as the OverflowException from converting
                // "99999999999" to int.
                converted = false;
                return null;
            }
        }
    }
}
