// Stand-in for the DordeTor agent (the Windows service that loads the plug-ins): holds its plug-ins by contract and raises the named events plug-ins registered for, when the host says so.
using Torritix.Client.Framework.Interfaces;
using Torritix.DordeTor.Client.Logger;
using Torritix.DordeTor.Client.Utilities;

namespace Torritix.DordeTor.Client.Agent
{
    public class Agent : IAgent
    {
        private readonly ILogger Logger = LogManager.GetLogger(typeof(Agent));
        private readonly Dictionary<Type, object> _plugins = new();
        private readonly Dictionary<string, EventHandler<EventManagerArgs>> _eventHandlers = new();

        /// <summary>
        /// Holds a plug-in under the contract other plug-ins ask for.
        /// </summary>
        public void AddPlugin<TContract>(TContract plugin)
        {
            lock (_plugins)
            {
                _plugins[typeof(TContract)] = plugin;
            }
        }

        public object GetPlugin(Type contract)
        {
            lock (_plugins)
            {
                return _plugins.GetValueOrDefault(contract);
            }
        }

        public void RegisterForEvent(string eventName, EventHandler<EventManagerArgs> eventHandler)
        {
            lock (_eventHandlers)
            {
                _eventHandlers[eventName] = _eventHandlers.GetValueOrDefault(eventName) + eventHandler;
            }
        }

        public void UnregisterForEvent(string eventName, EventHandler<EventManagerArgs> eventHandler)
        {
            lock (_eventHandlers)
            {
                _eventHandlers[eventName] = _eventHandlers.GetValueOrDefault(eventName) - eventHandler;
            }
        }

        /// <summary>
        /// Names of the events that have a handler.
        /// </summary>
        public List<string> RegisteredEvents
        {
            get
            {
                lock (_eventHandlers)
                {
                    return _eventHandlers.Where(e => e.Value != null).Select(e => e.Key).ToList();
                }
            }
        }

        /// <summary>
        /// Raises a named event, as the scheduler's timers and the session's logon and unlock do; false when no plug-in registered for it.
        /// </summary>
        public bool RaiseEvent(string eventName)
        {
            EventHandler<EventManagerArgs> handler;
            lock (_eventHandlers)
            {
                handler = _eventHandlers.GetValueOrDefault(eventName);
            }
            Logger.Info($"Raising {eventName} for {handler?.GetInvocationList().Length ?? 0} handler(s)");
            handler?.Invoke(this, new EventManagerArgs());
            return handler != null;
        }
    }
}
