using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 笔记本灯光配置
    /// </summary>
    public interface INotebookLEDConfig
    {
        /// <summary>
        /// 键盘亮度
        /// </summary>
        Nullable<UInt32> KeyboardBrightness { get; set; }
    }
}
