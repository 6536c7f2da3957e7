using evreNia.Notebook.Contracts.Enum;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// WIN与FN互换
    /// </summary>
    public interface IWin_FnSwapControl
    {
        /// <summary>
        /// 设置WIN与FN互换开关
        /// </summary>
        /// <param name="flag"></param>
        void SetWin_FnSwap(EnumWin_FnSwap flag);

        /// <summary>
        /// 获取WIN与FN互换开关
        /// </summary>
        /// <returns></returns>
        EnumWin_FnSwap GetWin_FnSwap();

        /// <summary>
        /// 获取支持WIN与FN互换
        /// </summary>
        /// <returns></returns>
        EnumWin_FnSwap GetSupportedWin_FnSwap();
    }
}
