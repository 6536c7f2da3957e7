/*
 * Turns a decoded water-cooling status object into a WaterCoolingStatusSnapshot by reading its
 * public properties through reflection, choosing the parse by the runtime type's simple name. A
 * combined sensor object fills fan, pump and temperature fields; a single-part object fills only
 * its own fields and leaves the rest at defaults. Missing or unconvertible values become 0. The
 * static mappings translate between fan modes, fan commands and duty percentages.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using evreNia.Notebook.Contracts.WaterCooling;

namespace evreNia.Notebook.Common.WaterCooling
{
    internal static class WaterCoolingStatusParser
    {
        public static WaterCoolingStatusSnapshot TryParse(object parsedData)
        {
            if (parsedData == null)
            {
                return null;
            }

            // Matching uses the bare type name, ordinal and case-sensitive, so a type with one of
            // these names matches in any namespace; unknown types and null input give null.
            string typeName = parsedData.GetType().Name;
            if (string.Equals(typeName, "AllSensorStatusModel", StringComparison.Ordinal))
            {
                return ParseAllSensor(parsedData);
            }

            if (string.Equals(typeName, "FanStatusModel", StringComparison.Ordinal))
            {
                return ParseFanStatus(parsedData);
            }

            if (string.Equals(typeName, "PumpStatusModel", StringComparison.Ordinal))
            {
                return ParsePumpStatus(parsedData);
            }

            if (string.Equals(typeName, "TempStatusModel", StringComparison.Ordinal))
            {
                return ParseTempStatus(parsedData);
            }

            return null;
        }

        private static WaterCoolingStatusSnapshot ParseAllSensor(object data)
        {
            object fan = GetPropertyValue(data, "Fan");
            object pump = GetPropertyValue(data, "Pump");
            object temp = GetPropertyValue(data, "Temp");

            WaterCoolingStatusSnapshot snapshot = new WaterCoolingStatusSnapshot();
            MergeFanStatus(snapshot, fan);
            MergePumpStatus(snapshot, pump);
            MergeTempStatus(snapshot, temp);
            return snapshot;
        }

        private static WaterCoolingStatusSnapshot ParseFanStatus(object data)
        {
            WaterCoolingStatusSnapshot snapshot = new WaterCoolingStatusSnapshot();
            MergeFanStatus(snapshot, data);
            return snapshot;
        }

        private static WaterCoolingStatusSnapshot ParsePumpStatus(object data)
        {
            WaterCoolingStatusSnapshot snapshot = new WaterCoolingStatusSnapshot();
            MergePumpStatus(snapshot, data);
            return snapshot;
        }

        private static WaterCoolingStatusSnapshot ParseTempStatus(object data)
        {
            WaterCoolingStatusSnapshot snapshot = new WaterCoolingStatusSnapshot();
            MergeTempStatus(snapshot, data);
            return snapshot;
        }

        private static void MergeFanStatus(WaterCoolingStatusSnapshot snapshot, object fan)
        {
            if (fan == null)
            {
                return;
            }

            // Only the first fan's speed and mode are read, and FanMode stays null unless Mode1
            // parses and maps to a mode.
            snapshot.FanRpm = ToFloat(GetPropertyValue(fan, "Rpm1"));

            object modeObj = GetPropertyValue(fan, "Mode1");
            // Enum.TryParse on the ToString text accepts either a member name or a numeric string.
            if (modeObj != null && Enum.TryParse(modeObj.ToString(), out EnumFanCommand cmd))
            {
                snapshot.FanMode = MapFanCommand(cmd);
            }
        }

        private static void MergePumpStatus(WaterCoolingStatusSnapshot snapshot, object pump)
        {
            if (pump == null)
            {
                return;
            }

            snapshot.PumpLpm = ToFloat(GetPropertyValue(pump, "FlowSpeed"));
            object isNormal = GetPropertyValue(pump, "IsNormal");
            // IsPumpNormal keeps its default of true unless IsNormal is an actual bool.
            if (isNormal is bool normal)
            {
                snapshot.IsPumpNormal = normal;
            }
        }

        private static void MergeTempStatus(WaterCoolingStatusSnapshot snapshot, object temp)
        {
            if (temp == null)
            {
                return;
            }

            // A missing or non-bool flag counts as no anomaly.
            bool isAnomaly1 = GetPropertyValue(temp, "IsAnomaly1") as bool? == true;
            bool isAnomaly2 = GetPropertyValue(temp, "IsAnomaly2") as bool? == true;

            // An anomalous sensor leaves its temperature at 0 instead of copying the reading.
            if (!isAnomaly1)
            {
                snapshot.InletTemp = ToFloat(GetPropertyValue(temp, "Temp1"));
            }

            if (!isAnomaly2)
            {
                snapshot.OutletTemp = ToFloat(GetPropertyValue(temp, "Temp2"));
            }
        }

        private static object GetPropertyValue(object target, string propertyName)
        {
            // Returns null when the target is null or has no public instance property of that
            // name.
            return target?.GetType()
                .GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance)?
                .GetValue(target);
        }

        private static float ToFloat(object value)
        {
            if (value == null)
            {
                return 0f;
            }

            try
            {
                // Convert.ToSingle handles numeric types and numeric strings; anything it rejects,
                // like null above, becomes 0.
                return Convert.ToSingle(value);
            }
            catch
            {
                return 0f;
            }
        }

        public static EnumFanMode? MapFanCommand(EnumFanCommand cmd)
        {
            // Only Abnormal maps to a mode (SolidState); Normal and other commands give null, so a
            // normal fan reports no mode.
            switch (cmd)
            {
                case EnumFanCommand.Abnormal:
                    return EnumFanMode.SolidState;
                case EnumFanCommand.Normal:
                    return null;
                default:
                    return null;
            }
        }

        public static (EnumFanCommand Command, byte Duty) MapFanMode(EnumFanMode mode)
        {
            switch (mode)
            {
                // Duties 40, 70 and 100 match MapDutyToFanMode's thresholds, so Ultra gives duty
                // 70, which maps back to Ultra.
                case EnumFanMode.Large:
                    return (EnumFanCommand.Normal, 40);
                case EnumFanMode.Ultra:
                    return (EnumFanCommand.Normal, 70);
                case EnumFanMode.Max:
                    return (EnumFanCommand.Normal, 100);
                case EnumFanMode.SolidState:
                    return (EnumFanCommand.Abnormal, 0);
                default:
                    return (default(EnumFanCommand), 0);
            }
        }

        public static EnumFanMode MapDutyToFanMode(byte duty)
        {
            // Thresholds are checked from highest down: 100 or more is Max, a duty of 85 is Ultra,
            // and anything below 40 gives the enum's default value.
            if (duty >= 100)
                return EnumFanMode.Max;
            if (duty >= 70)
                return EnumFanMode.Ultra;
            if (duty >= 40)
                return EnumFanMode.Large;
            return default(EnumFanMode);
        }
    }
}
