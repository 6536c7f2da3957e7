/*
 * Default UI strategy: its own pair of shell brushes, and all three optional modules (game
 * detection, DRAM check and DNA earphones) visible. Every setter does nothing when the value is
 * unchanged; otherwise it stores the value and raises a change notification through the Stylet
 * base.
 */
using System.Windows;
using System.Windows.Media;
using evreNia.Notebook.Contracts;
using torveNex.App.ViewModels;

namespace torveNex.App.Common.UIStrategy
{
    public class DefaultUIStrategy : UIStrategyBase
    {
        /// <summary>
        /// Each strategy instance builds its own brush, and the shell view binds to it through the
        /// base's abstract property.
        /// </summary>
        private SolidColorBrush profileMaskColor_ShellView = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D71718"));
        public override SolidColorBrush ProfileMaskColor_ShellView
        {
            get { return profileMaskColor_ShellView; }
            set
            {
                // For brushes, Equals compares by reference, because DependencyObject seals Equals
                // that way. A new brush with the same color still counts as a change and raises a
                // notification.
                if (object.Equals(profileMaskColor_ShellView, value))
                {
                    return;
                }
                profileMaskColor_ShellView = value;
                NotifyOfPropertyChange(() => ProfileMaskColor_ShellView);
            }
        }

        private SolidColorBrush expBgColor_ShellView = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#811414"));
        public override SolidColorBrush ExpBgColor_ShellView
        {
            get { return expBgColor_ShellView; }
            set
            {
                if (object.Equals(expBgColor_ShellView, value))
                {
                    return;
                }
                expBgColor_ShellView = value;
                NotifyOfPropertyChange(() => ExpBgColor_ShellView);
            }
        }

        /// <summary>
        /// No initializer, so the field holds the enum default, Visibility.Visible; the default
        /// strategy therefore shows this module.
        /// </summary>
        private Visibility showGameDetection;
        public override Visibility ShowGameDetection
        {
            get { return showGameDetection; }
            set
            {
                if (showGameDetection == value)
                {
                    return;
                }
                showGameDetection = value;
                NotifyOfPropertyChange(() => ShowGameDetection);
            }
        }

        private Visibility showDRAMCkecked;
        public override Visibility ShowDRAMCkecked
        {
            get { return showDRAMCkecked; }
            set
            {
                if (showDRAMCkecked == value)
                {
                    return;
                }
                showDRAMCkecked = value;
                NotifyOfPropertyChange(() => ShowDRAMCkecked);
            }
        }

        private Visibility showLoadDNAEarphones; 
        public override Visibility ShowLoadDNAEarphones
        {
            get { return showLoadDNAEarphones; }
            set
            {
                if (showLoadDNAEarphones == value)
                {
                    return;
                }
                showLoadDNAEarphones = value;
                NotifyOfPropertyChange(() => ShowLoadDNAEarphones);
            }
        }

        /// <summary>
        /// Empty on purpose, so every module flag in the base stays at its initial value.
        /// </summary>
        public override void DisableModule_ShellViewModel(ref ShellViewModel shellViewModel) { }
        public override EnumUIStrategy GetUIType()
        {
            return EnumUIStrategy.DefaultUI;
        }
    }
}
