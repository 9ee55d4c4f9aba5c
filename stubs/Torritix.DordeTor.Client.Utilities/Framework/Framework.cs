// Stand-in for the absent plug-in framework (Torritix.Client.Framework): the agent's interface, its messages and the plug-in attributes.
using Torritix.DordeTor.Client.Utilities;

namespace Torritix.Client.Framework.Interfaces
{
    /// <summary>
    /// The agent that loads the plug-ins: raises named events and hands out its plug-ins.
    /// </summary>
    public interface IAgent
    {
        void RegisterForEvent(string eventName, EventHandler<EventManagerArgs> eventHandler);
        void UnregisterForEvent(string eventName, EventHandler<EventManagerArgs> eventHandler);

        /// <summary>
        /// The plug-in the agent holds for a contract, or null (called by ServiceRegistry.PluginResolver).
        /// </summary>
        object GetPlugin(Type contract);
    }
}

namespace Torritix.Client.Framework.Common
{
    public class BaseCommand
    {
    }

    public class MessageResponse
    {
        public List<object> RequestDetails { get; set; }
        public ErrorDetails ErrorDetails { get; set; }
        public object ResponseData { get; set; }
        public int Progress { get; set; }
    }

    public class ErrorDetails
    {
        public string ErrorNumber { get; set; }
    }
}

// The plug-in imports this namespace but uses none of its types.
namespace Torritix.Client.Framework.Common.Interfaces
{
    public static class ImportedNamespace
    {
    }
}

namespace Torritix.Client.Framework.Common.Annotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public string Version { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptorAttribute : Attribute
    {
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PublisherAttribute : Attribute
    {
        public string Name { get; set; }
        public string Website { get; set; }
        public string Support { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PublishedUnelevatedInterfaceAttribute : Attribute
    {
        public PublishedUnelevatedInterfaceAttribute(Type publishedInterface)
        {
            PublishedInterface = publishedInterface;
        }

        public Type PublishedInterface { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PluginRequiresAttribute : Attribute
    {
        public string Id { get; set; }
        public string Version { get; set; }
    }
}
