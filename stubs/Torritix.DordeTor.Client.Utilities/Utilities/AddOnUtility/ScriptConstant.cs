// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: which notification ids the remediation plug-in owns.
namespace Torritix.DordeTor.Client.Utilities.AddOnUtility
{
    public static class ScriptConstant
    {
        // Add-on ids are numbers (1001-10000 predefined, above 10000 custom) and in-built notifications go by their names, none of
        // which starts with "Remediation": the remediation plug-in's notifications are those whose id starts with it, any case.
        private const string RemediationIdPrefix = "Remediation";

        public static bool IsNotificationBelongToRemediation(string notificationId) =>
            notificationId != null && notificationId.Trim().StartsWith(RemediationIdPrefix, StringComparison.OrdinalIgnoreCase);
    }
}
