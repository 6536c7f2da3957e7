namespace torveNex.App.Common
{
    /// <summary>
    /// Skin choices; Default is zero and is used when nothing is chosen.
    /// </summary>
    public enum SkinType
    {
        Default,//默认
        OrangeMeowddr,//橙色猫耳娘
        PurpleMeowddr,//紫色猫耳娘
        Kudan, //吼彭
        Vulcan,
        Neptune, // 海神
        ULTRA, // 彩蛋
        YinXing // 银星
    }
}
