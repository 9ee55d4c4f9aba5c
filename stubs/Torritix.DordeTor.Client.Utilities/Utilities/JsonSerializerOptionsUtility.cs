// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: shared System.Text.Json options.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Torritix.DordeTor.Client.Utilities
{
    public static class JsonSerializerOptionsUtility
    {
        // Compact output, case-insensitive reading.
        public static JsonSerializerOptions JsonSerializeFalseWriteOptions() => new() { WriteIndented = false, PropertyNameCaseInsensitive = true };

        // For files written by people: case-insensitive, enums by name, comments and trailing commas allowed.
        public static JsonSerializerOptions JsonSerializeConverterOptions() => new()
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Converters = { new JsonStringEnumConverter() }
        };
    }
}
