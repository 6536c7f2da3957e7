/*
 * One device's lighting on the newer device pages (HardwareControl1), which name effects by the
 * lighting calculator's nordeTiaEasyCalc_LEDType and colours by its RGB, in a file of its own;
 * the older pages and the service keep torveNex.ConfigManager.LightingConfig. Defaults: static red, speed 2, full brightness,
 * sensitivity 10.
 */
using evreNia.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    public class DeviceLightingConfig : IConfig
    {
        public int Dir { get; set; } = 0;

        public nordeTiaEasyCalc_LEDType SelectEffect { get; set; } = nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_STATIC;

        public int Speed { get; set; } = 2;

        public int Bri { get; set; } = 255;

        public int Sensitivity { get; set; } = 10;

        public Dictionary<nordeTiaEasyCalc_LEDType, RGB> EffectColors { get; set; } = new Dictionary<nordeTiaEasyCalc_LEDType, RGB>();
    }
}
