/*
 * Detects which kind of LCD panel is attached to a graphics card and returns a driver object for
 * it. GetGCardLCD checks for an LCD3 through LCD3Core before asking LCDInterface for the LCD1/LCD2
 * version. The two LCD4 methods each build an LCD4ACore, give it a serial port name and open that
 * port before wrapping it in an LCD4. Detection messages and caught exceptions go to the optional
 * log callback.
 */
using System;
using System.Collections.Generic;
using evreNia.Contracts.LCD;
using evreNia.NVAPI.CSharp;
using evreNia.LCD.CSharp.LCD4.Core;

namespace evreNia.LCD.CSharp
{
    public static class LCD
    {
        /// <summary>
        /// Returns null when no panel version matches or when any step throws; the exception text
        /// is logged, not rethrown. The LCD1 and LCD2 objects are built without the log callback.
        /// </summary>
        public static ILCD GetGCardLCD(IntPtr gHandle, LogCallbackFun logCallback = null)
        {
            try
            {
                NvCard card = new NvCard(gHandle);
                // LCD3 is checked first, so a card that reports one never reaches the LCD1/LCD2
                // query below.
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

        /// <summary>
        /// An LCD4 on the card's I2C bus. It gets the ID card index + 1, by which its USB serial
        /// port, if any, is found and opened (LCD3 does the same).
        /// </summary>
        public static ILCD4 GetGCardLCD4sToIIC(IntPtr gHandle, LogCallbackFun logCallback = null)
        {
            try
            {
                NvCard card = new NvCard(gHandle);
                var core = new LCD4ACore(gHandle, logCallback);
                if (core.ExistLCD4AToIIC(card, out string comName))
                {
                    logCallback?.Invoke("存在LCD4");
                    // Example: the card at index 0 gets ID 1.
                    int id = card.CardInfo.cardIndex + 1;
                    core.LCD4A_SetID(id);
                    // The port name must be assigned before OpenCom, which opens the port held in
                    // LCD4APortName.
                    core.LCD4APortName = core.GetLCD4AiicAndCom(id);
                    core.OpenCom();
                    return new LCD4.LCD4(gHandle, core);
                }
            }
            catch (Exception e)
            {
                logCallback?.Invoke(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// LCD4s on USB serial ports that no card has claimed (ID 0); gHandle, if not zero, gives
        /// them the card's readings.
        /// </summary>
        public static List<ILCD4> GetGCardLCD4sToCom(IntPtr gHandle, LogCallbackFun logCallback = null)
        {
            var list = new List<ILCD4>();
            // A throwaway core lists the candidate ports, and each port then gets its own core,
            // built without the card handle when gHandle is zero. With no ports found, the
            // returned list is empty.
            foreach (var comName in new LCD4ACore(logCallback).GetLCD4ASerialPortToCom())
            {
                var core = gHandle == IntPtr.Zero ? new LCD4ACore(logCallback) : new LCD4ACore(gHandle, logCallback);
                core.LCD4APortName = comName;
                core.OpenCom();
                logCallback?.Invoke("存在LCD4 " + comName);
                list.Add(new LCD4.LCD4(gHandle, core));
            }
            return list;
        }
    }
}
