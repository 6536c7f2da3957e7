/*
 * Strategy for the product type RimbookUI. It swaps in its own pair of shell brushes and starts
 * the game detection, DRAM check and DNA earphones modules as Hidden. Setters follow the same
 * pattern as the other strategies: they do nothing when the value is unchanged and notify
 * otherwise. It also turns off the game field and monitor sections when asked to disable modules.
 */
using System.Windows;
using System.Windows.Media;
using evreNia.Notebook.Contracts;
using torveNex.App.ViewModels;

namespace torveNex.App.Common.UIStrategy
{
    public class RimbookUIStrategy : UIStrategyBase
    {
        /// <summary>
        /// The brushes differ from DefaultUIStrategy's; the shell picks them up through the same
        /// abstract properties.
        /// </summary>
        private SolidColorBrush profileMaskColor_ShellView = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1B9FD1"));
        public override SolidColorBrush ProfileMaskColor_ShellView
        {
            get { return profileMaskColor_ShellView; }
            set
            {
                if (object.Equals(profileMaskColor_ShellView, value))
                {
                    return;
                }
                profileMaskColor_ShellView = value;
                NotifyOfPropertyChange(() => ProfileMaskColor_ShellView);
            }
        }

        private SolidColorBrush expBgColor_ShellView = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#117AB4"));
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
        /// Hidden, unlike Collapsed, still reserves the element's layout space in WPF, so the
        /// layout around it does not shift.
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
            // Changes the flags on this strategy object itself, not on the view model passed in.
            // Game field and monitor turn off, and the other IsShow flags keep their defaults.
            IsShowGameField = false;
            IsShowMonitor = false;
        }
        /// <summary>
        /// Lets callers branch on the strategy type without type checks.
        /// </summary>
        public override EnumUIStrategy GetUIType() { return EnumUIStrategy.RimbookUI; }
    }
}
