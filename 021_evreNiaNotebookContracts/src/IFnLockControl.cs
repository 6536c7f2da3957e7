namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// FnLock
    /// </summary>
    public interface IFnLockControl
    {
        /// <summary>
        /// 设置 FnLock 状态
        /// </summary>
        /// <param name="flag"></param>
        void SetFnLock(EnumFnLock flag);
        /// <summary>
        /// 获取  FnLock 状态
        /// </summary>
        /// <returns></returns>
        EnumFnLock GetFnLock();

        /// <summary>
        /// 获取系统支持的配置选项
        /// </summary>
        /// <returns></returns>
        EnumFnLock GetSupportedFnLock();
    }
}
