// Stand-in for the machine's ACPI WMI classes in root\WMI (EmdAcpi_PowerPlanMode, EmdAcpi_keyboardBacklight,
// EmdAcpi_FlexiCharge, ...) that the S1Pro module reaches through S1Pro26; Mono has no WMI. A Set method
// keeps its argument and the Get method of the same class reads it back; anything never set reads -1,
// as S1Pro26 reports a class it cannot reach.
using evreNia.S1Pro;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EmdAcpi
{
    public class EmdAcpiWmi : S1Pro26
    {
        public readonly Dictionary<string, int> Values = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        protected override void InvokeMethod(string className, string methodName, object[] args) => Values[Key(className, methodName)] = Convert.ToInt32(args[0]);

        protected override int InvokeMethodRet(string className, string methodName, object arg) => Values.TryGetValue(Key(className, methodName), out int value) ? value : -1;

        private static string Key(string className, string methodName) => className + "." + Regex.Replace(methodName, "^(Set|Get)", "", RegexOptions.IgnoreCase);
    }
}
