using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views;

public partial class GameLogView : UserControl
{
    public GameLogView()
    {
        InitializeComponent();
    }

    DoubleAnimation? ShowDoubleAnimation;
    /// <summary>
    /// Grows the grid from 0 to 445 high over one second with a BackEase overshoot each time it
    /// becomes visible. Hiding it runs nothing, so the next show starts again from 0.
    /// </summary>
    private void InfoGird_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        Grid grid = (Grid)sender;

        if (grid.IsVisible)
        {
            Dispatcher.Invoke(()=>
            {
                // Built once and reused on every show, since From and To never change.
                if (ShowDoubleAnimation == null)
                {
                    ShowDoubleAnimation = new DoubleAnimation();
                    ShowDoubleAnimation.Duration = TimeSpan.FromSeconds(1);
                    ShowDoubleAnimation.EasingFunction = new BackEase()
                    {
                        EasingMode = EasingMode.EaseOut
                    };


                    ShowDoubleAnimation.From = 0;
                    ShowDoubleAnimation.To = 445;
                }

                grid.BeginAnimation(HeightProperty, ShowDoubleAnimation);
            });
        }
    }

    bool Inited;

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Loaded can fire more than once, for example on re-entering the visual tree; the guard
        // keeps the handler from being attached twice and playing the storyboard twice.
        if (!Inited)
        {
            Inited = true;
            DateListBox.SelectionChanged += DateListBox_SelectionChanged;
        }
    }

    private void DateListBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Skips the animation while the data list is hidden.
        if (DataListBox.IsVisible)
        {
            Dispatcher.Invoke(() =>
            {
                ((Storyboard)FindResource("ShowStoryboard")).Begin(DataListBox);
            });
        }
    }
}
