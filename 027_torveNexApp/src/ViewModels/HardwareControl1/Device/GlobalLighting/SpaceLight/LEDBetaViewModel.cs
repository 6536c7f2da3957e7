/*
 * Drives a per-bead LED test dialog. Init resets the state and builds one numbered entry per LED,
 * StartBeta runs the sequence on a background thread, and Stop, Continue and Close control that
 * sequence from the UI. The worker shows a 3-2-1-GO countdown and then asks the LED service to
 * light each bead in turn, by SelectedIndex, every half second, waiting while IsStop is set. The
 * device type, id and index stored by Init identify the target for every service call, so Init
 * must run before any test. SingleBeadBeta lights just the currently selected bead.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using torveNex.App.BindingModels;
using Stylet;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting.SpaceLight
{
    public class LEDBetaViewModel : Screen
    {

        #region 构造函数
        public LEDBetaViewModel(IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi, IWindowManager windowManager, Castle.Core.Logging.ILogger logger)
        {
            this.ledServiceApi = ledServiceApi;
            this.windowManager = windowManager;
            this.logger = logger;
        }
        #endregion
        #region Define


        private string deviceName;
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get => deviceName; set { if (string.Equals(deviceName, value, StringComparison.Ordinal)) return; deviceName = value; NotifyOfPropertyChange(() => DeviceName); } }
        /// <summary>
        /// LED灯珠数量
        /// </summary>
        private int lEDCount;
        /// <summary>
        /// LED灯珠数量
        /// </summary>
        public int LEDCount { get => lEDCount; set { if (lEDCount == value) return; lEDCount = value; NotifyOfPropertyChange(() => LEDCount); } }

        private bool isShow;
        public bool IsShow { get => isShow; set { if (isShow == value) return; isShow = value; NotifyOfPropertyChange(() => IsShow); } }
        private bool isFinish;
        /// <summary>
        /// 灯珠创建完成
        /// </summary>
        public bool IsFinish { get => isFinish; set { if (isFinish == value) return; isFinish = value; NotifyOfPropertyChange(() => IsFinish); } }
        /// <summary>
        /// 灯珠集合
        /// </summary>
        private BindableCollection<LEDBetaModel> lEDBetaModels = new BindableCollection<LEDBetaModel>();
        /// <summary>
        /// 灯珠集合
        /// </summary>
        public BindableCollection<LEDBetaModel> LEDBetaModels { get => lEDBetaModels; set { if (Equals(lEDBetaModels, value)) return; lEDBetaModels = value; NotifyOfPropertyChange(() => LEDBetaModels); } }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(string DeviceName, int LEDCount, string Id, int Index, evreNia.Contracts.evreNia_DeviceType DeviceType)
        {
            // Resets all test state, so a dialog reused for another device starts again from the
            // Start state.
            IsShow = true;
            Countdown = false;
            LEDBetaType = LEDBetaType.Start;
            IsFinish = false;
            this.DeviceName = DeviceName;
            this.LEDCount = LEDCount;
            this.Id = Id;
            this.Index = Index;
            this.DeviceType = DeviceType;
            LEDBetaModels.Clear();
            // Entries are numbered from 1; for example, LEDCount 3 gives entries 1, 2 and 3. A
            // count of zero or less adds none.
            for (int i = 1; i <= LEDCount; i++)
            {
                LEDBetaModels.Add(new LEDBetaModel { Index = i, Text = i.ToString() });
            }
            // Setting 0 and then -1 raises a change even when the index was already -1, and leaves
            // nothing selected.
            SelectedIndex = 0;
            SelectedIndex = -1;
        }


        private int selectedIndex;
        public int SelectedIndex { get => selectedIndex; set { if (selectedIndex == value) return; selectedIndex = value; NotifyOfPropertyChange(() => SelectedIndex); } }

        private LEDBetaType lEDBetaType;
        public LEDBetaType LEDBetaType
        {
            get => lEDBetaType;
            set
            {
                if (lEDBetaType == value) return;
                lEDBetaType = value;
                NotifyOfPropertyChange(() => LEDBetaType);
            }
        }

        private bool countdown;
        public bool Countdown { get => countdown; set { if (countdown == value) return; countdown = value; NotifyOfPropertyChange(() => Countdown); } }


        /// <summary>
        /// Starts at "3" to match the first step of the countdown.
        /// </summary>
        private string countdownContent = "3";
        public string CountdownContent
        {
            get => countdownContent;
            set
            {
                if (string.Equals(countdownContent, value, StringComparison.Ordinal)) return;
                countdownContent = value;
                NotifyOfPropertyChange(() => CountdownContent);
            }
        }

        #endregion




        private IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi;
        private IWindowManager windowManager;
        private Castle.Core.Logging.ILogger logger;


        /// <summary>
        /// 开始灯珠测试
        /// </summary>
        public void StartBeta()
        {
            // Clears the pause and finish state before a new run. SelectedIndex -1 removes the
            // selection until the worker starts at 0.
            IsFinish = false;
            IsStop = false;
            LEDBetaType = LEDBetaType.Stop;
            SelectedIndex = -1;
            Countdown = false;
            // A previous worker, if one is held, is aborted before a new one is started.
            if (th_StartBeta != null)
            {
                th_StartBeta.Abort();
                th_StartBeta = null;
            }
            th_StartBeta = new Thread(new ThreadStart(StartLEDBeta));
            th_StartBeta.Start();
        }
        /// <summary>
        /// 开始灯珠测试
        /// </summary>
        public void StartLEDBeta()
        {
            // Each countdown step lasts one second, so the first bead is lit about four seconds
            // after the start.
            Countdown = true;
            CountdownContent = "3";
            Thread.Sleep(1000);
            CountdownContent = "2";
            Thread.Sleep(1000);
            CountdownContent = "1";
            Thread.Sleep(1000);
            CountdownContent = "GO";
            Thread.Sleep(1000);
            Countdown = false;
            LEDBetaType = LEDBetaType.Stop;
            SelectedIndex = 0;
            // SelectedIndex is zero-based, while entry labels start at 1. With LEDCount 3 the
            // service receives 0, 1 and 2, and the loop ends at 3.
            while (SelectedIndex < LEDCount)
            {
                // While paused, the loop checks every 500 ms without advancing, so Continue
                // resumes at the same bead.
                if (IsStop)
                {
                    Thread.Sleep(500);
                    continue;
                }
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    ledServiceApi.Service.LEDBeta(DeviceType, Id, Index, SelectedIndex);
                });
                SelectedIndex++;
                Thread.Sleep(500);
            }
            // After the last bead the state becomes Finish and the selection returns to the first
            // entry.
            LEDBetaType = LEDBetaType.Finish;
            IsFinish = true;
            SelectedIndex = 0;
        }
        /// <summary>
        /// 单颗灯珠测试
        /// </summary>
        public void SingleBeadBeta()
        {
            // Uses the current SelectedIndex as it is. After Init it stays -1 until a bead is
            // chosen.
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                ledServiceApi.Service.LEDBeta(DeviceType, Id, Index, SelectedIndex);
            });
        }
        /// <summary>
        /// 设备ID
        /// </summary>
        private string Id;
        private int Index;
        /// <summary>
        /// 设备类型
        /// </summary>
        private evreNia.Contracts.evreNia_DeviceType DeviceType;

        /// <summary>
        /// Worker thread of the running sequence. StartBeta and Close abort it and set this to
        /// null.
        /// </summary>
        System.Threading.Thread th_StartBeta;
        /// <summary>
        /// 暂停
        /// </summary>
        private bool isStop;
        public bool IsStop { get => isStop; set { if (isStop == value) return; isStop = value; NotifyOfPropertyChange(() => IsStop); } }
        /// <summary>
        /// 暂停
        /// </summary>
        public void Stop()
        {
            // Pausing switches the button state to Continue, and Continue switches it back to
            // Stop.
            IsStop = true;
            LEDBetaType = LEDBetaType.Continue;
        }
        public void Continue()
        {
            IsStop = false;
            LEDBetaType = LEDBetaType.Stop;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // Hides the dialog and aborts any worker that is still held.
            IsShow = false;
            if (th_StartBeta != null)
            {
                th_StartBeta.Abort();
                th_StartBeta = null;
            }
        }
        /// <summary>
        /// 灯珠
        /// </summary>
        public class LEDBetaModel : PropertyChangedBase
        {
            /// <summary>
            /// 序号
            /// </summary>
            private int index;
            /// <summary>
            /// 序号
            /// </summary>
            public int Index { get => index; set { if (index == value) return; index = value; NotifyOfPropertyChange(() => Index); } }

            /// <summary>
            /// Display label. Init sets it to the 1-based index as a string.
            /// </summary>
            private string text;
            public string Text { get => text; set { if (string.Equals(text, value, StringComparison.Ordinal)) return; text = value; NotifyOfPropertyChange(() => Text); } }
        }
    }
}
