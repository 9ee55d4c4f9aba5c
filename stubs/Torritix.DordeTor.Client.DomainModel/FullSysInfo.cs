// Stand-in for the absent product library Torritix.DordeTor.Client.DomainModel: system-information type named in the plug-in's script helper signatures.
namespace Torritix.DordeTor.Client.DomainModel.FullSysInfo
{
    public class SysInfoModel
    {
    }
}
