using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 染色方案
    /// </summary>
    public enum EnumLEDColorType
    {
        /// <summary>
        /// 单色
        /// </summary>
        Single = 0,
        /// <summary>
        /// 限定多色
        /// </summary>
        Limited = 1,
        /// <summary>
        /// 全彩
        /// </summary>
        All = 2
    }
}
