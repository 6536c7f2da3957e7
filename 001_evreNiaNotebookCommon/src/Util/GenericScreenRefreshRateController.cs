/*
 * Controls the display refresh rate in two modes. In Manual mode SetRefreshRate passes straight to
 * DisplayUtils; in Adaptive mode the rate follows the power source, using stored AC and battery
 * rates, applied at construction, when switching to Adaptive, when the rates are changed, and on
 * AC attach or removal events. Mode and both rates live in a JSON-backed config, and stored rates
 * are checked against the supported list at construction. Dispose unsubscribes from and disposes
 * the power control taken from the notebook API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// 通用屏幕刷新率控制器实现
    /// </summary>
    public class GenericScreenRefreshRateController : IScreenRefreshRateControl, IDisposable
    {
        private readonly NotebookPowerControl _powerControl;
        private EnumScreenRefreshRateMode _currentMode = EnumScreenRefreshRateMode.Manual;
        private readonly ConfigPersister<RefreshRateConfig> _configPersister;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="notebookAPI">笔记本api，获取电源控制和CPU控制</param>
        public GenericScreenRefreshRateController(INotebookAPI notebookAPI)
        {
            _configPersister = new ConfigPersister<RefreshRateConfig>("RefreshRateConfig.json", "Configs", 500);
            _currentMode = _configPersister.Get(c => c.Mode, (c, v) => c.Mode = v, EnumScreenRefreshRateMode.Manual);
            // The as cast gives null when PowerControl is another type; then no power events
            // arrive and adaptive rates change only on the explicit calls.
            _powerControl = notebookAPI.PowerControl as NotebookPowerControl;
            // Runs before the first adaptive apply so stored rates are ones the current mode
            // supports.
            ValidateConfig();
            if (_currentMode == EnumScreenRefreshRateMode.Adaptive)
            {
                ApplyAdaptiveRefreshRate(PowerMonitor.IsACStatus());
            }
            if (_powerControl != null)
            {
                _powerControl.OnPowerStateChanged += OnPowerStateChanged;
            }
        }

        private void ValidateConfig()
        {
            List<int> supported = GetSupportedRefreshRates();
            if (supported == null || supported.Count == 0) return;

            int maxSupported = supported.Max();
            int minSupported = supported.Min();

            _configPersister.Update(c =>
            {
                // -1 means unset. Example: supported [165, 60], stored AC -1 and battery 120
                // become AC 165 and battery 60.
                if (c.ACRefreshRate == -1 || !supported.Contains(c.ACRefreshRate))
                {
                    c.ACRefreshRate = maxSupported; // 默认最高
                }

                if (c.BatteryRefreshRate == -1 || !supported.Contains(c.BatteryRefreshRate))
                {
                    c.BatteryRefreshRate = minSupported; // 默认最低
                }
            });
        }

        /// <summary>
        /// 配置自动调节刷新率
        /// </summary>
        public void SetAdaptiveRefreshRate(int acRate, int dcRate)
        {
            // Stored without validation; an unsupported value is replaced at apply time by the max
            // or min.
            _configPersister.Update(c =>
            {
                c.ACRefreshRate = acRate;
                c.BatteryRefreshRate = dcRate;
            });

            if (_currentMode == EnumScreenRefreshRateMode.Adaptive)
            {
                ApplyAdaptiveRefreshRate(PowerMonitor.IsACStatus());
            }
        }

        /// <summary>
        /// 获取自动刷新率
        /// </summary>
        public void GetAdaptiveRefreshRate(out int acRate, out int dcRate)
        {
            // -1 is the fallback, matching the unset marker in RefreshRateConfig.
            acRate = _configPersister.Get(c => c.ACRefreshRate, (c, v) => c.ACRefreshRate = v, -1);
            dcRate = _configPersister.Get(c => c.BatteryRefreshRate, (c, v) => c.BatteryRefreshRate = v, -1);
        }

        public EnumScreenRefreshRateMode GetRefreshRateMode()
        {
            return _currentMode;
        }

        public void SetRefreshRateMode(EnumScreenRefreshRateMode mode)
        {
            // Setting the same mode writes nothing; switching to Manual keeps whatever rate is
            // currently active.
            if (_currentMode != mode)
            {
                _currentMode = mode;
                _configPersister.Update(c => c.Mode = mode);
                if (mode == EnumScreenRefreshRateMode.Adaptive)
                {
                    ApplyAdaptiveRefreshRate(PowerMonitor.IsACStatus());
                }
            }
        }

        public List<int> GetSupportedRefreshRates()
        {
            return DisplayUtils.GetSupportedRefreshRates();
        }

        public int GetCurrentRefreshRate()
        {
            return DisplayUtils.GetCurrentRefreshRate();
        }

        /// <summary>
        /// 设置刷新率
        /// </summary>
        /// <param name="rate">刷新率</param>
        public void SetRefreshRate(int rate)
        {
            // In Adaptive mode the call does nothing and the rate stays power-driven.
            if (_currentMode == EnumScreenRefreshRateMode.Manual)
            {
                DisplayUtils.SetRefreshRate(rate);
            }
        }

        /// <summary>
        /// 监听电源模式变化
        /// </summary>
        private void OnPowerStateChanged(object sender, PowerChangedEventArgs e)
        {
            if (_currentMode == EnumScreenRefreshRateMode.Adaptive)
            {
                // Only AC attach and removal change the rate; other events are ignored.
                if (e.Event == EnumPowerEvent.AcAttach || e.Event == EnumPowerEvent.AcRemove)
                {
                    ApplyAdaptiveRefreshRate(e.CurrentState.IsOnAC);
                }
            }
        }

        /// <summary>
        /// 应用刷新率
        /// </summary>
        private void ApplyAdaptiveRefreshRate(bool isOnAC)
        {
            List<int> supported = GetSupportedRefreshRates();
            // With one or no supported rate there is nothing to switch between.
            if (supported == null || supported.Count <= 1) return;

            int targetRate;

            if (isOnAC)
            {
                targetRate = _configPersister.Get(c => c.ACRefreshRate, (c, v) => c.ACRefreshRate = v, supported.Max());
            }
            else
            {
                targetRate = _configPersister.Get(c => c.BatteryRefreshRate, (c, v) => c.BatteryRefreshRate = v, supported.Min());
            }

            // 严格校验
            if (!supported.Contains(targetRate))
            {
                // 如果设置无效，应用安全逻辑
                targetRate = isOnAC ? supported.Max() : supported.Min();
            }

            int currentRate = GetCurrentRefreshRate();
            // Skips the mode change when the display already runs at the target.
            if (currentRate != targetRate)
            {
                DisplayUtils.SetRefreshRate(targetRate);
            }
        }

        public void Dispose()
        {
            if (_powerControl != null)
            {
                _powerControl.OnPowerStateChanged -= OnPowerStateChanged;
                // The power control is disposed here, so this controller owns it from construction
                // on.
                _powerControl.Dispose();
            }
        }

        private class RefreshRateConfig
        {
            /// <summary>
            /// -1 marks a rate as unset until ValidateConfig or SetAdaptiveRefreshRate fills it.
            /// </summary>
            public EnumScreenRefreshRateMode Mode { get; set; } = EnumScreenRefreshRateMode.Manual;
            public int ACRefreshRate { get; set; } = -1;
            public int BatteryRefreshRate { get; set; } = -1;
        }
    }
}
