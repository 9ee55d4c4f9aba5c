// Stand-in for the agent's scheduler plug-in (Torritix.DordeTor.Client.Plugin.Scheduler): keeps the jobs plug-ins register; the host raises their events through the agent.
using Torritix.DordeTor.Client.AgentContracts;
using Torritix.DordeTor.Client.Utilities;

namespace Torritix.DordeTor.Client.Plugin.Scheduler
{
    public class Scheduler : IScheduler
    {
        private readonly Dictionary<string, SchedulerConfiguration> _jobs = new();

        public Dictionary<string, SchedulerConfiguration> Jobs
        {
            get
            {
                lock (_jobs)
                {
                    return new Dictionary<string, SchedulerConfiguration>(_jobs);
                }
            }
        }

        public Task RegisterOrUpdateAsync(SchedulerConfiguration schedulerConfiguration, string eventName, int delayInMinutes = 0, bool isPersistent = true)
        {
            lock (_jobs)
            {
                _jobs[eventName] = schedulerConfiguration;
            }
            return Task.CompletedTask;
        }

        public Task UnRegisterAsync(string eventName)
        {
            lock (_jobs)
            {
                _jobs.Remove(eventName);
            }
            return Task.CompletedTask;
        }
    }
}
