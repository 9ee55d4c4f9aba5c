// Stand-in for the absent product libraries: plug-in resolution, diagnostics helpers, the object mapper, DDV schema types and the product's constants.
using System.Reflection;
using Torritix.Client.Framework.Interfaces;
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Logger;

namespace Torritix.DordeTor.Client
{
    public static class Constants
    {
        public const string DordeTorAppWire = "DordeTorAppWire.exe";
    }
}

namespace Torritix.DordeTor.Client.ServiceRegistry
{
    public interface IPluginResolver
    {
        object GetInternalPlugin(IAgent agent, Type pluginType);
        object GetExternalPlugin(IAgent agent, Type pluginType, EServiceType serviceType);
    }

    /// <summary>
    /// Hands out the plug-in the agent holds for a contract.
    /// </summary>
    public class PluginResolver : IPluginResolver
    {
        public object GetInternalPlugin(IAgent agent, Type pluginType)
        {
            return agent?.GetPlugin(pluginType);
        }

        public object GetExternalPlugin(IAgent agent, Type pluginType, EServiceType serviceType)
        {
            return agent?.GetPlugin(pluginType);
        }
    }
}

namespace Torritix.DordeTor.Client.DiagsHelper
{
    public interface ITerminateAgents
    {
        void UnLoadPluginsAndTerminateSubAgents(IAgent agent, EServiceType serviceType, int waitInSeconds);
    }

    public class TerminateAgents : ITerminateAgents
    {
        private readonly ILogger Logger = LogManager.GetLogger(typeof(TerminateAgents));

        public void UnLoadPluginsAndTerminateSubAgents(IAgent agent, EServiceType serviceType, int waitInSeconds)
        {
            Logger.Info($"Asked to unload the plug-ins and terminate the sub-agents of {serviceType} in {waitInSeconds}s");
        }
    }

    public interface IDiagsHelper
    {
    }

    public class DiagsHelper : IDiagsHelper
    {
    }

    public interface IDiagnosticDataTransformer
    {
    }

    public class DiagnosticDataTransformer : IDiagnosticDataTransformer
    {
    }
}

namespace Torritix.DordeTor.Client.AutoObjectMapper
{
    public static class ObjectMapperExtensions
    {
        /// <summary>
        /// Copies each readable property of the source onto the target's writable property of the same name; enums and strings convert into each other.
        /// </summary>
        public static void CopyTo<TSource, TTarget>(this TSource source, TTarget target)
        {
            foreach (PropertyInfo sourceProperty in source.GetType().GetProperties().Where(p => p.CanRead))
            {
                PropertyInfo targetProperty = target.GetType().GetProperty(sourceProperty.Name);
                if (targetProperty?.SetMethod == null)
                {
                    continue;
                }
                object value = sourceProperty.GetValue(source);
                Type targetType = targetProperty.PropertyType;
                if (value == null || targetType.IsInstanceOfType(value))
                {
                    targetProperty.SetValue(target, value);
                }
                else if (targetType == typeof(string) && value is Enum)
                {
                    targetProperty.SetValue(target, value.ToString());
                }
                else if (targetType.IsEnum && value is string text && Enum.TryParse(targetType, text, out object enumValue))
                {
                    targetProperty.SetValue(target, enumValue);
                }
            }
        }
    }
}

namespace Torritix.DordeTor.Client.XmlSchemaDefinition.Generated
{
    public class DCSA_Summary_Log
    {
    }

    public class DCSA_Summary_LogSoftware_InventoryApplication
    {
    }
}

// The plug-in imports these namespaces but uses none of their types.
namespace Torritix.DordeTor.Client.Providers
{
    public static class ImportedNamespace
    {
    }
}

namespace Torritix.DordeTor.Client.ProcessManager.Contracts
{
    public static class ImportedNamespace
    {
    }
}
