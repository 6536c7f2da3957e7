/*
 * Builds a per-hardware sensor layout for a monitoring screen and feeds live readings into it.
 * GetLayout turns the entries from IHardwareMonitor into a dictionary keyed by hardware
 * identifier. Each entry holds monitors keyed by sensor identifier, with a localized title, a
 * maximum and a unit. The constructor subscribes to the monitor's observable. On each emission it
 * flattens all sensor readings and, on the UI thread, appends every value to the monitor whose key
 * matches the sensor identifier. A language change rebuilds the layout, and later readings reach
 * the new dictionary because the handler reads HardwareLog anew each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.Contracts.Hardware;
using Stylet;

namespace torveNex.App.ViewModels
{
    public class MonitorViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// Supplies both the stream of live readings and the current entries that are used to
        /// rebuild the layout.
        /// </summary>
        private IHardwareMonitor hardwareMonitor;

        private Dictionary<string, HardwareBindingModel> hardwareLog;

        /// <summary>
        /// Keys are hardware identifiers. A reading reaches only a sensor whose identifier appears
        /// among the monitors in here, because updates are matched against this dictionary.
        /// </summary>
        public Dictionary<string, HardwareBindingModel> HardwareLog
        {
            get => hardwareLog;
            private set
            {
                // Dictionaries compare by reference here, so each new layout from GetLayout passes
                // this check and raises the notification; assigning the same instance again does
                // nothing.
                if (Equals(HardwareLog, value))
                {
                    return;
                }

                hardwareLog = value;
                OnPropertyChanged(nameof(HardwareLog));
            }
        }

        public MonitorViewModel(IEventAggregator eventAggregator, IHardwareMonitor hardwareMonitor)
        {
            this.hardwareMonitor = hardwareMonitor;
            // Registers this instance for LanguageChangedEventMessage so that Handle can rebuild
            // the titles.
            eventAggregator.Subscribe(this);

            hardwareMonitor.HardwareEntriesObservable.Subscribe(hardwareEntries =>
            {
                // Readings arrive on the observable's thread. Moving the work to the UI thread
                // keeps the appends to bound value collections on the thread that owns the view.
                Execute.OnUIThread(() =>
                {
                    // Flattens each hardware's own sensors plus, when SubHardware is non-null, the
                    // sensors of every sub-hardware. This lets mainboard fans, which sit under
                    // sub-hardware, be matched too.
                    var allcost = hardwareEntries.SelectMany(hardware =>
                    {
                        if (hardware.SubHardware != null)
                        {
                            return hardware.SensorEntries.Concat(hardware.SubHardware.SelectMany(
                                subHardware => { return subHardware.SensorEntries; }));
                        }

                        return hardware.SensorEntries;
                    });

                    // This is a deferred query. It is re-enumerated for every sensor in the loop
                    // below, scanning all monitors of all hardware in the current HardwareLog.
                    var test = HardwareLog.SelectMany(x => x.Value.Monitors);
                    foreach (var sensor in allcost)
                    {
                        // When no monitor has this identifier, FirstOrDefault yields a default
                        // pair whose Value is null. The null-conditional below then skips the
                        // sensors that GetLayout filtered out, such as non-core CPU sensors.
                        var targeMonitor =
                            test.Where(x => x.Key == sensor.Identifier).FirstOrDefault();

                        // A null reading is stored as 0, so each update still adds one point for
                        // every matched sensor.
                        targeMonitor.Value?.Values.Add(sensor.Value ?? 0);
                    }
                });
            });

            // Builds the first layout from the entries available at construction time.
            if (HardwareLog == null)
            {
                HardwareLog = GetLayout(hardwareMonitor.HardwareEntries);
            }
        }

        public void Handle(LanguageChangedEventMessage message)
        {
            // Titles are composed from Language strings when the layout is built, so only a
            // rebuild shows the new language. The rebuilt layout holds new MonitorBindingModel
            // objects, and readings already appended to the old ones stay with the old dictionary.
            HardwareLog = GetLayout(hardwareMonitor.HardwareEntries);
        }

        /// <summary>
        /// Only CPU, Nvidia GPU, mainboard, RAM and HDD/SSD entries produce an entry; every other
        /// hardware type is left out. When several hardware entries share an identifier, the first
        /// one wins and the later ones are dropped. Within a single hardware, a repeated sensor
        /// identifier makes Dictionary.Add throw an ArgumentException.
        /// </summary>
        public Dictionary<string, HardwareBindingModel> GetLayout(IEnumerable<IHardwareEntry> hardwareEntries)
        {
            var data = new Dictionary<string, HardwareBindingModel>();

            #region 排列硬件顺序

            foreach (var hardware in hardwareEntries)
            {
                // For a CPU, only per-core clock and load sensors (those whose name contains "CPU
                // Core") are kept. They are numbered in the order they are listed, so the third
                // matching clock sensor gets the title "#3".
                if (hardware.HardwareType == HardwareEntryType.Cpu)
                {
                    var monitors = new Dictionary<string, MonitorBindingModel>();
                    var coreClock = new List<ISensorEntry>();
                    var coreLoads = new List<ISensorEntry>();
                    var coreTemps = new List<ISensorEntry>();
                    foreach (var sensor in hardware.SensorEntries)
                    {
                        if (sensor.SensorType == SensorEntryType.Clock && sensor.Name.Contains("CPU Core"))
                        {
                            coreClock.Add(sensor);
                        }

                        if (sensor.SensorType == SensorEntryType.Load && sensor.Name.Contains("CPU Core"))
                        {
                            coreLoads.Add(sensor);
                        }

                        // Which temperatures are kept depends on the hardware name. For Intel,
                        // only "CPU Core" temperatures are kept. For any other CPU, every
                        // temperature is kept except names containing "Max" or "Average".
                        if (hardware.Name.Contains("Intel"))
                        {
                            if (sensor.Name.Contains("CPU Core") && sensor.SensorType == SensorEntryType.Temperature)
                            {
                                coreTemps.Add(sensor);
                            }
                        }
                        else
                        {
                            if (sensor.SensorType == SensorEntryType.Temperature && !sensor.Name.Contains("Max") &&
                                !sensor.Name.Contains("Average"))
                            {
                                coreTemps.Add(sensor);
                            }
                        }
                    }
                    
                    for (int i = 0; i < coreClock.Count; i++)
                    {
                        monitors.Add(coreClock[i].Identifier, new MonitorBindingModel
                        {
                            Title = $"{Language.Monitor_BS0006} #{i + 1} {Language.Monitor_BS0000} ",
                            Maximum = coreClock[i].Maximum,
                            Unit = "MHz",
                        });
                    }

                    for (int i = 0; i < coreLoads.Count; i++)
                    {
                        monitors.Add(coreLoads[i].Identifier, new MonitorBindingModel
                        {
                            Title = $"{Language.Monitor_BS0006} #{i + 1} {Language.Monitor_BS0002}",
                            Maximum = coreLoads[i].Maximum,
                            Unit = "%"
                        });
                    }

                    if (hardware.Name.Contains("Intel"))
                    {
                        for (int i = 0; i < coreTemps.Count; i++)
                        {
                            monitors.Add(coreTemps[i].Identifier, new MonitorBindingModel
                            {
                                Title = $"{Language.Monitor_BS0006} #{i + 1} {Language.Monitor_BS0005}",
                                Maximum = coreTemps[i].Maximum,
                                Unit = "°C"
                            });
                        }
                    }
                    else
                    {
                        // Non-Intel titles reuse the sensor name: "CPU" is removed and "Core"
                        // becomes Monitor_BS0006. For example, "CPU Core #2" becomes " " +
                        // Monitor_BS0006 + " #2", followed by a space and Monitor_BS0005. An empty
                        // name gives just a space and Monitor_BS0005.
                        for (int i = 0; i < coreTemps.Count; i++)
                        {
                            string name = "";
                            if (!string.IsNullOrEmpty(coreTemps[i].Name))
                            {
                                name = coreTemps[i].Name.Replace("CPU", "");
                                name = name.Replace("Core", Language.Monitor_BS0006);
                            }
                            monitors.Add(coreTemps[i].Identifier, new MonitorBindingModel
                            {
                                Title = name + " " + Language.Monitor_BS0005,
                                Maximum = coreTemps[i].Maximum,
                                Unit = "°C"
                            });
                        }
                    }

                    var hardwareBinding = new HardwareBindingModel()
                    {
                        Name = hardware.Name,
                        Monitors = monitors,
                    };
                    // Keeps only the first hardware with this identifier; a later duplicate is
                    // ignored.
                    if (!data.ContainsKey(hardware.Identifier))
                    {
                        data.Add(hardware.Identifier, hardwareBinding);
                    }
                }

                if (hardware.HardwareType == HardwareEntryType.GpuNvidia)
                {
                    // For an Nvidia GPU, every sensor is kept. Its unit comes from the sensor
                    // type, and its name is partly localized.
                    var monitors = new Dictionary<string, MonitorBindingModel>();
                    foreach (var sensor in hardware.SensorEntries)
                    {
                        var monitor = new MonitorBindingModel()
                        {
                            Title = sensor.Name,
                            Maximum = sensor.Maximum,
                        };
                        monitor.Unit = GetSensorTypeUnit(sensor.SensorType);
                        // Only the first matching phrase in this chain is replaced. Longer phrases
                        // are tested before their prefixes ("Fan Level" before "Fan", "Power
                        // Level" before "Power"); otherwise "Fan Level" would become the fan-speed
                        // text followed by " Level". A name that matches no phrase keeps the
                        // sensor's own text.
                        if (monitor.Title.Contains("Fan Level"))
                        {
                            monitor.Title = monitor.Title.Replace("Fan Level", Language.Monitor_BS0007 + Language.Monitor_BS0010);
                        }
                        else if (monitor.Title.Contains("Fan"))
                        {
                            monitor.Title = monitor.Title.Replace("Fan", Language.Monitor_BS0007 + Language.Monitor_BS0008);
                        }
                        else if (monitor.Title.Contains("Core Clock"))
                        {
                            monitor.Title = monitor.Title.Replace("Core Clock", Language.Monitor_BS0006 + Language.Monitor_BS0000);
                        }
                        else if (monitor.Title.Contains("Memory Clock"))
                        {
                            monitor.Title = monitor.Title.Replace("Memory Clock", Language.Monitor_BS0001);
                        }
                        else if (monitor.Title.Contains("Core Load"))
                        {
                            monitor.Title = monitor.Title.Replace("Core Load", Language.Monitor_BS0006 + Language.Monitor_BS0002);
                        }
                        else if (monitor.Title.Contains("Memory Load"))
                        {
                            monitor.Title = monitor.Title.Replace("Memory Load", Language.Monitor_BS0003);
                        }
                        else if (monitor.Title.Contains("Memory Usage"))
                        {
                            monitor.Title = monitor.Title.Replace("Memory Usage", Language.Monitor_BS0004);
                        }
                        else if (monitor.Title.Contains("Power Level"))
                        {
                            monitor.Title = monitor.Title.Replace("Power Level", Language.Monitor_BS0011 + Language.Monitor_BS0010);
                        }
                        else if (monitor.Title.Contains("Power"))
                        {
                            monitor.Title = monitor.Title.Replace("Power", Language.Monitor_BS0011);
                        }
                        else if (monitor.Title.Contains("Temp"))
                        {
                            monitor.Title = monitor.Title.Replace("Temp", Language.Monitor_BS0006 + Language.Monitor_BS0005);
                        }
                        else if (monitor.Title.Contains("Core Vol"))
                        {
                            monitor.Title = monitor.Title.Replace("Core Vol", Language.Monitor_BS0012);
                        }

                        monitors.Add(sensor.Identifier, monitor);
                    }

                    var hardwareBinding = new HardwareBindingModel()
                    {
                        Name = hardware.Name,
                        Monitors = monitors,
                    };
                    if (!data.ContainsKey(hardware.Identifier))
                    {
                        data.Add(hardware.Identifier, hardwareBinding);
                    }
                }

                if (hardware.HardwareType == HardwareEntryType.Mainboard)
                {
                    // For the mainboard, fans are collected only from its sub-hardware; the
                    // mainboard's own sensors are not read. SubHardware must be non-null here.
                    var mainboard = hardware;
                    var sensors = new List<ISensorEntry>();
                    foreach (var subHardware in mainboard.SubHardware)
                    {
                        for (int i = 0; i < subHardware.SensorEntries.Count; i++)
                        {
                            var sensor = subHardware.SensorEntries[i];
                            if (sensor.SensorType == SensorEntryType.Fan)
                            {
                                sensors.Add(sensor);
                            }
                        }
                    }

                    var monitors = new Dictionary<string, MonitorBindingModel>();
                    for (int i = 0; i < sensors.Count; i++)
                    {
                        var name = sensors[i].Name;
                        // The fan number defaults to the 1-based position among the collected
                        // fans. It is replaced by the digits right after the first '#' when there
                        // are any: "Fan #3" gives 3 even if it is the first fan found, and "Fan
                        // #12a" gives 12. "Fan #" fails the length test and "Fan #x" yields no
                        // digits, so both keep the position.
                        var its = (i + 1);
                        if (name.IndexOf('#') >= 0 && name.Count() > name.IndexOf('#') + 1)
                        {
                            var digits = new string(name.Skip(name.IndexOf('#') + 1).TakeWhile(char.IsDigit).ToArray());
                            if (int.TryParse(digits, out var number))
                            {
                                its = number;
                            }
                        }

                        monitors.Add(sensors[i].Identifier, new MonitorBindingModel
                        {
                            Title = $"{Language.Monitor_BS0007} #{its} {Language.Monitor_BS0008}",
                            Maximum = sensors[i].Maximum,
                            Unit = "RPM"
                        });
                    }

                    var hardwareBinding = new HardwareBindingModel()
                    {
                        Name = hardware.Name,
                        Monitors = monitors,
                    };
                    if (!data.ContainsKey(hardware.Identifier))
                    {
                        data.Add(hardware.Identifier, hardwareBinding);
                    }
                }

                if (hardware.HardwareType == HardwareEntryType.Ram)
                {
                    // For RAM, only a Load sensor named exactly "Load" and a Data sensor named
                    // exactly "Usage" are kept. Both get the same Monitor_BS0009 title and differ
                    // only in their unit.
                    var monitors = new Dictionary<string, MonitorBindingModel>();
                    foreach (var sensor in hardware.SensorEntries)
                    {
                        if (sensor.Name == "Load" && sensor.SensorType == SensorEntryType.Load)
                        {
                            monitors.Add(sensor.Identifier, new MonitorBindingModel()
                            {
                                Title = Language.Monitor_BS0009,
                                Maximum = sensor.Maximum,
                                Unit = "%"
                            });
                        }

                        if (sensor.Name == "Usage" && sensor.SensorType == SensorEntryType.Data)
                        {
                            monitors.Add(sensor.Identifier, new MonitorBindingModel()
                            {
                                Title = Language.Monitor_BS0009,
                                Maximum = sensor.Maximum,
                                Unit = "GB"
                            });
                        }
                    }

                    var hardwareBinding = new HardwareBindingModel()
                    {
                        Name = hardware.Name,
                        Monitors = monitors,
                    };
                    if (!data.ContainsKey(hardware.Identifier))
                    {
                        data.Add(hardware.Identifier, hardwareBinding);
                    }
                }

                if (hardware.HardwareType == HardwareEntryType.HddSsd)
                {
                    // For an HDD or SSD, every sensor is kept with the unit of its type, and only
                    // the word "Temperature" in its name is localized.
                    var monitors = new Dictionary<string, MonitorBindingModel>();
                    foreach (var sensor in hardware.SensorEntries)
                    {
                        var monitor = new MonitorBindingModel()
                        {
                            Title = sensor.Name,
                            Maximum = sensor.Maximum,
                        };
                        monitor.Unit = GetSensorTypeUnit(sensor.SensorType);
                        if (monitor.Title.Contains("Temperature"))
                        {
                            monitor.Title = monitor.Title.Replace("Temperature", Language.Monitor_BS0005);
                        }

                        monitors.Add(sensor.Identifier, monitor);
                    }

                    var hardwareBinding = new HardwareBindingModel()
                    {
                        Name = hardware.Name,
                        Monitors = monitors,
                    };
                    if (!data.ContainsKey(hardware.Identifier))
                    {
                        data.Add(hardware.Identifier, hardwareBinding);
                    }
                }
            }

            #endregion

            return data;
        }

        /// <summary>
        /// Maps a sensor type to its display unit. Level and Load both show as a percentage, and
        /// any type without a case gets an empty unit.
        /// </summary>
        private string GetSensorTypeUnit(SensorEntryType sensorType)
        {
            switch (sensorType)
            {
                case SensorEntryType.Clock :
                    return "MHz";
                case SensorEntryType.Data :
                    return "GB";
                case SensorEntryType.Fan :
                    return "RPM";
                    
                case SensorEntryType.Level :
                case SensorEntryType.Load :
                    return "%";
                case SensorEntryType.Power :
                    return "W";
                case SensorEntryType.Temperature :
                    return "°C";
                case SensorEntryType.Voltage :
                    return "V";
                default:
                    return "";
            }
            
        }
    }
}
