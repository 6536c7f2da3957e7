/*
 * Keeps one object of type T in memory, loads it from a JSON file under the user's application
 * data folder at construction, and writes it back after a quiet period following each change.
 * Every read or change goes through _lock. Get, Set, Update and the Config setter mark the object
 * dirty, and MarkDirty restarts a one-shot timer so a burst of edits costs one write. Save builds
 * the JSON under the lock and writes the file outside it. Loading accepts embedded type names only
 * for types ConfigTypeBinder allows, and an unreadable file is copied to a .bak before defaults
 * replace it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// 配置持久化管理器（带防抖延迟写入 + 类型化 TypeNameHandling）
    /// </summary>
    public class ConfigPersister<T> : IDisposable where T : class, new()
    {
        private readonly object _lock = new object();
        private readonly string _filePath;
        private T _config;
        private readonly Timer _saveTimer;
        private readonly int _debounceMs;
        /// <summary>
        /// True when memory holds changes the file lacks; Save clears it once the JSON is built,
        /// and a failed write sets it again.
        /// </summary>
        private bool _isDirty;

        public T Config
        {
            get
            {
                lock (_lock)
                {
                    return _config;
                }
            }
            set
            {
                lock (_lock)
                {
                    // A null assignment becomes a fresh default T, and every other assignment to
                    // _config is non-null, so _config is never null after construction.
                    _config = value ?? new T();
                    MarkDirty();
                }
            }
        }

        public ConfigPersister(string fileName, string subDir = "Configs", int debounceMs = 500)
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Example: fileName "X.json" with subDir "Configs" gives
            // AppData\torveNex\Notebook\Configs\X.json.
            _filePath = Path.Combine(appData, "torveNex", "Notebook", subDir, fileName);
            _debounceMs = debounceMs;
            // The timer starts disarmed (infinite due time and period); only MarkDirty arms it,
            // and then for a single shot.
            _saveTimer = new Timer(OnTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            // Load runs before the constructor returns, so Config is populated as soon as the
            // object exists.
            Load();
        }

        /// <summary>
        /// Reads through getter; when that yields null, stores defaultValue through setter and
        /// schedules a save, so the default also reaches the file. For a non-nullable value type
        /// TValue the null test is never true, so defaultValue is not used there.
        /// </summary>
        public TValue Get<TValue>(Func<T, TValue> getter, Action<T, TValue> setter, TValue defaultValue)
        {
            lock (_lock)
            {
                var current = getter(_config);
                if (current == null)
                {
                    setter(_config, defaultValue);
                    MarkDirty();
                    return defaultValue;
                }
                return current;
            }
        }

        public void Set<TValue>(Action<T, TValue> setter, TValue value)
        {
            lock (_lock)
            {
                setter(_config, value);
                MarkDirty();
            }
        }

        public void Update(Action<T> updateAction)
        {
            if (updateAction == null) return;

            lock (_lock)
            {
                updateAction(_config);
                MarkDirty();
            }
        }

        private void MarkDirty()
        {
            _isDirty = true;
            // Each call pushes the due time back by _debounceMs: with 500 ms, edits at 0, 200 and
            // 400 ms give one write at about 900 ms.
            _saveTimer.Change(_debounceMs, Timeout.Infinite);
        }

        private void Load()
        {
            try
            {
                // A missing file is created straight away with the defaults of a new T, through
                // Save rather than through the timer.
                if (!File.Exists(_filePath))
                {
                    lock (_lock)
                    {
                        _config = new T();
                    }
                    _isDirty = true;
                    Save();
                    return;
                }

                string json = File.ReadAllText(_filePath);
                // An empty or whitespace-only file yields defaults but is not marked dirty, so the
                // file stays as it is until the first change.
                if (string.IsNullOrWhiteSpace(json))
                {
                    lock (_lock)
                    {
                        _config = new T();
                    }
                    return;
                }

                // TypeNameHandling.Auto honours $type entries in the JSON; ConfigTypeBinder
                // rejects any named type outside its allowed set by throwing, which lands in the
                // catch below.
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    NullValueHandling = NullValueHandling.Ignore,
                    SerializationBinder = new ConfigTypeBinder()
                };

                var loaded = JsonConvert.DeserializeObject<T>(json, settings);
                lock (_lock)
                {
                    _config = loaded ?? new T();
                }
            }
            catch
            {
                // Any failure here (read, parse or a rejected type) keeps the bad file as .bak
                // before defaults take over, since any later save overwrites the original.
                KeepUnreadableCopy(_filePath);
                lock (_lock)
                {
                    _config = new T();
                }
            }
        }

        /// <summary>
        /// Keeps a copy of an unreadable config file, so the next save does not lose its contents.
        /// </summary>
        internal static void KeepUnreadableCopy(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    // The copy replaces an earlier .bak, so only the latest unreadable file is
                    // kept; a failure to copy is ignored.
                    File.Copy(filePath, filePath + ".bak", true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the debounce period ends; exceptions are swallowed so
        /// they do not escape the timer thread.
        /// </summary>
        private void OnTimerCallback(object state)
        {
            try
            {
                Save();
            }
            catch
            {
                // 防止静默崩溃
            }
        }

        public void Save()
        {
            string json;
            lock (_lock)
            {
                // With no pending change, Save returns without touching the file.
                if (!_isDirty) return;

                // Type names are written under the same Auto setting that Load reads with, so Load
                // can rebuild a derived type the binder allows.
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    Formatting = Formatting.Indented,
                    NullValueHandling = NullValueHandling.Ignore
                };

                json = JsonConvert.SerializeObject(_config, settings);
                // Cleared together with taking the snapshot, so a change made while the file is
                // being written marks it dirty again and rearms the timer.
                _isDirty = false;
            }

            try
            {
                string directory = Path.GetDirectoryName(_filePath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                File.WriteAllText(_filePath, json);
            }
            catch
            {
                lock (_lock)
                {
                    // A failed write restores the flag but does not rearm the timer; the data is
                    // retried on the next change or at Dispose.
                    _isDirty = true;
                }
            }
        }

        public void Dispose()
        {
            // The timer is disposed first so no further callback is queued, then any pending
            // change is written synchronously.
            _saveTimer?.Dispose();
            if (_isDirty)
            {
                Save();
            }
        }

        /// <summary>
        /// 仅解析本程序自身程序集中的类型（及其数组、泛型集合和基础值类型）
        /// </summary>
        internal sealed class ConfigTypeBinder : DefaultSerializationBinder
        {
            /// <summary>
            /// For an assembly named A.B.C the prefix is "A.", so any assembly whose name begins
            /// with "A." counts as the program's own.
            /// </summary>
            private static readonly string RootName =
                typeof(ConfigPersister<T>).Assembly.GetName().Name.Split('.')[0] + ".";

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The base binder resolves the name; the result must then pass IsKnownType or
                // loading fails with a JsonSerializationException.
                Type type = base.BindToType(assemblyName, typeName);
                if (!IsKnownType(type))
                {
                    throw new JsonSerializationException("Type '" + typeName + "' is not allowed in configuration files.");
                }
                return type;
            }

            private static bool IsKnownType(Type type)
            {
                // Arrays are judged by their element type, so int[] and arrays of the program's
                // own types pass.
                if (type.IsArray)
                    return IsKnownType(type.GetElementType());
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                    type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                    return true;
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // A generic type passes when its definition comes from
                    // System.Collections.Generic, is Nullable<>, or is the program's own, and
                    // every type argument passes in turn: List<int> and Dictionary<string, Guid>
                    // pass, while a generic argument from another library fails.
                    bool knownDefinition = definition.Namespace == "System.Collections.Generic" ||
                                           definition == typeof(Nullable<>) ||
                                           IsOwnAssembly(definition);
                    return knownDefinition && type.GetGenericArguments().All(IsKnownType);
                }
                // Any remaining class or struct passes only if its assembly name carries the
                // program's prefix.
                return IsOwnAssembly(type);
            }

            private static bool IsOwnAssembly(Type type)
            {
                return type.Assembly.GetName().Name.StartsWith(RootName, StringComparison.Ordinal);
            }
        }
    }
}
