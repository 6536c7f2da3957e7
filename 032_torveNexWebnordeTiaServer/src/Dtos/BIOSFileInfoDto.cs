using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 基础配置实体
    /// </summary>
   public  class BIOSFileInfoDto
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        public string Name { get; set; }
      
        /// <summary>
        /// 驱动盘
        /// </summary>
        public string DriveType { get; set; }

        /// <summary>
        ///  bios文件路径
        /// </summary>
        public string FileUrl { get; set; }
        /// <summary>
        /// 描述 备注
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string VersionNumber { get; set; }
        /// <summary>
        /// 系统
        /// </summary>
        public string System { get; set; }
        /// <summary>
        /// 编辑时间
        /// </summary>
        public DateTime EditTime { get; set; }

    }
}
