/*
 * Holds one slider's default, range, current value and supported flag for binding, raising
 * PropertyChanged for each property whose stored value actually changes. Setting Value also
 * recomputes Offset as the value minus Default, so the view can show both the absolute setting and
 * its distance from the default. Minimum and Maximum are stored as given and are not checked
 * against Value.
 */
namespace dravoLia.Lite.BindingModels
{
    public class SliderBindingModel : System.ComponentModel.INotifyPropertyChanged
    {
        private int _defaultScale;
        private int _lowerScale;
        private int _upperScale;
        private int _value;
        private int _offsetScale;
        private bool _isSupported;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public int Default
        {
            get { return _defaultScale; }
            set
            {
                // Assigning an equal value returns early, so bound views get no event when they
                // write back the same number.
                if (_defaultScale == value) return;
                _defaultScale = value;
                OnPropertyChanged(nameof(Default));
            }
        }
        public int Minimum
        {
            get { return _lowerScale; }
            set
            {
                if (_lowerScale == value) return;
                _lowerScale = value;
                OnPropertyChanged(nameof(Minimum));
            }
        }
        public int Maximum
        {
            get { return _upperScale; }
            set
            {
                if (_upperScale == value) return;
                _upperScale = value;
                OnPropertyChanged(nameof(Maximum));
            }
        }
        public int Value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;
                _value = value;
                OnPropertyChanged(nameof(Value));
                // Offset uses whatever Default holds at this moment: Default 100 and Value 120
                // give Offset 20, and Value 80 gives -20. The Offset setter raises its own event
                // only when that difference changes.
                Offset = _value - Default;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Value)));
            }
        }

        /// <summary>
        /// Offset can also be set directly, and is recomputed only when Value changes.
        /// </summary>
        public int Offset
        {
            get { return _offsetScale; }
            set
            {
                if (_offsetScale == value) return;
                _offsetScale = value;
                OnPropertyChanged(nameof(Offset));
            }
        }

        public bool IsSupported
        {
            get { return _isSupported; }
            set
            {
                if (_isSupported == value) return;
                _isSupported = value;
                OnPropertyChanged(nameof(IsSupported));
            }
        }

        public SliderBindingModel()
        {

        }

        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
