using evreNia.Contracts.MBFan;
using torveNex.Hardware.ComputerInfo.MBFanProfiles.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles
{
    /// <summary>
    /// Base implementation for all motherboard fan profile providers.
    /// Handles profile storage and retrieval.
    /// </summary>
    public abstract class MbFanProfileProviderBase : IMbFanProfileProvider
    {
        /// <summary>
        /// Keyed by board name and compared case-insensitively, so a lookup still matches when the
        /// reported name differs from the registered one only in letter case.
        /// </summary>
        private readonly Dictionary<string, MbFanProfile> _profiles;

        /// <summary>
        /// Gets the chip name this provider handles.
        /// </summary>
        protected abstract string ChipName { get; }

        protected MbFanProfileProviderBase()
        {
            _profiles = new Dictionary<string, MbFanProfile>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the fan profile for a specific MB name.
        /// </summary>
        /// <param name="mbName">Motherboard name</param>
        /// <returns>MB fan profile or null if not found</returns>
        public MbFanProfile GetProfile(string mbName)
        {
            // Null, empty or whitespace-only names never match a profile and give null rather than
            // throwing.
            if (string.IsNullOrWhiteSpace(mbName))
                return null;

            // Only the lookup name is trimmed, never the stored keys, so a name registered with
            // surrounding spaces can never be found.
            _profiles.TryGetValue(mbName.Trim(), out var profile);
            return profile;
        }

        /// <summary>
        /// Adds a profile for one or more MB names.
        /// </summary>
        /// <param name="mbNames">Motherboard names (all share the same profile)</param>
        /// <param name="fanSilkNames">chipFanName -> silkName mapping</param>
        /// <param name="detailInfo">Optional detail info</param>
        protected void AddProfile(
            IEnumerable<string> mbNames,
            Dictionary<string, string> fanSilkNames,
            MbSioDetailInfo? detailInfo = null,
            SmartFanStd smartStd = SmartFanStd.Std_Auto,
            Dictionary<string, SoftwareSmartFanPolicy>? softwareSmartFanPolicies = null)
        {
            foreach (var name in mbNames)
            {
                // A later AddProfile for the same name replaces the earlier profile without
                // warning, so the last registration wins.
                _profiles[name] = new MbFanProfile
                {
                    MBName = name,
                    ChipName = ChipName,
                    SmartStd = smartStd,
                    FanSilkNames = new Dictionary<string, string>(fanSilkNames),
                    DetailInfo = detailInfo,
                    SoftwareSmartFanPolicies = softwareSmartFanPolicies != null
                        ? new Dictionary<string, SoftwareSmartFanPolicy>(softwareSmartFanPolicies, StringComparer.OrdinalIgnoreCase)
                        : new Dictionary<string, SoftwareSmartFanPolicy>(StringComparer.OrdinalIgnoreCase)
                };
            }
        }

        /// <summary>
        /// Sets the detail info for a specific MB profile.
        /// </summary>
        protected void SetDetailInfo(string mbName, MbSioDetailInfo detailInfo)
        {
            // Uses the same case-insensitive match as GetProfile; an unknown name is ignored and
            // no profile is created.
            if (_profiles.TryGetValue(mbName, out var profile))
            {
                profile.DetailInfo = detailInfo;
            }
        }

        /// <summary>
        /// Helper to create a Dictionary from inline tuples.
        /// </summary>
        protected Dictionary<string, string> FanMap(params (string chipFanName, string silkName)[] fanNames)
        {
            // This map compares keys with the default case-sensitive comparer, unlike the policy
            // map.
            var dict = new Dictionary<string, string>();
            foreach (var (chip, silk) in fanNames)
            {
                AddFanSilkName(dict, chip, silk);
            }
            return dict;
        }

        /// <summary>
        /// Adds a single fan silk name to the dictionary.
        /// </summary>
        protected void AddFanSilkName(Dictionary<string, string> fanSilkNames, string chipFanName, string silkName)
        {
            // A null, empty or whitespace silk name leaves the channel out entirely, which is how
            // a board marks a header it does not expose.
            if (!string.IsNullOrWhiteSpace(silkName))
            {
                fanSilkNames[chipFanName] = silkName;
            }
        }

        /// <summary>
        /// Builds the policy map keyed by each policy's FanName; null policies and policies without
        /// a fan name are dropped, and a repeated fan name keeps the last policy.
        /// </summary>
        protected Dictionary<string, SoftwareSmartFanPolicy> SoftwareSmartMap(params SoftwareSmartFanPolicy[] policies)
        {
            var dict = new Dictionary<string, SoftwareSmartFanPolicy>(StringComparer.OrdinalIgnoreCase);
            if (policies == null)
                return dict;

            foreach (var policy in policies)
            {
                if (policy != null && !string.IsNullOrWhiteSpace(policy.FanName))
                    dict[policy.FanName] = policy;
            }

            return dict;
        }
    }
}
