/*
 * Collection view for achievements and tasks. On first load it hooks achievement selection and
 * turns off the input method on SNCode, and each achievement selection replays ShowStoryboard on
 * TaskListBox.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics.Contracts;
using System.ComponentModel.DataAnnotations;

namespace torveNex.App.Views.PlayerClub
{
    /// <summary>
    /// MyCollectionView.xaml 的交互逻辑
    /// </summary>
    public partial class MyCollectionView : UserControl
    {
        /// <summary>
        /// Loaded can fire again whenever the control re-enters the visual tree. This flag limits
        /// the subscription and setup to the first time, so handlers are not added twice.
        /// </summary>
        private bool Init = false;
        
        public MyCollectionView()
        {
            InitializeComponent();
        }
        #region Loaded
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!Init)
            {
                Init = true;
                AchievementListBox.SelectionChanged += AchievementListBox_SelectionChanged;
                InputMethod.SetIsInputMethodEnabled(SNCode, false);//禁用输入法
            }
        }
        #endregion

        #region ListBox SelectionChanged

        private void AchievementListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TaskListBox != null)
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    Storyboard sb = this.FindResource("ShowStoryboard") as Storyboard;
                    sb.Begin(TaskListBox);
                }));
            }
        }
        #endregion
    }
}
