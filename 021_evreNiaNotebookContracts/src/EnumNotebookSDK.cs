/*
 * SDK families numbered from zero. None is also named Unknown and Unsupported.
 */
namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 笔记本框架
    /// </summary>
    public enum EnumNotebookSDK
    {
        None,
        N14,
        Garnelia,
        S1Pro,
        N15_25,
        Selvorio,
        Quanta_26,
        Unknown = None,
        /// <summary>
        /// These explicit values continue the implicit run of 0 to 6.
        /// </summary>
        Garnelia2024 = 7,
        ClevoenEC = 8,
        Unsupported = None,
    }
}
