/*
 * Code-behind for the forum screen. It keeps reward input to digits, '.' and '-', plays show and
 * hide storyboards when tabs change or lists change visibility, and shows ForumRule while the
 * pointer moves over the toolbar. Preview wheel events on grid are re-raised from grid as bubbling
 * wheel events, except while an auto-complete dropdown is open. PostReplyListBox also reacts to
 * wheel events that are already handled. Clicks inside reply items climb the template tree to
 * their entry and scroll PostReplyListBox to centre it.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using System.Diagnostics.Contracts;
using System.ComponentModel.DataAnnotations;


namespace torveNex.App.Views.PlayerClub
{
    /// <summary>
    /// ForumView.xaml 的交互逻辑
    /// </summary>
    public partial class ForumView : UserControl
    {
        /// <summary>
        /// Index of the tab whose show animation last ran. It starts at -1 so that the first
        /// selection, even of tab 0, differs and animates.
        /// </summary>
        int LastIndex = -1;

        public ForumView()
        {
            InitializeComponent();
            UseTheScrollViewerScrolling();
        }
        #region 打赏数值文本框格式限制
        /// <summary>
        /// 数值文本框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            //数字
            Regex re = new Regex("[^0-9.-]+");
            // Handled blocks the typed text when it holds any character other than a digit, '.' or
            // '-'. For example, '7' and '-' pass, but 'a' or a space is dropped.
            e.Handled = re.IsMatch(e.Text);
        }
        #endregion

        #region 找指定名称控件
        /// <summary>     
        /// 查找指定名称的控件     
        /// </summary>     
        /// <typeparam name="T">控件类型</typeparam>     
        /// <param name="depObj">控件的上级对象</param>     
        /// <param name="childName">查找的控件名称</param>     
        /// <returns></returns>     
        private T FindVisualChild<T>(DependencyObject depObj, string childName)
            where T : DependencyObject
        {
            if (depObj != null)
            {
                // Searches depth-first in pre-order, so a child's whole subtree is searched before
                // its next sibling and the first match in that order wins. Returns null for a null
                // depObj or when nothing matches.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T && ((FrameworkElement)child).Name == childName)
                    {
                        return (T)child;
                    }
                    else
                    {
                        T childItem = FindVisualChild<T>(child, childName);
                        if (childItem != null) return childItem;
                    }
                }
            }
            return null;
        }
        /// <summary>     
        /// 找控件的上级控件     
        /// </summary>     
        /// <typeparam name="T">控件类型</typeparam>     
        /// <param name="child">控件</param>     
        /// <returns></returns>     
        private T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Starts at the parent, so child itself is never returned. Null means no T was found
            // up to the root.
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
        #endregion


        #region 按钮翻盖
        //显示
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl TabControl = (sender as TabControl);
            // SelectionChanged bubbles, so selectors inside a tab also raise it here. Comparing
            // with LastIndex plays the animation only when the tab index really changed.
            if (TabControl.SelectedIndex != LastIndex && TabControl != null)
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    Storyboard sb = this.FindResource("ShowStoryboard") as Storyboard;
                    sb.Begin(TabControl);
                    LastIndex = TabControl.SelectedIndex;

                }));
            }
        }
        //隐藏
        private void ListBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ListBox ListBox = (sender as ListBox);
            if (ListBox != null)
            {
                if (ListBox.IsVisible)
                {
                    Storyboard sb = this.FindResource("ShowStoryboard") as Storyboard;
                    sb.Begin(ListBox);
                }
                else
                {
                    Storyboard sb = this.FindResource("HiddenStoryboard") as Storyboard;
                    sb.Begin(ListBox);
                }
            }
        }
        #endregion

        #region ListBox的Loaded事件
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing true registers for handledEventsToo, so this handler still runs after the
            // inner ScrollViewer has marked the wheel event handled.
            PostReplyListBox.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(listBox_MouseWheel), true);
        }
        #endregion

        private void listBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Uses the one-argument overload, which returns the first ScrollViewer below the list
            // whatever its name.
            var scrollViewer = FindVisualChild<ScrollViewer>(sender as ItemsControl);

            if (scrollViewer != null)
            {
                var delta = e.Delta;
                // A positive delta (wheel up) scrolls one line right and a negative one scrolls
                // one line left. The vertical offset then moves by half the delta with integer
                // division, so a delta of 120 lowers it by 60.
                if (delta > 0)
                {
                    scrollViewer.LineRight();
                }
                if (delta < 0)
                {
                    scrollViewer.LineLeft();
                }
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta / 2);
            }
        }
        #region 虚拟发现
        /// <summary> 
        /// 查找第一子对象的虚拟可见树,它匹配指定的类型。 
        /// </summary>
        /// <typeparam name="T">要匹配的类型</typeparam> 
        /// <param name="obj">要查找的可视图块 </param> 
        /// <returns></returns> 
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                        return (T)child;
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
        #endregion

        #region 控制轮询
        public void UseTheScrollViewerScrolling()
        {
            this.grid.PreviewMouseWheel += new MouseWheelEventHandler(FElement_PreviewMouseWheel);
        }
        private void FElement_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The copy is built from the preview event's device, timestamp and delta and is raised
            // on grid. It starts there and bubbles to grid's ancestors whether or not an inner
            // element handles the original.
            MouseWheelEventArgs e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            e2.RoutedEvent = UIElement.MouseWheelEvent;
            e2.Source = sender;
            this.grid.RaiseEvent(e2);
        }
        #endregion

        #region PostReplyListBox 选中当前项方法

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Any exception, such as a broken link in the template chain, lands in the empty catch
            // and the click then does nothing.
            try
            {

                // The sender is a Button. Its ContentPresenter leads to an inner ListBoxItem,
                // whose ListBox is templated by an outer ContentPresenter and ListBoxItem; that
                // outer item is the entry ListBox1 holds.
                Button button = sender as Button;
                ContentPresenter attachedToElement = button?.TemplatedParent as ContentPresenter;

                ListBoxItem ListBoxItem1 = attachedToElement?.TemplatedParent as ListBoxItem;
                ContentPresenter attachedToElement1 = FindVisualParent<ListBox>(ListBoxItem1)?.TemplatedParent as ContentPresenter;

                ListBoxItem ListBoxItem2 = attachedToElement1?.TemplatedParent as ListBoxItem;
                var ListBox1 = FindVisualParent<ListBox>(ListBoxItem2);
                
                double offset = 0;
                // Summing heights up to and including the entry gives its bottom edge. With
                // heights 100, 80 and 120 and the third entry clicked, the offset is 300.
                foreach (var item in ListBox1.Items)
                {
                    ListBoxItem i = ListBox1.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    if (ListBoxItem2 == i)
                    {
                        offset += ListBoxItem2.ActualHeight ;
                        break;
                    }
                    else
                    {
                        offset += i.ActualHeight;
                    }
                }
                    if (ListBoxItem2 != null)
                    {
                        // Subtracting half the list's Height centres that edge: 300 - 400/2
                        // scrolls to 100. The offset comes from ListBox1's items but is applied to
                        // PostReplyListBox's ScrollViewer.
                        FindVisualChild<ScrollViewer>(PostReplyListBox).ScrollToVerticalOffset(offset - PostReplyListBox.Height / 2);
                    }
            }
            catch (Exception ex)
            {

            }
        }

        private void CheckBox1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
              
                // Centres the entry the same way as above, but the CheckBox sits one level deep,
                // and only checking, not unchecking, scrolls.
                CheckBox  CheckBox = sender as CheckBox;
                ContentPresenter attachedToElement = CheckBox?.TemplatedParent as ContentPresenter;

                ListBoxItem ListBoxItem1 = attachedToElement?.TemplatedParent as ListBoxItem;
                var ListBox1 = FindVisualParent<ListBox>(ListBoxItem1);

                if (!CheckBox.IsChecked.Value) return;

                double offset = 0;
                foreach (var item in ListBox1.Items)
                {
                    ListBoxItem i = ListBox1.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    if (ListBoxItem1 == i)
                    {
                        offset += ListBoxItem1.ActualHeight;
                        break;
                    }
                    else
                    {
                        offset += i.ActualHeight;
                    }
                }
                if (ListBoxItem1 != null)
                {
                    FindVisualChild<ScrollViewer>(PostReplyListBox).ScrollToVerticalOffset(offset - PostReplyListBox.Height / 2);
                }
                
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region 自动补全伪帖子可滚动
        private void AutoCompleteTextbox_DropDownOpened(object sender, EventArgs e)
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method. The closed handler re-adds it, so alternating open and close keeps one
            // subscription.
            this.grid.PreviewMouseWheel -= new MouseWheelEventHandler(FElement_PreviewMouseWheel);
        }

        private void AutoCompleteTextbox_DropDownClosed(object sender, EventArgs e)
        {
            this.grid.PreviewMouseWheel += new MouseWheelEventHandler(FElement_PreviewMouseWheel);
        }
        #endregion

        #region 规则显示
        private void lbx_ToolBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // ForumRule shows while the pointer moves over the toolbar and hides on mouse-up or
            // when the pointer leaves.
            ForumRule.Visibility = Visibility.Visible;
        }

        private void lbx_ToolBar_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ForumRule.Visibility = Visibility.Hidden;
        }

        private void lbx_ToolBar_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ForumRule.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
