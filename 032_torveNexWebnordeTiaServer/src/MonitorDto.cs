using System.ComponentModel.DataAnnotations;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 显示器
    /// </summary>
    public class MonitorDto
    {
        /// <summary>
        /// 硬件编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 硬件名
        /// </summary>
        [MaxLength(64)]
        public string Name { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        [MaxLength(64)]
        public string SerialNumber { get; set; }
        /// <summary>
        /// 生产商
        /// </summary>
        [MaxLength(64)]
        public string Manufacturer { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [MaxLength(128)]
        public string Description { get; set; }
        /// <summary>
        /// 宽度（mm）
        /// </summary>
        public uint HorizontalSize { get; set; }
        /// <summary>
        /// 高度（mm）
        /// </summary>
        public uint VerticalSize { get; set; }
        /// <summary>
        /// 显示器尺寸（寸）
        /// </summary>
        public float DisplaySize { get; set; }
        /// <summary>
        /// 屏幕宽度（像素）
        /// </summary>
        public uint HorizontalResolution { get; set; }
        /// <summary>
        /// 屏幕高度（像素）
        /// </summary>
        public uint VerticalResolution { get; set; }
        /// <summary>
        /// 刷新率
        /// </summary>
        public uint RefreshRate { get; set; }
    }
}
