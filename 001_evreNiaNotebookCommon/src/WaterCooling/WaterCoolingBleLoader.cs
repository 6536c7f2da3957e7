/*
 * Loads the Bluetooth support assemblies by reflection from two folders under the application base
 * directory and hands their types back through the shared Bluetooth contracts. A process-wide
 * AssemblyResolve handler is installed before the first load, so the loaded assemblies can find
 * their dependencies in the same folders. Each loader instance caches its two assemblies and its
 * product registry. State queries, watching, scanner creation and sleep disconnects go through the
 * WinRT assembly, while protocol creation goes through a registry filled from the water-cooling
 * assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using evreNia.Notebook.Contracts.Bluetooth;
using evreNia.Notebook.Contracts.Bluetooth.WaterCooling;

namespace evreNia.Notebook.Common.WaterCooling
{
    /// <summary>
    /// 水冷蓝牙模块运行时加载器（协议注册通过 <see cref="BleProductRegistry"/>）。
    /// </summary>
    public sealed class WaterCoolingBleLoader
    {
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Probe paths are built from the base directory once, when the type initializes, and are
        /// searched in array order. The first folder that has the file wins.
        /// </summary>
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string[] ProbeDirectories =
        {
            Path.Combine(BaseDir, "evreNia", "Bluetooth"),
            Path.Combine(BaseDir, "evreNia", "Notebook", "WaterCooling")
        };

        /// <summary>
        /// Process-wide flag, so the resolve handler is attached at most once however many loaders
        /// exist.
        /// </summary>
        private static bool _resolveInstalled;

        private Assembly _winRtAssembly;
        private Assembly _waterCoolingAssembly;
        private BleProductRegistry _registry;

        public static void EnsureAssemblyResolve()
        {
            // The unlocked check skips the lock once the handler is installed. The second check
            // inside the lock stops two racing threads from both attaching it.
            if (_resolveInstalled)
            {
                return;
            }

            lock (SyncRoot)
            {
                if (_resolveInstalled)
                {
                    return;
                }

                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                _resolveInstalled = true;
            }
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name);
            // Matches by simple name only, ignoring version and culture. So a request for any
            // version of an already loaded assembly gets that loaded copy.
            foreach (var loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(loaded.GetName().Name, name.Name, StringComparison.Ordinal))
                {
                    return loaded;
                }
            }

            var fileName = name.Name + ".dll";
            foreach (var directory in ProbeDirectories)
            {
                var path = Path.Combine(directory, fileName);
                if (File.Exists(path))
                {
                    return Assembly.LoadFrom(path);
                }
            }

            // Returning null lets the runtime go on with its own failure handling for the
            // unresolved name.
            return null;
        }

        /// <summary>
        /// Loaded on first use and cached per instance without locking. If the load throws, the
        /// field stays null and the next call tries again.
        /// </summary>
        private Assembly GetWinRtAssembly()
        {
            if (_winRtAssembly != null)
            {
                return _winRtAssembly;
            }

            _winRtAssembly = LoadAssembly("evreNia.Bluetooth.WinRT");
            return _winRtAssembly;
        }

        private Assembly GetWaterCoolingAssembly()
        {
            if (_waterCoolingAssembly != null)
            {
                return _waterCoolingAssembly;
            }

            _waterCoolingAssembly = LoadAssembly("evreNia.Bluetooth.WaterCooling");
            return _waterCoolingAssembly;
        }

        private static Assembly LoadAssembly(string assemblyName)
        {
            // The handler is installed before loading, so references inside the newly loaded
            // assembly can resolve from the probe folders.
            EnsureAssemblyResolve();
            var fileName = assemblyName + ".dll";
            foreach (var directory in ProbeDirectories)
            {
                var path = Path.Combine(directory, fileName);
                if (File.Exists(path))
                {
                    return Assembly.LoadFrom(path);
                }
            }

            // Reached only when neither probe folder contains the DLL.
            throw new FileNotFoundException($"未找到蓝牙程序集: {assemblyName}", fileName);
        }

        public async Task<EnumBTState> GetBluetoothStateAsync()
        {
            var helper = GetWinRtAssembly().GetType("evreNia.Bluetooth.WinRT.BluetoothHelper", true);
            var method = helper.GetMethod(
                "IsBluetoothEnabledAsync",
                BindingFlags.Public | BindingFlags.Static);
            if (method == null)
            {
                throw new MissingMethodException(helper.FullName, "IsBluetoothEnabledAsync");
            }

            // Awaiting the returned task rethrows any exception from the helper.
            var task = (Task)method.Invoke(null, null);
            await task.ConfigureAwait(false);
            // Result is read by reflection because the generic task type is not known here.
            // Convert.ToInt32 turns the raw value into the enum's underlying number; for example,
            // a Boolean true becomes 1.
            var resultProperty = task.GetType().GetProperty("Result");
            var raw = resultProperty.GetValue(task);
            return (EnumBTState)Convert.ToInt32(raw);
        }

        public async Task<IDisposable> WatchBluetoothStateAsync(Action<EnumBTState> onStateChanged)
        {
            if (onStateChanged == null)
            {
                throw new ArgumentNullException(nameof(onStateChanged));
            }

            var helper = GetWinRtAssembly().GetType("evreNia.Bluetooth.WinRT.BluetoothHelper", true);
            var method = helper.GetMethod(
                "WatchBluetoothStateAsync",
                BindingFlags.Public | BindingFlags.Static);
            if (method == null)
            {
                throw new MissingMethodException(helper.FullName, "WatchBluetoothStateAsync");
            }

            // The helper is called with a plain int callback, so this adapter casts each reported
            // number to EnumBTState before passing it on.
            Action<int> bridge = state => onStateChanged((EnumBTState)state);
            var task = (Task)method.Invoke(null, new object[] { bridge });
            await task.ConfigureAwait(false);
            var resultProperty = task.GetType().GetProperty("Result");
            // A null or non-disposable result is replaced with the no-op instance, so callers
            // always get something they can dispose.
            return resultProperty.GetValue(task) as IDisposable ?? EmptyWatchDisposable.Instance;
        }

        public IBleScanner CreateScanner()
        {
            var type = GetWinRtAssembly().GetType("evreNia.Bluetooth.WinRT.WinRTBleScanner", true);
            // Needs a public parameterless constructor and gives a new scanner on every call.
            return (IBleScanner)Activator.CreateInstance(type);
        }

        public BleProductRegistry GetProductRegistry()
        {
            if (_registry != null)
            {
                return _registry;
            }

            var registry = new BleProductRegistry();
            registry.RegisterFromAssembly(GetWaterCoolingAssembly());
            // Cached only after registration finishes, so a failed RegisterFromAssembly leaves the
            // cache empty for a retry.
            _registry = registry;
            return _registry;
        }

        public async Task DisconnectDeviceForSleepAsync(IBluetoothDevice device)
        {
            // A null device is treated as nothing to disconnect.
            if (device == null)
            {
                return;
            }

            // Prefers a public parameterless DisconnectForSleepAsync on the device's runtime type
            // when it exists. Otherwise it falls back to the interface's DisconnectAsync.
            var method = device.GetType().GetMethod(
                "DisconnectForSleepAsync",
                BindingFlags.Public | BindingFlags.Instance);
            if (method != null)
            {
                var task = (Task)method.Invoke(device, null);
                await task.ConfigureAwait(false);
                return;
            }

            await device.DisconnectAsync().ConfigureAwait(false);
        }

        public IWaterCoolingProtocol CreateProtocol(IBluetoothDevice device, IBleProductMatcher matcher)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            if (matcher == null)
            {
                throw new ArgumentNullException(nameof(matcher));
            }

            var registry = GetProductRegistry();
            // A null result or one of another type both become an InvalidCastException rather than
            // a null return.
            return registry.CreateProtocol(matcher, device) as IWaterCoolingProtocol
                   ?? throw new InvalidCastException("CreateProtocol 未返回 IWaterCoolingProtocol 实例");
        }

        private sealed class EmptyWatchDisposable : IDisposable
        {
            public static readonly EmptyWatchDisposable Instance = new EmptyWatchDisposable();

            public void Dispose()
            {
            }
        }
    }
}
