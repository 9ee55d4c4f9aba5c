// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: session ids for click feeds.
namespace Torritix.DordeTor.Client.Utilities
{
    public static class CreateGuid
    {
        public enum SessionIdKey
        {
            Notification
        }

        public static string GenerateSessionId(SessionIdKey key) => $"{key}-{Guid.NewGuid():N}";
    }
}
