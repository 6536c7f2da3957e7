/*
 * View model for mainboard lighting. It keeps one persisted switch, IsOpenMicrosoftEffect, and
 * forwards Win11 lighting-mode queries and changes to the LED service inherited from
 * DeviceLightingBase. Load copies the saved flag from the MainboardConfig file once, and
 * SetOpenMicrosoftEffect updates the property and writes it back. Service calls are serialized by
 * locking on the service object. Failures come back as false, or as a message box for
 * SetMBoardWin11Mode.
 */
using Castle.Core.Logging;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LED;
using Stylet;
using System;
using System.Windows;
namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard
{
    public class LEDViewModel : DeviceLightingBase
    {
        private bool _IsOpenMicrosoftEffect;
        public bool IsOpenMicrosoftEffect
        {
            get => _IsOpenMicrosoftEffect;
            set
            {
                // Skips unchanged values, so bindings are only notified of real changes.
                if (_IsOpenMicrosoftEffect == value) return;

                _IsOpenMicrosoftEffect = value;
                NotifyOfPropertyChange(() => IsOpenMicrosoftEffect);
            }
        }

        private IConfigManager<MainboardConfig> configManager;
        public LEDViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledApiService, evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {
            // The config file path is derived from the MainboardConfig type.
            configManager = configManagerFactory.CreateConfigManager<MainboardConfig>(SpecialPath.GetConfigPath<MainboardConfig>());
        }

        private bool Init = false;
        public void Load()
        {
            // Later calls don't reload, so a value set after the first Load is never overwritten
            // from the file.
            if (!Init)
            {
                InitConfig();
                Init = true;
            }
        }

        private void InitConfig()
        {
            IsOpenMicrosoftEffect = configManager.Config.IsOpenMicrosoftEffect;
        }

        private void SaveConfig()
        {
            configManager.Config.IsOpenMicrosoftEffect = IsOpenMicrosoftEffect;
            configManager.SaveConfig();
        }

        /// <summary>
        /// 微软LED灯效当前状态
        /// </summary>
        /// <param name="IsOpenMicrosoftEffect"></param>
        public void SetOpenMicrosoftEffect(bool IsOpenMicrosoftEffect)
        {
            this.IsOpenMicrosoftEffect = IsOpenMicrosoftEffect;
            // Persists at once, so each change is written to the config file as it happens.
            SaveConfig();
        }

        public bool GetMBoardWin11Support()
        {
            try
            {
                if (ledServiceApi != null)
                {
                    // Locks on the shared service instance so calls through it don't interleave
                    // with other code that locks on the same object.
                    lock (ledServiceApi.Service)
                    {
                        return ledServiceApi.Service.GetMBoardWin11Support();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // A missing service and a thrown exception both yield false.
            return false;
        }

        public bool GetMBoardWin11Mode()
        {
            try
            {
                if (ledServiceApi != null)
                {
                    lock (ledServiceApi.Service)
                    {
                        return ledServiceApi.Service.GetMBoardWin11Mode();
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public void SetMBoardWin11Mode(bool Win11Mode)
        {
            try
            {
                if (ledServiceApi != null)
                {
                    lock (ledServiceApi.Service)
                    {
                        ledServiceApi.Service.SetMBoardWin11Mode(Win11Mode);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is shown to the user instead of being returned, and the mode change
                // isn't retried.
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0005, "", MessageBoxButton.OK, icon: MessageBoxImage.None);
                return;
            }
        }


    }

}
