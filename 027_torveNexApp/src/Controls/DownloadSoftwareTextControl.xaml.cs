/*
 * Shows a software entry as a recommendation toggle, the software name and an optional highlighted
 * tip. All three are bound to the dependency properties below through the control's own
 * UserControl ancestor.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Interaction logic for DownloadSoftwareTextControl.xaml
    /// </summary>
    public partial class DownloadSoftwareTextControl
    {
        #region 软件名称
        public string SoftwareName
        {
            get { return (string)GetValue(SoftwareNameProperty); }

            set { SetValue(SoftwareNameProperty, value); }
        }

        public static readonly DependencyProperty SoftwareNameProperty = DependencyProperty.Register("SoftwareName", typeof(string), typeof(DownloadSoftwareTextControl), new PropertyMetadata(string.Empty));
        #endregion

        #region 提示语句
        public string TipText
        {
            get { return (string)GetValue(TipTextProperty); }

            set { SetValue(TipTextProperty, value); }
        }

        public static readonly DependencyProperty TipTextProperty = DependencyProperty.Register("TipText", typeof(string), typeof(DownloadSoftwareTextControl), new PropertyMetadata(string.Empty));

        #endregion

        #region 是否推荐
        /// <summary>
        /// Bound two-way to the toggle button, so a click writes back here. It starts checked,
        /// since the default is true.
        /// </summary>
        public bool IsRecommand
        {
            get { return (bool)GetValue(IsRecommandProperty); }

            set { SetValue(IsRecommandProperty, value); }
        }

        public static readonly DependencyProperty IsRecommandProperty = DependencyProperty.Register("IsRecommand", typeof(bool), typeof(DownloadSoftwareTextControl), new PropertyMetadata(true));
        #endregion

        #region 是否显示推荐语句
        /// <summary>
        /// Drives the tip text's Visibility through BooleanToVisibilityConverter. At the default of
        /// false the tip is collapsed and takes no space.
        /// </summary>
        public bool IsRecommandTipShow
        {
            get { return (bool)GetValue(IsRecommandTipShowProperty); }

            set { SetValue(IsRecommandTipShowProperty, value); }
        }

        public static readonly DependencyProperty IsRecommandTipShowProperty = DependencyProperty.Register("IsRecommandTipShow", typeof(bool), typeof(DownloadSoftwareTextControl), new PropertyMetadata(false));
        #endregion

        public DownloadSoftwareTextControl()
        {
            InitializeComponent();

        }
    }
}
