/*
 * One bindable row of overlay data: an identifier, a display name, a numeric value, a unit and a
 * maximum. Each setter raises a change notification only when the value actually changes.
 */
using Stylet;
using System;

namespace dravoLia.Lite.ViewModels.Monitor
{
    /// <summary>
    /// 展示的数据
    /// </summary>
    public class OsdDisplayContent : PropertyChangedBase
    {
        private string id;

        /// <summary>
        /// 参数的标识
        /// </summary>
        public string Id
        {
            get => id;
            set
            {
                // The comparison is ordinal, so values that differ only in case still count as a
                // change and notify.
                if (string.Equals(id, value, StringComparison.Ordinal))
                {
                    return;
                }

                id = value;
                NotifyOfPropertyChange("Id");
            }
        }
        /// <summary>
        /// Starts as "--", so a row shows a placeholder until a name is assigned.
        /// </summary>
        private string name = "--";

        /// <summary>
        /// 参数的名称
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                {
                    return;
                }

                name = value;
                NotifyOfPropertyChange("Name");
            }
        }
        private double value;

        /// <summary>
        /// 参数展示的值
        /// </summary>
        public double Value
        {
            get => value;
            set
            {
                // Plain == comparison: NaN never equals itself, so assigning NaN notifies every
                // time, while 0.0 and -0.0 are equal and do not notify.
                if (this.value == value)
                {
                    return;
                }

                this.value = value;
                NotifyOfPropertyChange("Value");
            }
        }
        private string unit;

        /// <summary>
        /// 参数的单位
        /// </summary>
        public string Unit
        {
            get => unit;
            set
            {
                if (string.Equals(unit, value, StringComparison.Ordinal))
                {
                    return;
                }

                unit = value;
                NotifyOfPropertyChange("Unit");
            }
        }
        private double maxValue;

        /// <summary>
        /// 参数的最大值
        /// </summary>
        public double MaxValue
        {
            get => maxValue;
            set
            {
                // MaxValue is stored separately from Value, and nothing here limits Value to it.
                if (maxValue == value)
                {
                    return;
                }

                maxValue = value;
                NotifyOfPropertyChange("MaxValue");
            }
        }

    }
}
