/*
 * Code-behind for an LCD view that toggles the parameter and upload panels from mode radio buttons
 * and lets the user reorder the Queue list box by dragging. A left press records the item under
 * the mouse. A move beyond the system drag distance starts the drag, shows a semi-transparent copy
 * through DragAdorner and captures the mouse. The release removes the copy and asks the
 * DataContext, as IMovableQueue, to move the item from its index to the drop target's index. The
 * drag fields are shared by these three handlers and are reset on every release.
 */
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.HardwareControl1.Device.LCD;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace torveNex.App.Views.HardwareControl1.Device.LCD
{
    /// <summary>
    /// LCDMboard1View.xaml 的交互逻辑
    /// </summary>
    public partial class LCDMboard1View : UserControl
    {
        /// <summary>
        /// True only between StartDrag and the next left button release; it gates the adorner
        /// updates and the drop.
        /// </summary>
        private bool _isDragging;
        private Point _dragStartPoint;
        /// <summary>
        /// Set on press when the item's DataContext is an LCDMboard1BindingModel; a non-null value
        /// is what lets a mouse move start a drag.
        /// </summary>
        private LCDMboard1BindingModel _draggedItemData;
        private ListBoxItem _draggedItemContainer;
        private DragAdorner _dragAdorner;
        public LCDMboard1View()
        {
            InitializeComponent();
            this.Loaded += LCDMboard1View_Loaded;
        }

        private void LCDMboard1View_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes itself so the four parameter buttons get their Click
            // handler only once, even if Loaded fires again.
            this.Loaded -= LCDMboard1View_Loaded;

            uiBtnGame1.Click += uiBtnAddParam_Click;
            uiBtnGame2.Click += uiBtnAddParam_Click;
            uiBtnPixel1.Click += uiBtnAddParam_Click;
            uiBtnPixel2.Click += uiBtnAddParam_Click;
        }

        private void uiBtnOP_Checked(object sender, RoutedEventArgs e)
        {
            uiBtnUp.Visibility = Visibility.Visible;
        }

        private void uiMode_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                RadioButton btn = sender as RadioButton;
                // Modes are told apart by control name. These three show the upload bar and hide
                // the parameter grid, the two Two modes show both, and uiBtnImg behaves like the
                // first group.
                if (btn.Name == "uiBtnOP" || btn.Name == "uiBtnGameTime" || btn.Name == "uiBtnPixelTime")
                {
                    uiBtnUp.Visibility = Visibility.Visible;
                    DefaultParamGrid();
                }
                else
                if (btn.Name == "uiBtnPixelTwo" || btn.Name == "uiBtnGameTwo")
                {
                    uiParamGrid.Visibility = Visibility.Visible;
                    uiBtnUp.Visibility = Visibility.Visible;
                }
                else
                if (btn.Name == "uiBtnImg")
                {
                    uiBtnUp.Visibility = Visibility.Visible;
                    DefaultParamGrid();
                }
            }
        }

        //默认UP参数界面
        private void DefaultParamGrid()
        {
            // Hidden rather than Collapsed, so the grid keeps its layout space.
            if (uiParamGrid.Visibility == Visibility.Visible)
            {
                uiParamGrid.Visibility = Visibility.Hidden;
            }
        }

        //默认UP按钮栏
        private void DefaultUpBtn()
        {
            if (uiBtnUp.Visibility == Visibility.Visible)
            {
                uiBtnUp.Visibility = Visibility.Hidden;
            }
        }

        private void uiBtnAddParam_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnUpChecked()
        {
        }

        private void ConvertScreenViewText()
        {
        }
        private void Queue_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses inside an item's uiClose button are ignored, so clicking delete does not arm
            // a drag.
            if (IsEventFromDeleteButton(e.OriginalSource as DependencyObject))
            {
                return;
            }
            _draggedItemContainer = GetListBoxItemUnderMouse(Queue, e.GetPosition(Queue));
            if (_draggedItemContainer != null)
            {
                _dragStartPoint = e.GetPosition(Queue);
                _draggedItemData = _draggedItemContainer.DataContext as LCDMboard1BindingModel;
            }
        }

        private void Queue_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed &&
                _draggedItemData != null &&
                !_isDragging)
            {
                Point position = e.GetPosition(Queue);
                // The drag starts only after the pointer moves further than the system minimum on
                // either axis, so a plain click still reaches the item.
                if (Math.Abs(position.X - _dragStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - _dragStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDrag();
                }
            }

            // This runs on every move once dragging, including the move that started it, so the
            // copy follows the pointer.
            if (_isDragging && _dragAdorner != null)
            {
                _dragAdorner.UpdatePosition(e.GetPosition(Queue));
            }
        }
        private void Queue_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                StopDrag(e.GetPosition(Queue));
                e.Handled = true;
            }
            // Reset even when no drag began, so a press followed by a release without movement
            // leaves nothing armed.
            _isDragging = false;
            _draggedItemData = null;
            _draggedItemContainer = null;
        }
        private void StartDrag()
        {
            _isDragging = true;

            // 创建并显示拖动适配器
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(Queue);
            // Adorns the whole Queue box rather than the item and draws a copy of the item's
            // visual centered on the press point.
            _dragAdorner = new DragAdorner(Queue, _draggedItemContainer, _dragStartPoint);
            adornerLayer.Add(_dragAdorner);

            // 捕获鼠标
            Queue.CaptureMouse();
        }
        private void StopDrag(Point dropPoint)
        {
            // 移除拖动适配器
            if (_dragAdorner != null)
            {
                AdornerLayer.GetAdornerLayer(Queue).Remove(_dragAdorner);
                _dragAdorner = null;
            }

            // 释放鼠标捕获
            Queue.ReleaseMouseCapture();

            // 查找目标项
            ListBoxItem targetItem = GetListBoxItemUnderMouse(Queue, dropPoint);

            // 如果找到目标项且不是自己,则移动
            if (targetItem != null && targetItem != _draggedItemContainer)
            {
                // Without an IMovableQueue DataContext the drop changes nothing; the view itself
                // never edits the items.
                var movableQueue = this.DataContext as IMovableQueue;
                if (movableQueue != null)
                {
                    // The container generator supplies the indexes, and -1 for a container no
                    // longer in the list stops the move. Dragging the third item onto the first
                    // calls MoveQueueItem(2, 0).
                    int draggedIndex = Queue.ItemContainerGenerator.IndexFromContainer(_draggedItemContainer);
                    int targetIndex = Queue.ItemContainerGenerator.IndexFromContainer(targetItem);

                    if (draggedIndex >= 0 && targetIndex >= 0 && draggedIndex != targetIndex)
                    {
                        movableQueue.MoveQueueItem(draggedIndex, targetIndex);
                    }
                }
            }
        }
        /// <summary>
        /// Hit-tests at the point, climbs from the hit visual to the first ListBoxItem, and returns
        /// it only if that item belongs to the given list box, so items of a nested list are not
        /// taken.
        /// </summary>
        private ListBoxItem GetListBoxItemUnderMouse(ListBox listBox, Point point)
        {
            var hitTestResult = VisualTreeHelper.HitTest(listBox, point);
            DependencyObject element = hitTestResult?.VisualHit;

            while (element != null && !(element is ListBoxItem))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            if (element != null &&
                ItemsControl.ItemsControlFromItemContainer(element) == listBox)
            {
                return element as ListBoxItem;
            }

            return null;
        }
        /// <summary>
        /// Walks from the event source up the visual tree and returns true if any ancestor is a
        /// Button named uiClose.
        /// </summary>
        private bool IsEventFromDeleteButton(DependencyObject element)
        {
            while (element != null)
            {
                if (element is Button button && button.Name == "uiClose")
                {
                    return true;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return false;
        }
    }

    /// <summary>
    /// Draws a semi-transparent copy of a dragged element on the adorner layer, centered on a point
    /// that UpdatePosition moves.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private VisualBrush _brush;
        private Point _offset;
        private Size _size;

        public DragAdorner(UIElement adornedElement, UIElement dragElement, Point startPoint)
            : base(adornedElement)
        {
            _brush = new VisualBrush(dragElement);
            _brush.Opacity = 0.6;
            _size = dragElement.RenderSize;
            // Centers the copy on the point: a 200 by 40 item pressed at (150, 60) is drawn from
            // (50, 40).
            _offset =
                new Point(
                          startPoint.X - _size.Width / 2,
                          startPoint.Y - _size.Height / 2
                      );

            // Not hit-testable, so the hit test at drop finds the item beneath the copy instead of
            // the copy itself.
            IsHitTestVisible = false;
        }

        public void UpdatePosition(Point point)
        {
            _offset =
                new Point(
                         point.X - _size.Width / 2,
                         point.Y - _size.Height / 2
                     );
            // Forces OnRender to run again with the new offset.
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(_brush, null, new Rect(_offset, _size));
        }
    }

}
