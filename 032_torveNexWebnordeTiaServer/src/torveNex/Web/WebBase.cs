/*
 * Holds the RestSharp client that API classes such as UpdateApi send requests through.
 */
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace torveNex.Web
{
    /// <summary>
    /// WebApi 封装基类
    /// </summary>
    public class WebBase
    {
        protected RestSharp.RestClient restClient;
        /// <summary>
        /// The client exists as soon as construction ends, so subclasses can use it right away.
        /// </summary>
        public WebBase(WebConfig webConfig)
        {
            SetWebConfig(webConfig);
        }

        /// <summary>
        /// 设置Web 全局配置
        /// </summary>
        /// <param name="webConfig"></param>
        public void SetWebConfig(WebConfig webConfig)
        {
            // TORVENEX_WEB_URL 指向本机替身服务时覆盖 BaseUrl
            restClient = new RestSharp.RestClient(System.Environment.GetEnvironmentVariable("TORVENEX_WEB_URL") ?? webConfig.BaseUrl);
            // An empty UserAgent adds no header.
            if(!string.IsNullOrEmpty(webConfig.UserAgent)) restClient.AddDefaultHeader("user-agent", webConfig.UserAgent);
        }
    }
}
