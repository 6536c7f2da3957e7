using evreNia.Notebook.Contracts.Enum;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 系统模式设置
    /// </summary>
    public interface ISysModeControl
    {
        /// <summary>
        /// 获取系统模式
        /// </summary>
        /// <returns></returns>
        EnumSysMode GetSysMode();

        /// <summary>
        /// 设置系统模式
        /// </summary>
        /// <param name="mode"></param>
        void SetSysMode(EnumSysMode mode);

        /// <summary>
        /// 获取支持的系统模式
        /// </summary>
        /// <returns></returns>
        EnumSysMode GetSupportedSysMode();
    }
}
