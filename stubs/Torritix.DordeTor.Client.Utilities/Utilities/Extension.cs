// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: extension helpers for times, strings, versions and tasks.
namespace Torritix.DordeTor.Client.Utilities
{
    public static class Extension
    {
        // Unix time in seconds, UTC; a DateTime of kind Local or Unspecified counts as local time.
        public static long ToUnixTimeStamp(this DateTime dateTime) => new DateTimeOffset(dateTime.Kind == DateTimeKind.Utc ? dateTime : DateTime.SpecifyKind(dateTime, DateTimeKind.Local)).ToUnixTimeSeconds();

        // Back to local time, the form DateTime.Now-based callers compare against.
        public static DateTime ConvertToSystemDateTimeFromUnixTimeStamp(this long unixTimeStamp) => DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).LocalDateTime;

        public static DateTime ChangeTime(this DateTime dateTime, int hours, int minutes, int seconds, int milliseconds) =>
            new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hours, minutes, seconds, milliseconds, dateTime.Kind);

        public static bool GetBoolValueFromString(this string value, bool defaultValue = false) =>
            bool.TryParse(value?.Trim(), out bool result) ? result : defaultValue;

        // "4" reads as 4.0; anything unreadable gives null (Version comparisons treat null as lowest).
        public static Version ConvertStringToVersion(this string value)
        {
            string text = value?.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return Version.TryParse(text.Contains('.') ? text : text + ".0", out Version version) ? version : null;
        }

        public static T GetAsyncResult<T>(this Task<T> task, bool continueOnCapturedContext = true) => task.ConfigureAwait(continueOnCapturedContext).GetAwaiter().GetResult();

        public static void GetAsyncResult(this Task task, bool continueOnCapturedContext = true) => task.ConfigureAwait(continueOnCapturedContext).GetAwaiter().GetResult();
    }
}
