namespace dravoLia.Lite.BindingModels
{
    public enum DeviceType
    {
        /// <summary>
        /// 未知外设
        /// </summary>
        Unknow = 0,

        /// <summary>
        /// 显卡
        /// </summary>
        GraphicsCard = 1,

        /// <summary>
        /// 主板
        /// </summary>
        MotherBoard = 2,

        /// <summary>
        /// 鼠标
        /// </summary>
        Mouse = 3,

        /// <summary>
        /// 键盘
        /// </summary>
        Keyboard = 4,

        /// <summary>
        /// 内存
        /// </summary>
        DRAM = 5,

        /// <summary>
        /// 硬盘
        /// </summary>
        SSD = 6,

        /// <summary>
        /// 显示器
        /// </summary>
        LCD = 7,

        /// <summary>
        /// 听筒
        /// </summary>
        Earphone = 8,

    }
}
