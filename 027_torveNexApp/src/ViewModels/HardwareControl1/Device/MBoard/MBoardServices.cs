/*
 * Holds one Intel_RyzenMaster and one AMD_RyzenMaster for the whole process, each created on first
 * access through Lazy<T>, whose default mode is thread-safe.
 */
namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard
{
    using System;

    public static class MBoardServices
    {
        private static readonly Lazy<Intel_RyzenMaster> _intel =
            new Lazy<Intel_RyzenMaster>(() => new Intel_RyzenMaster());

        public static Intel_RyzenMaster Intel => _intel.Value;

        private static readonly Lazy<AMD_RyzenMaster> _amd =
            new Lazy<AMD_RyzenMaster>(() => new AMD_RyzenMaster());

        public static AMD_RyzenMaster AMD => _amd.Value;
    }
}
