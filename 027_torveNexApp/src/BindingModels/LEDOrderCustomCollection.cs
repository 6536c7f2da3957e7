/*
 * One channel row of the LED order page: its index and the name shown for it, whether its test
 * button can be pressed, and whether its order test is running.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class LEDOrderCustomCollection : PropertyChangedBase
    {
        private string _viewChannelName;
        private bool _isEnable = true, _isOrdering;

        public int Index { get; set; }
        public string ViewChannelName { get => _viewChannelName; set => SetAndNotify(ref _viewChannelName, value); }
        public bool IsEnable { get => _isEnable; set => SetAndNotify(ref _isEnable, value); }
        public bool IsOrdering { get => _isOrdering; set => SetAndNotify(ref _isOrdering, value); }
    }
}
