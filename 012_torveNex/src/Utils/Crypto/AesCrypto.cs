using System;
using System.Security.Cryptography;
using System.Text;

namespace torveNex.Utils.Crypto
{
    /// <summary>
    /// AES-256-CBC (PKCS7) over UTF-8 text; key, IV and cipher text travel as base64
    /// </summary>
    public static class AesCrypto
    {
        public static void GenerateKeyIV(out string key, out string iv)
        {
            using (var aes = Aes.Create())
            {
                key = Convert.ToBase64String(aes.Key);
                iv = Convert.ToBase64String(aes.IV);
            }
        }

        public static string Encrypt(string text, string key, string iv)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Convert.FromBase64String(key), Convert.FromBase64String(iv)))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string text, string key, string iv)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Convert.FromBase64String(key), Convert.FromBase64String(iv)))
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
