/*
 * Probes the platform through the overclocking SDK, maps per-core tuning controls, reads per-core
 * sensors and applies fixed ratio presets, all through static state. Init must run first: it
 * records versions and core counts, fetches the available controls, calls ClientTuningControlInit
 * and XMPInit, and caches the monitor ID lists. The core counts read in Init bound every per-core
 * loop, and the cached ID lists are indexed by core number in GetMonitorData. The tuning methods
 * turn the per-core control records into proposals, pass them to ProposeChange, then ApplyChanges,
 * and restart the machine when the SDK reports that a reboot is pending.
 */
using Intel.Overclocking.SDK;
using Intel.Overclocking.SDK.Monitoring;
using Intel.Overclocking.SDK.Tuning;
using Intel.Overclocking.SDK.WatchdogTimer;
using IronCity.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace evreNia.MBoard.Overclock.Intel
{
    /// <summary>
    /// All members are static, so each list filled here is shared by every caller in the process
    /// for its whole lifetime.
    /// </summary>
    public static class nordeTiaXTU
    {
        /// <summary>
        /// Set to true only at the end of a successful Init; every early return leaves it false, so
        /// a later Init call runs all the checks again.
        /// </summary>
        static public bool IsInit = false;
        /// <summary>
        /// Replaced by the SDK's available-controls list in Init; ClientTuningControlInit looks up
        /// every per-core control in this list by Id.
        /// </summary>
        static public List<ClientTuningControl> theTuningControlList = new List<ClientTuningControl>();
        /// <summary>
        /// One library instance serves all system info, tuning and monitoring calls; the static
        /// initializer creates it before Init calls its InitializeCheck.
        /// </summary>
        static IIntelOverclockingLibrary theOcLib = new IntelOverclockingLibrary();
        /// <summary>
        /// Filled in Init; GetMonitorData uses it only to print how many monitors exist, and reads
        /// values by ID instead.
        /// </summary>
        static List<ClientMonitor> theMonitorList = new List<ClientMonitor>();

        /// <summary>
        /// General Info
        /// </summary>
        public static string SDK_version;
        public static string Service_version;
        public static string Target_CPU;
        /// <summary>
        /// Both counts stay 0 until Init gets past InitializeCheck, and they bound every P-core and
        /// E-core loop in the class, so those loops run zero times before then.
        /// </summary>
        public static uint Physical_CPU_Core_Count = 0;
        public static uint Physical_Cpu_Efficient_Core_Count = 0;
        public static Int64 CPU_uCode_Version = 0;

        /// <summary>
        /// Written only by GetMonitorData, and only when the matching monitor reports ready.
        /// </summary>
        public static decimal MaxPcoreFrequency = 0;
        public static decimal MaxEcoreFrequency = 0;

        // Init Monitor Data Bank
        public static List<CPU_Monitor_Data> CPU_Monitor_Data_List = new List<CPU_Monitor_Data>();

        /// <summary>
        /// Each underscore field holds the monitor ID list for one per-core metric, indexed by core
        /// number; the matching decimal list holds the values read for that metric in the latest
        /// GetMonitorData call.
        /// </summary>
        private static IReadOnlyList<uint> _CoreTemperature;
        private static List<decimal> CoreTemperature = new List<decimal>();

        private static IReadOnlyList<uint> _CoreFrequency;
        private static List<decimal> CoreFrequency = new List<decimal>();

        private static IReadOnlyList<uint> _CoreVoltage;
        private static List<decimal> CoreVoltage = new List<decimal>();

        private static IReadOnlyList<uint> _CoreUtilization;
        private static List<decimal> CoreUtilization = new List<decimal>();

        private static IReadOnlyList<uint> _ECoreTemperature;
        private static List<decimal> ECoreTemperature = new List<decimal>();

        private static IReadOnlyList<uint> _ECoreFrequency;
        private static List<decimal> ECoreFrequency = new List<decimal>();

        private static IReadOnlyList<uint> _ECoreVoltage;
        private static List<decimal> ECoreVoltage = new List<decimal>();

        private static IReadOnlyList<uint> _ECoreUtilization;
        private static List<decimal> ECoreUtilization = new List<decimal>();

        // Tuning
        public static List<CPU_Tuning_Data> CPU_Tuning_Data_List = new List<CPU_Tuning_Data>();

        // Processor Core
        private static List<CPU_Tuning_Data> ProcessorCore_Tuning_Data_List = new List<CPU_Tuning_Data>();

        /// <summary>
        /// Each underscore field holds the control ID list for one per-core setting, indexed by
        /// core number; the matching list holds the controls whose Id was found in
        /// theTuningControlList, in ID order with absent IDs skipped.
        /// </summary>
        private static IReadOnlyList<uint> _ProcessorCoreMaxTurboRatio;
        private static List<ClientTuningControl> ProcessorCoreMaxTurboRatio = new List<ClientTuningControl>();

        private static IReadOnlyList<uint> _ProcessorCoreRatioLimit;
        private static List<ClientTuningControl> ProcessorCoreRatioLimit = new List<ClientTuningControl>();

        private static IReadOnlyList<uint> _ProcessorCoreVoltageOverride;
        private static List<ClientTuningControl> ProcessorCoreVoltageOverride = new List<ClientTuningControl>();

        private static IReadOnlyList<uint> _ProcessorCoreVoltageOffset;
        private static List<ClientTuningControl> ProcessorCoreVoltageOffset = new List<ClientTuningControl>();


        // Efficient Core
        private static List<CPU_Tuning_Data> EfficientCore_Tuning_Data_List = new List<CPU_Tuning_Data>();
        /// <summary>
        /// E-core counterparts of the P-core ID and control lists above, filled the same way in
        /// ClientTuningControlInit.
        /// </summary>
        private static IReadOnlyList<uint> _EfficientCoreMaxTurboRatio;
        private static List<ClientTuningControl> EfficientCoreMaxTurboRatio = new List<ClientTuningControl>();

        private static IReadOnlyList<uint> _EfficientCoreRatioLimits;
        private static List<ClientTuningControl> EfficientCoreRatioLimits = new List<ClientTuningControl>();

        private static IReadOnlyList<uint> _EfficientCoreVoltageOverrides;
        private static List<ClientTuningControl> EfficientCoreVoltageOverrides = new List<ClientTuningControl>();

        private static IReadOnlyList<uint> _EfficientCoreVoltageOffsets;
        private static List<ClientTuningControl> EfficientCoreVoltageOffsets = new List<ClientTuningControl>();


        //  XMP
        //Define the XMP data that we will get as a list of clientTuining control
        public static List<ClientTuningControl> XMPTuningControl = new List<ClientTuningControl>();

        /// <summary>
        /// Runs the checks in order and stops at the first hard failure: library initialization,
        /// unlocked part, overclock support, then Turbo Boost enabled. Under-volt protection and a
        /// running watchdog only print a warning. After one successful call, later calls return
        /// true at once without touching the SDK.
        /// </summary>
        public static bool Init()
        {
            //perform some basic checks and init
            if (IsInit)
                return IsInit;

            // When InitializeCheck fails, the compatibility check runs only to print a more
            // specific reason, and IsInit is still false on return.
            if (!theOcLib.InitializeCheck())
            {
                Console.WriteLine("Initialization failed");
                if (!theOcLib.PlatformCompatibilityCheck())
                {
                    Console.WriteLine("Incompatible platform features");
                }
                return IsInit;
            }

            SDK_version = theOcLib.SystemInfoLib.ServiceInfo.GetOverclockingSdkVersion();

            // Get the OCL service version
            Service_version = theOcLib.SystemInfoLib.ServiceInfo.GetOverclockingServiceVersion();

            // Get processor name
            Target_CPU = theOcLib.SystemInfoLib.Processor.GetBrandString();
            // These counts must be read before ClientTuningControlInit and GetMonitorData, because
            // both loop up to them.
            Physical_CPU_Core_Count = theOcLib.SystemInfoLib.Processor.GetPhysicalCpuCoreCount();
            Physical_Cpu_Efficient_Core_Count = theOcLib.SystemInfoLib.Processor.GetPhysicalCpuEfficientCoreCount();
            CPU_uCode_Version = theOcLib.SystemInfoLib.Processor.GetMicrocodeUpdateVersion();

            //Check if platfom is unlocked
            if (!theOcLib.SystemInfoLib.Processor.IsSystemUnlocked())
            {
                Console.WriteLine("System has locked part - no overclocking is allowed!");
                // Returning here leaves the version and CPU fields filled, but IsInit stays false
                // and no controls or monitor IDs are loaded.
                return IsInit;
            }

            //Check if hardward supports overclocking
            if (!theOcLib.SystemInfoLib.Processor.IsOverclockSupported())
            {
                Console.WriteLine("System does not support overclocking!");
                return IsInit;
            }

            //Check if CPU has proper features for overclocking (TBT)      
            if (!theOcLib.SystemInfoLib.Processor.IsTurboBoostTechnologyEnabled())
            {
                Console.WriteLine("Intel(R) Turbo Boost Technology is required for overclocking!");
                return IsInit;
            }

            //Check if voltage safeguard are enabled and warn user if they are        
            if (theOcLib.SystemInfoLib.Processor.IsUnderVoltProtectionEnabled())
            {
                Console.WriteLine("Under Volt Protection is enabled!");
            }

            if (theOcLib.SystemInfoLib.WatchdogTimer.IsWatchdogTimerRunning())
            {
                Console.WriteLine("Overclocking Watchdog Timer is running!");
            }

            //Get list of tuning controls available
            theTuningControlList = theOcLib.TuningLib.GetAvailableControls();


            // ClientTuningControlInit searches the control list fetched just above and loops over
            // the core counts read earlier, so it must run after both.
            ClientTuningControlInit();
            // XMPInit queries controls through its own library instance, so it does not depend on
            // the list fetched above.
            XMPInit();

            //Get list of sensors available
            theMonitorList = theOcLib.MonitoringLib.GetAvailableMonitors();


            // Only the ID lists are cached here; GetMonitorData later reads the values and indexes
            // these lists by core number.
            _CoreTemperature = MonitorIdHelper.CoreTemperature;
            _CoreFrequency = MonitorIdHelper.CoreFrequency;
            _CoreVoltage = MonitorIdHelper.CoreVoltage;
            _CoreUtilization = MonitorIdHelper.CoreUtilization;
            _ECoreTemperature = MonitorIdHelper.ECoreTemperature;
            _ECoreFrequency = MonitorIdHelper.ECoreFrequency;
            _ECoreVoltage = MonitorIdHelper.ECoreVoltage;
            _ECoreUtilization = MonitorIdHelper.ECoreUtilization;

            // Set last, so a true value means every step above completed.
            IsInit = true;
            return IsInit;
        }
        /// <summary>
        /// Copies the control ID lists, collects the controls found for each list, then builds one
        /// CPU_Tuning_Data per physical core holding that core's four controls. SingleOrDefault
        /// yields null for an ID that is absent and throws if two controls share an Id, so a core
        /// record can hold null controls. Each call appends to the lists without clearing them.
        /// </summary>
        private static void ClientTuningControlInit()
        {
            _ProcessorCoreMaxTurboRatio = ControlIdHelper.CoreMaxTurboRatio;
            _ProcessorCoreRatioLimit = ControlIdHelper.ProcessorCoreRatioLimit;
            _ProcessorCoreVoltageOverride = ControlIdHelper.ProcessorCoreVoltageOverride;
            _ProcessorCoreVoltageOffset = ControlIdHelper.ProcessorCoreVoltageOffset;
            _EfficientCoreMaxTurboRatio = ControlIdHelper.EfficientCoreMaxTurboRatio;
            _EfficientCoreRatioLimits = ControlIdHelper.EfficientCoreRatioLimits;
            _EfficientCoreVoltageOverrides = ControlIdHelper.EfficientCoreVoltageOverrides;
            _EfficientCoreVoltageOffsets = ControlIdHelper.EfficientCoreVoltageOffsets;


            // Get the list of tuning controls defined for Core Max Turbo Ratio
            for (int i = 0; i < _ProcessorCoreMaxTurboRatio.Count; i++)
            {
                // Example: if the ID list has three entries and only the first and third exist on
                // this system, ProcessorCoreMaxTurboRatio ends with two controls, and its
                // positions no longer line up with core numbers.
                var control = theTuningControlList.Where(x => x.Id == _ProcessorCoreMaxTurboRatio[i]).SingleOrDefault();
                if (control != null)
                {
                    ProcessorCoreMaxTurboRatio.Add(control);
                }
            }

            // Get the list of tuning controls defined for Core P-states
            for (int i = 0; i < _ProcessorCoreRatioLimit.Count; i++)
            {
                var control = theTuningControlList.Where(x => x.Id == _ProcessorCoreRatioLimit[i]).SingleOrDefault();
                if (control != null)
                {
                    ProcessorCoreRatioLimit.Add(control);
                }
            }


            // Get the list of tuning controls defined for max core voltage
            for (int i = 0; i < _ProcessorCoreVoltageOverride.Count; i++)
            {
                var control = theTuningControlList.Where(x => x.Id == _ProcessorCoreVoltageOverride[i]).SingleOrDefault();
                if (control != null)
                {
                    ProcessorCoreVoltageOverride.Add(control);
                }
            }


            // Get the list of tuning controls defined for core voltage offset
            for (int i = 0; i < _ProcessorCoreVoltageOffset.Count; i++)
            {
                var control = theTuningControlList.Where(x => x.Id == _ProcessorCoreVoltageOffset[i]).SingleOrDefault();
                if (control != null)
                {
                    ProcessorCoreVoltageOffset.Add(control);
                }
            }


            // Link the P core
            for (int i = 0; i < Physical_CPU_Core_Count; i++)
            {


                // Each record looks up the i-th ID of each list directly, not through the filtered
                // lists above, so record i belongs to core i even when one of its controls is
                // missing and left null.
                CPU_Tuning_Data tuningData = new CPU_Tuning_Data();
                tuningData.Name = "PCore" + i;
                tuningData.CoreMaxTurboRatio = theTuningControlList.Where(x => x.Id == _ProcessorCoreMaxTurboRatio[i]).SingleOrDefault();
                tuningData.CoreRatioLimit = theTuningControlList.Where(x => x.Id == _ProcessorCoreRatioLimit[i]).SingleOrDefault();
                tuningData.CoreVoltageOverride = theTuningControlList.Where(x => x.Id == _ProcessorCoreVoltageOverride[i]).SingleOrDefault();
                tuningData.CoreVoltageOffset = theTuningControlList.Where(x => x.Id == _ProcessorCoreVoltageOffset[i]).SingleOrDefault();

                // Every record goes into the combined list, which holds P-cores first and E-cores
                // after, and into the P-core-only list that the presets loop over.
                CPU_Tuning_Data_List.Add(tuningData);
                ProcessorCore_Tuning_Data_List.Add(tuningData);

            }


            // Get the list of tuning controls defined for Ecore Max Turbo Ratio
            for (int i = 0; i < _EfficientCoreMaxTurboRatio.Count; i++)
            {
                var control = theTuningControlList.Where(x => x.Id == _EfficientCoreMaxTurboRatio[i]).SingleOrDefault();
                if (control != null)
                {
                    EfficientCoreMaxTurboRatio.Add(control);
                }
            }

            // Get the list of tuning controls defined for Ecore Limit
            for (int i = 0; i < _EfficientCoreRatioLimits.Count; i++)
            {
                var control = theTuningControlList.Where(x => x.Id == _EfficientCoreRatioLimits[i]).SingleOrDefault();
                if (control != null)
                {
                    EfficientCoreRatioLimits.Add(control);
                }
            }

            // Get the list of tuning controls defined for Ecore Vol
            for (int i = 0; i < _EfficientCoreVoltageOverrides.Count; i++)
            {
                var control = theTuningControlList.Where(x => x.Id == _EfficientCoreVoltageOverrides[i]).SingleOrDefault();
                if (control != null)
                {
                    EfficientCoreVoltageOverrides.Add(control);
                }
            }

            // Get the list of tuning controls defined for Ecore Vol Offset
            for (int i = 0; i < _EfficientCoreVoltageOffsets.Count; i++)
            {
                var control = theTuningControlList.Where(x => x.Id == _EfficientCoreVoltageOffsets[i]).SingleOrDefault();
                if (control != null)
                {
                    EfficientCoreVoltageOffsets.Add(control);
                }
            }





            // Link the E core
            for (int i = 0; i < Physical_Cpu_Efficient_Core_Count; i++)
            {


                // E-core records are named ECore0, ECore1 and so on, numbered from zero separately
                // from the P-cores, and follow all P-core records in CPU_Tuning_Data_List.
                CPU_Tuning_Data tuningData = new CPU_Tuning_Data();
                tuningData.Name = "ECore" + i;
                tuningData.CoreMaxTurboRatio = theTuningControlList.Where(x => x.Id == _EfficientCoreMaxTurboRatio[i]).SingleOrDefault();
                tuningData.CoreRatioLimit = theTuningControlList.Where(x => x.Id == _EfficientCoreRatioLimits[i]).SingleOrDefault();
                tuningData.CoreVoltageOverride = theTuningControlList.Where(x => x.Id == _EfficientCoreVoltageOverrides[i]).SingleOrDefault();
                tuningData.CoreVoltageOffset = theTuningControlList.Where(x => x.Id == _EfficientCoreVoltageOffsets[i]).SingleOrDefault();

                CPU_Tuning_Data_List.Add(tuningData);
                EfficientCore_Tuning_Data_List.Add(tuningData);

            }
        }
        /// <summary>
        /// For each DIMM channel in the SPD info and each XMP profile it reports, forms the control
        /// ID of every XmpControls value for that channel and profile, prints the control's current
        /// value, and adds each control found to XMPTuningControl. IDs the SDK does not list are
        /// printed as missing and skipped. The loop nesting fixes the order of XMPTuningControl:
        /// channel, then profile, then enum order.
        /// </summary>
        private static void XMPInit()
        {
            // The SPD and control queries below go through this separate library instance,
            // initialized here, not through theOcLib.
            var ocLib = new IntelOverclockingLibrary();
            ocLib.InitializeCheck();

            var tuningLibrary = ocLib.TuningLib;
            var serviceInfo = ocLib.SystemInfoLib;

            // Get the enum values of "XmpControls"
            var xmpControlIds = Enum.GetValues(typeof(ControlIdHelper.XmpControls));

            // Get the list of available controls from the library
            var fullXmpControlList = tuningLibrary.GetAvailableControls();

            // Iterate through SPD info to get number of DIMM channels and XMP profiles supported
            foreach (var dimmChannel in serviceInfo.SpdInfo)
            {
                // Only the keys of the returned collection are used, as the profile argument when
                // forming control IDs.
                var xmpProfileList = dimmChannel.GetXmpNames();

                Console.WriteLine($"Slot {dimmChannel.Index}");

                foreach (var xmpProfile in xmpProfileList.Keys)
                {
                    Console.WriteLine($"Profile {xmpProfile}");

                    foreach (ControlIdHelper.XmpControls xmpId in xmpControlIds)
                    {
                        // Iterate through controls, form ID for the current channel and log the values 
                        var profileControlId = ControlIdHelper.GetXmpControlId(xmpId, (uint)dimmChannel.Index, xmpProfile);
                        // Example: with two channels, two profiles each and five XmpControls
                        // values, twenty IDs are formed and looked up, and only the ones found are
                        // appended.
                        var control = fullXmpControlList.Where(x => x.Id == profileControlId).SingleOrDefault();

                        if (control != null)
                        {

                            XMPTuningControl.Add(control);
                            Console.WriteLine($" {control.Name} : {control.ActiveValue}({control.Description})");
                        }
                        else
                        {
                           // With no control object to take a name from, ControlIdToString renders
                           // the ID itself for the log.
                           Console.WriteLine(" " + ControlIdHelper.ControlIdToString(profileControlId) + " does not exist.");
                        }
                    }
                    Console.WriteLine();
                }
                Console.WriteLine();
            }
        }
        /// <summary>
        /// Rebuilds CPU_Monitor_Data_List on each call: one entry per P-core named PCore0 upward,
        /// then one per E-core named ECore0 upward, each holding frequency, temperature, voltage
        /// and utilization read through the cached monitor IDs. Init must have run first so the ID
        /// lists and core counts are set.
        /// </summary>
        public static void GetMonitorData()
        {

            if (theMonitorList.Count > 0)
            {
                Console.WriteLine("There are total of " + theMonitorList.Count + "monitors available.");
            }

            // Get P core and E core max frequency
            if (theOcLib.MonitoringLib.MonitorIsReady(1010))
            {
                // When a monitor does not report ready, its field keeps the value from an earlier
                // call, which starts at 0.
                MaxPcoreFrequency = theOcLib.MonitoringLib.GetValue(1010);
            }
            if (theOcLib.MonitoringLib.MonitorIsReady(1011))
            {
                MaxEcoreFrequency = theOcLib.MonitoringLib.GetValue(1011);
            }

            // A new list is assigned rather than the old one cleared, so a caller still holding
            // the previous list keeps that snapshot unchanged.
            CPU_Monitor_Data_List = new List<CPU_Monitor_Data>();

            // The per-metric decimal lists are replaced on each call as well, so they hold only
            // this call's readings, with index x matching core x.
            CoreTemperature = new List<decimal>();
            CoreFrequency = new List<decimal>();
            CoreVoltage = new List<decimal>();
            CoreUtilization = new List<decimal>();

            for (int x = 0; x < Physical_CPU_Core_Count; x++)
            {
                // Each sensor is read once for the decimal lists and again for the record below,
                // so the two can differ when a value changes between reads.
                CoreTemperature.Add(theOcLib.MonitoringLib.GetValue(_CoreTemperature[x]));
                CoreFrequency.Add(theOcLib.MonitoringLib.GetValue(_CoreFrequency[x]));
                CoreVoltage.Add(theOcLib.MonitoringLib.GetValue(_CoreVoltage[x]));
                CoreUtilization.Add(theOcLib.MonitoringLib.GetValue(_CoreUtilization[x]));

                CPU_Monitor_Data CPU_Monitor_Data = new CPU_Monitor_Data();
                CPU_Monitor_Data.Name = "PCore" + x;
                CPU_Monitor_Data.CoreFrequency = theOcLib.MonitoringLib.GetValue(_CoreFrequency[x]);
                CPU_Monitor_Data.CoreTemperature = theOcLib.MonitoringLib.GetValue(_CoreTemperature[x]);
                CPU_Monitor_Data.CoreVoltage = theOcLib.MonitoringLib.GetValue(_CoreVoltage[x]);
                CPU_Monitor_Data.CoreUtilization = theOcLib.MonitoringLib.GetValue(_CoreUtilization[x]);

                CPU_Monitor_Data_List.Add(CPU_Monitor_Data);
            }



            ECoreTemperature = new List<decimal>();
            ECoreFrequency = new List<decimal>();
            ECoreVoltage = new List<decimal>();
            ECoreUtilization = new List<decimal>();

            // E-core readings use the E-core ID lists with the same index-by-core scheme and
            // follow all P-cores; with 8 P-cores and 16 E-cores, ECore0 sits at index 8 of
            // CPU_Monitor_Data_List.
            for (int i = 0; i < Physical_Cpu_Efficient_Core_Count; i++)
            {
                ECoreTemperature.Add(theOcLib.MonitoringLib.GetValue(_ECoreTemperature[i]));
                ECoreFrequency.Add(theOcLib.MonitoringLib.GetValue(_ECoreFrequency[i]));
                ECoreVoltage.Add(theOcLib.MonitoringLib.GetValue(_ECoreVoltage[i]));
                ECoreUtilization.Add(theOcLib.MonitoringLib.GetValue(_ECoreUtilization[i]));

                CPU_Monitor_Data CPU_Monitor_Data = new CPU_Monitor_Data();
                CPU_Monitor_Data.Name = "ECore" + i;
                CPU_Monitor_Data.CoreFrequency = theOcLib.MonitoringLib.GetValue(_ECoreFrequency[i]);
                CPU_Monitor_Data.CoreTemperature = theOcLib.MonitoringLib.GetValue(_ECoreTemperature[i]);
                CPU_Monitor_Data.CoreVoltage = theOcLib.MonitoringLib.GetValue(_ECoreVoltage[i]);
                CPU_Monitor_Data.CoreUtilization = theOcLib.MonitoringLib.GetValue(_ECoreUtilization[i]);

                CPU_Monitor_Data_List.Add(CPU_Monitor_Data);
            }

        }

        /// <summary>
        /// Submits a proposal list to ProposeChange, writes the changes with ApplyChanges, and
        /// restarts the machine after a ten-second pause when the SDK reports a reboot is needed. A
        /// failed proposal waits for a key press before returning, so this path needs an
        /// interactive console.
        /// </summary>
        public static void SetTuning(List<CPU_Tuning_Data> CPU_Tuning_Datas)
        {

            if (theTuningControlList.Count > 0)
            {
                Console.WriteLine("There are total of " + theTuningControlList.Count + "tuning knobs available.");
            }
            var proposals = new List<ClientTuningProposal>();
            var results = new List<ClientTuningProposalResult>();
            var rebootPending = false;

            // rebootPending is set by the SDK here and then decides both the ApplyChanges argument
            // and whether a restart follows.
            if (!theOcLib.TuningLib.ProposeChange(proposals, out results, out rebootPending, false, false))
            {
                Console.WriteLine("Unable to propose the change to Processor Core Ratio Limits");
                Console.ReadKey();
                return;
            }

            //apply pending changes to registry
            if (!theOcLib.TuningLib.ApplyChanges(rebootPending))
            {
                // ApplyChanges is reached only after a successful proposal, and its failure
                // returns before any restart.
                Console.WriteLine("Unable to apply changes to the hardware!");
                return;
            }

            if (rebootPending)
            {
                Console.WriteLine("System will reboot in 10 seconds");
                // The sleep blocks the calling thread for the full ten seconds before Restart is
                // requested.
                Thread.Sleep(10000);
                theOcLib.TuningLib.Restart();
            }
        }

        /// <summary>
        /// Builds two proposals per P-core record, setting max turbo ratio and ratio limit to 53,
        /// and two per E-core record setting both to 46, then runs the same propose, apply and
        /// restart sequence as SetTuning. Any exception, such as one from a record whose control is
        /// null, is caught and printed, so the preset does not throw to the caller.
        /// </summary>
        public static void SetTuningLow()
        {
            try
            {
                var proposals = new List<ClientTuningProposal>();

                // Example: 8 P-core records and 16 E-core records give 16 P-core and 32 E-core
                // proposals, 48 in total, submitted together in one ProposeChange call.
                for (int i = 0; i < ProcessorCore_Tuning_Data_List.Count; i++)
                {
                    //proposal to change PCore0 ratio
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = ProcessorCore_Tuning_Data_List[i].CoreMaxTurboRatio.Id,
                        Value = 53
                    });
                    //proposal to change PCore0 ratio limit
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = ProcessorCore_Tuning_Data_List[i].CoreRatioLimit.Id,
                        Value = 53
                    });
                }

                // E-core proposals follow the P-core ones; their value is 46 in all three presets.
                for (int i = 0; i < EfficientCore_Tuning_Data_List.Count; i++)
                {
                    //proposal to change ECore0 ratio
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = EfficientCore_Tuning_Data_List[i].CoreMaxTurboRatio.Id,
                        Value = 46
                    });
                    //proposal to ECore0 ratio limit
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = EfficientCore_Tuning_Data_List[i].CoreRatioLimit.Id,
                        Value = 46
                    });
                }


                var results = new List<ClientTuningProposalResult>();
                var rebootPending = false;

                // The whole list goes in one call, so when it is refused ApplyChanges is never
                // called for any core.
                if (!theOcLib.TuningLib.ProposeChange(proposals, out results, out rebootPending, false, false))
                {
                    Console.WriteLine("Unable to propose the change to Processor Core Ratio Limits");
                    Console.ReadKey();
                    return;
                }

                //apply pending changes to registry
                if (!theOcLib.TuningLib.ApplyChanges(rebootPending))
                {
                    Console.WriteLine("Unable to apply changes to the hardware!");
                    return;
                }

                if (rebootPending)
                {
                    Console.WriteLine("System will reboot in 10 seconds");
                    Thread.Sleep(10000);
                    theOcLib.TuningLib.Restart();
                }
            }
            catch (Exception e){ Console.WriteLine("Unable to apply the tuning preset: " + e.Message); }

        }
        /// <summary>
        /// Same as SetTuningLow except that P-core max turbo ratio and ratio limit are proposed as
        /// 54; E-cores stay at 46.
        /// </summary>
        public static void SetTuningMid()
        {
            try
            {
                var proposals = new List<ClientTuningProposal>();

                for (int i = 0; i < ProcessorCore_Tuning_Data_List.Count; i++)
                {
                    //proposal to change PCore0 ratio
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = ProcessorCore_Tuning_Data_List[i].CoreMaxTurboRatio.Id,
                        Value = 54
                    });
                    //proposal to change PCore0 ratio limit
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = ProcessorCore_Tuning_Data_List[i].CoreRatioLimit.Id,
                        Value = 54
                    });
                }

                for (int i = 0; i < EfficientCore_Tuning_Data_List.Count; i++)
                {
                    //proposal to change ECore0 ratio
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = EfficientCore_Tuning_Data_List[i].CoreMaxTurboRatio.Id,
                        Value = 46
                    });
                    //proposal to ECore0 ratio limit
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = EfficientCore_Tuning_Data_List[i].CoreRatioLimit.Id,
                        Value = 46
                    });
                }


                var results = new List<ClientTuningProposalResult>();
                var rebootPending = false;

                // Same sequence as the other presets: a proposal failure waits for a key, an apply
                // failure returns, and a pending reboot restarts after ten seconds.
                if (!theOcLib.TuningLib.ProposeChange(proposals, out results, out rebootPending, false, false))
                {
                    Console.WriteLine("Unable to propose the change to Processor Core Ratio Limits");
                    Console.ReadKey();
                    return;
                }

                //apply pending changes to registry
                if (!theOcLib.TuningLib.ApplyChanges(rebootPending))
                {
                    Console.WriteLine("Unable to apply changes to the hardware!");
                    return;
                }

                if (rebootPending)
                {
                    Console.WriteLine("System will reboot in 10 seconds");
                    Thread.Sleep(10000);
                    theOcLib.TuningLib.Restart();
                }
            }
            catch (Exception ex) { Console.WriteLine("Unable to apply the tuning preset: " + ex.Message); }

        }
        /// <summary>
        /// Highest of the three presets: P-core max turbo ratio and ratio limit go to 55 while
        /// E-cores stay at 46, using the same propose, apply and restart flow.
        /// </summary>
        public static void SetTuningHigth()
        {
            try
            {
                var proposals = new List<ClientTuningProposal>();

                // Both controls of each P-core get the same value, so max turbo ratio and ratio
                // limit end up equal after this preset.
                for (int i = 0; i < ProcessorCore_Tuning_Data_List.Count; i++)
                {
                    //proposal to change PCore0 ratio
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = ProcessorCore_Tuning_Data_List[i].CoreMaxTurboRatio.Id,
                        Value = 55
                    });
                    //proposal to change PCore0 ratio limit
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = ProcessorCore_Tuning_Data_List[i].CoreRatioLimit.Id,
                        Value = 55
                    });
                }

                for (int i = 0; i < EfficientCore_Tuning_Data_List.Count; i++)
                {
                    //proposal to change ECore0 ratio
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = EfficientCore_Tuning_Data_List[i].CoreMaxTurboRatio.Id,
                        Value = 46
                    });
                    //proposal to ECore0 ratio limit
                    proposals.Add(new ClientTuningProposal()
                    {
                        Id = EfficientCore_Tuning_Data_List[i].CoreRatioLimit.Id,
                        Value = 46
                    });
                }


                var results = new List<ClientTuningProposalResult>();
                var rebootPending = false;

                if (!theOcLib.TuningLib.ProposeChange(proposals, out results, out rebootPending, false, false))
                {
                    Console.WriteLine("Unable to propose the change to Processor Core Ratio Limits");
                    Console.ReadKey();
                    return;
                }

                //apply pending changes to registry
                if (!theOcLib.TuningLib.ApplyChanges(rebootPending))
                {
                    Console.WriteLine("Unable to apply changes to the hardware!");
                    return;
                }

                // Changes that the SDK says need a reboot take effect only after this restart.
                if (rebootPending)
                {
                    Console.WriteLine("System will reboot in 10 seconds");
                    Thread.Sleep(10000);
                    theOcLib.TuningLib.Restart();
                }
            }
            catch (Exception e) { Console.WriteLine("Unable to apply the tuning preset: " + e.Message); }

        }
    }
}
