using Newtonsoft.Json;
using RestSharp;

namespace torveNex.Web.WebChat
{
    /// <summary>
    /// 微信扫码登录：用 code 换取 access_token 和 openid，再取用户资料；请求失败返回 null
    /// </summary>
    public class OAuth_Token
    {
        public static string BaseUrl = "https://oauth.example/sns/";

        public string access_token { get; set; }

        public string openid { get; set; }

        public OAuth_Token Get_token(string appId, string appSecret, string code)
        {
            return Get<OAuth_Token>("oauth2/access_token", new { appid = appId, secret = appSecret, code, grant_type = "authorization_code" });
        }

        public OAuthUser Get_UserInfo(string accessToken, string openId)
        {
            return Get<OAuthUser>("userinfo", new { access_token = accessToken, openid = openId });
        }

        private static T Get<T>(string resource, object query)
        {
            var request = new RestRequest(resource);
            request.AddObject(query);
            var response = new RestClient(BaseUrl).Get(request);
            return response.IsSuccessful ? JsonConvert.DeserializeObject<T>(response.Content) : default(T);
        }
    }

    public class OAuthUser
    {
        public string openid { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public string language { get; set; }
        public string city { get; set; }
        public string province { get; set; }
        public string country { get; set; }
        public string headimgurl { get; set; }
        public string unionid { get; set; }
    }
}
