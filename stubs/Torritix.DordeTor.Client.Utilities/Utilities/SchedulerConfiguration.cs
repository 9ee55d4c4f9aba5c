// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: what a scheduler job waits for.
namespace Torritix.DordeTor.Client.Utilities
{
    // None: the default of a configuration that gives only secondary conditions.
    public enum PrimaryTriggerCondition
    {
        None,
        Time,
        Timebased,
        TimebasedOneTime,
        NetworkAvailable,
        OsUnlock,
        UserLoggedIn
    }

    public enum SecondaryTriggerCondition
    {
        SeesionLock,
        TriggerOccur
    }

    public class SchedulerConfiguration
    {
        public PrimaryTriggerCondition PrimaryTriggerCondition { get; set; }
        public int TimeIntervalInMinutes { get; set; }
        public List<SecondaryTriggerCondition> SecondaryTriggerConditions { get; set; } = new();
    }
}
