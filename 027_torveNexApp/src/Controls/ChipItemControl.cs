/*
 * Shows one chip item whose image and visibility are driven by dependency properties. Setting
 * ImageSource copies the new value into the img element. Setting UserCompleteStatus hides or shows
 * the Chip and Chip1 elements through VisibleChanged. On the first Loaded event the control calls
 * LoadPath once, and the Init flag makes later Loaded events skip it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// ChipItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChipItemControl : UserControl
    {
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(ChipItemControl), new PropertyMetadata(-1));
        /// <summary>
        /// The change callback pushes each new value into img; assigning the value it already holds
        /// does not invoke it.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ChipItemControl), new PropertyMetadata(null, ImageSourceChanged));
        public static readonly DependencyProperty UserCompleteStatusProperty = DependencyProperty.Register("UserCompleteStatus", typeof(bool), typeof(ChipItemControl), new PropertyMetadata(false, UserCompleteStatusChanged));
        /// <summary>
        /// Set after the first Loaded event, so LoadPath runs only once even if the control is
        /// unloaded and loaded again, for example when it moves in the visual tree.
        /// </summary>
        private bool Init = false;
        public ChipItemControl()
        {
            InitializeComponent();
        }


        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }
        // 图片的装载类
        public System.Windows.Media.ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }


        //图片改变回调函数
        private static void ImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChipItemControl cic = (ChipItemControl)d;
            cic.img.Source = cic.ImageSource;
        }
        public bool UserCompleteStatus
        {
            get { return (bool)GetValue(UserCompleteStatusProperty); }
            set { SetValue(UserCompleteStatusProperty, value); }
        }


        //完成状态改变回调函数
        private static void UserCompleteStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChipItemControl cic = (ChipItemControl)d;
            cic.VisibleChanged();
        }

        /// <summary>
        /// 图标显示状态
        /// </summary>
        public void VisibleChanged()
        {
            // True means complete, which hides both chip elements. Opacity 0 leaves them in
            // layout, so the control keeps its size either way.
            if (this.UserCompleteStatus)
            {
                this.Chip.Opacity = 0;
                this.Chip1.Opacity = 0;
            }
            else
            {
                this.Chip.Opacity = 1;
                this.Chip1.Opacity = 1;
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            //如果未初始化
            if (!Init)
            {
                //读取绘图数据
                LoadPath();
                Init = true;
            }
        }

    }
}
