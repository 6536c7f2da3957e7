using Stylet;
using torveNex.App.BindingModels;

namespace torveNex.App.ViewModels.Devices
{
    /// <summary>
    /// 设备接口
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 设备页面
        /// </summary>
        Screen Screen { get; }

        /// <summary>
        /// 设备对应的类型
        /// </summary>
        DeviceType DeviceType { get; }

        /// <summary>
        /// 设备缩略图
        /// </summary>
        string Thumbnail { get; }
    }
}
