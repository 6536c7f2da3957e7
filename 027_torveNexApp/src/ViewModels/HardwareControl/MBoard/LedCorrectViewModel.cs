/*
 * Three-step dialog that finds out how an LED strip's wiring swaps colour channels and sends that
 * mapping to the lighting service. The constructor asks the service for the device's LED layout
 * and fills Bars with one entry per 5V and 12V strip, each mapped to the strip's layout index.
 * Each call to Next moves one step. At step 1 it lights the selected strip red. At step 2 it
 * lights it green. At step 3 it turns the user's answers in the IsR2/IsG2/IsB2 and IsR3/IsG3/IsB3
 * flags into CorrectLedBar and closes on success. CurrentStep alone drives the three ShowStep
 * flags the view shows, and every service call locks the shared service object.
 */
using Castle.Core.Logging;
using System;
using System.Collections.Generic;
using torveNex.Contracts.LED;
using Stylet;
using torveNex.App.BindingModels;
using System.Windows;
using evreNia.Contracts;
using torveNex.Utils;
using torveNex.App.Views.HardwareControl.AIChip;
using System.Linq;
using torveNex.Contracts.Game;
using torveNex.Web.Contracts.UCollect.EventLogAPI;
using torveNex.Web.Contracts.UCollect.UInfoAPI;
using System.Windows.Controls;

namespace torveNex.App.ViewModels.HardwareControl.MBoard
{
    /// <summary>
    /// 灯条RGB顺序校对的窗体
    /// </summary>
    public class LedCorrectViewModel : Screen
    {
        #region 属性

        /// <summary>
        /// 灯光设备信息
        /// </summary>
        private evreNia_LEDCalc_LightingDeviceInfo _LightingDeviceInfo;
        /// <summary>
        /// 灯光设备信息
        /// </summary>
        private evreNia_LEDCalc_LightingDeviceInfo LightingDeviceInfo
        {
            get { return _LightingDeviceInfo; }
            set
            {
                // The default equality comparer decides whether this is a real change, so
                // assigning an equal value raises no notification.
                if (EqualityComparer<evreNia_LEDCalc_LightingDeviceInfo>.Default.Equals(_LightingDeviceInfo, value)) return;
                _LightingDeviceInfo = value;
                OnPropertyChanged(nameof(LightingDeviceInfo));
            }
        }

        /// <summary>
        /// 呼出窗体的窗体管理器
        /// </summary>
        private IWindowManager windowManager;
        /// <summary>
        /// Nlog日志类
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// 灯光服务对象
        /// </summary>
        private IServiceApi<ILEDAPIService> ledServiceApi;

        /// <summary>
        /// 第一步显示的内容
        /// </summary>
        private bool _ShowStep1;
        /// <summary>
        /// 第一步显示的内容
        /// </summary>
        public bool ShowStep1
        {
            get { return _ShowStep1; }
            set
            {
                if (_ShowStep1 == value)
                    return;
                _ShowStep1 = value;
                OnPropertyChanged(nameof(ShowStep1));
            }
        }

        /// <summary>
        /// 第二步显示的内容
        /// </summary>
        private bool _ShowStep2;
        /// <summary>
        /// 第二步显示的内容
        /// </summary>
        public bool ShowStep2
        {
            get { return _ShowStep2; }
            set
            {
                if (_ShowStep2 == value) return;
                _ShowStep2 = value;
                OnPropertyChanged(nameof(ShowStep2));
            }
        }

        /// <summary>
        /// 第三步显示的内容
        /// </summary>
        private bool _ShowStep3;
        /// <summary>
        /// 第三步显示的内容
        /// </summary>
        public bool ShowStep3
        {
            get { return _ShowStep3; }
            set
            {
                if (_ShowStep3 == value) return;
                _ShowStep3 = value;
                OnPropertyChanged(nameof(ShowStep3));
            }
        }

        /// <summary>
        /// 当前处于哪一步
        /// </summary>
        public int currentStep;
        /// <summary>
        /// 当前处于哪一步
        /// </summary>
        public int CurrentStep
        {
            get { return currentStep; }
            set
            {
                if (currentStep == value) return;
                currentStep = value;
                OnPropertyChanged(nameof(CurrentStep));
                // Exactly one step flag ends up true after each change. A value of 1 or less shows
                // step 1, 2 shows step 2, and anything above 2 (for example 3 or 7) shows step 3.
                switch (currentStep)
                {
                    // The pattern guard also catches 0 and negatives. Since the field starts at 0,
                    // the constructor's assignment of 1 counts as a change and lands here, making
                    // step 1 visible.
                    case var step when step <= 1:
                        ShowStep1 = true;
                        ShowStep3 = ShowStep2 = false;
                        break;
                    case 2:
                        ShowStep2 = true;
                        ShowStep3 = ShowStep1 = false;
                        break;
                    default:
                        ShowStep3 = true;
                        ShowStep1 = ShowStep2 = false;
                        break;

                }
            }
        }

        /// <summary>
        /// 灯条数组集合
        /// </summary>
        private Dictionary<string, int> _Bars = new Dictionary<string, int>();
        /// <summary>
        /// 灯条数组集合
        /// </summary>
        public Dictionary<string, int> Bars
        {
            get { return _Bars; }
            private set
            {
                // Equals compares dictionary references here, so only a new instance raises a
                // notification; Add calls on the existing dictionary raise none.
                if (Equals(_Bars, value))
                    return;
                _Bars = value;
                OnPropertyChanged(nameof(Bars));
            }
        }

        /// <summary>
        /// 当前设备灯效器件是否存在灯条
        /// </summary>
        private bool _ExistsLEDBar;
        /// <summary>
        /// 当前设备灯效器件是否存在灯条
        /// </summary>
        public bool ExistsLEDBar
        {
            get { return _ExistsLEDBar; }
            private set
            {
                if (_ExistsLEDBar == value)
                    return;
                _ExistsLEDBar = value;
                OnPropertyChanged(nameof(ExistsLEDBar));
            }
        }

        /// <summary>
        /// 当前选中的灯效器件
        /// </summary>
        private KeyValuePair<string, int> _SelectedBar;
        /// <summary>
        /// 当前选中的灯效器件
        /// </summary>
        public KeyValuePair<string, int> SelectedBar
        {
            get { return _SelectedBar; }
            set
            {
                // Until a strip is selected this holds default(KeyValuePair), whose Value 0 is
                // then used as the strip index by SendLedBarColor and Correct.
                if (EqualityComparer<KeyValuePair<string, int>>.Default.Equals(_SelectedBar, value)) return;
                _SelectedBar = value;
                OnPropertyChanged("SelectedBar");
            }
        }


        /// <summary>
        /// 现实的红色灯光是红色灯珠
        /// </summary>
        private bool _IsR2= true;
        /// <summary>
        /// 现实的红色灯光是红色灯珠
        /// </summary>
        public bool IsR2
        {
            // IsR2, IsG2 and IsB2 answer which colour the red test light showed. IsR2 starts true,
            // so the default answer is that red shows as red.
            get { return _IsR2; }
            set
            {
                if (_IsR2 == value) return;
                _IsR2 = value;
                OnPropertyChanged(nameof(IsR2));
            }
        }

        /// <summary>
        /// 现实的红色灯光是绿色灯珠
        /// </summary>
        private bool _IsG2;
        /// <summary>
        /// 现实的红色灯光是绿色灯珠
        /// </summary>
        public bool IsG2
        {
            get { return _IsG2; }
            set
            {
                if (_IsG2 == value) return;
                _IsG2 = value;
                OnPropertyChanged(nameof(IsG2));
            }
        }

        /// <summary>
        /// 现实的红色灯光是蓝色灯珠
        /// </summary>
        private bool _IsB2;
        /// <summary>
        /// 现实的红色灯光是蓝色灯珠
        /// </summary>
        public bool IsB2
        {
            get { return _IsB2; }
            set
            {
                if (_IsB2 == value) return;
                _IsB2 = value;
                OnPropertyChanged(nameof(IsB2));
            }
        }

        /// <summary>
        /// 现实的绿色灯光是红色灯珠
        /// </summary>
        private bool _IsR3=true;
        /// <summary>
        /// 现实的绿色灯光是红色灯珠
        /// </summary>
        public bool IsR3
        {
            // IsR3, IsG3 and IsB3 answer which colour the green test light showed. IsR3 starts
            // true, and Next may set IsG3 or IsR3 when leaving step 2.
            get { return _IsR3; }
            set
            {
                if (_IsR3 == value)
                    return;
                _IsR3 = value;
                OnPropertyChanged(nameof(IsR3));
            }
        }

        /// <summary>
        /// 现实的绿色灯光是绿色灯珠
        /// </summary>
        private bool _IsG3;
        /// <summary>
        /// 现实的绿色灯光是绿色灯珠
        /// </summary>
        public bool IsG3
        {
            get { return _IsG3; }
            set
            {
                if (_IsG3 == value)
                    return;
                _IsG3 = value;
                OnPropertyChanged(nameof(IsG3));
            }
        }

        /// <summary>
        /// 现实的绿色灯光是蓝色灯珠
        /// </summary>
        private bool _IsB3;
        /// <summary>
        /// 现实的绿色灯光是蓝色灯珠
        /// </summary>
        public bool IsB3
        {
            get { return _IsB3; }
            set
            {
                if (_IsB3 == value)
                    return;
                _IsB3 = value;
                OnPropertyChanged(nameof(IsB3));
            }
        }
        #endregion

        #region 构造方法
        public LedCorrectViewModel(evreNia_LEDCalc_LightingDeviceInfo lightingDeviceInfo, IWindowManager windowManager, ILoggerFactory logFactory, IServiceApi<ILEDAPIService> ledServiceApi)
        {
            this.ledServiceApi = ledServiceApi;
            this.LightingDeviceInfo = lightingDeviceInfo;
            this.windowManager = windowManager;
            // The logger is named after the runtime type, so log entries are filed under this
            // dialog.
            this.logger = logFactory.Create(this.GetType());

            // This is set before the layout query, so step 1 is shown even if the query below
            // fails.
            CurrentStep = 1;
            try
            {
                // Starting from a freshly constructed layout means that without a service the
                // loops read this object instead of null.
                evreNia_LEDLayout ledLayout = new evreNia_LEDLayout();

                if (ledServiceApi!=null)
                {
                    // Locking on the service object serialises this call with any other code that
                    // locks on the same instance.
                    lock (ledServiceApi.Service)
                    {
                        ledLayout = ledServiceApi.Service.GetLEDLayout(lightingDeviceInfo.ID);
                    }
                }
  
                // Strips are numbered from 1 within each voltage group, while the value keeps the
                // layout's own Index. For example, the second 5V strip becomes "5V 2" and maps to
                // LEDBars5V[1].Index.
                for (int i = 0; i < ledLayout.LEDBarCount5V; i++)
                {
                    Bars.Add(string.Format("5V {0}", i + 1), ledLayout.LEDBars5V[i].Index);

                }
                for (int i = 0; i < ledLayout.LEDBarCount12V; i++)
                {
                    Bars.Add(string.Format("12V {0}", i + 1), ledLayout.LEDBars12V[i].Index);
                }

            }
            catch (Exception ex)
            {
                // Any failure, such as a count larger than its array, is only logged. Bars added
                // before the failure stay in the list.
                logger.Error(ex.ToString());
            }
            // This is computed outside the try, so it reflects whatever bars were added even after
            // an error.
            ExistsLEDBar = Bars.Count > 0;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 发送灯条灯光颜色
        /// </summary>
        /// <param name="color"></param>
        private bool SendLedBarColor(ColorRGB color)
        {
            //从顶部向下，用户选择灯条的序号（不使用服务器提供的“灯条数量”信息）
            int pinIndex = 0;
            // The selected entry's value is the layout index of the strip, not its position in the
            // list.
            pinIndex = SelectedBar.Value;

            // The service call runs inside ExceptionTool.ServiceFuncExcute together with the
            // window manager and logger, and its bool result becomes this method's result.
            return ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {


                if (ledServiceApi != null)
                {
                    lock (ledServiceApi.Service)
                    {
                        // This is true only when the service reports OK, and Next advances a step
                        // only on true.
                        return ledServiceApi.Service.SetLedBarColor(LightingDeviceInfo.ID, (uint)pinIndex,
                            color) == evreNia_Result.evreNia_Result_OK;

                    }
                }

                else
                {
                    // Without a service nothing is lit, and Next keeps the dialog on the current
                    // step.
                    return false;
                }
 
           


            });
        }

        /// <summary>
        /// 校正灯条的RGB顺序设置
        /// </summary>
        private bool Correct()
        {

            //从顶部向下，用户选择灯条的序号（不使用服务器提供的“灯条数量”信息）
            int pinIndex = 0;
            pinIndex = SelectedBar.Value;
        

            //第二次亮红灯，如果界面上有颜色不一样的选项，表示显示的颜色，如果界面上没有颜色不一样的选项，表示显示的红色的灯
            char redRealColor = 'R';
            //第三次亮绿灯，同上
            char greenRealColor = 'G';

            // The flags are read in R, G, B order, so the first true one wins and blue is assumed
            // when none is set. For example, if the user saw green when red was sent, IsG2 makes
            // redRealColor 'G'.
            if (IsR2)
            {
                redRealColor = 'R';
            }
            else if (IsG2)
            {
                redRealColor = 'G';
            }
            else
            {
                redRealColor = 'B';
            }

            // The same priority applies to the green test. If IsR3 and IsG3 are both true, 'R' is
            // chosen.
            if (IsR3)
            {
                greenRealColor = 'R';
            }
            else if (IsG3)
            {
                greenRealColor = 'G';
            }
            else
            {
                greenRealColor = 'B';
            }
         

            return ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // The result starts as Error, so without a service the delegate returns false and
                // the dialog stays open.
                evreNia_Result result = evreNia_Result.evreNia_Result_Error;

                if (ledServiceApi != null)
                {
                    lock (ledServiceApi.Service)
                    {
                        // Only the observed colours of the red and green tests are passed, as the
                        // characters 'R', 'G' or 'B'.
                        result = ledServiceApi.Service.CorrectLedBar(LightingDeviceInfo.ID, (uint)pinIndex, redRealColor, greenRealColor);
                    }
                }

                //返回 true代表可以关闭窗体，否则不关闭 
                if (result== evreNia_Result.evreNia_Result_OK)
                {
                    // The confirmation is shown before true is returned, so the user acknowledges
                    // it before Next closes the dialog.
                    WindowManagerEx.ShowMessageBoxEx(this.windowManager, Language.Normal_MS0010);
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// 下一步事件
        /// </summary>
        public void Next()
        {
            // Each step advances only when the service accepted the colour, so a failed send
            // leaves the user on the same step to retry.
            if (CurrentStep <= 1)
            {
                // The first test lights the strip pure red at full intensity.
                if (SendLedBarColor(new ColorRGB { R = 255, B = 0, G = 0 }))
                {
                    CurrentStep = 2;
                }
            }
            else if (CurrentStep == 2)
            {
                // The second test lights the strip pure green at full intensity.
                if (SendLedBarColor(new ColorRGB { R = 0, B = 0, G = 255 }))
                {
                    // This presets the green-test answer from the red answer. Red seen as red sets
                    // IsG3, while red seen as green or blue sets IsR3. Flags are only set to true
                    // here, never cleared.
                    if (IsR2)
                    {
                        IsG3 = true;
                    }
                    if (IsG2 || IsB2)
                    {
                        IsR3 = true;
                    }
                    CurrentStep = 3;
                }
            }
            else
            {
                //关闭窗口
                if (Correct())
                {
                    // Closing with a true result returns control to the ShowDialog call that
                    // opened this dialog.
                    this.RequestClose(true);
                }
            }
        }
        #endregion
    }
}
