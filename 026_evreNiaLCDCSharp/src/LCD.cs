using System;
using evreNia.Contracts.LCD;
using evreNia.NVAPI.CSharp;

namespace evreNia.LCD.CSharp
{
    public static class LCD
    {
        public static ILCD GetGCardLCD(IntPtr gHandle, LogCallbackFun logCallback = null)
        {
            try
            {
                NvCard card = new NvCard(gHandle);
                if (LCD3Core.ExistLCD3(card))
                {
                    logCallback?.Invoke("存在LCD3.0");
                    return new LCD3(gHandle, LCD_IC_VERSION.LCD3, logCallback);
                }

                LcdData lcd2Data = default(LcdData);
                if (LCDInterface.GetLCDInfo(gHandle, ref lcd2Data))
                {
                    if (lcd2Data.version == LCD_IC_VERSION.LCD1)
                    {
                        logCallback?.Invoke("存在LCD1.0");
                        return new LCD1(gHandle, LCD_IC_VERSION.LCD1);
                    }

                    if (lcd2Data.version == LCD_IC_VERSION.LCD2)
                    {
                        logCallback?.Invoke("存在LCD2.0");
                        return new LCD2(gHandle, LCD_IC_VERSION.LCD2);
                    }
                }
            }
            catch (Exception e)
            {
                logCallback?.Invoke(e.ToString());
            }

            return null;
        }
    }
}
