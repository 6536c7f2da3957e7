/*
 * Defines compile-time names for the app, its service executable, its logon start task and its
 * update settings. Being const, they are copied into each caller at compile time.
 */
using System.Collections.Generic;
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer;

namespace torveNex.App
{
    public static class ConstConfig
    {
        public const string AppName = "torveNex";
        public const string ServiceName = "torveNex.Service";
        /// <summary>
        /// Built by concatenation, giving "torveNex.Service.exe".
        /// </summary>
        public const string ServiceFullName = ServiceName + ".exe";
        public const string LogonStartTaskName = AppName + "AutomaticStartTask";
        public const string AppVersion = "1.0.3.2";

        public static class UpdateSetting
        {
            public const string _APPID_ = "YOUR_APP_ID";
            public const string _UpdateBaseUrl_ = "update.vendor.example/api/Client/";
            public const string _UpdateExeName_ = "VendorUpdate.exe";
            public const string _UpdateID_ = "YOUR_UPDATE_ID";
            /// <summary>
            /// The query text repeats the app id and version as literals instead of using the
            /// constants above, so they must be edited together.
            /// </summary>
            public const string _UpdateInfoUrl_ = "update.vendor.example/api/Client/UpdateInfo?appId=YOUR_APP_ID&curVersion=1.0.3.2";
            public const string _UpdateInfoExUrl_ = "update.vendor.example/api/Client/UpdateInfoEx?appId=YOUR_APP_ID&curVersion=1.0.3.2";
        }

        // account and player club
        /// <summary>
        /// The signed-in user; null while nobody is signed in.
        /// </summary>
        public static UserDto UserDto { get; set; }

        // Game log and overlay: whether each needs the frame-rate capture
        public static bool IsOpenGameLog = false;
        public static bool IsOpenOSD = false;
        /// <summary>
        /// The achievements this machine's products unlock, gathered by the collection page.
        /// </summary>
        public static List<AchievementInfo> AchievementInfos = new List<AchievementInfo>();

        /// <summary>
        /// The keyboard hook for the notebook's hotkeys, made and started once and shared.
        /// </summary>
        public static Hotkey.WPF.ScanerHook keyboardHook { get; set; }

        /// <summary>
        /// Whether this is the notebook build of the app; this is the desktop build.
        /// </summary>
        public const bool IsNoteBook = false;

        // Hardware screens (other versions' device pages)
        /// <summary>
        /// The machine's model name as the BIOS gives it (SystemProductName), which the notebook
        /// model tables are keyed by.
        /// </summary>
        public static string NotebookProductName => Utils.Utils.GetSystemProductName();

        /// <summary>
        /// Whether the app's service runs (as the Windows service or started from its exe).
        /// </summary>
        public static bool ServiceState => System.Diagnostics.Process.GetProcessesByName(ServiceName).Length > 0;

        /// <summary>
        /// The products' nicknames and colour corrections, matched to detected devices by the
        /// device pages; empty until a list is handed in.
        /// </summary>
        public static System.Collections.Generic.List<torveNex.Web.nordeTiaServer.Dtos.ProductNickNameDto> ProductNickNameDtos { get; set; } = new System.Collections.Generic.List<torveNex.Web.nordeTiaServer.Dtos.ProductNickNameDto>();
    }
}
