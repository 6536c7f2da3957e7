namespace evreNia.Contracts.LCD
{
    /// <summary>
    /// Numeric values are fixed, so do not renumber them if they are stored or sent.
    /// </summary>
    public enum ConcentrationType
    {
        None = 0,

        AMD = 1,

        Inter = 2,

        Vulcan = 3,

        Kudan = 4
    }
}
