using System.Security.Cryptography;
using System.Text;

namespace torveNex.Utils
{
    public static class Md5Helper
    {
        /// <summary>
        /// 32 位小写 MD5（UTF-8）
        /// </summary>
        public static string GetMD5_32(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
