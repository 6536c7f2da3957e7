using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 灯光自动关闭配置
    /// </summary>
    public interface INotebookLEDAutoOffConfig
    {
        /// <summary>
        /// 键盘灯光自动关灯（不支持时为 null）
        /// </summary>
        Nullable<EnumLEDAutoOff> KeyboardLEDAutoOff { get; set; }

        /// <summary>
        /// 键盘灯光自动关灯无操作时间间隔
        /// </summary>
        Nullable<TimeSpan> KeyboardAutoOffTimeSpan { get; set; }
    }
}
