using System;

namespace torveNex.Web.nordeTiaServer.User
{
    /// <summary>
    /// 用户等级数据模型
    /// </summary>
    public class UserLevelEntity
    {
        #region 实体属性
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 用户KEY
        /// </summary>
        public string UserKey { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 经验
        /// </summary>
        public int LevelExp { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreatedTime { get; set; }
        #endregion
    }
}
