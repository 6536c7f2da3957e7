/*
 * Content types 0 to 9, where Null (0) is the default and differs from None (1). Img (7) is also
 * IMG, NotFound and 我的图片, Static (8) is also 预设画面1, and 系统信息 adds 9.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCDMboard1ContentType
    {
        Null = 0,

        None = 1,

        OP = 2,

        GameTime = 3,

        PixelTime = 4,

        GameTwo = 5,

        PixelTwo = 6,

        Img = 7,

        OneBigData = GameTime,

        OneSmallData = PixelTime,

        TwoBigData = GameTwo,

        TwoSmallData = PixelTwo,

        IMG = Img,

        Static = 8,

        // 027 HardwareControl1's board LCD page
        无 = None,
        Op = OP,
        游戏主题 = GameTime,
        像素主题 = PixelTime,
        游戏两分屏 = GameTwo,
        像素两分屏 = PixelTwo,
        我的图片 = Img,
        预设画面1 = Static,
        系统信息 = 9,
        NotFound = Img
    }
}
