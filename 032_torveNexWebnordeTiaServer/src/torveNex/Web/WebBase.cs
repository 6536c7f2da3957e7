using Newtonsoft.Json.Serialization;

namespace torveNex.Web
{
    /// <summary>
    /// WebApi 封装基类
    /// </summary>
    public class WebBase
    {
        protected RestSharp.RestClient restClient;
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
            restClient = new RestSharp.RestClient(webConfig.BaseUrl);
            if(!string.IsNullOrEmpty(webConfig.UserAgent)) restClient.AddDefaultHeader("user-agent", webConfig.UserAgent);
        }
    }
}
