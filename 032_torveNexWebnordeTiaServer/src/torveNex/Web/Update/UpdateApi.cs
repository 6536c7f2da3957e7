/*
 * Asks the update service whether a newer client exists. It sends a GET to the UpdateInfo resource
 * under the configured base URL, with appId and curVersion as query parameters. Transport failures
 * and non-2xx statuses are not thrown to the caller. They come back as a result with Code set to
 * Failed and both update flags set to false.
 */
using System;
using System.Threading.Tasks;

namespace torveNex.Web.Update
{
    /// <summary>
    /// 客户端更新接口类
    /// </summary>
    public class UpdateApi :WebBase, IUpdateApi
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="webConfig"> Web访问配置</param>
        public UpdateApi(WebConfig webConfig) : base(webConfig)
        {
        }

        /// <summary>
        /// 获取客户端更新信息
        /// </summary>
        /// <param name="appId">app编号</param>
        /// <param name="curVersion">当前版本</param>
        /// <returns></returns>
        public async Task<UpdateInfoResult> GetUpdateInfo(string appId, string curVersion)
        {
            UpdateInfoResult weatherResult;
            RestSharp.IRestRequest restRequest = new RestSharp.RestRequest("UpdateInfo");

            restRequest.AddQueryParameter("appId", appId);
            restRequest.AddQueryParameter("curVersion", curVersion);

            var response = await restClient.ExecuteGetAsync<UpdateInfoResult>(restRequest);

            // IsSuccessful requires a completed request with a 2xx status, so a 404 or 500 also
            // takes the else branch.
            if (response.IsSuccessful)
            {
                weatherResult = response.Data;
            }
            else
            {
                weatherResult = new UpdateInfoResult();
                weatherResult.Code = UpdateCode.Failed;
                weatherResult.Message = response.ErrorMessage;

                // Both flags are cleared, so a caller never starts an update from a failed check.
                weatherResult.HaseNewVersion = false;
                weatherResult.CanUpdate = false;
            }

            return weatherResult;
        }
    }
}
