// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: click-feed wording.
namespace Torritix.DordeTor.Client.Utilities
{
    public static class ClickFeedConstants
    {
        public const string CLICKED = "CLICKED";
        public const string CANCELED = "CANCELED";
        public const string NOTIFICATION_SECTION_COMPONENT = "NOTIFICATION";
    }
}
