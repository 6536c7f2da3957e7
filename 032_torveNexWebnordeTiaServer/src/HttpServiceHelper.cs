using System;
using System.IO;
using System.Net;
using System.Text;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 本机 HTTP 服务：把收到的 JSON 交给 RequestHandler，并把它返回的字符串作为应答
    /// </summary>
    public class HttpServiceHelper : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Prefix { get; set; } = "http://127.0.0.1:5127/";

        public event RequestHandler RequestHandler;

        public void Init()
        {
            listener.Prefixes.Add(Prefix);
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        private async void OnContext(IAsyncResult result)
        {
            try
            {
                var context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
                string json = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string reply = RequestHandler == null ? "" : await RequestHandler(json);
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
