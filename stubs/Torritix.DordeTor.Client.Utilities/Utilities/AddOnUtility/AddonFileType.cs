// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: the kinds of file an add-on notification folder holds.
namespace Torritix.DordeTor.Client.Utilities.AddOnUtility
{
    public enum AddonFileType
    {
        HtmlCode,
        Cab,
        CSharpScript,
        PowershellScript
    }
}
