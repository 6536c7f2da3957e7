/*
 * Keeps one configuration object of type T in memory, loaded from a JSON file under the user's
 * roaming application-data folder, and writes it back after a quiet period. Update runs the
 * caller's change under _lock, marks the object dirty and restarts a one-shot timer, so a burst of
 * updates gives a single write; it then hands a fresh deep copy to ConfigChanged outside the lock.
 * Save serializes under the lock, clears the dirty flag and writes outside it; a failed write sets
 * the flag again, so a later Save or Dispose retries. Load runs once from the constructor: a
 * missing file gets defaults written at once, while an empty or unreadable file leaves defaults in
 * memory only.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// 工业级配置持久化器(V2)
    /// 职责:管理配置文件的自动加载、防抖静默保存、线程安全访问及突变通知
    /// </summary>
    /// <typeparam name="T">配置类类型</typeparam>
    public class ConfigPersisterV2<T> : IDisposable where T : class, new()
    {
        private readonly string _filePath;
        /// <summary>
        /// Guards _config and _isDirty between caller threads and the timer's thread-pool callback.
        /// </summary>
        private readonly object _lock = new object();
        private T _config;

        // 防抖定时器(避免频繁 IO)
        private readonly Timer _saveTimer;
        /// <summary>
        /// Quiet period after the last MarkDirty before the timer fires; every change restarts the
        /// countdown.
        /// </summary>
        private readonly int _debounceMs;
        /// <summary>
        /// Set by MarkDirty and by failed writes, cleared by Save once the JSON is taken; Save
        /// writes nothing while it is false.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// 配置发生变更后触发的事件(携带配置副本)
        /// </summary>
        public event Action<T> ConfigChanged;

        /// <summary>
        /// 初始化配置持久化服务
        /// </summary>
        /// <param name="fileName">文件名(如 "Settings.json")</param>
        /// <param name="subDir">子目录名</param>
        /// <param name="debounceMs">保存防抖延迟(毫秒)</param>
        public ConfigPersisterV2(string fileName, string subDir = "Configs", int debounceMs = 500)
        {
            string baseDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // 配置目录:[用户数据目录]/torveNex/Notebook/[子目录]
            _filePath = Path.Combine(baseDir, "torveNex", "Notebook", subDir, fileName);

            _debounceMs = debounceMs;
            // Created disarmed (due time and period both Infinite), so it fires only after
            // MarkDirty arms it, and only once per arming.
            _saveTimer = new Timer(OnTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            // Every path through Load assigns _config, so GetClone and Update can use it as soon
            // as the constructor returns.
            Load();
        }

        /// <summary>
        /// 获取配置对象的深拷贝副本(调用方可自由读写,不影响内存级配置)
        /// </summary>
        public T GetClone()
        {
            lock (_lock)
            {
                // Deep copy by a JSON round trip with default settings, so edits the caller makes
                // to the copy never reach _config.
                string json = JsonConvert.SerializeObject(_config);
                return JsonConvert.DeserializeObject<T>(json) ?? new T();
            }
        }

        /// <summary>
        /// 在线程安全的情况下更新配置并触发防抖保存与事件通知
        /// </summary>
        /// <param name="updateAction">对配置进行修改的动作</param>
        public void Update(Action<T> updateAction)
        {
            // A null action changes nothing, schedules no save and raises no event.
            if (updateAction == null) return;

            lock (_lock)
            {
                // The action runs while _lock is held: Update, GetClone and Save on other threads
                // wait until it returns.
                updateAction(_config);
                MarkDirty();
            }

            // The copy is taken under a second, separate lock, so an Update from another thread
            // can land in between and show up in this event's copy.
            var clone = GetClone();
            ConfigChanged?.Invoke(clone);
        }

        /// <summary>
        /// 标记配置已修改,触发防抖计时器
        /// </summary>
        private void MarkDirty()
        {
            _isDirty = true;
            // Change resets the due time on each call: with a 500 ms debounce, updates at 0, 300
            // and 600 ms give one save at about 1100 ms.
            _saveTimer.Change(_debounceMs, Timeout.Infinite); // 防抖
        }

        /// <summary>
        /// 从本地文件加载配置
        /// </summary>
        private void Load()
        {
            try
            {
                if (!File.Exists(_filePath))
                {
                    lock (_lock)
                    {
                        _config = new T();
                    }
                    // Save returns early unless the flag is set, so it must be raised before this
                    // call.
                    _isDirty = true; // 触发一次初始保存写文件
                    Save();
                    return;
                }

                string json = File.ReadAllText(_filePath);
                // A whitespace-only file gives defaults in memory only; nothing is written until
                // the next change or Save.
                if (string.IsNullOrWhiteSpace(json))
                {
                    lock (_lock)
                    {
                        _config = new T();
                    }
                    return;
                }

                // $type fields are read, limited by the binder to the types ConfigPersister allows.
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    NullValueHandling = NullValueHandling.Ignore,
                    SerializationBinder = new ConfigPersister<T>.ConfigTypeBinder()
                };

                var loadedConfig = JsonConvert.DeserializeObject<T>(json, settings);
                lock (_lock)
                {
                    // File content "null" deserializes to null and falls back to defaults here.
                    _config = loadedConfig ?? new T();
                }
            }
            catch
            {
                // 静默容错:加载失败(如文件损坏或权限问题)回退到默认初始化配置,保证业务主流程不中断
                ConfigPersister<T>.KeepUnreadableCopy(_filePath);
                lock (_lock)
                {
                    // Any read or parse failure leaves defaults in memory; the damaged file is
                    // kept as a .bak copy before the next save overwrites it.
                    _config = new T();
                }
            }
        }

        /// <summary>
        /// 定时器回调方法
        /// </summary>
        private void OnTimerCallback(object state)
        {
            try
            {
                // Save catches its own IO errors; this catch covers what escapes it, such as a
                // serialization exception thrown inside the lock, which also leaves the dirty flag
                // set.
                Save();
            }
            catch
            {
                // 静默容错:防止定时器后台线程的异常导致进程崩溃
            }
        }

        /// <summary>
        /// 保存配置到本地文件(写入失败时静默容错并保留脏标记)
        /// </summary>
        public void Save()
        {
            string json;
            lock (_lock)
            {
                // When nothing is dirty there is no serialization and no IO, so repeated calls
                // cost little.
                if (!_isDirty) return;

                // TypeNameHandling.Auto writes $type only where a runtime type differs from the
                // declared one, which Load's binder reads back.
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    Formatting = Formatting.Indented,
                    NullValueHandling = NullValueHandling.Ignore
                };

                json = JsonConvert.SerializeObject(_config, settings);
                // Cleared before the write, so an Update during the write marks the config dirty
                // again and schedules another save instead of being lost.
                _isDirty = false;
            }

            try
            {
                // 确保目录存在
                var dir = Path.GetDirectoryName(_filePath);
                // CreateDirectory also creates every missing parent folder.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.WriteAllText(_filePath, json);
            }
            catch
            {
                // 静默容错:保存本地配置文件时遇到 IO 冲突(如只读或磁盘写满),重置脏标记为待写入,等待重试,保证进程不遭到级联崩溃
                lock (_lock)
                {
                    // The timer is not re-armed here, so the retry waits for the next Update, Save
                    // or Dispose.
                    _isDirty = true;
                }
            }
        }

        public void Dispose()
        {
            // The timer goes first so it cannot be armed again; pending changes then go through a
            // direct Save.
            _saveTimer?.Dispose();

            // 如果还有未保存的修改,在卸载前强制保存
            if (_isDirty)
            {
                Save();
            }
        }
    }
}
