/*
 * General application settings stored as JSON. The [Obsolete] attribute on several properties only
 * raises compiler warnings for code that references them. Newtonsoft.Json still reads and writes
 * those properties, so older files keep deserializing.
 */
using evreNia.Contracts;
using System;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    public class NormalConfig : IConfig
    {
        public bool IsMinimizeAtStartup { get; set; } = false;
        public int TempUnit { get; set; } = 0;

        [Obsolete("此配置已经不被使用")]
        public String Language { get; set; }

        [Obsolete("此配置已经不被使用")]
        public bool IsLoadDRAM { get; set; } = true;

        [Obsolete("此配置已经不被使用,请查阅LCD1Config、LCD2Config、LCD3Config,RegConfig")]
        public Dictionary<evreNia_DeviceType, uint> WriteDataTimes { get; set; }
        [Obsolete("此配置已经不被使用")]
        public String LastCheckUpdateDate { get; set; }

        [Obsolete("此配置已经不被使用")]
        public String LastCheckLCDUpdateDate { get; set; }

        [Obsolete("此配置已经不被使用")]
        public bool IsLoadNetwork { get; set; } = false;

        public uint WriteSpeed { get; set; } = 40; //灯控帧率 20 30 40 50 60

        public bool IsLoadLCD4 { get; set; } = true;

        /// <summary>
        /// This property has no initializer, so it reads as false when the file lacks this key.
        /// </summary>
        public bool IsOpenGame { get; set; }
    }
}
