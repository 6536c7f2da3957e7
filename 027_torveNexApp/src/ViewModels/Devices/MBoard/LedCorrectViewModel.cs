/*
 * Three-step dialog that finds how an LED bar's wires map to colours. The constructor lists the
 * device's 5V and 12V bars by pin index. Step 1 lights the selected bar pure red and the user
 * picks the colour seen (IsR2/IsG2/IsB2); step 2 lights it pure green and the user picks again
 * (IsR3/IsG3/IsB3). Step 3 sends both answers to CorrectLedBar and closes the dialog once it
 * succeeds. CurrentStep decides which step panel is visible, and every service call locks the shared
 * service object.
 */
using Castle.Core.Logging;
using torveNex.Contracts.LED;
using Stylet;
using System.Collections.Generic;
using System.Windows;

namespace torveNex.App.ViewModels.Devices.MBoard
{
    /// <summary>
    /// L灯条校正
    /// </summary>
    public class LedCorrectViewModel : Screen
    {
        private evreNia_LEDCalc_LightingDeviceInfo lightingDeviceInfo;
        /// <summary>
        /// Maps a display label such as "5V 1" to the pin index passed to the service. It is filled
        /// once in the constructor.
        /// </summary>
        private Dictionary<string, int> bars = new Dictionary<string, int>();
        private bool existsLEDBar;
        private KeyValuePair<string, int> selectedBar;
        /// <summary>
        /// Both answer groups start on red, so one option in each is selected before the user
        /// chooses.
        /// </summary>
        private bool isR2 = true;
        private bool isG2;
        private bool isB2;
        private bool isR3 = true;
        private bool isG3;
        private bool isB3;

        private evreNia_LEDCalc_LightingDeviceInfo LightingDeviceInfo
        {
            get { return lightingDeviceInfo; }
            set
            {
                if (EqualityComparer<evreNia_LEDCalc_LightingDeviceInfo>.Default.Equals(lightingDeviceInfo, value))
                {
                    return;
                }
                lightingDeviceInfo = value;
                OnPropertyChanged("LightingDeviceInfo");
            }
        }
        private IWindowManager windowManager;
        private ILogger logger;
        private readonly IServiceApi<ILEDAPIService> ledServiceApi;
        bool showStep1;
        bool showStep2;
        bool showStep3;
        public int currentStep;

        public LedCorrectViewModel(evreNia_LEDCalc_LightingDeviceInfo lightingDeviceInfo, IWindowManager windowManager
            , ILoggerFactory logFactory, IServiceApi<ILEDAPIService> ledServiceApi)
        {
            this.ledServiceApi = ledServiceApi;
            LightingDeviceInfo = lightingDeviceInfo;
            this.windowManager = windowManager;
            this.logger = logFactory.Create(GetType());
            // The backing field starts at 0, so this assignment passes the change check and makes
            // ShowStep1 true.
            CurrentStep = 1;
            try
            {
                var layout = new evreNia_LEDLayout();
                // With no service the layout stays empty, so both loops add nothing and
                // ExistsLEDBar ends up false.
                if (ledServiceApi != null)
                {
                    lock (ledServiceApi.Service)
                    {
                        layout = ledServiceApi.Service.GetLEDLayout(lightingDeviceInfo.ID);
                    }
                }
                // 5V bars are added before 12V bars. For two 5V bars and one 12V bar the keys are
                // "5V 1", "5V 2" and "12V 1", each mapped to that bar's Index.
                for (int i = 0; i < layout.LEDBarCount5V; i++)
                {
                    Bars.Add($"5V {i + 1}", layout.LEDBars5V[i].Index);
                }
                for (int i = 0; i < layout.LEDBarCount12V; i++)
                {
                    Bars.Add($"12V {i + 1}", layout.LEDBars12V[i].Index);
                }
            }
            catch (System.Exception ex)
            {
                logger.Error(ex.ToString());
            }
            // Evaluated after the catch, so bars added before an exception still count.
            ExistsLEDBar = Bars.Count > 0;
        }

        public bool ShowStep1
        {
            get { return showStep1; }
            set
            {
                if (showStep1 == value)
                {
                    return;
                }
                showStep1 = value;
                OnPropertyChanged("ShowStep1");
            }
        }

        public bool ShowStep2
        {
            get { return showStep2; }
            set
            {
                if (showStep2 == value)
                {
                    return;
                }
                showStep2 = value;
                OnPropertyChanged("ShowStep2");
            }
        }

        public bool ShowStep3
        {
            get { return showStep3; }
            set
            {
                if (showStep3 == value)
                {
                    return;
                }
                showStep3 = value;
                OnPropertyChanged("ShowStep3");
            }
        }

        public int CurrentStep
        {
            get { return currentStep; }
            set
            {
                if (currentStep == value)
                {
                    return;
                }
                currentStep = value;
                OnPropertyChanged("CurrentStep");
                // Exactly one panel is shown: values of 1 or less map to step 1, 2 maps to step 2,
                // and anything higher maps to step 3.
                if (currentStep <= 1)
                {
                    ShowStep1 = true;
                    ShowStep3 = ShowStep2 = false;
                }
                else if (currentStep == 2)
                {
                    ShowStep2 = true;
                    ShowStep3 = ShowStep1 = false;
                }
                else
                {
                    ShowStep3 = true;
                    ShowStep1 = ShowStep2 = false;
                }
            }
        }



        public Dictionary<string, int> Bars
        {
            get { return bars; }
            private set
            {
                if (Equals(Bars, value))
                {
                    return;
                }
                bars = value;
                OnPropertyChanged("Bars");
            }
        }

        public bool ExistsLEDBar
        {
            get { return existsLEDBar; }
            private set
            {
                if (existsLEDBar == value)
                {
                    return;
                }
                existsLEDBar = value;
                OnPropertyChanged("ExistsLEDBar");
            }
        }

        public KeyValuePair<string, int> SelectedBar
        {
            get { return selectedBar; }
            set
            {
                if (EqualityComparer<KeyValuePair<string, int>>.Default.Equals(SelectedBar, value))
                {
                    return;
                }
                selectedBar = value;
                OnPropertyChanged("SelectedBar");
            }
        }

        public bool IsR2
        {
            get { return isR2; }
            set
            {
                if (isR2 == value)
                {
                    return;
                }
                isR2 = value;
                OnPropertyChanged("IsR2");
            }
        }

        public bool IsG2
        {
            get { return isG2; }
            set
            {
                if (isG2 == value)
                {
                    return;
                }
                isG2 = value;
                OnPropertyChanged("IsG2");
            }
        }

        public bool IsB2
        {
            get { return isB2; }
            set
            {
                if (isB2 == value)
                {
                    return;
                }
                isB2 = value;
                OnPropertyChanged("IsB2");
            }
        }

        public bool IsR3
        {
            get { return isR3; }
            set
            {
                if (isR3 == value)
                {
                    return;
                }
                isR3 = value;
                OnPropertyChanged("IsR3");
            }
        }

        public bool IsG3
        {
            get { return isG3; }
            set
            {
                if (isG3 == value)
                {
                    return;
                }
                isG3 = value;
                OnPropertyChanged("IsG3");
            }
        }

        public bool IsB3
        {
            get { return isB3; }
            set
            {
                if (isB3 == value)
                {
                    return;
                }
                isB3 = value;
                OnPropertyChanged("IsB3");
            }
        }

        private bool SendLedBarColor(ColorRGB color)
        {
            uint pinIndex = 0;
            // With no bar selected, SelectedBar is the default pair and pin 0 is used.
            pinIndex = (uint)SelectedBar.Value;
            // True only when the service reports No_Error. A missing service gives false, so Next
            // stays on the current step.
            return ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                if (ledServiceApi != null)
                {
                    lock (ledServiceApi.Service)
                    {
                        return ledServiceApi.Service.SetLedBarColor(LightingDeviceInfo.ID, pinIndex, color) == evreNia.Contracts.evreNia_Result.No_Error;
                    }
                }
                else
                {
                    return false;
                }
            });
        }

        private bool Correct()
        {
            uint pinIndex = 0;
            pinIndex = (uint)SelectedBar.Value;
            // These starting values are always overwritten below. The first char is what red
            // showed as, the second what green showed as; when neither R nor G is checked in a
            // group, 'B' is used. Example: red seen as green and green seen as red send 'G' and
            // 'R'.
            char redRealColor = 'R';
            char greenRealColor = 'G';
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
                // Stays Unknown_Error when there is no service, so the method returns false and
                // shows no message.
                var result = evreNia.Contracts.evreNia_Result.Unknown_Error;
                if (ledServiceApi != null)
                {
                    lock (ledServiceApi.Service)
                    {
                        result = ledServiceApi.Service.CorrectLedBar(LightingDeviceInfo.ID, pinIndex, redRealColor, greenRealColor);
                    }
                }
                if (result == evreNia.Contracts.evreNia_Result.No_Error)
                {
                    // The success message appears only here; a failed correction just returns
                    // false.
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0010);

                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Advances one step per call. Steps 1 and 2 move on only if the test colour was sent
        /// successfully.
        /// </summary>
        public void Next()
        {
            if (CurrentStep <= 1)
            {
                if (SendLedBarColor(new ColorRGB { R = 255, G = 0, B = 0 }))
                {
                    CurrentStep = 2;
                }

            }
            else if (CurrentStep == 2)
            {
                if (SendLedBarColor(new ColorRGB { R = 0, G = 255, B = 0 }))
                {
                    // Presets the step-3 answer. If red showed as red, IsG3 is set; if red showed
                    // as G or B, IsR3 is set.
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
                // Step 3 closes the dialog only when the correction succeeded; a failure leaves
                // it open for another try.
                if (Correct())
                {
                    RequestClose(true);
                }
            }
        }
    }
}
