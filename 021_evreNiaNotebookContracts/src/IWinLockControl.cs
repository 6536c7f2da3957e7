using evreNia.Notebook.Contracts.Enum;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// Win 锁接口
    /// </summary>
    public interface IWinLockControl
    {
        /// <summary>
        /// 设置WIN锁
        /// </summary>
        /// <param name="flag"></param>
        void SetWinLock(EnumWinLock flag);

        /// <summary>
        /// 获取WIN锁
        /// </summary>
        /// <returns></returns>
        EnumWinLock GetWinLock();

        /// <summary>
        /// 获取支持的WIN锁
        /// </summary>
        /// <returns></returns>
        EnumWinLock GetSupportedWinLock();
    }
}
