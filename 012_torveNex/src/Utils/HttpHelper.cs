using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace torveNex.Utils
{
    public static class HttpHelper
    {
        /// <summary>
        /// POST 一段 JSON，返回响应正文；请求失败时返回空串
        /// </summary>
        public static string Post(string url, string body, Dictionary<string, string> headers)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers[header.Key] = header.Value;
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException)
            {
                return "";
            }
        }
    }
}
