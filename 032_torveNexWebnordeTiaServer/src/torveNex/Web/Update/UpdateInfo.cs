using System.Collections.Generic;

namespace torveNex.Web.Update
{
    /// <summary>
    /// 更新信息类
    /// </summary>
    public class UpdateInfoResult : BaseResult
    {
        /// <summary>
        /// 是否存在新版本
        /// </summary>
        public bool HaseNewVersion { get; set; }

        /// <summary>
        /// 是否允许客户端自动升级
        /// </summary>
        public bool CanUpdate { get; set; }
        /// <summary>
        /// 是否强制更新
        /// </summary>
        public bool IsForcedUpdate { get; set; }

        /// <summary>
        /// 更新版本
        /// </summary>
        public string NewVersion { get; set; } = "";
        /// <summary>
        /// 更新版本描述
        /// </summary>
        public string NewVersionDescription { get; set; } = "";
        /// <summary>
        /// 应用网站
        /// </summary>
        public string AppWebSite { get; set; } = "";
    }
    /// <summary>
    /// 更新信息类
    /// </summary>
    public class UpdateInfoResultEx:UpdateInfoResult
    {
        public string AppDownloadUrl { get; set; } = "";

        public string UserName { get; set; } = "";

        public string Password { get; set; } = "";

        /// <summary>
        /// 更新文件路径
        /// </summary>
        public List<string> UpdateFilePaths { get; set; } = new List<string>();
        /// <summary>
        /// 删除文件路径
        /// </summary>
        public List<string> DeleteFilePaths { get; set; } = new List<string>();
    }
    
    /// <summary>
    /// 基础Http反馈码
    /// </summary>
    public class BaseResult
    {
        /// <summary>
        /// 反馈码
        /// </summary>
        public UpdateCode Code { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        public string Message { get; set; } = "";
    }
}
