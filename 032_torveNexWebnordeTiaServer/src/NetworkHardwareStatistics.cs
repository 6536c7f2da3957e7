using System.Threading.Tasks;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 获取下载进度回调方法
    /// </summary>
    /// <param name="progress">下载进度</param>
    /// <param name="name">进程名称</param>
    public delegate void GetDownloadProgressCallBack(double progress, string name);

    /// <summary>
    /// Takes a JSON string and asynchronously returns a string result.
    /// </summary>
    public delegate Task<string> RequestHandler(string json);
}
