/*
 * Provides a ListBox whose generated containers are DateListBoxItem, which swallow right mouse
 * presses so a right click does not select an entry. When its template contains a Grid named
 * PART_Grid, the list is forced to single selection. Loading and every selection change call
 * SetLocation.
 */
namespace torveNex.App.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class DateListBoxItem : ListBoxItem
    {
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Marking the event handled before calling the base keeps ListBoxItem from treating
            // the press as a selection click.
            e.Handled = true;

            base.OnMouseRightButtonDown(e);
        }
    }

    public class DateListBox : ListBox
    {
        private const string ScrollGridPart = "PART_Grid";
        private Grid ScrollGrid;
        private object lockobject = new object();

        protected virtual void GetTemplateChildren()
        {
            ScrollGrid = this.GetTemplateChild(ScrollGridPart) as Grid;

            if (ScrollGrid != null)
            {
                SelectionMode = SelectionMode.Single;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            GetTemplateChildren();
            SelectionChanged += ImageCarouselListBox_SelectionChanged;
            Loaded += ImageCarouselListBox_Loaded;
        }

        private void ImageCarouselListBox_Loaded(object sender, RoutedEventArgs e)
        {
            SetLocation();
        }

        private void ImageCarouselListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetLocation();
        }

        public void SetLocation()
        {
        }

        /// <summary>
        /// Data items are wrapped in DateListBoxItem so they get the right-click behavior.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DateListBoxItem();
        }
    }
}
