/*
 * Holds saved audio-effect settings for one device: an on/off flag plus a uint strength for each
 * effect, enum choices for headphone surround and voice changing, and an optional equalizer. The
 * equalizer keeps several named custom curves, each with a Guid, and records which one is current
 * by that Id. Every switch starts off, every level starts at zero, and each enum choice starts at
 * its zero value.
 */
using evreNia.Contracts.Audio.Enum;
using System;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    /// <summary>
    /// EqualizerConfig starts null, so code reading IsOn or the curves must create or check it
    /// first; the remaining fields are value types and always hold a value.
    /// </summary>
    public class Sentry_26Config : IConfig
    {
        /// <summary>
        /// 均衡器配置
        /// </summary>
        public EqualizerConfig EqualizerConfig { get; set; } = null;
        /// <summary>
        /// 音频焕活开关
        /// </summary>
        public bool Enable_AudioBrilliant { get; set; }
        /// <summary>
        /// 音频焕活程度
        /// </summary>
        public uint AudioBrilliantLevel { get; set; }
        /// <summary>
        /// 耳机环绕开关
        /// </summary>
        public bool Enable_SurroundHeadphone { get; set; } = false;
        /// <summary>
        /// 耳机环绕房间大小
        /// </summary>
        public EnumSurroundHeadphoneRoomSize SurroundHeadphoneRoomSize { get; set; }
        /// <summary>
        /// 耳机环绕模式
        /// </summary>
        public EnumSurroundHeadphoneMode SurroundHeadphoneMode { get; set; }
        /// <summary>
        /// 人声清晰开关
        /// </summary>
        public bool Enable_VoiceClarity { get; set; } = false;
        /// <summary>
        /// 人声清晰程度
        /// </summary>
        public uint VoiceClarityLevel { get; set; }
        /// <summary>
        /// 智能降噪程度
        /// </summary>
        public uint NoiseSuppressionLevel { get; set; }
        /// <summary>
        /// 智能音量开关
        /// </summary>
        public bool Enable_SmartVolume { get; set; } = false;
        /// <summary>
        /// 智能音量程度
        /// </summary>
        public uint SmartVolumeLevel { get; set; }
        /// <summary>
        /// 动感低音开关
        /// </summary>
        public bool Enable_DynamicBass { get; set; } = false;
        /// <summary>
        /// 动感低音截止频率
        /// </summary>
        public uint DynamicBassCutOffFrequency { get; set; }
        /// <summary>
        /// 动感低音程度
        /// </summary>
        public uint DynamicBassLevel { get; set; }
        /// <summary>
        /// 魔法声音开关
        /// </summary>
        public bool Enable_MagicVoice { get; set; } = false;
        /// <summary>
        /// 魔法声音选择
        /// </summary>
        public EnumXearMagicVoice MagicVoiceSelection { get; set; }
        /// <summary>
        /// 降噪开关
        /// </summary>
        public bool Enable_NoiseReduction { get; set; } = false;
    }
    /// <summary>
    /// 均衡器
    /// </summary>
    public class EqualizerConfig
    {
        /// <summary>
        /// 是否开启了均衡器功能
        /// </summary>
        public bool IsOn { get; set; }
        /// <summary>
        /// 自定义曲线数据
        /// </summary>
        public List<CustomEqualizerConfig> EQCurves { get; set; } = new List<CustomEqualizerConfig>();
        /// <summary>
        /// 当前主题唯一Id
        /// </summary>
        public Guid CurCustomEqualizerId { get; set; } = Guid.Empty;
    }
    /// <summary>
    /// 自定义均衡器配置
    /// </summary>
    public class CustomEqualizerConfig
    {
        /// <summary>
        /// One integer per equalizer band in curve order; the array length is whatever was saved,
        /// and nothing here fixes it.
        /// </summary>
        public int[] EQ { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Matched against EqualizerConfig.CurCustomEqualizerId to find the active curve, so Ids
        /// must be unique within EQCurves.
        /// </summary>
        public Guid Id { get; set; }
    }
}
