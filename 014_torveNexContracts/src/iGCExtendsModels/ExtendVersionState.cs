namespace iGCExtendsModels
{
    /// <summary>
    /// Whether an extension's program is on the machine.
    /// </summary>
    public enum ExtendVersionState
    {
        NotDownloaded,
        Downloaded
    }
}
