/*
 * Window code-behind that animates itself on visibility changes, playing the ShowStoryboard
 * resource when it becomes visible and HiddenStoryboard when it is hidden.
 */
using torveNex.App.Controls;
using torveNex.App.ViewModels;
using torveNex.Utils;
using MvvmDialogs;
using Panuon.UI.Silver;
using Stylet;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Security.Policy;

namespace torveNex.App.Views.Login
{
    /// <summary>
    /// LoginEmailView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginEmailView : CWindow
    {
        public LoginEmailView()
        {
            InitializeComponent();
        }

        private void CWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this != null)
            {
                // Both keys must resolve through FindResource to Storyboard instances: a missing
                // key throws, and a wrong type yields null and fails on Begin. Invoke runs at once
                // because the event is raised on the UI thread.
                if (this.IsVisible)
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        (this.FindResource("ShowStoryboard") as Storyboard).Begin(this);
                    }));
                else
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        (this.FindResource("HiddenStoryboard") as Storyboard).Begin(this);
                    }));
            }
        }
    }
}
