namespace torveNex.Contracts.LED
{
    /// <summary>
    /// The lighting versions whose effects the user composes (SetZaWaLuDuoSetting): the 2020
    /// Vulcan cards and the extended set of the 2020 AD cards.
    /// </summary>
    public static class ZAWALUDUO_ITEM
    {
        public const evreNia_LightingVersion CUSTOMIZE = evreNia_LightingVersion.GCard_2020_Vulcan;

        public const evreNia_LightingVersion EXTENDED2_CUSTOMIZE = evreNia_LightingVersion.GCard_2020_AD;
    }
}
