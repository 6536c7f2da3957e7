using System;

namespace torveNex.Web.nordeTiaServer.Dtos.IntelligentControl
{
    /// <summary>
    /// 用户智能控制台入参
    /// </summary>
    internal class UserIntelligentInput
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 路由Mac
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// 设备名
        /// </summary>
        public string DeviceName { get; set; }
    }

    /// <summary>
    /// 用户智能控制台出参
    /// </summary>
    public class UserIntelligentOut
    {
        /// <summary>
        /// 用户智能ID
        /// </summary>
        public string UserIntelligentId { get; set; }

        /// <summary>
        /// 绑定码
        /// </summary>
        public string BindCode { get; set; }

        /// <summary>
        /// 小程序端是否已绑定
        /// </summary>
        public bool IsXcxBind { get; set; }

        /// <summary>
        /// IGC端是否已绑定
        /// </summary>
        public bool IsIgcBind { get; set; }

        /// <summary>
        /// 小程序端最近操作时间
        /// </summary>
        public DateTime? XcxLastOperateTime { get; set; }

        /// <summary>
        /// IGC端最近操作时间
        /// </summary>
        public DateTime IgcLastOperateTime { get; set; }

        /// <summary>
        /// 小程序端是否已链接
        /// </summary>
        public bool XcxIsLink { get; set; }

        /// <summary>
        /// IGC端是否已链接
        /// </summary>
        public bool IgcIsLink { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 绑定天数
        /// </summary>
        public int BindDays { get; set; }

        /// <summary>
        /// 智能存在应用集合
        /// </summary>
        public UserAppDto UserApp { get; set; }

        /// <summary>
        /// 路由Mac
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// 设备名
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 用户电源卡集合
        /// </summary>
        public UserPowerCardOut[] UserPowerCardList { get; set; }
    }

    /// <summary>
    /// 用户电源卡出参
    /// </summary>
    public class UserPowerCardOut
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 配电卡名称
        /// </summary>
        public string PowerCardName { get; set; }

        /// <summary>
        /// 配电卡Mac
        /// </summary>
        public string DeviceMac { get; set; }

        /// <summary>
        /// 最近上线时间
        /// </summary>
        public DateTime? LastOnLineTime { get; set; }

        /// <summary>
        /// Ip
        /// </summary>
        public string Ip { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreatedTime { get; set; }
    }
}
