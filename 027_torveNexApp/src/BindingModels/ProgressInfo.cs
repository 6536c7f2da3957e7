/*
 * Bindable models for a system-info display, each holding a key, a name and an integer value. In
 * the first model, setting Value runs a classification. That classification places the value in
 * one of three levels and sets a matching localized label, so ProgressValueType and Content follow
 * Value. The second model only stores its value, with no level or label. Both raise change
 * notifications only when a property actually changes.
 */
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    public class TempProgressInfo : PropertyChangedBase
    {
        private string key;
        public string Key
        {
            get { return key; }
            set
            {
                if (String.Equals(key, value, StringComparison.Ordinal))
                    return;
                key = value;
                this.NotifyOfPropertyChange(() => Key);
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (String.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                this.NotifyOfPropertyChange(() => Name);
            }
        }

        private int progressValue;
        public int Value
        {
            get { return progressValue; }
            set
            {
                if (progressValue == value)
                    return;
                progressValue = value;
                this.NotifyOfPropertyChange(() => Value);
                // Classification runs only when Value actually changes. Because the field starts
                // at 0, a first value of 0 leaves ProgressValueType at its enum default and
                // Content null. That lasts until another value arrives or ValueChange is called
                // directly.
                ValueChange();
            }
        }

        private bool isLast;
        /// <summary>
        /// 是否最后一个
        /// </summary>
        public bool IsLast
        {
            get { return isLast; }
            set
            {
                if (isLast == value)
                    return;
                isLast = value;
                this.NotifyOfPropertyChange(() => IsLast);
            }
        }

        /// <summary>
        /// Public, so callers can recompute the level and label from the current Value without
        /// changing it.
        /// </summary>
        public void ValueChange()
        {
            // Each band includes its upper bound. A value of 50 gives Normal, 51 through 75 give
            // Load, and 76 and above give Heat. Zero and negative values fall into Normal.
            if (Value <= 50)
            {
                this.ProgressValueType = ProgressValueType.Normal;
                this.Content = Language.SystemInfoView_BS0043;//正常
            }
            else if (Value <= 75)
            {
                this.ProgressValueType = ProgressValueType.Load;
                this.Content = Language.SystemInfoView_BS0044;//偏高
            }
            else
            {
                this.ProgressValueType = ProgressValueType.Heat;
                this.Content = Language.SystemInfoView_BS0045;//严重
            }
        }

        private ProgressValueType progressValueType;
        public ProgressValueType ProgressValueType
        {
            get { return progressValueType; }
            set
            {
                if (progressValueType == value)
                    return;
                progressValueType = value;
                this.NotifyOfPropertyChange(() => ProgressValueType);
            }
        }

        private string content;
        public string Content
        {
            get { return content; }
            set
            {
                if (String.Equals(content, value, StringComparison.Ordinal))
                    return;
                content = value;
                this.NotifyOfPropertyChange(() => Content);
            }
        }

    }

    /// <summary>
    /// Same Key, Name and Value shape as TempProgressInfo, with no level or label derived from the
    /// value.
    /// </summary>
    public class FanProgressInfo : PropertyChangedBase
    {
        private string key;
        public string Key
        {
            get { return key; }
            set
            {
                if (String.Equals(key, value, StringComparison.Ordinal))
                    return;
                key = value;
                this.NotifyOfPropertyChange(() => Key);
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (String.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                this.NotifyOfPropertyChange(() => Name);
            }
        }

        private int fanValue;
        public int Value
        {
            get { return fanValue; }
            set
            {
                if (fanValue == value)
                    return;
                fanValue = value;
                this.NotifyOfPropertyChange(() => Value);
            }
        }
    }
}
