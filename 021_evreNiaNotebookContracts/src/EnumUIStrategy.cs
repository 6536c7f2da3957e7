/*
 * UI types numbered 0 to 2. The names ending in UI are aliases.
 */
namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// ui 类型
    /// </summary>
    public enum EnumUIStrategy
    {
        None,
        Rimbook,
        Ultrabook,
        DefaultUI = None,
        RimbookUI = Rimbook,
        UltrabookUI = Ultrabook,
    }
}
