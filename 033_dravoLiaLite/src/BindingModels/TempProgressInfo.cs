/*
 * Represents one labelled load reading whose integer Value drives a derived status. Every change
 * to Value re-runs ValueChange, which sets ProgressValueType and the Content label together, so
 * bindings to either follow the reading with no extra calls. Key, Name and IsLast are plain
 * notifying properties that ValueChange never reads.
 */
using System.Runtime.CompilerServices;
using Stylet;

namespace dravoLia.Lite.BindingModels
{
    public class TempProgressInfo : PropertyChangedBase
    {
        private string key;
        private string name;
        private int progressValue;
        /// <summary>
        /// 是否最后一条
        /// </summary>
        private bool isLast;

        /// <summary>
        /// When Value moves within one band, for example from 60 to 70, both this property and
        /// Content return early, and only Value notifies.
        /// </summary>
        private ProgressValueType progressValueType;

        private string content;

        public string Key
        {
            get { return key; }
            set
            {
                if (string.Equals(key, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                key = value;
                NotifyOfPropertyChange("Key");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (string.Equals(name, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                name = value;
                NotifyOfPropertyChange("Name");
            }
        }

        public int Value
        {
            get { return progressValue; }
            set
            {
                if (progressValue == value)
                {
                    return;
                }
                progressValue = value;
                NotifyOfPropertyChange("Value");
                // Runs after the Value notification, so listeners on Value see the new number
                // before the status updates. A new instance keeps Content null and the enum's
                // default until Value first changes from 0, because assigning 0 hits the early
                // return.
                ValueChange();
            }
        }

        public bool IsLast
        {
            get { return isLast; }
            set
            {
                if (isLast == value)
                {
                    return;
                }
                isLast = value;
                NotifyOfPropertyChange("IsLast");
            }
        }

        /// <summary>
        /// Sorts Value into bands with inclusive upper limits. Values up to 50, including
        /// negatives, are Normal with 正常; 51 to 75 are Load with 负载; above 75 is Heat with 高温. For
        /// example, 75 gives Load and 76 gives Heat. The method is public, so it can reclassify
        /// without a value change.
        /// </summary>
        public void ValueChange()
        {
            if (Value <= 50)
            {
                ProgressValueType = ProgressValueType.Normal;
                Content = "正常";
                return;
            }
            if (Value <= 75)
            {
                ProgressValueType = ProgressValueType.Load;
                Content = "负载";
                return;
            }
            ProgressValueType = ProgressValueType.Heat;
            Content = "高温";
        }

        public ProgressValueType ProgressValueType
        {
            get { return progressValueType; }
            set
            {
                if (progressValueType == value)
                {
                    return;
                }
                progressValueType = value;
                NotifyOfPropertyChange("ProgressValueType");
            }
        }

        public string Content
        {
            get { return content; }
            set
            {
                if (string.Equals(content, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                content = value;
                NotifyOfPropertyChange("Content");
            }
        }
    }
}
