using System;
using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer
{
    public class UserDto
    {
        public string UserId { get; set; }
        public string UserAccount { get; set; }
        public string NickName { get; set; }
        public string Phone { get; set; }
        public string Token { get; set; }
        public string HeadImgUrl { get; set; }
        public string AvatarFrame { get; set; }
        public List<UserAddressDto> Address { get; set; }
        public string Birthday { get; set; }
        public int Sex { get; set; }
        public bool IsWxBind { get; set; }
        public string LoginWay { get; set; }
        public int UserLevel { get; set; }
        public int UserLevelExp { get; set; }
        public int LevelUpgradeExp { get; set; }
        public string LevelIcon { get; set; }
        public string LevelTitle { get; set; }
        public bool Vip { get; set; }
        public DateTime? VipEnDateTime { get; set; }
    }

    /// <summary>
    /// 修改用户资料时提交的用户信息
    /// </summary>
    public class EitUserDto : UserDto
    {
    }

    public class UserAddressDto
    {
        public string Id { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Area { get; set; }
        public string Address { get; set; }
    }

    public class ProvinceDto
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class CityDto : ProvinceDto
    {
    }

    public class AreaDto : ProvinceDto
    {
    }

    public class WxLoginDto
    {
        public string OpenId { get; set; }
        public string UnionId { get; set; }
        public string NickName { get; set; }
        public string HeadImgurl { get; set; }
        public int Sex { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// 1：微信登录，2：微信绑定手机号
        /// </summary>
        public int Type { get; set; }
    }
}

namespace torveNex.Web.nordeTiaServer.User
{
    public class UserAuthLoginOut
    {
        public string AuthLoginToken { get; set; }
        public string HeadImgUrl { get; set; }
        public string NickName { get; set; }
    }
}
