/*
 * Strategy for the product type UltrabookUI. It inherits DefaultUIStrategy's brushes, but
 * overrides the three optional module visibilities to start Hidden and turns off the game field
 * and monitor flags. Apart from its brushes and its type tag, it starts out with the same module
 * settings as RimbookUIStrategy.
 */
using System.Windows;
using evreNia.Notebook.Contracts;
using torveNex.App.ViewModels;

namespace torveNex.App.Common.UIStrategy
{
    /// <summary>
    /// Inherits only the brushes from DefaultUIStrategy, because the visibility overrides below use
    /// new fields of their own.
    /// </summary>
    public class UltrabookUIStrategy : DefaultUIStrategy
    {
        /// <summary>
        /// This new field replaces the base field for this property, which starts Visible; the base
        /// field is no longer read through the override.
        /// </summary>
        private Visibility showGameDetection = Visibility.Hidden;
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

        private Visibility showDRAMCkecked = Visibility.Hidden;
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

        private Visibility showLoadDNAEarphones = Visibility.Hidden;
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

        //如果是笔记本轻薄的机型 需要将轻薄本没有的功能隐藏
        public override void DisableModule_ShellViewModel(ref ShellViewModel shellViewModel)
        {
            // Same effect as in RimbookUIStrategy: the flags on this strategy turn off, and the
            // view model argument is left untouched.
            IsShowGameField = false;
            IsShowMonitor = false;
        }
        /// <summary>
        /// Returns UltrabookUI, so callers checking the type can tell it apart from RimbookUI.
        /// </summary>
        public override EnumUIStrategy GetUIType() { return EnumUIStrategy.UltrabookUI; }
    }
}
