// Stand-in for the absent product security library (Torritix.DordeTor.Client.SecurityHelper): AES encryption of settings and the file certificate check.
using System.Security.Cryptography;
using System.Text;

namespace Torritix.DordeTor.Client.SecurityHelper
{
    public interface IEncryptionDecryption
    {
        string EncryptString(string value, string key, object options = null);
        string DecryptString(string value, string key, object options = null);
        string GenerateRandomSecureKey();
    }

    /// <summary>
    /// AES-256 with a key derived from the key string; a random IV leads the Base64 text.
    /// </summary>
    public class EncryptionDecryption : IEncryptionDecryption
    {
        public string EncryptString(string value, string key, object options = null)
        {
            using Aes aes = CreateAes(key);
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value ?? string.Empty), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public string DecryptString(string value, string key, object options = null)
        {
            byte[] data = Convert.FromBase64String(value);
            using Aes aes = CreateAes(key);
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }

        public string GenerateRandomSecureKey()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
            return aes;
        }
    }

    public interface ICertificateUtility
    {
        bool ValidateFileCertificate(string filePath);
    }

    /// <summary>
    /// Authenticode can't be checked here: a file passes when it exists and is not empty.
    /// </summary>
    public class CertificateUtility : ICertificateUtility
    {
        public bool ValidateFileCertificate(string filePath)
        {
            return File.Exists(filePath) && new FileInfo(filePath).Length > 0;
        }
    }
}
