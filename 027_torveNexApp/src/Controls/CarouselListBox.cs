/*
 * Shows a horizontal strip of items whose selection moves only through Left() and Right(). Each
 * call slides the template's PART_Grid by animating its margin. Mouse clicks on items and keyboard
 * keys are swallowed, so the base ListBox cannot change the selection by itself. OnApplyTemplate
 * sets the first selection and offset from the item count, and a completion flag lets only one
 * slide run at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace torveNex.App.Controls
{
    public class CarouselListBoxItem : ListBoxItem
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Marking the press handled before calling the base makes ListBoxItem skip its
            // click-to-select step, so clicking an item never changes the selection.
            e.Handled = true;

            base.OnMouseLeftButtonDown(e);
        }
    }

    [TemplatePart(Name = ScrollGridPart, Type = typeof(Grid))]
    public class CarouselListBox : ListBox
    {        
        /// <summary>
        /// Guards bAnimationComplete between Move and the animation's Completed handler.
        /// </summary>
        private object lockobject = new object();
        private const string ScrollGridPart = "PART_Grid";
        private Grid ScrollGrid;
        /// <summary>
        /// True when no slide is running. Move sets it false before animating and every early exit
        /// restores it, so calls made during a slide are dropped rather than queued.
        /// </summary>
        private bool bAnimationComplete = true;

        protected virtual void GetTemplateChildren()
        {
            // Without a PART_Grid in the template, nothing is laid out and ScrollGrid stays null.
            // The item count is read only once here, so items added after the template is applied
            // don't change this set-up, and an empty list gets none.
            ScrollGrid = this.GetTemplateChild(ScrollGridPart) as Grid;
            if (ScrollGrid != null)
            {
                if(Items.Count == 1)
                {
                    SelectedIndex = 0;

                    var thickness = ScrollGrid.Margin;
                    thickness.Left += 335;
                    ScrollGrid.Margin = thickness;
                }

                if(Items.Count == 2)
                {
                    var thickness = ScrollGrid.Margin;
                    thickness.Left += 120;
                    ScrollGrid.Margin = thickness;

                    // SelectAll throws in Single selection mode, so with two items the control
                    // must be in Multiple or Extended mode.
                    SelectAll();
                }

                if(Items.Count >= 3)
                {
                    this.SelectionMode = SelectionMode.Single;
                    SelectedIndex = 1;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            GetTemplateChildren();
            AddEventHandlers();
        }

        protected virtual void AddEventHandlers()
        {

        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CarouselListBoxItem();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // A handled preview event stops the bubbling KeyDown, so arrow keys and the other
            // ListBox keyboard navigation never move the selection.
            e.Handled = true;
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
        }

        private void MoveToSelected()
        {
            if (!IsInitialized)
            {
                return;
            }

            if (!bAnimationComplete)
            {
                return;
            }

            // Index 0 puts the strip at Left 310. Any other index gives -310 times (index - 1);
            // for example, index 3 gives -620.
            Thickness thickness = ScrollGrid.Margin;
            if (SelectedIndex < 1)
            {
                thickness.Left = 310;
            }
            else if (SelectedIndex <= Items.Count - 2 && SelectedIndex >= 1)
            {
                thickness.Left = -310 * (SelectedIndex - 1);
            }
            else
            {
                thickness.Left = -310 * (SelectedIndex - 1);
            }

            bAnimationComplete = false;
            var anim = new ThicknessAnimation(ScrollGrid.Margin, thickness, new Duration(new TimeSpan(0, 0, 0, 0, 300)));
            anim.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseOut };
            anim.Completed += (sender, e) =>
            {
                bAnimationComplete = true;
            };
            ScrollGrid.BeginAnimation(MarginProperty, anim);
            return;           
        }
        
        private void Move(bool next)
        {
            if (!IsInitialized)
            {
                return;
            }

            lock (lockobject)
            {
                if (!bAnimationComplete)
                {
                    return;
                }

                bAnimationComplete = false;

                // Fewer than three items never slide. With five items, Right() steps through
                // indexes 0 to 4 and then stops, because SelectedIndex must be at most Count - 2
                // before it is incremented; Left() stops at 0.
                if (Items.Count >= 3)
                {
                    if (next)
                    {
                        if (SelectedIndex <= Items.Count - 2)
                        {
                            SelectedIndex++;
                        }
                        else
                        {
                            bAnimationComplete = true;
                            return;
                        }
                    }
                    else
                    {
                        if (SelectedIndex >= 1)
                        {
                            SelectedIndex--;
                        }
                        else
                        {
                            bAnimationComplete = true;
                            return;
                        }
                    }
                }
                else
                {
                    bAnimationComplete = true;
                    return;
                }

                // Reading Margin returns the end value that the last animation still holds, so
                // steps add up: starting from Left 0, two Right() calls animate to -340 and then
                // to -680.
                var thickness = ScrollGrid.Margin;
                if (next)
                {
                    thickness.Left -= 340;
                }
                else
                {
                    thickness.Left += 340;
                }

                var anim = new ThicknessAnimation(ScrollGrid.Margin, thickness, new Duration(new TimeSpan(0, 0, 0, 0, 600)));
                anim.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseOut };
                anim.Completed += (sender, e) =>
                {
                    lock (lockobject)
                    {
                        bAnimationComplete = true;
                    }
                };
                ScrollGrid.BeginAnimation(MarginProperty, anim);

            }
        }
        
        public void Right()
        {
            Move(true);
        }

        public void Left()
        {
            Move(false);
        }
    }
}
