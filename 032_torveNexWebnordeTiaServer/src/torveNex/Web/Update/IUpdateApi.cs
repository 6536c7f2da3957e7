using System.Threading.Tasks;

namespace torveNex.Web.Update
{
    /// <summary>
    /// 客户端更新接口抽象
    /// </summary>
    public interface IUpdateApi
    {
        /// <summary>
        /// 获取客户端更新信息
        /// </summary>
        /// <param name="appId"> app编号</param>
        /// <param name="curVersion"> 当前版本</param>
        /// <returns></returns>
        Task<UpdateInfoResult> GetUpdateInfo(string appId, string curVersion);
    }
}
