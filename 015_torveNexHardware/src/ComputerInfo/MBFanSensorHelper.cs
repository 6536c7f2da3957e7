/*
 * Resolves motherboard fan data from a board name by asking a fixed list of chip-specific profile
 * providers. The first profile found is used to turn raw sensor fan names into board labels and to
 * supply detail info, the smart fan standard, per-fan software policies and the chip name. Raw
 * names pass through ParseFanName before any dictionary lookup. Each public call looks the profile
 * up again, and no state changes between calls.
 */
using System;
using System.Linq;
using evreNia.Contracts.MBFan;
using torveNex.Hardware.ComputerInfo.MBFanProfiles;
using torveNex.Hardware.ComputerInfo.MBFanProfiles.Models;

namespace torveNex.Hardware.ComputerInfo
{
    public class MBFanSensorHelper
    {
        /// <summary>
        /// Array order sets lookup priority: GetProfile returns the first provider's non-null
        /// profile, so a board matched by two providers gets the earlier one.
        /// </summary>
        private readonly IMbFanProfileProvider[] _profileProviders = new IMbFanProfileProvider[]
        {
            new Nct5584dProfileProvider(),
            new Nct5585dProfileProvider(),
            new Nct5567dBProfileProvider(),
            new Nct6796dProfileProvider(),
            new Nct6793dProfileProvider(),
            new Nct6796dsProfileProvider(),
            new It8613eProfileProvider()
        };


        /// <summary>
        /// IsExtend_HT50F3200V matches against these entries with exact, case-sensitive string
        /// equality.
        /// </summary>
        public string[] Extend_HT50F3200V_Datas = new string[]
            {
            "nordeTia X870E VULCAN OC V14"
            };
        public string GetFanName(string mbName, string fanName)
        {
            var profile = GetProfile(mbName);
            var profileName = GetProfileFanName(profile, fanName);
            if (!string.IsNullOrWhiteSpace(profileName))
            {
                return profileName;
            }

            // A known board with no label for this fan yields an empty string. Only boards with no
            // profile fall back to the parsed raw name, so "CPUFANIN0" becomes "CPUFAN".
            if (profile != null)
            {
                return string.Empty;
            }

            return ParseFanName(fanName);
        }

        /// <summary>
        /// The older fan page names the Super I/O chip as well; the board's profile already knows it.
        /// </summary>
        public string GetFanName(string mbName, string chipName, string fanName)
        {
            return GetFanName(mbName, fanName);
        }

        public MbSioDetailInfo GetMbFanDetailInfo(string mbName)
        {
            var profile = GetProfile(mbName);
            if (profile?.DetailInfo != null)
            {
                return profile.DetailInfo;
            }

            return null;
        }

        public SmartFanStd GetSmartFanStd(string mbName)
        {
            return GetProfile(mbName)?.SmartStd ?? SmartFanStd.SF_UNKNOWN;
        }

        public SoftwareSmartFanPolicy GetSoftwareSmartFanPolicy(string mbName, string fanName)
        {
            var profile = GetProfile(mbName);
            if (profile?.SoftwareSmartFanPolicies == null || string.IsNullOrWhiteSpace(fanName))
            {
                return null;
            }

            // Policy keys come from ParseFanName alone, without the AUXFAN0 alias step that label
            // lookup applies.
            var key = ParseFanName(fanName);
            return profile.SoftwareSmartFanPolicies.TryGetValue(key, out var policy) ? policy : null;
        }

        private MbFanProfile GetProfile(string mbName)
        {
            foreach (var provider in _profileProviders)
            {
                var profile = provider.GetProfile(mbName);
                if (profile != null)
                {
                    return profile;
                }
            }

            return null;
        }

        private string GetProfileFanName(MbFanProfile profile, string fanName)
        {
            if (profile?.FanSilkNames == null || profile.FanSilkNames.Count == 0)
            {
                return null;
            }

            var key = ParseFanName(fanName);
            // "AUXFAN", "AUXFAN0" and "AUXFANIN0", in any case, use the profile's "AUXFAN0" entry
            // when it exists. Otherwise the parsed key stays, so "AUXFANIN0" looks up "AUXFAN".
            if (IsAuxFan0Alias(fanName) && profile.FanSilkNames.ContainsKey("AUXFAN0"))
            {
                key = "AUXFAN0";
            }

            return profile.FanSilkNames.TryGetValue(key, out var name) && !string.IsNullOrWhiteSpace(name)
            ? name
            : null;
        }

        private bool IsAuxFan0Alias(string fanName)
        {
            return string.Equals(fanName, "AUXFAN", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(fanName, "AUXFAN0", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(fanName, "AUXFANIN0", StringComparison.OrdinalIgnoreCase);
        }

        private string ParseFanName(string name)
        {

            // Null becomes empty, so the method returns "" rather than throwing.
            if (string.IsNullOrEmpty(name)) name = "";

            // "IN0" is checked first, so "SYSFANIN0" gives "SYSFAN" rather than "SYSFAN0". Other
            // names lose every "IN", so "SYSFANIN2" gives "SYSFAN2". These matches are
            // case-sensitive, and only names without "IN" are upper-cased.
            if (name.Contains("IN0"))
            {
                return name.Replace("IN0", "");
            }
            else if (name.Contains("IN"))
            {
                return name.Replace("IN", "");
            }
            return name.ToUpper();

        }




        public bool IsExtend_HT50F3200V(string mbName)
        {
            return Extend_HT50F3200V_Datas.Contains(mbName);
        }

        public string GetChipName(string mbName)
        {
            var profile = GetProfile(mbName);
            if (!string.IsNullOrWhiteSpace(profile?.ChipName))
            {
                return profile.ChipName;
            }

            // Returns empty rather than null, so callers always get a string, with or without a
            // profile or chip name.
            return "";
        }
    }
}
