// Stand-in for the absent product library Torritix.DordeTor.Client.DomainModel: driver-update types named in the plug-in's script helper signatures.
namespace Torritix.DordeTor.Client.DomainModel.DriverUpdate
{
    public class DriverScanDetails
    {
    }

    public class DriverUpdateProgressResponse
    {
    }
}
