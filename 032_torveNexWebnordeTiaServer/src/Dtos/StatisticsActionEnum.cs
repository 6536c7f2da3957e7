namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 统计枚举
    /// </summary>
    public enum StatisticsActionEnum
    {
        /// <summary>
        /// 我的设备
        /// </summary>
        MyDevice = 1,
        /// <summary>
        /// 硬件
        /// </summary>
        Hardware = 2,
        /// <summary>
        /// 监控日志
        /// </summary>
        MonitorLog = 3,

        /// <summary>
        /// 玩家俱乐部
        /// </summary>
        PlayersClub = 4,
        /// <summary>
        /// 游戏领域
        /// </summary>
        GameField = 5,
        /// <summary>
        /// 游戏搜索
        /// </summary>
        GameSearch = 6,
        /// <summary>
        /// 游戏序列号
        /// </summary>
        Sn = 7,
        /// <summary>
        /// 论坛
        /// </summary>
        Forum=8,
        /// <summary>
        /// 壁纸
        /// </summary>
        Wallpaper = 9,
        /// <summary>
        /// AI
        /// </summary>
        AI = 10,
        /// <summary>
        /// 动态壁纸
        /// </summary>
        DynamicWallpaper = 11,
        /// <summary>
        /// iGCV宠物
        /// </summary>
        iGCVPet = 12,
        /// <summary>
        /// 使用桌面（动态）壁纸：壁纸页的写法
        /// </summary>
        UseWallpaper = DynamicWallpaper,
        /// <summary>
        /// 绑定产品序列号
        /// </summary>
        SNCodeBinding = 13,
        /// <summary>
        /// 打开桌宠
        /// </summary>
        UseVPetOffline = 14,
        /// <summary>
        /// AI头像设为桌面
        /// </summary>
        AIDrawV2AddToDesktop = 15,
    }
}
