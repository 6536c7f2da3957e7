/*
 * Holds a social-login user profile as plain settable properties with no change notification; sex
 * is an int and every other field is a string.
 */
namespace torveNex.App.BindingModels {
    public class OAuthUser {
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
