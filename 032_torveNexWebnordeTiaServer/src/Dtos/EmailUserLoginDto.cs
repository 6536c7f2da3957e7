namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 邮箱登录
    /// </summary>
    public class EmailUserLoginDto
    {
        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 登录类型 1：邮箱验证码 2：邮箱密码
        /// </summary>
        public int LoginType { get; set; }
    }
}
