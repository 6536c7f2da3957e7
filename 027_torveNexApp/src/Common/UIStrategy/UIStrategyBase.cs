/*
 * Base class for the UI strategies, shared by the shell through Stylet's PropertyChangedBase. It
 * holds the module-visibility flags that are common to every strategy, with initial values.
 * Brushes, the visibility of the optional modules, the hook for disabling modules and the type tag
 * are abstract, so each strategy supplies them. Every concrete setter in the hierarchy skips equal
 * values, so bindings get a notification only on a real change.
 */
using System.Windows;
using System.Windows.Media;
using evreNia.Notebook.Contracts;
using torveNex.App.ViewModels;
using Stylet;

namespace torveNex.App.Common.UIStrategy
{
    public abstract class UIStrategyBase : PropertyChangedBase
    {
        /// <summary>
        /// Abstract, so each strategy keeps its own brush field and its own notification.
        /// </summary>
        public abstract SolidColorBrush ProfileMaskColor_ShellView { get; set; }

        /// <summary>
        /// 经验条背景色
        /// </summary>
        public abstract SolidColorBrush ExpBgColor_ShellView { get; set; }

        /// <summary>
        /// Like the other IsShow flags below, except IsShowAI, this starts true, so a module is
        /// shown unless a strategy turns it off.
        /// </summary>
        private bool _isShowSetting = true;
        public bool IsShowSetting
        {
            get { return _isShowSetting; }
            set
            {
                if (_isShowSetting == value)
                {
                    return;
                }
                _isShowSetting = value;
                // The expression overload of NotifyOfPropertyChange takes the property name from
                // the lambda, so it stays correct if the property is renamed.
                NotifyOfPropertyChange(() => IsShowSetting);
            }
        }

        /// <summary>
        /// 是否显示系统信息
        /// </summary>
        private bool _isShowSystemInfo = true;
        public bool IsShowSystemInfo
        {
            get { return _isShowSystemInfo; }
            set
            {
                if (_isShowSystemInfo == value)
                {
                    return;
                }
                _isShowSystemInfo = value;
                NotifyOfPropertyChange(() => IsShowSystemInfo);
            }
        }

        /// <summary>
        /// 是否显示硬件
        /// </summary>
        private bool _isShowHardware = true;
        public bool IsShowHardware
        {
            get { return _isShowHardware; }
            set
            {
                if (_isShowHardware == value)
                {
                    return;
                }
                _isShowHardware = value;
                NotifyOfPropertyChange(() => IsShowHardware);
            }
        }

        /// <summary>
        /// 玩家故事
        /// </summary>
        private bool _isShowPlayerClub = true;
        public bool IsShowPlayerClub
        {
            get { return _isShowPlayerClub; }
            set
            {
                if (_isShowPlayerClub == value)
                {
                    return;
                }
                _isShowPlayerClub = value;
                NotifyOfPropertyChange(() => IsShowPlayerClub);
            }
        }

        /// <summary>
        /// 游戏领域
        /// </summary>
        private bool _isShowGameField = true;
        public bool IsShowGameField
        {
            get { return _isShowGameField; }
            set
            {
                if (_isShowGameField == value)
                {
                    return;
                }
                _isShowGameField = value;
                NotifyOfPropertyChange(() => IsShowGameField);
            }
        }

        /// <summary>
        /// 画廊
        /// </summary>
        private bool _isShowGallery = true;
        public bool IsShowGallery
        {
            get { return _isShowGallery; }
            set
            {
                if (_isShowGallery == value)
                {
                    return;
                }
                _isShowGallery = value;
                NotifyOfPropertyChange(() => IsShowGallery);
            }
        }

        /// <summary>
        /// 数控中心
        /// </summary>
        private bool _isShowMonitor = true;
        public bool IsShowMonitor
        {
            get { return _isShowMonitor; }
            set
            {
                if (_isShowMonitor == value)
                {
                    return;
                }
                _isShowMonitor = value;
                NotifyOfPropertyChange(() => IsShowMonitor);
            }
        }

        /// <summary>
        /// The only flag that starts false, so the AI section stays hidden unless something sets
        /// it.
        /// </summary>
        private bool _isShowAI = false;
        public bool IsShowAI
        {
            get { return _isShowAI; }
            set
            {
                if (_isShowAI == value)
                {
                    return;
                }
                _isShowAI = value;
                NotifyOfPropertyChange(() => IsShowAI);
            }
        }

        /// <summary>
        /// 游戏检测模块
        /// </summary>
        public abstract Visibility ShowGameDetection { get; set; }

        /// <summary>
        /// 下载DRAM-Ckecked
        /// </summary>
        public abstract Visibility ShowDRAMCkecked { get; set; }

        /// <summary>
        /// Like the two Visibility properties above, it is abstract, so each strategy chooses its
        /// own initial visibility.
        /// </summary>
        public abstract Visibility ShowLoadDNAEarphones { get; set; }

        /// <summary>
        /// 如果是笔记本轻薄的机型 需要将轻薄本没有的功能隐藏
        /// </summary>
        /// <param name="shellViewModel"></param>
        public abstract void DisableModule_ShellViewModel(ref ShellViewModel shellViewModel);
        /// <summary>
        /// Returns the enum value that matches the concrete strategy, which callers can compare
        /// instead of checking types.
        /// </summary>
        public abstract EnumUIStrategy GetUIType();
    }
}
