using System;
using System.Security.Cryptography;
using System.Text;

namespace torveNex.Utils.Crypto
{
    /// <summary>
    /// RSA (PKCS#1 v1.5) with the public key as .NET XML; cipher text as base64
    /// </summary>
    public static class RSACrypto
    {
        public static string RSAEncrypt(string text, string publicKey, Encoding encoding)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                return Convert.ToBase64String(rsa.Encrypt(encoding.GetBytes(text), false));
            }
        }
    }
}
