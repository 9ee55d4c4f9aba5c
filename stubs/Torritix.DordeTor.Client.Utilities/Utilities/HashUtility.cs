// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: file checksums (SHA-256, lower-case hex).
using System.Security.Cryptography;
using Torritix.DordeTor.Client.Logger;

namespace Torritix.DordeTor.Client.Utilities
{
    public static class HashUtility
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(HashUtility));

        public static string GetHashFromFile(string filePath)
        {
            try
            {
                using FileStream stream = System.IO.File.OpenRead(filePath);
                return Convert.ToHexStringLower(SHA256.HashData(stream));
            }
            catch (Exception ex)
            {
                Logger.Error($"Could not hash file {filePath}: {ex.Message}");
                return null;
            }
        }
    }
}
