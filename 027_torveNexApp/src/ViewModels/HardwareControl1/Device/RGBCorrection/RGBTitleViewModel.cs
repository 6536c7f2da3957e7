/*
 * Tracks the visibility and the started state of the RGB correction title prompt. Show opens it
 * with IsStart cleared. Confirm closes it with IsStart set, while Cancel and Close close it with
 * IsStart cleared. Both closing paths then call the IsVisibleChanged handler so its owner can
 * react.
 */
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.Devices;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Castle.Core.Logging;
using Stylet;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.Device.RGBCorrection
{
    public class RGBTitleViewModel : Screen
    {
        #region Data

        /// <summary>
        /// The handler is a bindable property assigned from outside, not a C# event. It is called
        /// with this as sender and default event args.
        /// </summary>
        private DependencyPropertyChangedEventHandler _IsVisibleChanged;
        public DependencyPropertyChangedEventHandler IsVisibleChanged
        {
            get { return _IsVisibleChanged; }
            set
            {
                if (Equals(_IsVisibleChanged, value))
                    return;
                _IsVisibleChanged = value;
                OnPropertyChanged(nameof(IsVisibleChanged));
            }
        }

        private bool _IsRGBTitleShow;
        /// <summary>
        /// TRUE已显示
        /// FALSE未显示 TRUE和FALSE表示可见性
        /// </summary>
        public bool IsRGBTitleShow
        {
            get { return _IsRGBTitleShow; }
            set
            {
                if (_IsRGBTitleShow == value)
                    return;
                _IsRGBTitleShow = value;
                this.OnPropertyChanged(nameof(IsRGBTitleShow));
            }
        }

        private bool _IsStart;
        /// <summary>
        /// 已开始校正
        /// </summary>
        public bool IsStart
        {
            get { return _IsStart; }
            set
            {
                if (_IsStart == value)
                    return;
                _IsStart = value;
                this.OnPropertyChanged(nameof(IsStart));
            }
        }



        #endregion


        #region Event

        /// <summary>
        /// 打开RGB标题
        /// </summary>
        public void Show()
        {
            IsRGBTitleShow = true;
            IsStart = false;
        }
        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel()
        {
            IsRGBTitleShow = false;
            IsStart = false;
            // The null-conditional call makes closing a no-op for listeners when no handler has
            // been assigned.
            IsVisibleChanged?.Invoke(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// 确定
        /// </summary>
        public void Confirm()
        {
            IsRGBTitleShow = false;
            // IsStart being true after the prompt closes is what separates a confirmed close from
            // a cancelled one.
            IsStart = true;
            IsVisibleChanged?.Invoke(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // Closing behaves exactly like Cancel: correction is not marked as started.
            Cancel();
        }
        #endregion
    }

}
