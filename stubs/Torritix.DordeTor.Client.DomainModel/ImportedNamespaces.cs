// Stand-in for the absent product library Torritix.DordeTor.Client.DomainModel: namespaces the plug-in only imports (a `using` needs them to exist).
namespace Torritix.DordeTor.Client.DomainModel.Sanitization
{
    // Placeholder: the plug-in only imports this namespace (NotificationUtility.cs) and uses no type from it.
    public class SanitizationNamespacePlaceholder
    {
    }
}

namespace Torritix.DordeTor.Client.DomainModel.HardwareScanDetails
{
    // Placeholder: the plug-in only imports this namespace (UtilityProvider.cs) and uses no type from it.
    public class HardwareScanDetailsNamespacePlaceholder
    {
    }
}

namespace Torritix.DordeTor.Client.DomainModel.Utilities.Constants
{
    // Placeholder: the plug-in only imports this namespace (NotificationProcessor.cs) and uses no type from it.
    public class UtilitiesConstantsNamespacePlaceholder
    {
    }
}
