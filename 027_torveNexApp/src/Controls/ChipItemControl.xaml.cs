using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    /// <summary>
    /// ChipItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChipItemControl : UserControl
    {
        /// <summary>
        /// 初始化
        /// </summary>
        private bool Init = false;
        /// <summary>
        /// Builds the element tree from the XAML; named parts are null until InitializeComponent
        /// runs.
        /// </summary>
        public ChipItemControl()
        {
            // Must run first, before anything touches named XAML elements.
            InitializeComponent();


        }
    }
}
