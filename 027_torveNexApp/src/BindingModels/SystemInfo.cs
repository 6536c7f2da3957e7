/*
 * Gathers hardware and OS details into one bindable object: system and display versions, graphics
 * card, monitor, disk, mainboard and BIOS, CPU, memory, driver, computer name and peripherals.
 * Unlike the Stylet models beside it, it derives from Panuon.UI.Silver's PropertyChangedBase. Each
 * setter calls NotifyPropertyChanged with no argument, so the property name reported is left to
 * that base class. Every setter uses the same guard: == returns early on an equal value, otherwise
 * the field is replaced and the notification raised. Values are stored as handed in, and no
 * property converts, validates or derives another.
 */
using Panuon.UI.Silver.Core;

namespace torveNex.App.BindingModels
{
    /// <summary>
    /// 系统信息Model
    /// </summary>
    public class SystemInfo : PropertyChangedBase
    {
        #region 信息修改通知
        private string _systemName;
        /// <summary>
        /// 系统名称
        /// </summary>
        public string SystemName
        {
            get => _systemName;
            set
            {
                // String == is ordinal value equality. A change in case alone notifies, while
                // assigning null to a field already holding null does not.
                if (_systemName == value)
                    return;
                _systemName = value;
                // Raised after the assignment so that listeners reading SystemName see the new
                // value. Raising it first would hand them the old one.
                NotifyPropertyChanged();
            }
        }

        private string _systemVersions;
        /// <summary>
        /// 系统详细版本
        /// </summary>
        public string SystemVersions
        {
            get => _systemVersions;
            set
            {
                if (_systemVersions == value)
                    return;
                _systemVersions = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// DisplayVersion and SystemVersions are independent strings. Setting one leaves the other
        /// and its notification untouched.
        /// </summary>
        private string _displayVersion;
        /// <summary>
        /// 系统显示版本 
        /// </summary>
        public string DisplayVersion
        {
            get => _displayVersion;
            set
            {
                if (_displayVersion == value)
                    return;
                _displayVersion = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// GraphicsCardName and NVCardManufacturer are set separately. A listener watching one is
        /// not told when the other changes.
        /// </summary>
        private string _graphicsCardName;
        /// <summary>
        /// 显卡名称
        /// </summary>
        public string GraphicsCardName
        {
            get => _graphicsCardName;
            set
            {
                if (_graphicsCardName == value)
                    return;
                _graphicsCardName = value;
                NotifyPropertyChanged();
            }
        }


        private string _nvCardManufacturer;
        /// <summary>
        /// 显卡厂商
        /// </summary>
        public string NVCardManufacturer
        {
            get => _nvCardManufacturer;
            set
            {
                if (_nvCardManufacturer == value)
                    return;
                _nvCardManufacturer = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// DisplayName is not tied to the resolution, size or refresh-rate fields below. Replacing
        /// the monitor name leaves those values as they were until they are set too.
        /// </summary>
        private string _displayName;
        /// <summary>
        /// 显示器名称
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName == value)
                    return;
                _displayName = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Width and height are separate ints, each with its own notification. Changing 1920x1080
        /// to 2560x1440 raises two events, and a listener can see 2560x1080 between them.
        /// </summary>
        private int _resolutionRatioX;
        /// <summary>
        /// 显示器分辨率 横
        /// </summary>
        public int ResolutionRatioX
        {
            get => _resolutionRatioX;
            set
            {
                if (_resolutionRatioX == value)
                    return;
                _resolutionRatioX = value;
                NotifyPropertyChanged();
            }
        }


        private int _resolutionRatioY;
        /// <summary>
        /// 显示器分辨率 竖
        /// </summary>
        public int ResolutionRatioY
        {
            get => _resolutionRatioY;
            set
            {
                if (_resolutionRatioY == value)
                    return;
                _resolutionRatioY = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Float comparison: NaN never equals itself, so assigning NaN again stores it and notifies
        /// each time. A stored 0.0 compares equal to -0.0, so -0.0 is ignored.
        /// </summary>
        private float _displaySize;
        /// <summary>
        /// 显示器尺寸
        /// </summary>
        public float DisplaySize
        {
            get => _displaySize;
            set
            {
                if (_displaySize == value)
                    return;
                _displaySize = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Refresh rate and bit depth are strings, so any units or formatting come from whatever
        /// assigns them.
        /// </summary>
        private string _currentRefreshRate;
        /// <summary>
        /// 显示器刷新率
        /// </summary>
        public string CurrentRefreshRate
        {
            get => _currentRefreshRate;
            set
            {
                if (_currentRefreshRate == value)
                    return;
                _currentRefreshRate = value;
                NotifyPropertyChanged();
            }
        }


        private string _currentBitsPerPixel;
        /// <summary>
        /// 色深
        /// </summary>
        public string CurrentBitsPerPixel
        {
            get => _currentBitsPerPixel;
            set
            {
                if (_currentBitsPerPixel == value)
                    return;
                _currentBitsPerPixel = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// DiskName is one string, so a single instance describes one disk. Assigning a second name
        /// replaces the first.
        /// </summary>
        private string _diskName;
        /// <summary>
        /// 硬盘名称
        /// </summary>
        public string DiskName
        {
            get => _diskName;
            set
            {
                if (_diskName == value)
                    return;
                _diskName = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// DiskSize is a double while UsedSize is a string, so this class cannot compare or
        /// subtract them. Any used-versus-total display has to work from the values the caller
        /// supplies.
        /// </summary>
        private double _diskSize;
        /// <summary>
        /// 硬盘总大小
        /// </summary>
        public double DiskSize
        {
            get => _diskSize;
            set
            {
                // Exact == on a double: 476.9 and 476.90000001 differ and both notify. Rounding
                // before assignment keeps tiny jitter from raising events.
                if (_diskSize == value)
                    return;
                _diskSize = value;
                NotifyPropertyChanged();
            }
        }


        private string _usedSize;
        /// <summary>
        /// 已使用容量
        /// </summary>
        public string UsedSize
        {
            get => _usedSize;
            set
            {
                if (_usedSize == value)
                    return;
                _usedSize = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// The mainboard fields (name, manufacturer, PCName, case type, BIOS version, chipset) are
        /// each set and notified on their own. None is filled from another.
        /// </summary>
        private string _mainboardName;
        /// <summary>
        /// 主板名称
        /// </summary>
        public string MainboardName
        {
            get => _mainboardName;
            set
            {
                if (_mainboardName == value)
                    return;
                _mainboardName = value;
                NotifyPropertyChanged();
            }
        }


        private string _manufacturer;
        /// <summary>
        /// 主板制造商
        /// </summary>
        public string Manufacturer
        {
            get => _manufacturer;
            set
            {
                if (_manufacturer == value)
                    return;
                _manufacturer = value;
                NotifyPropertyChanged();
            }
        }


        private string _PCName;
        /// <summary>
        /// 主板机型名
        /// </summary>
        public string PCName
        {
            get => _PCName;
            set
            {
                if (_PCName == value)
                    return;
                _PCName = value;
                NotifyPropertyChanged();
            }
        }


        private string _PCCaseType;
        /// <summary>
        /// pc机箱类型
        /// </summary>
        public string PCCaseType
        {
            get => _PCCaseType;
            set
            {
                if (_PCCaseType == value)
                    return;
                _PCCaseType = value;
                NotifyPropertyChanged();
            }
        }


        private string _MBBIOSVersion;
        /// <summary>
        /// BIOS版本号
        /// </summary>
        public string MBBIOSVersion
        {
            get => _MBBIOSVersion;
            set
            {
                if (_MBBIOSVersion == value)
                    return;
                _MBBIOSVersion = value;
                NotifyPropertyChanged();
            }
        }


        private string _chipSet;
        /// <summary>
        /// 芯片组
        /// </summary>
        public string ChipSet
        {
            get => _chipSet;
            set
            {
                if (_chipSet == value)
                    return;
                _chipSet = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Kept as a string, so no date parsing or checking happens here and any text is accepted.
        /// </summary>
        private string _SMBIOSDate;
        /// <summary>
        /// 主板发布时间
        /// </summary>
        public string SMBIOSDate
        {
            get => _SMBIOSDate;
            set
            {
                if (_SMBIOSDate == value)
                    return;
                _SMBIOSDate = value;
                NotifyPropertyChanged();
            }
        }


        private string _CPUName;
        /// <summary>
        /// CPU名称
        /// </summary>
        public string CPUName
        {
            get => _CPUName;
            set
            {
                if (_CPUName == value)
                    return;
                _CPUName = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// The thread count is a string. An empty string and null are different values here, so
        /// switching between them notifies.
        /// </summary>
        private string _CPUThreadCount;
        /// <summary>
        /// cpu线程数
        /// </summary>
        public string CPUThreadCount
        {
            get => _CPUThreadCount;
            set
            {
                if (_CPUThreadCount == value)
                    return;
                _CPUThreadCount = value;
                NotifyPropertyChanged();
            }
        }


        private string _CPUNumberOfCores;
        /// <summary>
        /// CPU核心数量
        /// </summary>
        public string CPUNumberOfCores
        {
            get => _CPUNumberOfCores;
            set
            {
                if (_CPUNumberOfCores == value)
                    return;
                _CPUNumberOfCores = value;
                NotifyPropertyChanged();
            }
        }


        private string _memoryManufacturer;
        /// <summary>
        /// 内存厂商
        /// </summary>
        public string MemoryManufacturer
        {
            get => _memoryManufacturer;
            set
            {
                if (_memoryManufacturer == value)
                    return;
                _memoryManufacturer = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Exact double comparison here, in TotalMemory and in CPUVoltage means that only identical
        /// values are skipped.
        /// </summary>
        private double _configuredClockSpeed;
        /// <summary>
        /// 内存主频率
        /// </summary>
        public double ConfiguredClockSpeed
        {
            get => _configuredClockSpeed;
            set
            {
                if (_configuredClockSpeed == value)
                    return;
                _configuredClockSpeed = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// MemoryType, DramSeries and MemoryManufacturer are independent strings. The class does
        /// not derive one from another.
        /// </summary>
        private string _memoryType;
        /// <summary>
        /// 内存类型
        /// </summary>
        public string MemoryType
        {
            get => _memoryType;
            set
            {
                if (_memoryType == value)
                    return;
                _memoryType = value;
                NotifyPropertyChanged();
            }
        }


        private string _DRAMSeries;
        /// <summary>
        /// 内存系列
        /// </summary>
        public string DramSeries
        {
            get => _DRAMSeries;
            set
            {
                if (_DRAMSeries == value)
                    return;
                _DRAMSeries = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Unsigned, so the count can be 0 but never negative. 0 is also what a new instance
        /// reports before it is set.
        /// </summary>
        private uint _DIMMCount;
        /// <summary>
        /// 内存数
        /// </summary>
        public uint DIMMCount
        {
            get => _DIMMCount;
            set
            {
                if (_DIMMCount == value)
                    return;
                _DIMMCount = value;
                NotifyPropertyChanged();
            }
        }


        private double _totalMemory;
        /// <summary>
        /// 总内存
        /// </summary>
        public double TotalMemory
        {
            get => _totalMemory;
            set
            {
                if (_totalMemory == value)
                    return;
                _totalMemory = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// VideoMemory is an int while TotalMemory is a double. The unit of each is whatever the
        /// assigning code uses.
        /// </summary>
        private int _videoMemory;
        /// <summary>
        /// 显存
        /// </summary>
        public int VideoMemory
        {
            get => _videoMemory;
            set
            {
                if (_videoMemory == value)
                    return;
                _videoMemory = value;
                NotifyPropertyChanged();
            }
        }


        private string _NVCardSeries;
        /// <summary>
        /// 显卡系列
        /// </summary>
        public string NVCardSeries
        {
            get => _NVCardSeries;
            set
            {
                if (_NVCardSeries == value)
                    return;
                _NVCardSeries = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Stored as a raw uint with no formatting applied. Any presentation of it belongs to the
        /// view.
        /// </summary>
        private uint _NVCardSSID;
        /// <summary>
        /// 某一显卡制造商作出的特殊修改
        /// </summary>
        public uint NVCardSSID
        {
            get => _NVCardSSID;
            set
            {
                if (_NVCardSSID == value)
                    return;
                _NVCardSSID = value;
                NotifyPropertyChanged();
            }
        }


        private double _CPUVoltage;
        /// <summary>
        /// CPU核心电压
        /// </summary>
        public double CPUVoltage
        {
            get => _CPUVoltage;
            set
            {
                if (_CPUVoltage == value)
                    return;
                _CPUVoltage = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Processor is a uint count kept apart from the string CPUNumberOfCores and
        /// CPUThreadCount. The class does not keep them consistent.
        /// </summary>
        private uint _Processor;
        /// <summary>
        /// CPU 核数
        /// </summary>
        public uint Processor
        {
            get => _Processor;
            set
            {
                if (_Processor == value)
                    return;
                _Processor = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// RamType and MemoryType are distinct fields. Setting either does not touch or notify the
        /// other.
        /// </summary>
        private string _ramType;
        public string RamType
        {
            get => _ramType;
            set
            {
                if (_ramType == value)
                    return;
                _ramType = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// A string next to MemoryManufacturer. The class does not map one to the other.
        /// </summary>
        private string _ramVendorID;
        public string RamVendorID
        {
            get => _ramVendorID;
            set
            {
                if (_ramVendorID == value)
                    return;
                _ramVendorID = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Driver version, computer name and peripheral names share the same guard. A device that
        /// is never found can stay null without raising any event.
        /// </summary>
        private string _driverVersion;
        /// <summary>
        /// 驱动版本
        /// </summary>
        public string DriverVersion
        {
            get => _driverVersion;
            set
            {
                if (_driverVersion == value)
                    return;
                _driverVersion = value;
                NotifyPropertyChanged();
            }
        }

        private string _computerName;
        /// <summary>
        /// 电脑名称
        /// </summary>
        public string ComputerName
        {
            get => _computerName;
            set
            {
                if (_computerName == value)
                    return;
                _computerName = value;
                NotifyPropertyChanged();
            }
        }

        private string _keyboardName;
        /// <summary>
        /// 键盘名称
        /// </summary>
        public string KeyboardName
        {
            get => _keyboardName;
            set
            {
                if (_keyboardName == value)
                    return;
                _keyboardName = value;
                NotifyPropertyChanged();
            }
        }

        private string _headphonesName;
        /// <summary>
        /// 耳机名称
        /// </summary>
        public string HeadphonesName
        {
            get => _headphonesName;
            set
            {
                if (_headphonesName == value)
                    return;
                _headphonesName = value;
                NotifyPropertyChanged();
            }
        }

        #endregion
    }
}
