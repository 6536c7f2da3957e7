/*
 * Groups saved settings for four laptop models, one object per model, each created with the config
 * so none starts null. Each model keeps keyboard and screen brightness, preference and GPU power
 * mode indexes, and a GPU power range; some add fan mode, key colour, GPU-only mode, ambient light
 * and Windows-key settings. Defaults differ per model, so each class must be read on its own.
 */
namespace torveNex.ConfigManager.Configs
{
    public class NoteBookConfig : IConfig
    {
        /// <summary>
        /// Every model property gets a fresh instance per NoteBookConfig, so two new configs never
        /// share one model object.
        /// </summary>
        public GarneliaNotebook GarneliaNotebook { get; set; } = new GarneliaNotebook();
        public N14NoteBook N14NoteBook { get; set; } = new N14NoteBook();
        public S1ProNoteBook S1ProNoteBook { get; set; } = new S1ProNoteBook();
        public N15_25Notebook N15_25Notebook { get; set; } = new N15_25Notebook();
    }

    /// <summary>
    /// N14 defaults: keyboard brightness 100, preference index 1, GPU-only index -1, screen 50, GPU
    /// power mode 1 with range 90 to 100.
    /// </summary>
    public class N14NoteBook
    {
        /// <summary>
        /// 键盘亮度
        /// </summary>
        public int KeyBri { get; set; } = 100;
        /// <summary>
        /// 风扇模式索引
        /// </summary>
        public int FanModeIndex { get; set; }
        /// <summary>
        /// 偏好模式索引
        /// </summary>
        public int PrefModeIndex { get; set; } = 1;
        /// <summary>
        /// 仅GPU
        /// </summary>
        public int GPUOnlyModeIndex { get; set; } = -1;
        /// <summary>
        /// 屏幕亮度
        /// </summary>
        public int MonitorBri { get; set; } = 50;
        /// <summary>
        /// GPU功耗模式索引
        /// </summary>
        public int PowerModeIndex { get; set; } = 1;
        /// <summary>
        /// GPU功耗最大值
        /// </summary>
        public int PowerMax { get; set; } = 100;
        /// <summary>
        /// GPU功耗最小值
        /// </summary>
        public int PowerMin { get; set; } = 90;
    }

    /// <summary>
    /// Garnelia defaults differ from N14: keyboard brightness 4, preference index 3, and a GPU power
    /// floor of 95 instead of 90; key colour index starts at 0.
    /// </summary>
    public class GarneliaNotebook
    {
        /// <summary>
        /// 键盘颜色索引
        /// </summary>
        public int KeyColorIndex { get; set; }
        /// <summary>
        /// 键盘亮度
        /// </summary>
        public int KeyBri { get; set; } = 4;
        /// <summary>
        /// 风扇模式索引
        /// </summary>
        public int FanModeIndex { get; set; }
        /// <summary>
        /// 偏好模式索引
        /// </summary>
        public int PrefModeIndex { get; set; } = 3;
        /// <summary>
        /// 仅GPU
        /// </summary>
        public int GPUOnlyModeIndex { get; set; } = -1;
        /// <summary>
        /// 屏幕亮度
        /// </summary>
        public int MonitorBri { get; set; } = 50;
        /// <summary>
        /// GPU功耗模式索引
        /// </summary>
        public int PowerModeIndex { get; set; } = 1;
        /// <summary>
        /// GPU功耗最大值
        /// </summary>
        public int PowerMax { get; set; } = 100;
        /// <summary>
        /// GPU功耗最小值
        /// </summary>
        public int PowerMin { get; set; } = 95;
    }

    /// <summary>
    /// S1 Pro keeps no fan, colour or GPU-only setting; its keyboard brightness starts at 1 and its
    /// GPU power range at 90 to 100.
    /// </summary>
    public class S1ProNoteBook
    {
        /// <summary>
        /// 键盘亮度
        /// </summary>
        public int KeyBri { get; set; } = 1;
        /// <summary>
        /// 偏好模式索引
        /// </summary>
        public int PrefModeIndex { get; set; } = 1;
        /// <summary>
        /// 屏幕亮度
        /// </summary>
        public int MonitorBri { get; set; } = 50;
        /// <summary>
        /// GPU功耗模式索引
        /// </summary>
        public int PowerModeIndex { get; set; } = 1;
        /// <summary>
        /// GPU功耗最大值
        /// </summary>
        public int PowerMax { get; set; } = 100;
        /// <summary>
        /// GPU功耗最小值
        /// </summary>
        public int PowerMin { get; set; } = 90;
    }

    /// <summary>
    /// The richest model: separate colour, brightness and effect type for keyboard and ambient
    /// lights, plus the Windows-key switch and keyboard auto-off. Both effect types start at 4, the
    /// no-effect type, so neither light animates until one is chosen; both brightnesses start at 4,
    /// the power range at 95 to 100, the Windows key on and auto-off off.
    /// </summary>
    public class N15_25Notebook
    {
        /// <summary>
        /// 键盘颜色索引
        /// </summary>
        public int KeyColorIndex { get; set; }
        /// <summary>
        /// 氛围灯颜色索引
        /// </summary>
        public int AmbientColorIndex { get; set; }
        /// <summary>
        /// 键盘亮度
        /// </summary>
        public int KeyBri { get; set; } = 4;
        /// <summary>
        /// 氛围灯亮度
        /// </summary>
        public int AmbientBri { get; set; } = 4;
        /// <summary>
        /// 风扇模式索引
        /// </summary>
        public int FanModeIndex { get; set; }
        /// <summary>
        /// 键盘障碍灯：在AC电源模式下，间断30秒不操作键盘强制关闭键盘，任一操作键盘唤醒键盘。
        /// </summary>
        public bool IsKeyBoardLEDAutoOff { get; set; }
        /// <summary>
        /// 偏好模式索引
        /// </summary>
        public int PrefModeIndex { get; set; } = 1;
        /// <summary>
        /// 屏幕亮度
        /// </summary>
        public int MonitorBri { get; set; } = 50;
        /// <summary>
        /// GPU功耗模式索引
        /// </summary>
        public int PowerModeIndex { get; set; } = 1;
        /// <summary>
        /// GPU功耗最大值
        /// </summary>
        public int PowerMax { get; set; } = 100;
        /// <summary>
        /// GPU功耗最小值
        /// </summary>
        public int PowerMin { get; set; } = 95;
        /// <summary>
        /// WIN键开关
        /// </summary>
        public bool IsWinOn { get; set; } = true;

        /// <summary>
        /// 类型：0 常亮,1 呼吸,2 流光,3 波浪，4 无光效
        /// </summary>
        public int KeyboardLEDType { get; set; } = 4;
        /// <summary>
        /// 类型：0 常亮,1 呼吸,2 流光,3 波浪, 4 无光效
        /// </summary>
        public int AmbientLEDType { get; set; } = 4;
    }
}
