/*
 * Reads and writes configuration objects as JSON files with Newtonsoft.Json, and logs problems
 * through the injected logger instead of throwing. LoadConfig always leaves the caller's reference
 * non-null and returns true only when the file existed and parsed to an object. SaveConfig creates
 * any missing parent directory before it writes.
 */
using Castle.Core.Logging;
using Newtonsoft.Json;
using System;
using System.IO;

namespace torveNex.ConfigManager
{
    public class BaseConfigManager
    {
        protected ILogger logger;

        public BaseConfigManager(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns false for a missing file, for JSON that deserializes to null (for example the
        /// literal null), or for any exception. In each false case except an exception, config is
        /// set to a fresh new T(). On an exception config keeps its incoming value, and the finally
        /// block replaces it only if it is still null.
        /// </summary>
        public bool LoadConfig<T>(string path, ref T config) where T : IConfig, new()
        {
            bool result = false;
            try
            {
                if (File.Exists(path))
                {
                    String content = File.ReadAllText(path);
                    config = JsonConvert.DeserializeObject<T>(content);
                    if (config == null)
                        logger.Error($"{path}的内容异常，无法提取");
                    result = config != null;
                    config = config != null ? config : new T();
                }
                else
                {
                    logger.Error($"未发现文件{ path }设置配置文件为默认配置");
                    config = new T();
                }
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            finally
            {
                if (config == null)
                {
                    result = false;
                    config = new T();
                }
            }
            return result;
        }

        public bool SaveConfig<T>(string path, T config) where T : IConfig, new()
        {
            bool result = false;
            try
            {
                string dirPath = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                string content = JsonConvert.SerializeObject(config);
                File.WriteAllText(path, content);
                result = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
            return result;
        }
    }
}
