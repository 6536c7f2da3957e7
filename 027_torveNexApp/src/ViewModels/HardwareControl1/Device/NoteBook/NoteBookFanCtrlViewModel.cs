/*
 * View model for the fan curve dialog that N14ViewModel.FanCustomSetting opens. It holds an
 * editable collection of curve points, and all three buttons only close the dialog without reading
 * or saving the points.
 */
using System.Collections.ObjectModel;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.NoteBook
{
    public class NoteBookFanCtrlViewModel : Screen
    {

        /// <summary>
        /// Starts with two points, (60,53) and (80,76). Nothing here saves them or sends them to a
        /// device.
        /// </summary>
        private ObservableCollection<System.Windows.Point> _FanCurve = new ObservableCollection<System.Windows.Point>() { new System.Windows.Point(60,53), new System.Windows.Point(80,76) };

        public ObservableCollection<System.Windows.Point> FanCurve
        {
            get { return _FanCurve; }
            set
            {
                if (Equals(_FanCurve, value))
                    return;
                _FanCurve = value;
                NotifyOfPropertyChange("FanCurve");
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            RequestClose();
        }

        /// <summary>
        /// 确定
        /// </summary>
        public void Determine()
        {
            RequestClose();
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel()
        {
            RequestClose();
        }
    }
}
