/*
 * Stores the global lighting choices with defaults for a fresh setup: default direction, enabled,
 * the Fixed effect at speed 2 and full brightness.
 */
using torveNex.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    public class GlobalLightingConfig : IConfig
    {
        public int Dir { get; set; } = 0; //亮灯方向：0：默认方向；1：反方向；
        public bool Enable { get; set; } = true;
        public evreNia_LEDCalc_LightingEffect SelectEffect { get; set; } = evreNia_LEDCalc_LightingEffect.Fixed;
        /// <summary>
        /// The Speed and Bri setters don't clamp, so values outside the noted ranges are kept as
        /// given.
        /// </summary>
        public int Speed { get; set; } = 2; //效果速度[0,2]
        public int Bri { get; set; } = 255; //[0,255]

        /// <summary>
        /// Every instance builds its own map, seeding red (255,0,0) for four effects, and reading
        /// any other effect through the indexer throws KeyNotFoundException.
        /// </summary>
        public Dictionary<evreNia_LEDCalc_LightingEffect, ColorRGB> EffectColors { get; set; } = new Dictionary<evreNia_LEDCalc_LightingEffect, ColorRGB>()
        {
            { evreNia_LEDCalc_LightingEffect.Fixed, new ColorRGB{R=255,G=0,B=0, } },
            { evreNia_LEDCalc_LightingEffect.Rainbow, new ColorRGB{R=255,G=0,B=0, } },
            { evreNia_LEDCalc_LightingEffect.Breathing, new ColorRGB{R=255,G=0,B=0, } },
            { evreNia_LEDCalc_LightingEffect.Flash, new ColorRGB{R=255,G=0,B=0, } },
        };
        public int ConnectedDevices { get; set; } = 19;
        public bool IsOpenLight { get; set; } = true;
        public bool IsOpenPerformanceMode { get; set; }
        public int LightingModel { get; set; } = 1; //1：普通灯效；2：空间灯效
        public int LEDCount { get; set; } = 100;
        public double MinTemp { get; set; } = 55;
        public double MaxTemp { get; set; } = 75;

        /// <summary>
        /// Bits of ConnectedDevices, as evreNia_DeviceType numbers them; BLOCK is the graphics card.
        /// </summary>
        public enum DEVICE_TYPE
        {
            BLOCK = 1,
        }
    }
}
