/*
 * Lighting control contract: setting up and tearing down the service, listing devices, applying
 * effects per device id or in sync across devices, LED bar color and correction, layout lookup,
 * write timing per device type, and the calculator-based effects and performance mode. Most calls
 * return an evreNia_Result instead of void.
 */
using evreNia.Contracts;
using System.Collections.Generic;

namespace torveNex.Contracts.LED
{
    public interface ILEDAPIService
    {
        evreNia_Result Init();
        evreNia_Result Uninit();
        List<evreNia_LEDCalc_LightingDeviceInfo> GetDeviceInfos();
        /// <summary>
        /// Also overloaded below with the calculator parameter type; both forms pick the device by
        /// its string id, and a call resolves by argument type.
        /// </summary>
        evreNia_Result SetLightingEffect(string id, evreNia_LEDCalc_LightingParam lightingParam);
        evreNia_Result SetAtmosSyncLightingEffect(evreNia_LEDCalc_AtmosSyncLightingParam lightingParam);
        evreNia_Result SetLedBarColor(string id, uint pinIndex, ColorRGB color);
        evreNia_Result CorrectLedBar(string id, uint pinIndex, char redRealColor, char GreenRealColor);
        evreNia_Result SetZaWaLuDuoSetting(string id, ColorRGB color, uint bri, uint fanBladeCount, int dir, uint speed);
        evreNia_LEDLayout GetLEDLayout(string id);
        /// <summary>
        /// Applies per device type, not per device id like most calls here.
        /// </summary>
        void SetWriteDataTime(evreNia.Contracts.evreNia_DeviceType deviceType, uint _time);
        bool CanRazerConnect();
        /// <summary>
        /// Wallpaper lighting sync: on, the lighting data also goes to the wallpaper program.
        /// </summary>
        void Set_Mode(bool isOpen);

        // the app's global lighting (029's LEDAPIService holds them)
        evreNia_Result SetAtmosSyncLightingEffect(evreNia.Contracts.LED.nordeTiaEasyCalc_LEDParameter lightingParam);
        void InitLightingEffect();

        // The lighting-calculator calls both LED services (031's and the lite app's) serve
        evreNia_Result SetLightingEffect(string ID, evreNia.Contracts.LED.nordeTiaEasyCalc_LEDParameter lightingParam);
        /// <summary>
        /// Takes a list of per-LED data parameters together with one shared calculation parameter;
        /// StopSpaceCalc takes no arguments.
        /// </summary>
        evreNia_Result SetSpaceCalc(List<evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDDataParameter> LEDDataParameters, evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDParameter SpaceCalcParam);
        evreNia_Result StopSpaceCalc();
        evreNia_Result StartPerformanceMode();
        evreNia_Result StopPerformanceMode();
        evreNia_Result LEDBeta(evreNia_DeviceType DeviceType, string Id, int Index, int SelectedIndex);




    }
}
