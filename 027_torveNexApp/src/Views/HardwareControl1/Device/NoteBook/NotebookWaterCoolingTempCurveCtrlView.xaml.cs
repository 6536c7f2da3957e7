/*
 * The water cooler's custom curve editor (a CustomWaterCoolingCurveViewModel as DataContext): pick,
 * add, remove and reset profiles, drag the curve, choose its temperature source, apply. Opened by
 * NotebookWaterCoolingView.
 */
using evreNia.Notebook.Common.ViewModel;
using evreNia.Notebook.Contracts;
using System;
using System.Linq;
using System.Windows;
using torveNex.App.Controls.Notebook.WaterCooling;

namespace torveNex.App.Views.HardwareControl1.Device.NoteBook
{
    public partial class NotebookWaterCoolingTempCurveCtrlView : Window
    {
        public NotebookWaterCoolingTempCurveCtrlView()
        {
            InitializeComponent();
        }

        private CustomWaterCoolingCurveViewModel ViewModel => DataContext as CustomWaterCoolingCurveViewModel;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.Initialize();
        }

        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            ViewModel?.AddProfile(curveControl.FanCurve.ToList());
        }

        private void Button_Click_Remove(object sender, RoutedEventArgs e)
        {
            ViewModel?.RemoveProfile();
        }

        private void Button_Click_Reset(object sender, RoutedEventArgs e)
        {
            ViewModel?.ResetCurve();
        }

        private void Button_Click_Confirm(object sender, RoutedEventArgs e)
        {
            ViewModel?.ApplyAndSaveConfig();
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void curveControl_WaterCoolingCurveChangedEvent(object sender, WaterCoolingTempCurveEventArgs eventArgs)
        {
            if (ViewModel != null && eventArgs?.Nodes != null)
            {
                ViewModel.ModifyConfig(eventArgs.Nodes.Select(p => new FanCurvePoint((uint)Math.Round(p.X), (uint)Math.Round(p.Y))));
            }
        }
    }
}
