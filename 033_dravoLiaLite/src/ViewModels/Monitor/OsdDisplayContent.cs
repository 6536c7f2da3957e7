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
        private string tx;

        /// <summary>
        /// 参数的标识
        /// </summary>
        public string Id
        {
            get => tx;
            set
            {
                // The comparison is ordinal, so values that differ only in case still count as a
                // change and notify.
                if (string.Equals(tx, value, StringComparison.Ordinal))
                {
                    return;
                }

                tx = value;
                NotifyOfPropertyChange("Id");
            }
        }
        /// <summary>
        /// Starts as "--", so a row shows a placeholder until a name is assigned.
        /// </summary>
        private string ty = "--";

        /// <summary>
        /// 参数的名称
        /// </summary>
        public string Name
        {
            get => ty;
            set
            {
                if (string.Equals(ty, value, StringComparison.Ordinal))
                {
                    return;
                }

                ty = value;
                NotifyOfPropertyChange("Name");
            }
        }
        private double tz;

        /// <summary>
        /// 参数展示的值
        /// </summary>
        public double Value
        {
            get => tz;
            set
            {
                // Plain == comparison: NaN never equals itself, so assigning NaN notifies every
                // time, while 0.0 and -0.0 are equal and do not notify.
                if (tz == value)
                {
                    return;
                }

                tz = value;
                NotifyOfPropertyChange("Value");
            }
        }
        private string ua;

        /// <summary>
        /// 参数的单位
        /// </summary>
        public string Unit
        {
            get => ua;
            set
            {
                if (string.Equals(ua, value, StringComparison.Ordinal))
                {
                    return;
                }

                ua = value;
                NotifyOfPropertyChange("Unit");
            }
        }
        private double ub;

        /// <summary>
        /// 参数的最大值
        /// </summary>
        public double MaxValue
        {
            get => ub;
            set
            {
                // MaxValue is stored separately from Value, and nothing here limits Value to it.
                if (ub == value)
                {
                    return;
                }

                ub = value;
                NotifyOfPropertyChange("MaxValue");
            }
        }

    }
}
