/*
 * Holds one keyboard colour choice: a display name, the colour shown in the application and a
 * separate SDKColor string, all kept as text. Setters compare ordinally, so "#FF0000" and
 * "#ff0000" count as different values and each raises a notification.
 */
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    /// <summary>
    /// 键盘颜色绑定模型
    /// </summary>
    public class NoteBookKeyColorBindingModel : PropertyChangedBase
    {
        private string _color;

        /// <summary>
        /// 颜色
        /// </summary>
        public string Color
        {
            get => _color;
            set
            {
                if (string.Equals(_color, value, StringComparison.Ordinal)) return;
                _color = value;
                NotifyOfPropertyChange(() => Color);
            }
        }

        /// <summary>
        /// Stored apart from Color, so the two strings can differ for the same entry, and setting
        /// one never updates the other.
        /// </summary>
        private string _sdkColor;

        /// <summary>
        /// SDK颜色
        /// </summary>
        public string SDKColor
        {
            get => _sdkColor;
            set
            {
                if (string.Equals(_sdkColor, value, StringComparison.Ordinal)) return;
                _sdkColor = value;
                NotifyOfPropertyChange(() => SDKColor);
            }
        }

        private string _name;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }
    }
}
