namespace evreNia.MBoard.WinRing0
{
    /// <summary>Super I/O 芯片型号枚举</summary>
    public enum SioVariant
    {
        /// <summary>
        /// One value covers several chip models.
        /// </summary>
        NCT5585D,       // NCT5585D / 5583D / 5582D / 5581D / 5572D
        NCT5584D,       // NCT5584D
        NCT5567D_B,     // NCT5567D_B / NCT5564D_B / NCT5565D_B / NCT5572D_B
        NCT6793D,       // NCT6793D / NCT6795D
        NCT6796D,       // NCT6796D
        /// <summary>
        /// Its own value, separate from NCT6796D.
        /// </summary>
        NCT6796DS,      // NCT6796D-S
        ITE8613E,       // ITE IT8613E
        /// <summary>
        /// Used for a chip that is not one of the listed models.
        /// </summary>
        Unknown,
    }
}
