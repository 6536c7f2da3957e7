/*
 * Reads and sets keyboard backlight, power plan, charge thresholds and EC data by calling methods
 * on the first active instance of EmdAcpi_* classes in root\WMI. Each public call finds that
 * instance through GetActiveWmiObject. Setters then go through InvokeMethod and integer getters
 * through InvokeMethodRet, while GetEcVersion makes its own call to decode a version string. Each
 * helper disposes the object it looked up. A missing instance makes setters do nothing and makes
 * getters return -1 or "Unknown".
 */
using System;
using System.Linq;
using System.Management;

namespace evreNia.S1Pro
{
    public class S1Pro26
    {
        private const string WmiNamespace = @"root\WMI";

        /// <summary>
        /// Returns the first result of a WHERE Active = TRUE query, or null when nothing matches or
        /// the query throws. The caller owns the returned object and must dispose it, and query
        /// errors are only written to the console.
        /// </summary>
        private ManagementObject GetActiveWmiObject(string className)
        {
            try
            {
                string query = $"SELECT * FROM {className} WHERE Active = TRUE";
                using (var searcher = new ManagementObjectSearcher(WmiNamespace, query))
                using (var results = searcher.Get())
                {
                    foreach (ManagementObject mo in results)
                    {
                        return mo;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting WMI object " + className + ": " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Passes args to the WMI method by position and discards any output. With no active
        /// instance it returns silently, while a failing call is rethrown with the class and method
        /// names and the original exception as the inner one.
        /// </summary>
        protected virtual void InvokeMethod(string className, string methodName, object[] args)
        {
            var obj = GetActiveWmiObject(className);
            if (obj == null) return;

            try
            {
                obj.InvokeMethod(methodName, args);
            }
            catch (Exception ex)
            {
                throw new Exception($"Failed to invoke {methodName} on {className}: {ex.Message}", ex);
            }
            finally
            {
                obj.Dispose();
            }
        }

        protected virtual int InvokeMethodRet(string className, string methodName, object arg)
        {
            var obj = GetActiveWmiObject(className);
            if (obj == null) return -1;

            try
            {
                // Only the first input parameter is set to arg, and any further parameters are not
                // set here.
                var inParams = obj.GetMethodParameters(methodName);
                if (inParams != null && inParams.Properties.Count > 0)
                {
                    inParams.Properties.Cast<PropertyData>().First().Value = arg;
                }

                var outParams = obj.InvokeMethod(methodName, inParams, null);
                if (outParams != null)
                {
                    // The first property in iteration order that is named Data, or that is
                    // non-null and not ReturnValue, is decoded. ReturnValue is used only when no
                    // such property exists.
                    foreach (PropertyData result in outParams.Properties)
                    {
                        if (result.Name.Equals("Data", StringComparison.OrdinalIgnoreCase))
                        {
                            return UnpackValue(result.Value);
                        }
                        else if (!result.Name.Equals("ReturnValue", StringComparison.OrdinalIgnoreCase) && result.Value != null)
                        {
                            return UnpackValue(result.Value);
                        }
                    }
                    if (outParams["ReturnValue"] != null)
                    {
                        return UnpackValue(outParams["ReturnValue"]);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Failed to invoke {methodName} on {className}: {ex.Message}");
            }
            finally
            {
                obj.Dispose();
            }
            // -1 covers a missing instance, no output, an unparsable value or an exception.
            // Decoded results lie in 0..65535, so they never collide with it.
            return -1;
        }

        /// <summary>
        /// Parses the value's text as an int and keeps its upper 16 bits, so 0x00050000 (327680)
        /// gives 5. Text that is not an int, such as a uint above int.MaxValue, gives -1.
        /// </summary>
        private int UnpackValue(object result)
        {
            if (result != null && int.TryParse(result.ToString(), out int langId))
            {
                return (langId >> 16) & 0xFFFF;
            }
            return -1;
        }

        public void SetKeyboardBacklight(int mode)
        {
            InvokeMethod("EmdAcpi_keyboardBacklight", "SetkeyboardBacklight", new object[] { mode });
        }

        public int GetKeyboardBacklight()
        {
            return InvokeMethodRet("EmdAcpi_keyboardBacklight", "GetKeyboardBacklight", 0);
        }

        public void SetPowerPlanMode(int mode)
        {
            InvokeMethod("EmdAcpi_PowerPlanMode", "SetPowerPlanMode", new object[] { mode });
        }

        public int GetPowerPlanMode()
        {
            return InvokeMethodRet("EmdAcpi_PowerPlanMode", "GetPowerPlanMode", 0);
        }

        public void SetInitCharge(int level)
        {
            InvokeMethod("EmdAcpi_FlexiCharge", "SetInitCharge", new object[] { level });
        }

        public int GetInitCharge()
        {
            return InvokeMethodRet("EmdAcpi_FlexiCharge", "GetInitCharge", 0);
        }

        public void SetStopCharge(int level)
        {
            InvokeMethod("EmdAcpi_FlexiCharge", "SetStopCharge", new object[] { level });
        }

        public int GetStopCharge()
        {
            return InvokeMethodRet("EmdAcpi_FlexiCharge", "GetStopCharge", 0);
        }

        public void DisableFlexiCharge()
        {
            InvokeMethod("EmdAcpi_FlexiCharge", "DisableFlexiCharge", new object[] { 0 });
        }

        /// <summary>
        /// Sets the first input to 0 and takes the Data output, or ReturnValue when there is none,
        /// parsed as a long. Bits 24-31 are the major and bits 16-23 the minor, so 0x01020000 gives
        /// "1.2". A missing instance, unparsable value or exception returns "Unknown".
        /// </summary>
        public string GetEcVersion()
        {
            var obj = GetActiveWmiObject("EmdAcpi_ECInformation");
            if (obj != null)
            {
                try
                {
                    var inParams = obj.GetMethodParameters("GetEcVersion");
                    if (inParams != null && inParams.Properties.Count > 0)
                    {
                        inParams.Properties.Cast<PropertyData>().First().Value = 0;
                    }

                    var outParams = obj.InvokeMethod("GetEcVersion", inParams, null);
                    if (outParams != null)
                    {
                        object result = null;
                        foreach (PropertyData p in outParams.Properties)
                        {
                            if (p.Name.Equals("Data", StringComparison.OrdinalIgnoreCase))
                            {
                                result = p.Value;
                                break;
                            }
                        }
                        
                        if (result == null)
                        {
                            result = outParams["ReturnValue"];
                        }

                        if (result != null && long.TryParse(result.ToString(), out long data))
                        {
                            long major = (data >> 24) & 0xFF;
                            long minor = (data >> 16) & 0xFF;
                            return $"{major}.{minor}";
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("GetEcVersion Error: " + ex.Message);
                }
                finally
                {
                    obj.Dispose();
                }
            }
            return "Unknown";
        }

        public int GetCpuTemperature()
        {
            return InvokeMethodRet("EmdAcpi_ECInformation", "GetCpuTemperature", 112);
        }

        public int GetFanSpeed()
        {
            return InvokeMethodRet("EmdAcpi_GetFanSpeed", "GetFanSpeed", 0);
        }

        public void SetKeyboardBacklightSleepMode(int mode)
        {
            InvokeMethod("EmdAcpi_KeyboardBacklightSleepMode", "SetKeyboardBacklightSleepMode", new object[] { mode });
        }
    }
}
