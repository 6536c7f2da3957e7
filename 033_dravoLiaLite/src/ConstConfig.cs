/*
 * Holds the constants and process-wide static state that the whole app shares: fixed names and
 * version strings, the keyboard hook, the signed-in user, the backend base address and a few
 * runtime flags. Bootstrapper fills the base address while it sets up the container, before
 * anything reads it.
 */
using Hotkey.WPF;
using torveNex.Web.nordeTiaServer;
using System.Windows;

namespace dravoLia.Lite
{
    //系统常量配置
    public static class ConstConfig
    {
        public const string AppName = "iGC.Lite";//项目名称
        public const string NVIDIAUrl = "https://www.nvidia.cn";//Nvidia升级网址

        //HotKey快捷键钩子
        public static ScanerHook keyboardHook;
        //开机自启动计划任务名称
        public const string LogonStartTaskName = "torveNexAutomaticStartTask";

        public static UserDto UserDto { get; set; }
        //App当前版本
        public const string AppVersion = "2.0.0.1";
        /// <summary>
        /// Starts empty. At startup it gets a built-in default, which a non-empty BaseUrl app
        /// setting then overrides.
        /// </summary>
        public static string baseUrl = "";
        public const string DramVersion = "1.0.4.16";
        //微信APPID
        public const string Appid = "YOUR_WECHAT_APPID";
        //微信AppSecret
        public const string AppSecre = "YOUR_WECHAT_APPSECRET";
        /// <summary>
        /// Passed with AppVersion to the server client when Bootstrapper builds it.
        /// </summary>
        public const string nordeTiaVersionClass = "1";
        #region 程序全局状态

        /// <summary>
        /// 是否打开OSD设置
        /// </summary>
        public static bool IsOpenOSD = false;

        /// <summary>
        /// 是否打开了游戏分析
        /// </summary>
        public static bool IsOpenGameLog = false;
        public static bool ServiceState = false;

        #endregion
    }
}
