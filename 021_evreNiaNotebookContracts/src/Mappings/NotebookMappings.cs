/*
 * Maps a notebook product name to a model key and, through that key, to its SDK family, UI type,
 * localized device name and background resource. MatchKey is the shared step: it keeps only keys
 * of _sdkMap and picks the one whose words form the longest tail of the name. Every other lookup
 * calls it first, then reads _sdkMap, _uiMap, the resource file or the static model arrays. So a
 * new model needs a constant and an _sdkMap entry before any other table can see it. All state is
 * static, and a duplicate key in a map initializer throws when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;

namespace evreNia.Notebook.Contracts.Mappings
{
    public class NotebookMappings
    {
        // ==================== 资源字段 ====================
        public const string P15_23 = "P15 23";
        /// <summary>
        /// Each value is a space-separated model key. MatchKey compares it word by word,
        /// case-sensitively, with the tail of a product name, and the same string names the
        /// resource entry that holds the localized device name.
        /// </summary>
        public const string P15_24 = "P15 24";
        public const string P16_23 = "P16 23";
        public const string P16_24 = "P16 24";
        public const string N14_24 = "N14 24";
        public const string N14_25 = "N14 25";
        public const string X17_AT_23 = "X17 AT 23";
        public const string X17_XS_22 = "X17 XS 22";
        public const string X17_PRO_23 = "X17 Pro 23";
        /// <summary>
        /// This key and the one above end in different words, so a name ending in the three-word
        /// key never also matches this two-word one.
        /// </summary>
        public const string X17_PRO = "X17 Pro";
        public const string X16_PRO_23 = "X16 Pro 23";
        public const string X15_AT_23 = "X15 AT 23";
        public const string X15 = "X15";
        public const string P15_TA_24 = "P15 TA 24";
        public const string P16_TA_24 = "P16 TA 24";
        public const string S1_PRO = "S1 Pro";
        public const string M15_Origo = "M15 Origo";
        public const string M16_Origo = "M16 Origo";
        public const string R16_Ultra = "R16 Ultra";
        public const string X16_PRO = "X16 Pro";
        public const string MeowBook14_PRO = "MEOW Book14 Pro";
        public const string P16_PRO = "P16 Pro";
        public const string M15_Origo_I6X3K = "M15 Origo I6X3K";
        public const string M15_Origo_I6X3S = "M15 Origo I6X3S";
        public const string M16_Origo_I6X4K = "M16 Origo I6X4K";
        public const string M16_Origo_I6X4S = "M16 Origo I6X4S";
        public const string X16_Pro_IXA4K = "X16 Pro IXA4K";
        public const string X16_Pro_IXA4S = "X16 Pro IXA4S";
        public const string X16_Pro_IXA1 = "X16 Pro IXA1";
        public const string P15_Pro = "P15 Pro";
        public const string P16_Pro_IXA1 = "P16 Pro IXA1";
        /// <summary>
        /// This key's last two words are another key's full text. For a name ending in all three
        /// words, MatchKey picks this key because 3 &gt; 2. Both keys map to the same SDK, but only
        /// this one is in the iGPU-hiding and polling arrays below.
        /// </summary>
        public const string COLORFIRE_X16_Pro = "COLORFIRE X16 Pro";
        public const string G16 = "G16";
        public const string G16_Pro = "G16 Pro";
        /// <summary>
        /// A one-word key. A name whose last word merely ends in these letters passes MatchKey's
        /// EndsWith test but fails its word comparison, so it does not match.
        /// </summary>
        public const string X16 = "X16";
        public const string P16_Pro_Starwind = "P16 Pro Starwind";
        public const string X18_Max = "X18 Max";
        public const string X16_Pro_IXA7K = "X16 Pro IXA7K";
        public const string X16_Pro_IXA7S = "X16 Pro IXA7S";
        public const string M16_Origo_I6X5K = "M16 Origo I6X5K";
        public const string M16_Origo_I6X5S = "M16 Origo I6X5S";
        public const string EPOCH_Air_14_Ultra_PTL = "EPOCH Air14 Ultra PTL";
        public const string EPOCH_Air_14_Ultra = "EPOCH Air14 Ultra";
        public const string E14_RPL = "E14 RPL";
        public const string E14_IXA6K = "E14 IXA6K";

        // ==================== 静态能力列表 ====================
        #region 静态列表
        
        /// <summary>
        /// GarneliaHideSavingPower
        /// </summary>
        public static string[] GarneliaHideSavingPower =
        {
            P15_TA_24,
            P16_TA_24
        };

        /// <summary>
        /// Entries are bare model keys, so a raw product name with leading words is found only
        /// after MatchKey reduces it, as IsUltrabook does.
        /// </summary>
        public static string[] BYDHideiGPU =
        {
            R16_Ultra,
            COLORFIRE_X16_Pro,
        };

        /// <summary>
        /// Each variant key is listed on its own, because MatchKey returns the longest matching
        /// variant rather than the shorter base key.
        /// </summary>
        public static string[] BYDHideAmbientLED =
        {
            X16_PRO,
            X16_Pro_IXA4K,
            X16_Pro_IXA4S,
            X16_Pro_IXA1,
            X16_Pro_IXA7K,
            X16_Pro_IXA7S,
            COLORFIRE_X16_Pro,
        };

        public static string[] SELVORIOHyperMode =
        {
            P16_Pro_Starwind,
        };

        /// <summary>
        /// Holds only the three-word key, not the two-word key it ends with, so a name matched to
        /// the shorter key is not in this list.
        /// </summary>
        public static string[] BYDPollingSysMode =
        {
            COLORFIRE_X16_Pro,
        };

        /// <summary>
        /// 超轻薄设备
        /// </summary>
        public static string[] UltraBooks =
        {
            MeowBook14_PRO,
            EPOCH_Air_14_Ultra_PTL,
            EPOCH_Air_14_Ultra,
            E14_RPL,
            E14_IXA6K
        };

        /// <summary>
        /// Every entry is also in UltraBooks, which holds one more key.
        /// </summary>
        public static string[] Emdoor26UltraBooks =
        {
            EPOCH_Air_14_Ultra_PTL,
            EPOCH_Air_14_Ultra,
            E14_RPL,
            E14_IXA6K
        };

        /// <summary>
        /// Its two entries are the last two of the array above.
        /// </summary>
        public static string[] Emdoor26TwoSysMode =
        {
            E14_RPL,
            E14_IXA6K
        };
        
        #endregion

        // ==================== 资源管理器 ====================
        private static readonly ResourceManager _resourceManager =
            new ResourceManager(
                "evreNia.Notebook.Contracts.Mappings.Resources",
                typeof(NotebookMappings).Assembly);

        // ==================== SDK 型号映射表 ====================
        private static readonly Dictionary<string, EnumNotebookSDK> _sdkMap = new Dictionary<string, EnumNotebookSDK>
        {
            { P15_23, EnumNotebookSDK.Garnelia },
            { P15_24, EnumNotebookSDK.Garnelia },
            { P16_23, EnumNotebookSDK.Garnelia },
            { P16_24, EnumNotebookSDK.Garnelia },
            { N14_24, EnumNotebookSDK.N14 },
            { N14_25, EnumNotebookSDK.N14 },
            { X17_AT_23, EnumNotebookSDK.Garnelia },
            { X17_XS_22, EnumNotebookSDK.Garnelia },
            { X17_PRO_23, EnumNotebookSDK.None },
            { X17_PRO, EnumNotebookSDK.None },
            { X16_PRO_23, EnumNotebookSDK.None },
            { X15_AT_23, EnumNotebookSDK.Garnelia },
            { X15, EnumNotebookSDK.None },
            { P15_TA_24, EnumNotebookSDK.Garnelia },
            { P16_TA_24, EnumNotebookSDK.Garnelia },
            { S1_PRO, EnumNotebookSDK.S1Pro },
            { M15_Origo, EnumNotebookSDK.N15_25 },
            { M16_Origo, EnumNotebookSDK.N15_25 },
            { R16_Ultra, EnumNotebookSDK.N15_25 },
            { X16_PRO, EnumNotebookSDK.N15_25 },
            { P16_PRO, EnumNotebookSDK.Selvorio },
            { M15_Origo_I6X3K, EnumNotebookSDK.N15_25 },
            { M15_Origo_I6X3S, EnumNotebookSDK.N15_25 },
            { M16_Origo_I6X4K, EnumNotebookSDK.N15_25 },
            { M16_Origo_I6X4S, EnumNotebookSDK.N15_25 },
            { X16_Pro_IXA4K, EnumNotebookSDK.N15_25 },
            { X16_Pro_IXA4S, EnumNotebookSDK.N15_25 },
            { X16_Pro_IXA1, EnumNotebookSDK.N15_25 },
            { MeowBook14_PRO, EnumNotebookSDK.S1Pro },
            { P15_Pro, EnumNotebookSDK.Selvorio },
            { P16_Pro_IXA1, EnumNotebookSDK.Selvorio },
            { COLORFIRE_X16_Pro, EnumNotebookSDK.N15_25 },
            { G16, EnumNotebookSDK.Quanta_26 },
            { G16_Pro, EnumNotebookSDK.Quanta_26 },
            { X16, EnumNotebookSDK.Quanta_26 },
            { P16_Pro_Starwind, EnumNotebookSDK.Selvorio },
            { X18_Max, EnumNotebookSDK.Selvorio },
            { X16_Pro_IXA7K, EnumNotebookSDK.N15_25 },
            { X16_Pro_IXA7S, EnumNotebookSDK.N15_25 },
            { M16_Origo_I6X5K, EnumNotebookSDK.N15_25 },
            { M16_Origo_I6X5S, EnumNotebookSDK.N15_25 },
            { EPOCH_Air_14_Ultra_PTL, EnumNotebookSDK.S1Pro },
            { EPOCH_Air_14_Ultra, EnumNotebookSDK.S1Pro },
            { E14_RPL, EnumNotebookSDK.S1Pro },
            { E14_IXA6K, EnumNotebookSDK.S1Pro },
        };

        // ==================== UI 类型映射表 ====================
        private static readonly Dictionary<string, EnumUIStrategy> _uiMap = new Dictionary<string, EnumUIStrategy>
        {
            { S1_PRO, EnumUIStrategy.Rimbook },
            { MeowBook14_PRO, EnumUIStrategy.Ultrabook },
            { EPOCH_Air_14_Ultra_PTL, EnumUIStrategy.Ultrabook },
            { EPOCH_Air_14_Ultra, EnumUIStrategy.Ultrabook },
            { E14_RPL, EnumUIStrategy.Ultrabook },
            { E14_IXA6K, EnumUIStrategy.Ultrabook },
        };

        // ==================== 公共方法 ====================
        #region 公共方法

        /// <summary>
        /// 是否为超轻薄设备
        /// </summary>
        public static bool IsUltrabook(string pcName)
        {
            // Reduces the name to a model key first. An empty key, from null input or no match,
            // gives false before the list is searched.
            var matchedKey = MatchKey(pcName);
            return !string.IsNullOrEmpty(matchedKey) && UltraBooks.Contains(matchedKey);
        }

        /// <summary>
        /// 根据产品名称获取笔记本 SDK 类型
        /// </summary>
        /// <param name="pcName">产品名称</param>
        /// <returns>SDK 类型枚举值</returns>
        public static EnumNotebookSDK GetNotebookSDKType(string pcName)
        {
            // Null or empty names return None without matching. Several keys also map to None, so
            // None does not tell an unknown model from a listed one.
            if (string.IsNullOrEmpty(pcName))
                return EnumNotebookSDK.None;

            var matchedKey = MatchKey(pcName);
            // MatchKey returns only _sdkMap keys, so this lookup succeeds for any non-empty key.
            if (!string.IsNullOrEmpty(matchedKey) && _sdkMap.TryGetValue(matchedKey, out var sdkType))
                return sdkType;

            return EnumNotebookSDK.None;
        }

        /// <summary>
        /// 根据笔记本名称获取产品资源名和设备名，无背景。
        /// </summary>
        public static bool GetNotebookDesktopInfoByPCName(
            string pcName,
            out string productResName,
            out string deviceName)
        {
            // Outputs start empty, so every false return leaves them as empty strings.
            productResName = string.Empty;
            deviceName = string.Empty;

            if (string.IsNullOrEmpty(pcName))
                return false;

            try
            {
                var matchedKey = MatchKey(pcName);

                if (!string.IsNullOrEmpty(matchedKey))
                {
                    // ResourceManager.GetString reads the entry named by the model key for the
                    // current UI culture. It returns null when there is no such entry, so
                    // deviceName can be null on a true return. If it throws, for example when the
                    // resource set is missing, the catch returns false with both outputs still
                    // empty.
                    deviceName = _resourceManager.GetString(matchedKey);
                    // productResName is the matched key itself, not the raw name.
                    productResName = matchedKey;
                    return true;
                }
            }
            catch (Exception)
            {
                // 日志记录由上层处理（Contracts 层不依赖日志框架）
            }

            return false;
        }

        /// <summary>
        /// 根据笔记本名称获取产品资源名、设备名和背景资源名
        /// </summary>
        public static bool GetNotebookDesktopInfoByPCName(
            string pcName,
            out string productResName,
            out string deviceName,
            out string bgResName)
        {
            productResName = string.Empty;
            deviceName = string.Empty;
            bgResName = string.Empty;

            if (string.IsNullOrEmpty(pcName))
                return false;

            try
            {
                // Reuses the two-output overload, which writes productResName and deviceName
                // directly.
                bool result = GetNotebookDesktopInfoByPCName(pcName, out productResName, out deviceName);

                // Checks the raw name, not the matched key, and ignores case. So a name starting
                // with a lowercase p gets the background, and so does any name whose leading word
                // starts with P or G, even when its matched key starts with another letter.
                if (result && (pcName.StartsWith("P", StringComparison.OrdinalIgnoreCase)
                    || pcName.StartsWith("G", StringComparison.OrdinalIgnoreCase)))
                {
                    bgResName = "YinXing";
                }

                return result;
            }
            catch (Exception)
            {
                // 日志记录由上层处理
            }

            return false;
        }

        /// <summary>
        /// 根据产品名称获取 UI 类型（框架枚举）
        /// </summary>
        public static EnumUIStrategy GetNotebookUIType(string pcName)
        {
            // MatchKey returns an empty key for null or empty names, so no separate check is
            // needed. Models absent from _uiMap, which holds six keys, get None.
            var matchedKey = MatchKey(pcName);
            if (!string.IsNullOrEmpty(matchedKey) && _uiMap.TryGetValue(matchedKey, out var uiType))
                return uiType;

            return EnumUIStrategy.None;
        }

        #endregion

        // ==================== 公共静态工具方法 ====================
        #region 工具方法

        /// <summary>
        /// 产品名匹配工具：
        /// 按后缀匹配 SDK 型号表，选出词数最多的 Key，确保返回的一定是 SDK 型号表中存在的 Key
        /// </summary>
        public static string MatchKey(string pcName)
        {
            if (string.IsNullOrEmpty(pcName))
                return string.Empty;

            // Splitting on spaces with empty entries removed drops doubled, leading and trailing
            // spaces. For example, a name with a double space and a trailing space gives the same
            // parts as the single-spaced name.
            string[] requestParts = pcName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string bestMatchKey = null;
            // Starts at -1 so that the first matching key of any length, even one word, becomes
            // the best match.
            int bestMatchPartsCount = -1;

            // 遍历 SDK 型号表（同时也是资源文件中本地映射表的 Key）
            foreach (string keyName in _sdkMap.Keys)
            {
                try
                {
                    // 1. 必须以该 Key 结尾
                    if (string.Join(" ", requestParts).EndsWith(keyName))
                    {
                        // EndsWith on the rejoined name is a quick, case-sensitive text test using
                        // the current culture. The word comparison below then rejects a key that
                        // matches only part of the name's last word.
                        string[] keyNameParts = keyName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Skips keys with more words than the name has.
                        if (requestParts.Length < keyNameParts.Length)
                            continue;

                        // 2. 按词比较后缀，选择词数最多的 Key
                        if (requestParts.Skip(requestParts.Length - keyNameParts.Length).SequenceEqual(keyNameParts))
                        {
                            // The comparison is strictly greater, so among matches the key with
                            // the most words wins. For example, with a four-word name whose last
                            // two words are one key and last three words another, the three-word
                            // key replaces the two-word one because 3 > 2. Two distinct keys with
                            // the same word count cannot both equal the same tail, so no tie
                            // arises.
                            if (keyNameParts.Length > bestMatchPartsCount)
                            {
                                bestMatchPartsCount = keyNameParts.Length;
                                bestMatchKey = keyName;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // 忽略匹配过程中的异常
                }
            }

            // 3. 严格验证第一张表（SDK 型号表）
            if (bestMatchKey != null && _sdkMap.TryGetValue(bestMatchKey, out _))
            {
                // bestMatchKey is only ever set from _sdkMap's keys, so it is returned whenever a
                // match was found. Otherwise the result is an empty string, never null.
                return bestMatchKey;
            }

            return string.Empty;
        }

        #endregion
    }
}
