using System.Net.Http;
using System.Threading.Tasks;

namespace torveNex.Web.Update
{
    /// <summary>
    /// 更新API
    /// </summary>
    public interface IUpdateApi
    {
        /// <summary>
        /// 获取指定应用程序的更新信息
        /// </summary>
        /// <param name="appId">应用程序标识</param>
        /// <param name="curVersion">当前版本</param>
        /// <returns>最新的更新信息</returns>
        Task<UpdateInfoResult> GetUpdateInfo(string appId, string curVersion);
    }
}
