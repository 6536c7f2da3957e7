using torveNex.App.BindingModels;
using torveNex.ConfigManager;
using torveNex.Contracts;
using torveNex.Hardware;
using torveNex.Share;
using Stylet;
using System.Windows;

namespace torveNex.App.ViewModels
{
    /// <summary>
    /// 设备
    /// </summary>
    public delegate void SelectedDeviceChanged(Devices.BaseDevice device);
}
