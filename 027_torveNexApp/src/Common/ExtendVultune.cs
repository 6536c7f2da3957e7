/*
 * Bridges a "Vultune" shared-memory channel to hardware controls. The constructor subscribes to
 * ShareMemHelper.ReadChanged and then starts reading on a thread-pool task. Each message is a JSON
 * Reply whose Parameter is re-parsed as KeywordInfo and handed to the notebook manager. It is then
 * dispatched by KeywordType to fan speed, Intel tuning, global LED effects or the OSD through
 * CoreController. LED commands build their parameters from the saved global lighting config, and
 * Dispose releases the shared-memory helper.
 */
using evreNia.Contracts.LED;
using torveNex.ConfigManager;
using torveNex.DB;
using torveNex.DB.Device.FanConfig;
using torveNex.Share;
using iGCExtendsModels;
using iGCExtendsModels.Vultune;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Media;
using ColorMine.ColorSpaces;
using ColorMine.ColorSpaces.Comparisons;
using torveNex.ConfigManager.Extensions;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using evreNia.Contracts.Device.GPU;
using evreNia.Basic.Shell;
using Microsoft.Win32;
using System.Security.Cryptography;
using Castle.Core.Logging;
using evreNia.Hardware.Device.MBoard;
using torveNex.App.ViewModels;

namespace torveNex.App.Common
{
    /// <summary>
    /// Creates and owns its ShareMemHelper, which is released only when this object is disposed.
    /// </summary>
    public class ExtendVultune : IDisposable
    {
        private readonly NotebookManagerWrapper notebookManager;
        private ShareMemHelper _share;
        private CoreController _core;
        IConfigManagerFactory configManagerFactory;

        public ExtendVultune(CoreController core, IConfigManagerFactory configManagerFactory, NotebookManagerWrapper notebookManager)
        {
            _core = core;
            _share = new ShareMemHelper();
            // The handler is attached before reading starts, so no message from the first read is
            // missed.
            _share.ReadChanged += _share_ReadChanged;

            // InitShareRead runs off the calling thread. The constructor returns without waiting
            // for it, and ReadChanged may fire on another thread.
            Task.Run(() => {
                _share.InitShareRead("Vultune");
            });
            this.configManagerFactory = configManagerFactory;
            this.notebookManager = notebookManager;
        }

        public void Dispose()
        {
            _share?.Dispose();
        }

        /// <summary>
        /// Runs once per message read from the channel. PrimaryKey is reused per command type as a
        /// fan speed, a tuning level from 1 to 3, an LED type or an OSD on/off flag.
        /// </summary>
        private void _share_ReadChanged(string reply)
        {
            
            // These two parses sit outside the try block, so a malformed message throws to the
            // ReadChanged caller instead of being traced.
            var replay = JsonConvert.DeserializeObject<Reply>(reply);
            var keywordInfoStr = replay.Parameter.ToString();
            var keywordInfo = JsonConvert.DeserializeObject<KeywordInfo>(keywordInfoStr);
            try
            {
                // Called for every message, before and regardless of the type dispatch. An
                // exception here skips the dispatch and lands in the catch.
                notebookManager.ProcessVpetKeywordInfo(keywordInfo);

                switch (keywordInfo.KeywordType)
                {
                    //风扇
                    case KeywordType.Fan:
                        // Fan, combined and GPU-fan commands act only on desktops. On notebooks
                        // they do nothing here beyond the notebook manager call above.
                        if (!ConstConfig.IsNoteBook)
                        {
                            // The same PrimaryKey value is sent to both the mainboard fans and the
                            // GPU fans.
                            _core.MBFanSetSpeed(keywordInfo.PrimaryKey);
                            _core.GPUFanSetSpeed(keywordInfo.PrimaryKey);
                        }
                        break;
                    //性能
                    case KeywordType.Performance:
                        {
                            // Levels 1, 2 and 3 map to low, mid and high tuning. Any other value,
                            // or an Intel service whose GetInit is false, changes nothing.
                            if (keywordInfo.PrimaryKey == 1)
                            {
                                if (ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.GetInit())
                                {
                                    ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.SetTuningLow();
                                }

                            }
                            else if (keywordInfo.PrimaryKey == 2)
                            {
                                if (ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.GetInit())
                                {
                                    ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.SetTuningMid();
                                }
                            }
                            else if (keywordInfo.PrimaryKey == 3)
                            {
                                if (ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.GetInit())
                                {
                                    ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.SetTuningHigth();
                                }
                            }
                        }
                        break;
                    //灯效
                    case KeywordType.LED:
                        {
                            // PrimaryKey is cast straight to the LED type enum, so the sender's
                            // numbering must match that enum.
                            SetiGameEasyCalc_LEDParameter((nordeTiaEasyCalc_LEDType)keywordInfo.PrimaryKey);
                        }
                        break;
                    //性能模式+灯光+风扇
                    case KeywordType.Performance_Fan_LED:
                        {
                            if (!ConstConfig.IsNoteBook)
                            {
                                //风扇
                                _core.MBFanSetSpeed(keywordInfo.PrimaryKey);
                                _core.GPUFanSetSpeed(keywordInfo.PrimaryKey);

                                //灯光
                                if (keywordInfo.PrimaryKey == 1)
                                {
                                    SetiGameEasyCalc_LEDParameter(nordeTiaEasyCalc_LEDType.SYNC_ALL);

                                    //性能
                                    if (ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.GetInit())
                                    {
                                        ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.SetTuningLow();
                                    }
                                }
                                else if (keywordInfo.PrimaryKey == 2)
                                {
                                    SetiGameEasyCalc_LEDParameter(nordeTiaEasyCalc_LEDType.WithDT_OCTAGON_FAN);

                                    //性能
                                    if (ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.GetInit())
                                    {
                                        ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.SetTuningMid();
                                    }
                                }
                                else if (keywordInfo.PrimaryKey == 3)
                                {
                                    SetiGameEasyCalc_LEDParameter(nordeTiaEasyCalc_LEDType.WithDT_OCTAGON_FAN);

                                    //性能
                                    if (ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.GetInit())
                                    {
                                        ViewModels.HardwareControl1.Device.MBoard.MBoardServices.Intel.SetTuningHigth();
                                    }
                                }
                            }
                        }
                        break;
                    //显卡风扇
                    case KeywordType.GPUFan:
                        {
                            if (!ConstConfig.IsNoteBook)
                            {  
                                _core.GPUFanSetSpeed(keywordInfo.PrimaryKey);
                            }
                        }
                        break;
                    //OSD 3.0
                    case KeywordType.OSD:
                        // Only PrimaryKey 1 turns the OSD on; any other value turns it off.
                        _core?.OSDSwitch(keywordInfo.PrimaryKey == 1);
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                // Dispatch errors are logged and swallowed, so one failing command does not stop
                // later messages from being handled.
                System.Diagnostics.Trace.TraceError("Vultune command failed: " + ex);

            }

        }

        /// <summary>
        /// Loads the global lighting config on each call and sends one global effect of the given
        /// type, using the stored brightness, speed, direction, LED count, sensitivity and colour.
        /// </summary>
        private void SetiGameEasyCalc_LEDParameter(nordeTiaEasyCalc_LEDType nordeTiaEasyCalc_LEDType)
        {
            IConfigManager<GlobalLightingConfig> configManager = configManagerFactory.CreateConfigManager<GlobalLightingConfig>(SpecialPath.GetConfigPath<GlobalLightingConfig>(""));
            // Brightness is scaled from 0–255 to 0–1; for example, a stored 128 becomes about
            // 0.502.
            var nordeTiaEasyCalc_LEDParameter = new nordeTiaEasyCalc_LEDParameter
            {
                Brightness = configManager.Config.Bri / 255.0f,
                Speed = configManager.Config.Speed,
                Direction = configManager.Config.Dir,
                LEDType = nordeTiaEasyCalc_LEDType,
                LEDCount = configManager.Config.LEDCount,
                Sensitivity = configManager.Config.Sensitivity,
            };
            // The colour comes from the entry for the currently selected effect. A missing map or
            // entry leaves the parameter's default colour.
            if (configManager.Config.EffectColors!=null && configManager.Config.EffectColors.ContainsKey(configManager.Config.SelectEffect))
            {
                nordeTiaEasyCalc_LEDParameter.Color = configManager.Config.EffectColors[configManager.Config.SelectEffect];
            }

            // An all-zero colour, whether stored or defaulted, gets full blue, so the effect is
            // never sent with all three channels at 0.
            if (nordeTiaEasyCalc_LEDParameter.Color.R == 0 && nordeTiaEasyCalc_LEDParameter.Color.G == 0 && nordeTiaEasyCalc_LEDParameter.Color.B == 0)
            {
                nordeTiaEasyCalc_LEDParameter.Color.B = 255;
            }

            _core.LEDSetEffectGlobal(nordeTiaEasyCalc_LEDParameter);
        }
    }

   
}
