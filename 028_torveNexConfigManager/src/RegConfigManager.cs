/*
 * Keeps a configuration object as string values under one HKEY_LOCAL_MACHINE key, matching each
 * public property name to a value name by reflection. Only string properties take part, the opened
 * key is closed in a finally block, and errors are logged instead of thrown.
 */
using Castle.Core.Logging;
using Microsoft.Win32;
using System;
using System.Reflection;

namespace torveNex.ConfigManager
{
    internal class RegConfigManager<T> : IConfigManager<T> where T : IRegConfig, new()
    {
        private ILogger logger;
        /// <summary>
        /// The constructor always replaces this initial value with its path argument.
        /// </summary>
        private String Path = @"SOFTWARE\ExampleVendor\torveNex";

        public bool IsDefaultConfig { get; protected set; } = true;

        public RegConfigManager(ILoggerFactory loggerFactory, string path)
        {
            this.logger = loggerFactory.Create(GetType());
            this.Path = path;
            LoadConfig();
        }

        public T Config { get; private set; }

        /// <summary>
        /// Starts from new T(), so a missing key or an unmatched value leaves the initializers in
        /// place. A value is applied only if it exists and its kind is String, so a same-named
        /// DWORD is skipped. IsDefaultConfig turns false once any value is applied.
        /// </summary>
        public void LoadConfig()
        {
            var config = new T();
            var lmKey = Registry.LocalMachine;
            RegistryKey LookKey = null;
            try
            {
                LookKey = lmKey.OpenSubKey(Path);
                if (LookKey != null)
                {
                    foreach (PropertyInfo info in typeof(T).GetProperties())
                    {
                        var rr = LookKey.GetValue(info.Name); //第一自变量为想要查询的键名
                        if (rr != null)
                        {
                            if (info.PropertyType == typeof(String) && LookKey.GetValueKind(info.Name) == RegistryValueKind.String)
                            {
                                info.SetValue(config, rr.ToString());
                                IsDefaultConfig = false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            finally
            {
                if (LookKey != null)
                {
                    LookKey.Close();
                }
            }

            Config = config;
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it. Writing under HKEY_LOCAL_MACHINE normally
        /// needs elevated rights, and a refusal ends up as a logged exception. Null string
        /// properties are not written, so any existing registry value for them is left as it was.
        /// </summary>
        public void SaveConfig()
        {
            if (Config == null)
                return;

            var lmKey = Registry.LocalMachine;
            RegistryKey LookKey = null;
            try
            {
                LookKey = lmKey.CreateSubKey(Path);
                if (LookKey != null)
                {
                    foreach (PropertyInfo info in typeof(T).GetProperties())
                    {
                        if (info.PropertyType == typeof(String))
                        {
                            var value = info.GetValue(Config);
                            if (value != null)
                            {
                                LookKey.SetValue(info.Name, value.ToString()); //第一自变量为键名 第二个为键值
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            finally
            {
                if (LookKey != null)
                {
                    LookKey.Close();
                }
            }
        }
    }
}
