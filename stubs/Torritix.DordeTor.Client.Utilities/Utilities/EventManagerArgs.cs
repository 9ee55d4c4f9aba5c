// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: arguments of the agent's named events (they carry nothing).
namespace Torritix.DordeTor.Client.Utilities
{
    public class EventManagerArgs : EventArgs
    {
    }
}
