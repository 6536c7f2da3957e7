namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户桌面宠物数据模型
    /// </summary>
    public class UserDeskPetDto
    {
        #region 属性

        /// <summary>
        /// 用户电量
        /// </summary>
        public int UserElectricalValue { get; set; }

        /// <summary>
        /// 用户时间
        /// </summary>
        public int UserTime { get; set; }

        /// <summary>
        /// 好感度值
        /// </summary>
        public int GoodFeelingValue { get; set; }

        /// <summary>
        /// 用户好感度等级
        /// </summary>
        public int UserGoodFeelingLevel { get; set; }

        /// <summary>
        /// 初始化电量
        /// </summary>
        public int InitElectricalValue { get; set; }

        /// <summary>
        /// 用户vip聊天剩余次数
        /// </summary>
        public int UserVipAiDialogueNum { get; set; }

        /// <summary>
        /// 已使用聊天次数
        /// </summary>
        public int UseChatNum { get; set; }
        /// <summary>
        /// 好感度等级经验值
        /// </summary>
        public int UserGoodFeelingLevelExp { get; set; }
        /// <summary>
        /// 下一等级升级经验值
        /// </summary>
        public int UpgradeExp { get; set; }

        #endregion
    }
}
