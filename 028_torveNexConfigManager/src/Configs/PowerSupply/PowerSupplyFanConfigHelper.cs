/*
 * Repairs a power supply fan configuration and converts its fan curves for the device protocol. A
 * curve is 21 rows of [temperature, duty], with temperatures running from 0 to 100 in steps of
 * TempStep. EnsureInitialized makes sure the default profile is in the curve list, then checks the
 * current curve id and the temperature source. NormalizeTempFanDutyAry rebuilds a curve into that
 * shape, and ToProtocolCurve reduces it to 21 duty bytes. GetDeviceConfigKey builds a per-device
 * key that can be used as a file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using evreNia.Contracts.PowerSupply;

namespace torveNex.ConfigManager.Configs.PowerSupply
{
    public static class PowerSupplyFanConfigHelper
    {
        /// <summary>
        /// Row i has temperature i * 5, so row 20 has temperature 100.
        /// </summary>
        private const int TempStep = 5;

        /// <summary>
        /// The serial number wins over the port name. A null device, or one where both are blank,
        /// gives "Unknown".
        /// </summary>
        public static string GetDeviceConfigKey(nordeTiaDevice_PowerSupply device)
        {
            if (device == null)
            {
                return "Unknown";
            }

            if (!string.IsNullOrWhiteSpace(device.LastSerialNumber))
            {
                return SanitizePathSegment(device.LastSerialNumber);
            }

            if (!string.IsNullOrWhiteSpace(device.PortName))
            {
                return SanitizePathSegment(device.PortName);
            }

            return "Unknown";
        }

        public static bool IsDefaultProfile(Guid id)
        {
            return id == PowerSupplyFanConfigConst.DefaultFanCurveId;
        }

        public static void EnsureInitialized(PowerSupplyConfig config)
        {
            if (config == null)
            {
                return;
            }

            if (config.FanCurves == null)
            {
                config.FanCurves = new List<PowerSupplyFanCurveInfo>();
            }

            var defaultInfo = config.FanCurves.FirstOrDefault(x => IsDefaultProfile(x.Id));
            // A missing default profile is put at index 0. An existing one is normalized in place,
            // and the other curves are left unchanged.
            if (defaultInfo == null)
            {
                defaultInfo = CreateDefaultCurveInfo();
                config.FanCurves.Insert(0, defaultInfo);
            }
            else
            {
                defaultInfo.Temp_FanDutyAry = NormalizeTempFanDutyAry(defaultInfo.Temp_FanDutyAry);
            }

            // This runs after the default is ensured, so the fallback id always matches a curve in
            // the list.
            if (config.CurCurveId == Guid.Empty ||
                config.FanCurves.All(x => x.Id != config.CurCurveId))
            {
                config.CurCurveId = PowerSupplyFanConfigConst.DefaultFanCurveId;
            }

            // Numeric enum values that match no defined member fall back to By_GraphicCard.
            if (!Enum.IsDefined(typeof(EnumPowerSupplyTempSource), config.TempSourceType))
            {
                config.TempSourceType = EnumPowerSupplyTempSource.By_GraphicCard;
            }
        }

        public static uint[][] CreateDefaultTempFanDutyAry()
        {
            var count = 21;
            var ary = new uint[count][];

            for (var i = 0; i < count; i++)
            {
                ary[i] = new uint[2]
                {
                    (uint)(i * TempStep),
                    PowerSupplyFanCurveDefaults.GetDefaultSpeed(i)
                };
            }

            return ary;
        }

        public static uint[][] NormalizeTempFanDutyAry(uint[][] ary)
        {
            var count = 21;
            // A null array, or any length other than 21, is replaced by the defaults as a whole.
            if (ary == null || ary.Length != count)
            {
                return CreateDefaultTempFanDutyAry();
            }

            var normalized = new uint[count][];

            for (var i = 0; i < count; i++)
            {
                // The temperature column always comes from the index, and incoming temperatures
                // are ignored.
                var temp = (uint)(i * TempStep);
                uint speed = PowerSupplyFanCurveDefaults.GetDefaultSpeed(i);

                // A null row, or one shorter than 2, keeps the default speed. Otherwise the duty
                // is capped at 100 and raised to the row minimum: an input of 150 becomes 100, and
                // if the minimum is 30, an input of 10 becomes 30.
                if (ary[i] != null && ary[i].Length >= 2)
                {
                    speed = Math.Max(
                        (uint)PowerSupplyFanCurveDefaults.GetMinSpeedPercent(i),
                        Math.Min(100u, ary[i][1]));
                }

                normalized[i] = new uint[2] { temp, speed };
            }

            return normalized;
        }

        public static byte[] ToProtocolCurve(uint[][] ary)
        {
            var normalized = NormalizeTempFanDutyAry(ary);
            var result = new byte[21];

            for (var i = 0; i < result.Length; i++)
            {
                // Only the duty column is sent, because the position in the array carries the
                // temperature.
                result[i] = (byte)normalized[i][1];
            }

            return result;
        }

        public static PowerSupplyFanCurveInfo CreateDefaultCurveInfo()
        {
            return new PowerSupplyFanCurveInfo
            {
                Id = PowerSupplyFanConfigConst.DefaultFanCurveId,
                Name = string.Empty,
                Temp_FanDutyAry = CreateDefaultTempFanDutyAry()
            };
        }

        private static string SanitizePathSegment(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "Unknown";
            }

            // Each invalid file-name character becomes '_', and the result is then trimmed.
            foreach (var ch in Path.GetInvalidFileNameChars())
            {
                value = value.Replace(ch, '_');
            }

            return value.Trim();
        }
    }
}
