// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: its Constants class, which the plug-in imports with `using static` and uses nothing of.
namespace Torritix.DordeTor.Client.Utilities
{
    public static class Constants
    {
    }
}
