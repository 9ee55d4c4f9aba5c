// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: services the plug-in only registers (HTTP client factory, P/Invoke, registry, network checker); nothing of them is called.
using Torritix.DordeTor.Client.Utilities.Contracts;

namespace Torritix.DordeTor.Client.Utilities
{
    public class HttpClientFactoryExtn : IHttpClientFactoryExtn
    {
    }

    public class DllImports : IDllImports
    {
    }

    public class RegistryUtility : IRegistryUtility
    {
    }

    public class NetworkConnectionChecker : INetworkConnectionChecker
    {
    }
}
