using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views;

public partial class HardwareControlView : Controls.LoadingUserControl
{
    public HardwareControlView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Set on the first Loaded. Chassis expand and collapse do nothing before it, so clicks during
    /// construction are ignored.
    /// </summary>
    bool Init;

    private void LoadingUserControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (!Init)
        {
            Init = true;
        }
    }

    DoubleAnimation? BtnDoubleAnimationCheck;
    DoubleAnimation? BtnDoubleAnimationUnCkeck;
    private void BtnDoubleAnimation1_Completed(object? sender, EventArgs e)
    {
        BtnDoubleAnimationCheck ??= new DoubleAnimation() { Duration = TimeSpan.FromSeconds(.3) };
        BtnDoubleAnimationCheck.From = 0;
        BtnDoubleAnimationCheck.To = 1;
    }

    private bool CanRefreshChassisExpand()
    {
        // Needs all three: loaded, the other-devices panel on screen, and the chassis box ticked.
        // A null IsChecked counts as unticked.
        return Init && OtherDevicesStackPanel.IsVisible && ChassisCb.IsChecked == true;
    }

    private void ExpandChassisList()
    {
        DeviceStackPanel.Visibility = Visibility.Visible;
        // Clearing the running animation releases the Width it holds; otherwise the NaN below
        // would be overridden by the animated value.
        DeviceStackPanel.BeginAnimation(WidthProperty, null);
        // NaN means auto width, so the panel can be measured at its natural size.
        DeviceStackPanel.Width = double.NaN;
        // Measuring is queued at Loaded priority so the panel's children have been laid out after
        // the visibility change.
        _ = Dispatcher.BeginInvoke(new Action(MeasureAndAnimateExpand), System.Windows.Threading.DispatcherPriority.Loaded);
    }

    private void MeasureAndAnimateExpand()
    {
        SeparateDoubleAnimation ??= new DoubleAnimation() { Duration = TimeSpan.FromSeconds(.5) };
        DeviceStackPanel.UpdateLayout();
        // Measures with unbounded space so DesiredSize is the full content width, which becomes
        // the animation target.
        DeviceStackPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        double width = DeviceStackPanel.DesiredSize.Width;
        SeparateDoubleAnimation.From = 0;
        SeparateDoubleAnimation.To = width;
        DeviceStackPanel.BeginAnimation(WidthProperty, SeparateDoubleAnimation);

        BtnDoubleAnimationUnCkeck ??= new DoubleAnimation() { Duration = TimeSpan.FromSeconds(.3) };
        BtnDoubleAnimationUnCkeck.From = 0;
        BtnDoubleAnimationUnCkeck.To = 1;
    }

    public void RefreshChassisExpandIfChecked()
    {
        if (!CanRefreshChassisExpand())
        {
            return;
        }

        ExpandChassisList();
    }

    private void UnExpandChassisList()
    {
        // Created once. Completed is attached only here so each collapse doesn't add another
        // handler.
        if (GlobalDoubleAnimation == null)
        {
            GlobalDoubleAnimation = new DoubleAnimation() { Duration = TimeSpan.FromSeconds(.3) };
            GlobalDoubleAnimation.Completed += BtnDoubleAnimation1_Completed;
        }
        // Starts from the current on-screen width, so a collapse that interrupts an expand
        // continues without a jump.
        GlobalDoubleAnimation.From = DeviceStackPanel.ActualWidth;
        GlobalDoubleAnimation.To = 0;
        DeviceStackPanel.BeginAnimation(WidthProperty, GlobalDoubleAnimation);
    }

    private void ChassisCb_Click(object sender, RoutedEventArgs e)
    {
        SetExpandChassis();
    }
    DoubleAnimation? SeparateDoubleAnimation;
    private void SetExpandChassis()
    {
        if (!Init)
            return;
        Dispatcher.Invoke(() =>
        {
            if (!OtherDevicesStackPanel.IsVisible)
                return;

            // Throws if IsChecked is null; this assumes the box is a two-state checkbox.
            if (ChassisCb.IsChecked!.Value)
            {
                ExpandChassisList();
            }
            else
            {
                UnExpandChassisList();
            }

        });
    }

    DoubleAnimation? GlobalDoubleAnimation;
}
