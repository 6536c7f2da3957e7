/*
 * Adds a TextChanged event to a TextBlock. The static constructor overrides the Text property
 * metadata for this subclass, so every change of Text raises the event with null arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    public class NoticeTextBlock : TextBlock
    {
        static NoticeTextBlock()
        {
            TextBlock.TextProperty.OverrideMetadata(typeof(NoticeTextBlock), new FrameworkPropertyMetadata("", TextPropertyCallback));
        }

        public event EventHandler TextChanged;

        private static void TextPropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NoticeTextBlock value = (NoticeTextBlock)d;
            value.TextChanged?.Invoke(value, null);
        }
    }
}
