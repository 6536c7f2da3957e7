/*
 * Exposes Windows Kernel32 locale and MUI language settings to managed code through static
 * properties and methods, and keeps no state of its own. The LANGID properties and the locale-name
 * methods each make one native call, and the locale-name methods turn a zero character count into
 * null. The four preferred-language getters share a two-call pattern. The first call passes a null
 * buffer and zero length to learn the language count and the needed size. The second call fills a
 * buffer of that size, and the double-null-terminated result is split into an array. The two
 * setters do the reverse and join an array into one null-separated string before the native call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace torveNex.Utils
{
    public static class MUI
    {
        /// <summary>
        /// Buffer size in UTF-16 characters, counting the terminating null. It is used both as the
        /// StringBuilder capacity and as the count passed to the locale-name functions.
        /// </summary>
        public const Int32 LOCALE_NAME_MAX_LENGTH = 85;

        public const UInt32 MUI_LANGUAGE_ID = 0x4;
        /// <summary>
        /// Default flag of the preferred-language getters below, so they return names such as
        /// "en-US"; with MUI_LANGUAGE_ID the same strings hold hexadecimal language IDs instead.
        /// </summary>
        public const UInt32 MUI_LANGUAGE_NAME = 0x8;
        public const UInt32 MUI_MERGE_SYSTEM_FALLBACK = 0x10;
        public const UInt32 MUI_MERGE_USER_FALLBACK = 0x20;
        /// <summary>
        /// Combined value 0x10 | 0x20 = 0x30.
        /// </summary>
        public const UInt32 MUI_UI_FALLBACK = MUI_MERGE_SYSTEM_FALLBACK | MUI_MERGE_USER_FALLBACK;
        public const UInt32 MUI_THREAD_LANGUAGES = 0x40;
        public const UInt32 MUI_CONSOLE_FILTER = 0x100;
        public const UInt32 MUI_COMPLEX_SCRIPT_FILTER = 0x200;
        public const UInt32 MUI_RESET_FILTERS = 0x1;
        /// <summary>
        /// Values restart for each group of flags, so 0x10 here equals MUI_MERGE_SYSTEM_FALLBACK;
        /// only combine flags that belong to the same native function.
        /// </summary>
        public const UInt32 MUI_USER_PREFERRED_UI_LANGUAGES = 0x10;
        public const UInt32 MUI_USE_INSTALLED_LANGUAGES = 0x20;
        public const UInt32 MUI_USE_SEARCH_ALL_LANGUAGES = 0x40;
        public const UInt32 MUI_LANG_NEUTRAL_PE_FILE = 0x100;
        public const UInt32 MUI_NON_LANG_NEUTRAL_FILE = 0x200;
        public const UInt32 MUI_MACHINE_LANGUAGE_SETTINGS = 0x400;
        public const UInt32 MUI_FILETYPE_NOT_LANGUAGE_NEUTRAL = 0x1;
        public const UInt32 MUI_FILETYPE_LANGUAGE_NEUTRAL_MAIN = 0x2;
        public const UInt32 MUI_FILETYPE_LANGUAGE_NEUTRAL_MUI = 0x4;
        public const UInt32 MUI_QUERY_TYPE = 0x1;
        public const UInt32 MUI_QUERY_CHECKSUM = 0x2;
        public const UInt32 MUI_QUERY_LANGUAGE_NAME = 0x4;
        public const UInt32 MUI_QUERY_RESOURCE_TYPES = 0x8;
        public const UInt32 MUI_FILEINFO_VERSION = 0x1;
        public const UInt32 MUI_FULL_LANGUAGE = 0x1;
        public const UInt32 MUI_PARTIAL_LANGUAGE = 0x2;
        public const UInt32 MUI_LIP_LANGUAGE = 0x4;
        public const UInt32 MUI_LANGUAGE_INSTALLED = 0x20;
        public const UInt32 MUI_LANGUAGE_LICENSED = 0x40;

        #region Imports
        /// <summary>  
        /// 检索与当前用户关联的区域性名称  
        /// </summary>  
        /// <returns>返回值将会是一个标准的区域性名称，譬如当前为英文则是“en-US”，当前为简体中文则是“zh-CN”等。如果用户并没有自定义区域性，  
        /// 那么此时的区域性名称将会是与当前安装的系统相同的语言，如果是简体中文版的Windows操作系统，那么这里的返回将会是“zh-CN”。</returns>  
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetUserDefaultLocaleName(
            [Out] StringBuilder lpLocaleName,
            int cchLocaleName);

        /// <summary>  
        /// 检索与此实例关联的系统区域性名称  
        /// </summary>  
        /// <returns>返回值将会是一个标准的区域性名称，根据当前安装的Windows为主要依据。这个方法的返回值通常与原生API一些方法的  
        /// locale识别符中得到的值完全一样，比如当前安装的Windows为英文或简体中文的版本，这里的返回值将会是“en-US”或“zh-CN”  
        /// 这是一致的。</returns>  
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetSystemDefaultLocaleName(
            [Out] StringBuilder lpLocaleName,
            int cchLocaleName);

        /// <summary>  
        /// 获取当前用户默认的UI语言。当一个应用程序需要在用户界面上显示文本，并且不存在当前区域的资源（譬如文字、图片）时，可以参考这个方法的返回值。  
        /// 这个方法的返回值与MultiLingual User Interface(以下简称MUI)语言包安装的语言有关。如果当前Windows没有安装任何的MUI语  
        /// 言包，那么这个方法的返回值将总是为Microsoft Windows 用户界面 (UI) 语言(通常为简体中文或美国英文版Windows)的代码页  
        /// 值。一般情况下这Windows OS的代码页相同。  
        /// </summary>  
        /// <returns>这个方法的返回值是一个语言ID。</returns>  
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern UInt16 GetUserDefaultUILanguage();

        /// <summary>  
        /// 用于获取当前系统的语言ID。  
        /// </summary>  
        /// <returns>返回当前系统的语言ID。</returns>  
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern UInt16 GetSystemDefaultLangID();

        /// <summary>  
        /// 获取当前用户默认的语言 ID。这个值与用户当前区域有关，一般当前区域所使用的语言就是通过这个方法获得的。  
        /// </summary>  
        /// <returns>返回当前用户默认的语言 ID。</returns>  
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern UInt16 GetUserDefaultLangID();

        /// <summary>  
        /// 用于检索当前线程的UI语言。  
        /// </summary>  
        /// <returns>返回值是语言ID。在调用完SetThreadUILanguage后，这个方法的返回值会更改。  
        /// </returns>  
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern UInt16 GetThreadUILanguage();

        /// <summary>  
        /// 用来设置当前线程UI的语言。  
        /// </summary>  
        /// <param name="LangId">需要设置的语言ID</param>  
        /// <returns>调用成功将会返回设置的语言ID，否则的话此方法的返回值将会是NULL。  
        /// </returns>  
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern UInt16 SetThreadUILanguage(UInt16 LangId);

        /// <summary>
        /// The list comes back as a multi-string in which each entry ends with '\0' and the whole
        /// list ends with one more '\0'. pcchLanguagesBuffer goes in as the buffer size in
        /// characters and comes out as the size written or needed.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern Boolean GetUserPreferredUILanguages(
           UInt32 dwFlags, out Int32 pulNumLanguages, [Out] Char[] pwszLanguagesBuffer, ref Int32 pcchLanguagesBuffer);

        /// <summary>
        /// Same buffer contract as GetUserPreferredUILanguages, for the system-wide list.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern Boolean GetSystemPreferredUILanguages(
            UInt32 dwFlags, out Int32 pulNumLanguages, [Out] Char[] pwszLanguagesBuffer, ref Int32 pcchLanguagesBuffer);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern Boolean GetProcessPreferredUILanguages(
            UInt32 dwFlags, out Int32 pulNumLanguages, [Out] Char[] pwszLanguagesBuffer, ref Int32 pcchLanguagesBuffer);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern Boolean GetThreadPreferredUILanguages(
            UInt32 dwFlags, out Int32 pulNumLanguages, [Out] Char[] pwszLanguagesBuffer, ref Int32 pcchLanguagesBuffer);

        /// <summary>
        /// pwszLanguagesBuffer must already be in the null-separated form built by the public
        /// wrapper below, and pulNumLanguages receives how many languages were set.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern Boolean SetProcessPreferredUILanguages(
            UInt32 dwFlags, String pwszLanguagesBuffer, out Int32 pulNumLanguages);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern Boolean SetThreadPreferredUILanguages(
            UInt32 dwFlags, String pwszLanguagesBuffer, out Int32 pulNumLanguages);
        #endregion

        #region Propertise
        public static UInt16 UserDefaultUILanguage
        {
            get
            {
                return GetUserDefaultUILanguage();
            }
        }

        public static UInt16 UserDefaultLangID
        {
            get
            {
                return GetUserDefaultLangID();
            }
        }

        public static UInt16 SystemDefaultLangID
        {
            get
            {
                return GetSystemDefaultLangID();
            }
        }

        /// <summary>
        /// Reads and writes the UI LANGID of the calling thread, so the value seen depends on which
        /// thread touches it.
        /// </summary>
        public static UInt16 ThreadUILanguage
        {
            get
            {
                return GetThreadUILanguage();
            }
            set
            {
                // The LANGID returned by the native call is discarded, so a failed set raises
                // nothing; read the getter back to confirm the change.
                SetThreadUILanguage(value);
            }
        }
        #endregion

        #region Methods
        /// <summary>  
        /// 检索与当前用户关联的区域性名称  
        /// </summary>  
        public static String GetUserDefaultLocaleName()
        {
            // Capacity matches the count passed to the native call, so the marshalled buffer can
            // hold the longest locale name.
            StringBuilder localeString = new StringBuilder(MUI.LOCALE_NAME_MAX_LENGTH);

            // The native function returns the characters written, terminator included, or 0 on
            // failure, which becomes null below.
            if (GetUserDefaultLocaleName(localeString, MUI.LOCALE_NAME_MAX_LENGTH) > 0)
            {
                return localeString.ToString();
            }

            return null;
        }

        /// <summary>  
        /// 检索与此实例关联的系统区域性名称，比如当前安装的Windows为英文或简体中文的版本，这里的返回值将会是“en-US”或“zh-CN” 
        /// </summary>  
        public static String GetSystemDefaultLocaleName()
        {
            StringBuilder localeString = new StringBuilder(MUI.LOCALE_NAME_MAX_LENGTH);

            if (GetSystemDefaultLocaleName(localeString, MUI.LOCALE_NAME_MAX_LENGTH) > 0)
            {
                return localeString.ToString();
            }

            return null;
        }

        /// <summary>
        /// Worked example with "en-US" and "zh-CN": the first call gives num = 2 and length = 13 (5
        /// + 1, 5 + 1, plus the final '\0'). The second call fills "en-US\0zh-CN\0\0", and TrimEnd
        /// then Split give ["en-US", "zh-CN"].
        /// </summary>
        public static String[] GetUserPreferredUILanguages(UInt32 dwFlags = MUI_LANGUAGE_NAME)
        {
            Int32 num;
            // A zero length together with the null buffer below makes the first call a size query
            // only.
            Int32 length = 0;

            if (GetUserPreferredUILanguages(dwFlags, out num, null, ref length))
            {
                // A zero count means an empty list, and null is returned for it rather than an
                // empty array.
                if (num > 0)
                {
                    // Sized from the length reported by the first call, which already counts every
                    // separator and the final terminator.
                    Char[] values = new Char[length];

                    GetUserPreferredUILanguages(dwFlags, out num, values, ref length);

                    // TrimEnd must run before Split, otherwise the trailing terminators would
                    // leave empty strings at the end of the array.
                    return (new String(values).TrimEnd('\0').Split('\0'));
                }
            }

            // Null covers both a failed size query and an empty list, so callers must check for
            // null.
            return (null);
        }

        /// <summary>
        /// Same two-call pattern as GetUserPreferredUILanguages, applied to the system-wide list.
        /// </summary>
        public static String[] GetSystemPreferredUILanguages(UInt32 dwFlags = MUI_LANGUAGE_NAME)
        {
            Int32 num;
            Int32 length = 0;

            if (GetSystemPreferredUILanguages(dwFlags, out num, null, ref length))
            {
                if (num > 0)
                {
                    Char[] values = new Char[length];

                    GetSystemPreferredUILanguages(dwFlags, out num, values, ref length);

                    return (new String(values).TrimEnd('\0').Split('\0'));
                }
            }

            return (null);
        }

        /// <summary>
        /// Same two-call pattern, for the list set on the current process; a reported count of zero
        /// returns null.
        /// </summary>
        public static String[] GetProcessPreferredUILanguages(UInt32 dwFlags = MUI_LANGUAGE_NAME)
        {
            Int32 num;
            Int32 length = 0;

            if (GetProcessPreferredUILanguages(dwFlags, out num, null, ref length))
            {
                if (num > 0)
                {
                    Char[] values = new Char[length];

                    GetProcessPreferredUILanguages(dwFlags, out num, values, ref length);

                    return (new String(values).TrimEnd('\0').Split('\0'));
                }
            }

            return (null);
        }

        /// <summary>
        /// Same pattern for the calling thread's list, so results can differ between threads.
        /// </summary>
        public static String[] GetThreadPreferredUILanguages(UInt32 dwFlags = MUI_LANGUAGE_NAME)
        {
            Int32 num;
            Int32 length = 0;

            if (GetThreadPreferredUILanguages(dwFlags, out num, null, ref length))
            {
                if (num > 0)
                {
                    Char[] values = new Char[length];

                    GetThreadPreferredUILanguages(dwFlags, out num, values, ref length);

                    return (new String(values).TrimEnd('\0').Split('\0'));
                }
            }

            return (null);
        }

        /// <summary>
        /// Joins the array into the null-separated form the native call expects, so ["en-US", "",
        /// "zh-CN"] becomes "en-US\0zh-CN\0". The string marshaller appends one more '\0', which
        /// ends the list. dwFlags says whether the entries are names or IDs.
        /// </summary>
        public static Boolean SetProcessPreferredUILanguages(UInt32 dwFlags, String[] LanguagesCollection, out Int32 NumLanguages)
        {
            String langString = null;

            // A null array passes a null pointer to the native call. An empty array, or one
            // holding only null or empty entries, passes an empty string instead.
            if (LanguagesCollection != null)
            {
                StringBuilder sb = new StringBuilder();

                foreach (String lang in LanguagesCollection)
                {
                    // Skipping empty entries matters because one would add a second '\0' in a row
                    // and end the list early.
                    if (!String.IsNullOrEmpty(lang))
                    {
                        sb.Append(lang);

                        sb.Append('\0');
                    }
                }

                langString = sb.ToString();
            }

            // NumLanguages is filled by the native call with how many languages it accepted.
            return (SetProcessPreferredUILanguages(dwFlags, langString, out NumLanguages));
        }

        /// <summary>
        /// Same joining as SetProcessPreferredUILanguages, but the result applies only to the
        /// calling thread.
        /// </summary>
        public static Boolean SetThreadPreferredUILanguages(UInt32 dwFlags, String[] LanguagesCollection, out Int32 NumLanguages)
        {
            String langString = null;

            if (LanguagesCollection != null)
            {
                StringBuilder sb = new StringBuilder();

                foreach (String lang in LanguagesCollection)
                {
                    if (!String.IsNullOrEmpty(lang))
                    {
                        sb.Append(lang);

                        sb.Append('\0');
                    }
                }

                langString = sb.ToString();
            }

            return (SetThreadPreferredUILanguages(dwFlags, langString, out NumLanguages));
        }
        #endregion
    }
}
