/*
 * Holds one OSD line as bindable Id, Name, Value and Unit strings. Each setter compares ordinally
 * and raises a change notification only when the text actually differs, so repeated equal updates
 * cause no refresh. Name and Value show "--" until they are first set.
 */
using System;
using Stylet;

namespace torveNex.App.ViewModels
{
    public class OsdDisplayContent : PropertyChangedBase
    {
        private string id;
        public string Id
        {
            get => id;
            set
            {
                if (string.Equals(id, value, StringComparison.Ordinal))
                {
                    return;
                }

                id = value;
                NotifyOfPropertyChange(() => Id);
            }
        }

        private string name = "--";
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
                NotifyOfPropertyChange(() => Name);
            }
        }

        private string value = "--";
        public string Value
        {
            get => value;
            set
            {
                // The field is qualified with this because the setter's value parameter shadows
                // it.
                if (string.Equals(this.value, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.value = value;
                NotifyOfPropertyChange(() => Value);
            }
        }

        private string unit;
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
                NotifyOfPropertyChange(() => Unit);
            }
        }
    }
}
