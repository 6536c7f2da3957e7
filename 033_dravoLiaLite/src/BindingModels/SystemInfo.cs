/*
 * Holds descriptive hardware and operating-system details as bindable properties for display. The
 * class gathers nothing itself: every field stays at its type's default until assigned from
 * outside, which is null for text and zero for numbers. Each setter stores and notifies only when
 * the new value differs, so refreshing with unchanged readings causes no UI updates. Most details
 * are kept as text, including counts such as threads and cores, and the class does no parsing or
 * unit conversion on any of them.
 */
using Stylet;

namespace dravoLia.Lite.BindingModels
{
    /// <summary>
    /// Every property raises PropertyChanged under a string literal equal to its own name. Renaming
    /// a property without its literal leaves bindings on the new name without change notifications.
    /// </summary>
    public class SystemInfo : PropertyChangedBase
    {
        private string systemName;
        private string systemVersions;
        private string displayVersion;
        private string graphicsCardName;
        private string nVCardManufacturer;
        private string displayName;
        /// <summary>
        /// Width and height are two unrelated ints. Setting both raises two notifications, so a
        /// binding that joins them briefly sees the new X with the old Y when X is assigned first.
        /// </summary>
        private int resolutionRatioX;
        private int resolutionRatioY;
        /// <summary>
        /// This is the only float in the class. Like the doubles, it is compared exactly in its
        /// setter.
        /// </summary>
        private float displaySize;
        /// <summary>
        /// The refresh rate and bits per pixel are stored as text. Whatever formatting the assigner
        /// uses is shown as is, and "60" and "60 " count as different values.
        /// </summary>
        private string currentRefreshRate;
        private string currentBitsPerPixel;
        private string diskName;
        /// <summary>
        /// The disk size is numeric but the used size below is text. Relating the two needs parsing
        /// outside this class.
        /// </summary>
        private double diskSize;
        private string usedSize;
        private string mainboardName;
        private string manufacturer;
        private string pCName;
        private string pCCaseType;
        private string mBBIOSVersion;
        private string chipSet;
        private string sMBIOSDate;
        private string cPUName;
        /// <summary>
        /// Thread and core counts are strings, so no arithmetic or range check applies to them
        /// here.
        /// </summary>
        private string cPUThreadCount;
        private string cPUNumberOfCores;
        private string memoryManufacturer;
        /// <summary>
        /// A double with no stated unit. It notifies only on an exact change.
        /// </summary>
        private double configuredClockSpeed;
        private string memoryType;
        private string dramSeries;
        /// <summary>
        /// An unsigned count, so it can never hold a negative value; zero is the unset state.
        /// </summary>
        private uint dIMMCount;
        /// <summary>
        /// Total memory is a double while video memory is an int. A fractional video memory value
        /// is truncated by whoever assigns it before it reaches here.
        /// </summary>
        private double totalMemory;
        private int videoMemory;
        /// <summary>
        /// Series and manufacturer are separate strings that update and notify independently.
        /// </summary>
        private string nVCardSeries;
        private double cPUVoltage;
        private uint processor;
        /// <summary>
        /// ramType and memoryType are two independent text fields. Nothing here keeps them in step,
        /// so one can change while the other keeps an older value.
        /// </summary>
        private string ramType;
        private string ramVendorID;
        private string driverVersion;

        public string SystemName
        {
            get { return systemName; }
            set
            {
                // Ordinal comparison means null equals null, and values differing only in case are
                // treated as different. A first non-null assignment always notifies.
                if (string.Equals(systemName, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                systemName = value;
                // Raised after the field is written, so a handler reading SystemName already sees
                // the new text.
                NotifyOfPropertyChange("SystemName");
            }
        }

        public string SystemVersions
        {
            get { return systemVersions; }
            set
            {
                if (string.Equals(systemVersions, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                systemVersions = value;
                NotifyOfPropertyChange("SystemVersions");
            }
        }

        public string DisplayVersion
        {
            get { return displayVersion; }
            set
            {
                if (string.Equals(displayVersion, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                displayVersion = value;
                NotifyOfPropertyChange("DisplayVersion");
            }
        }

        public string GraphicsCardName
        {
            get { return graphicsCardName; }
            set
            {
                if (string.Equals(graphicsCardName, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                graphicsCardName = value;
                NotifyOfPropertyChange("GraphicsCardName");
            }
        }

        public string NVCardManufacturer
        {
            get { return nVCardManufacturer; }
            set
            {
                if (string.Equals(nVCardManufacturer, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                nVCardManufacturer = value;
                NotifyOfPropertyChange("NVCardManufacturer");
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (string.Equals(displayName, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                displayName = value;
                // The literal here is "DisplayName", which must stay matched to this property for
                // bindings to refresh.
                NotifyOfPropertyChange("DisplayName");
            }
        }

        public int ResolutionRatioX
        {
            get { return resolutionRatioX; }
            set
            {
                // Plain int equality. Assigning 0 on a new instance is skipped, because the field
                // already holds 0.
                if (resolutionRatioX == value)
                {
                    return;
                }
                resolutionRatioX = value;
                NotifyOfPropertyChange("ResolutionRatioX");
            }
        }

        public int ResolutionRatioY
        {
            get { return resolutionRatioY; }
            set
            {
                if (resolutionRatioY == value)
                {
                    return;
                }
                resolutionRatioY = value;
                NotifyOfPropertyChange("ResolutionRatioY");
            }
        }

        public float DisplaySize
        {
            get { return displaySize; }
            set
            {
                // Exact float comparison. A NaN reading never equals the stored NaN, so each such
                // assignment notifies again.
                if (displaySize == value)
                {
                    return;
                }
                displaySize = value;
                NotifyOfPropertyChange("DisplaySize");
            }
        }

        public string CurrentRefreshRate
        {
            get { return currentRefreshRate; }
            set
            {
                if (string.Equals(currentRefreshRate, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                currentRefreshRate = value;
                NotifyOfPropertyChange("CurrentRefreshRate");
            }
        }

        public string CurrentBitsPerPixel
        {
            get { return currentBitsPerPixel; }
            set
            {
                if (string.Equals(currentBitsPerPixel, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                currentBitsPerPixel = value;
                NotifyOfPropertyChange("CurrentBitsPerPixel");
            }
        }

        public string DiskName
        {
            get { return diskName; }
            set
            {
                if (string.Equals(diskName, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                diskName = value;
                NotifyOfPropertyChange("DiskName");
            }
        }

        public double DiskSize
        {
            get { return diskSize; }
            set
            {
                // Exact double equality. Sizes that differ only by rounding still count as a
                // change.
                if (diskSize == value)
                {
                    return;
                }
                diskSize = value;
                NotifyOfPropertyChange("DiskSize");
            }
        }

        public string UsedSize
        {
            get { return usedSize; }
            set
            {
                if (string.Equals(usedSize, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                // Compared as text, so "10" and "10.0" count as different values even if they mean
                // the same amount.
                usedSize = value;
                NotifyOfPropertyChange("UsedSize");
            }
        }

        public string MainboardName
        {
            get { return mainboardName; }
            set
            {
                if (string.Equals(mainboardName, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                mainboardName = value;
                NotifyOfPropertyChange("MainboardName");
            }
        }

        public string Manufacturer
        {
            get { return manufacturer; }
            set
            {
                if (string.Equals(manufacturer, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                manufacturer = value;
                NotifyOfPropertyChange("Manufacturer");
            }
        }

        public string PCName
        {
            get { return pCName; }
            set
            {
                if (string.Equals(pCName, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                pCName = value;
                NotifyOfPropertyChange("PCName");
            }
        }

        public string PCCaseType
        {
            get { return pCCaseType; }
            set
            {
                if (string.Equals(pCCaseType, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                pCCaseType = value;
                NotifyOfPropertyChange("PCCaseType");
            }
        }

        public string MBBIOSVersion
        {
            get { return mBBIOSVersion; }
            set
            {
                if (string.Equals(mBBIOSVersion, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                mBBIOSVersion = value;
                NotifyOfPropertyChange("MBBIOSVersion");
            }
        }

        public string ChipSet
        {
            get { return chipSet; }
            set
            {
                if (string.Equals(chipSet, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                chipSet = value;
                NotifyOfPropertyChange("ChipSet");
            }
        }

        public string SMBIOSDate
        {
            get { return sMBIOSDate; }
            set
            {
                if (string.Equals(sMBIOSDate, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                sMBIOSDate = value;
                NotifyOfPropertyChange("SMBIOSDate");
            }
        }

        public string CPUName
        {
            get { return cPUName; }
            set
            {
                if (string.Equals(cPUName, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                cPUName = value;
                // Ordinal comparison, so a name that differs only by trailing spaces still counts
                // as a change.
                NotifyOfPropertyChange("CPUName");
            }
        }

        public string CPUThreadCount
        {
            get { return cPUThreadCount; }
            set
            {
                if (string.Equals(cPUThreadCount, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                cPUThreadCount = value;
                NotifyOfPropertyChange("CPUThreadCount");
            }
        }

        public string CPUNumberOfCores
        {
            get { return cPUNumberOfCores; }
            set
            {
                if (string.Equals(cPUNumberOfCores, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                cPUNumberOfCores = value;
                // Held as text like the thread count. Setting both raises two notifications in
                // assignment order.
                NotifyOfPropertyChange("CPUNumberOfCores");
            }
        }

        public string MemoryManufacturer
        {
            get { return memoryManufacturer; }
            set
            {
                if (string.Equals(memoryManufacturer, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                memoryManufacturer = value;
                NotifyOfPropertyChange("MemoryManufacturer");
            }
        }

        public double ConfiguredClockSpeed
        {
            get { return configuredClockSpeed; }
            set
            {
                if (configuredClockSpeed == value)
                {
                    return;
                }
                configuredClockSpeed = value;
                NotifyOfPropertyChange("ConfiguredClockSpeed");
            }
        }

        public string MemoryType
        {
            get { return memoryType; }
            set
            {
                if (string.Equals(memoryType, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                memoryType = value;
                NotifyOfPropertyChange("MemoryType");
            }
        }

        public string DramSeries
        {
            get { return dramSeries; }
            set
            {
                if (string.Equals(dramSeries, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                dramSeries = value;
                NotifyOfPropertyChange("DramSeries");
            }
        }

        public uint DIMMCount
        {
            get { return dIMMCount; }
            set
            {
                // Unsigned comparison. The first assignment of a nonzero count notifies, while
                // assigning 0 on a new instance does nothing.
                if (dIMMCount == value)
                {
                    return;
                }
                dIMMCount = value;
                NotifyOfPropertyChange("DIMMCount");
            }
        }

        public double TotalMemory
        {
            get { return totalMemory; }
            set
            {
                if (totalMemory == value)
                {
                    return;
                }
                totalMemory = value;
                NotifyOfPropertyChange("TotalMemory");
            }
        }

        public int VideoMemory
        {
            get { return videoMemory; }
            set
            {
                if (videoMemory == value)
                {
                    return;
                }
                videoMemory = value;
                // The int comparison skips unchanged readings, so a periodic refresh with the same
                // amount raises nothing.
                NotifyOfPropertyChange("VideoMemory");
            }
        }

        public string NVCardSeries
        {
            get { return nVCardSeries; }
            set
            {
                if (string.Equals(nVCardSeries, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                nVCardSeries = value;
                NotifyOfPropertyChange("NVCardSeries");
            }
        }

        public double CPUVoltage
        {
            get { return cPUVoltage; }
            set
            {
                if (cPUVoltage == value)
                {
                    return;
                }
                cPUVoltage = value;
                // Exact double comparison. A voltage that wobbles in its last decimal place
                // notifies on every change.
                NotifyOfPropertyChange("CPUVoltage");
            }
        }

        public uint Processor
        {
            get { return processor; }
            set
            {
                if (processor == value)
                {
                    return;
                }
                processor = value;
                // Unsigned and compared exactly. Its value is shown only as it is assigned.
                NotifyOfPropertyChange("Processor");
            }
        }

        public string RamType
        {
            get { return ramType; }
            set
            {
                if (string.Equals(ramType, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                ramType = value;
                // Raises only RamType. Bindings on MemoryType are not told about this change.
                NotifyOfPropertyChange("RamType");
            }
        }

        public string RamVendorID
        {
            get { return ramVendorID; }
            set
            {
                if (string.Equals(ramVendorID, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                ramVendorID = value;
                NotifyOfPropertyChange("RamVendorID");
            }
        }

        public string DriverVersion
        {
            get { return driverVersion; }
            set
            {
                if (string.Equals(driverVersion, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                driverVersion = value;
                // Ordinal text comparison. A null version stays null and silent until a non-null
                // string arrives.
                NotifyOfPropertyChange("DriverVersion");
            }
        }
    }
}
