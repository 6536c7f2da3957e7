using Stylet;
using torveNex.Properties;
using System;
using System.Windows;
using torveNex.Contracts.LCD;
using torveNex.App.Utils;
using System.IO;
using torveNex.App.BindingModels;
using System.Security.AccessControl;
using torveNex.Utils;
using ColorMine.ColorSpaces;
using torveNex.App.Utils.Wrappers;
using PropertyChanged;
using torveNex.App.Views.HardwareControl.LCD;

namespace torveNex.App.ViewModels.HardwareControl.LCD
{
    /// <summary>
    /// Lcd下载包数据
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class LCDLibData
    {
        /// <summary>
        /// 图片ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 图片名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public ProgressType State { get; set; }

        /// <summary>
        /// 缩略图地址
        /// </summary>
        public string MiniImage { get; set; }

        /// <summary>
        /// 是否是动图
        /// </summary>
        public bool IsGIF { get; set; }

        /// <summary>
        /// 进度值
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// 本地文件名(去掉空格，带下载文件的后缀名)
        /// </summary>
        public string LocalName { get =>Name.Replace(" ", "").Trim() + Path.GetExtension(DownloadUrl); }

        /// <summary>
        /// 下载链接
        /// </summary>
        public string DownloadUrl { get; set; }
    }

    /// <summary>
    /// 图片类型
    /// </summary>
    public class ImageType
    {
        public const string LCD40 = "LCD40";
        public const string LCD30 = "LCD30";
    }

    public class DownloadInfo
    {
        /// <summary>
        ///  摘要--图片名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 进度值
        /// </summary>
        public double Value { get; set; }
    }
}
