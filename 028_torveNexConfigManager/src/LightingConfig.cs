/*
 * Holds lighting choices with the same fields and defaults as the global lighting settings, but
 * without Enable or ConnectedDevices.
 */
using torveNex.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    public class LightingConfig : IConfig
    {
        public int Dir { get; set; } = 0; //发亮方向：0：默认方向；1：反方向；

        //效果信息
        public evreNia_LEDCalc_LightingEffect SelectEffect { get; set; } = evreNia_LEDCalc_LightingEffect.Fixed;
        /// <summary>
        /// Speed and Bri are stored as given, because the setters don't clamp to the noted ranges.
        /// </summary>
        public int Speed { get; set; } = 2; //效果速度[0,2]
        //亮度信息
        public int Bri { get; set; } = 255; //[0,255]

        /// <summary>
        /// Only four effects get a colour, all red, so look up any other effect with TryGetValue to
        /// avoid KeyNotFoundException.
        /// </summary>
        public Dictionary<evreNia_LEDCalc_LightingEffect, ColorRGB> EffectColors { get; set; } = new Dictionary<evreNia_LEDCalc_LightingEffect, ColorRGB>()
        {
            { evreNia_LEDCalc_LightingEffect.Fixed, new ColorRGB{R=255,G=0,B=0, } },
            { evreNia_LEDCalc_LightingEffect.Rainbow, new ColorRGB{R=255,G=0,B=0, } },
            { evreNia_LEDCalc_LightingEffect.Breathing, new ColorRGB{R=255,G=0,B=0, } },
            { evreNia_LEDCalc_LightingEffect.Flash, new ColorRGB{R=255,G=0,B=0, } },
        };
    }
}
