/*
 * Code-behind for the graphics card overclocking page. It takes the view model from DataContext on
 * first load, asks it to save the safe time when a numeric box changes or loses focus, and shows a
 * popup while the pointer is over a toggle button.
 */
using System;
using System.Windows.Input;
using torveNex.App.ViewModelInterface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Action = System.Action;

namespace torveNex.App.Views.HardwareControl1.Device.GCard
{
    /// <summary>
    /// OverclockingView.xaml 的交互逻辑
    /// </summary>
    public partial class OverclockingView : UserControl
    {

        /// <summary>
        /// 视图模型属性
        /// </summary>
        IOverclockingViewModel ViewModel { get; set; }

        public OverclockingView()
        {
            InitializeComponent();
            Loaded += OverclockingView_Loaded;
        }

        private void OverclockingView_Loaded(object sender, RoutedEventArgs e)
        {
            // ViewModel is null until this handler runs, and stays null if DataContext does not
            // implement IOverclockingViewModel. The save handlers below rely on it being set.
            ViewModel = DataContext as IOverclockingViewModel;
            // The handler is removed after its first run, so the view model is read only once,
            // even if the view is loaded again.
            Loaded -= OverclockingView_Loaded;
        }

        private void NumericBox_NumericBoxChangedEvent(object sender)
        {
            // Value changes and focus loss both call the same save.
            ViewModel.SaveSafeTime();
        }

        private void NumericBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSafeTime();
        }

        /// <summary>
        /// 鼠标进入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleButton_MouseMove(object sender, MouseEventArgs e)
        {
            // Dispatcher.Invoke runs the change synchronously on the UI thread. The popup stays
            // open until MouseLeave closes it.
            Dispatcher.Invoke(new Action(() =>
            {
                myPopup.IsOpen = true;
            }));
        }

        /// <summary>
        /// 鼠标退出事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleButton_MouseLeave(object sender, MouseEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                myPopup.IsOpen = false;
            }));
        }
    }
}
