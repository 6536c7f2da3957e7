namespace iGCExtendsModels.Vultune
{
    /// <summary>
    /// 助手下发的控制指令：指令种类与其主参数（档位、灯效、模式...）
    /// </summary>
    public class KeywordInfo
    {
        public KeywordType KeywordType { get; set; }
        public int PrimaryKey { get; set; }
    }

    /// <summary>
    /// 助手指令的种类
    /// </summary>
    public enum KeywordType
    {
        Fan,
        Performance,
        LED,
        GPUFan,
        OSD,
        Performance_Fan_LED,
        RGB,
        CapsLock,
        MotherBoard_FanControl,
        CPUMode,
        KeyboardLight,
        KeyboardRotateMode,
        KeyboardRotateSpeed,
        KeyboardRotateDirection
    }
}
