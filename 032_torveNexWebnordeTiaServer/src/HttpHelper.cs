using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace torveNex.Web.nordeTiaServer
{
    public static class HttpHelper
    {
        public static bool HttpDownload(string url, string path)
        {
            return DownloadFile(url, path, "", null);
        }

        public static Task<bool> HttpDownload(string url, string path, string name, GetDownloadProgressCallBack callBack)
        {
            return Task.Run(() => DownloadFile(url, path, name, callBack));
        }

        /// <summary>
        /// 下载文件（缺少的目录先建好），进度按 0~100 回调；失败返回 false
        /// </summary>
        public static bool DownloadFile(string url, string path, string name, GetDownloadProgressCallBack callBack)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                using (var response = WebRequest.Create(url).GetResponse())
                using (var input = response.GetResponseStream())
                using (var output = File.Create(path))
                {
                    long total = response.ContentLength, done = 0;
                    byte[] buffer = new byte[81920];
                    int count;
                    while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, count);
                        done += count;
                        callBack?.Invoke(total > 0 ? done * 100.0 / total : 0, name);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// POST 一段 JSON，返回响应正文；请求失败时返回空串
        /// </summary>
        public static string Post(string url, string body, System.Collections.Generic.Dictionary<string, string> headers)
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
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body ?? "");
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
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
