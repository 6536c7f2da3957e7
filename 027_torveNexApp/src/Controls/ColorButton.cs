/*
 * Toggle button that shows a colour swatch and joins a named group. A plain click on one swatch
 * unchecks the rest of its group, while Ctrl-click lets several stay checked. Group membership
 * lives in a static dictionary from group name to weak references. The GroupName change callback
 * fills it and mouse-up reads it. Weak references let buttons be collected while still listed, and
 * the finalizer later prunes the dead entries on the dispatcher. Setting Color repaints the
 * background.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    public class ColorButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorButton), new PropertyMetadata(Colors.White, ColorPropertyChangedCallback));
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(ColorButton), new PropertyMetadata("", GroupNamePropertyChangedCallback));
        /// <summary>
        /// Keyed by group name. Each button is listed once, under its current name, and entries for
        /// collected buttons linger until a finalizer prunes them.
        /// </summary>
        public static Dictionary<string, List<WeakReference>> ColorGroupsButtons { get; private set; } = new Dictionary<string, List<WeakReference>>();
        public ColorButton()
        {
        }
        /// <summary>
        /// Pruning is queued to the dispatcher because a finalizer runs on its own thread. It
        /// removes every dead reference in this button's group, and any failure is swallowed.
        /// </summary>
        ~ColorButton()
        {
            base.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    if (ColorGroupsButtons.ContainsKey(GroupName))
                    {
                        ColorGroupsButtons[GroupName].RemoveAll(x => !x.IsAlive); //清除无效按钮
                    }
                }
                catch (Exception e)
                {

                }

            });
        }
        public Color Color
        {
            get
            {
                return (Color)base.GetValue(ColorProperty);
            }
            set
            {
                base.SetValue(ColorProperty, value);
            }
        }

        public string GroupName
        {
            get
            {
                return (string)base.GetValue(GroupNameProperty);
            }
            set
            {
                base.SetValue(GroupNameProperty, value);
            }
        }

        static ColorButton()
        {
        }

        /// <summary>
        /// Each change replaces Background with a new brush, so any Background set elsewhere is
        /// overwritten. The White default does not paint anything until Color is actually set.
        /// </summary>
        private static void ColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorButton colorButton = d as ColorButton;
            if (colorButton != null)
            {
                colorButton.Background = new SolidColorBrush((Color)e.NewValue);
            }
        }
        /// <summary>
        /// Moves the button between groups. It first removes references whose target is this button
        /// from the old name's list, then appends to the new name's list or creates one. For
        /// example, renaming from A to B leaves A without it and adds it to B.
        /// </summary>
        private static void GroupNamePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorButton colorButton = d as ColorButton;
            if (colorButton != null)
            {
                if (ColorGroupsButtons.ContainsKey((string)e.OldValue))
                {
                    ColorGroupsButtons[(string)e.OldValue].RemoveAll(x => x.Target == colorButton);
                }

                if (ColorGroupsButtons.ContainsKey((string)e.NewValue))
                {
                    ColorGroupsButtons[(string)e.NewValue].Add(new WeakReference(colorButton));
                }
                else
                {
                    ColorGroupsButtons.Add((string)e.NewValue, new List<WeakReference>() { new WeakReference(colorButton) });
                }


            }
        }

        /// <summary>
        /// This runs before the base class toggles IsChecked. A plain click on an unchecked swatch
        /// therefore unchecks every other live button in its group, and the toggle then checks this
        /// one. Clicking an already checked swatch, or holding either Ctrl key, leaves the others
        /// alone.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsChecked == false && !(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))) //是否已经选中了，保留当前的选择
            {
                if (ColorGroupsButtons.ContainsKey(GroupName))
                {

                    foreach (WeakReference item in ColorGroupsButtons[GroupName])
                    {
                        if (item != null && item.IsAlive && item.Target != this)
                        {
                            (item.Target as ColorButton).IsChecked = false;
                        }
                    }

                }
            }
            base.OnPreviewMouseLeftButtonUp(e);
        }

    }


}
