// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: enum parsing.
namespace Torritix.DordeTor.Client.Utilities
{
    public static class EnumUtility<T> where T : struct, Enum
    {
        // Case-insensitive; an unknown name gives default(T).
        public static T Parse(string value) => Enum.TryParse(value?.Trim(), true, out T result) ? result : default;
    }
}
