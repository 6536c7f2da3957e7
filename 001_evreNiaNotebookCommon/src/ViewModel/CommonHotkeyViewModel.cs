/*
 * Drives one lock key or the touchpad, chosen by the capability passed in, as a bindable toggle.
 * Initialize checks that capability's flag in the supported set and reads the current physical
 * state. UpdateStatus can later refresh the state from a supplied value or from the hardware.
 * Setting IsOn reads the physical state again and acts only when it differs from the target.
 */
using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.ViewModel
{
    public class CommonHotkeyViewModel : NotebookViewModelBase, IToggleViewModel
    {
        private readonly EnumCommonHotkeyCapablity _capability;
        private bool _isSupported;
        private bool _isOn;

        public CommonHotkeyViewModel(EnumCommonHotkeyCapablity capability)
        {
            _capability = capability;
        }

        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        public bool IsOn
        {
            get => _isOn;
            set
            {
                if (SetProperty(ref _isOn, value))
                {
                    ToggleState(value);
                }
            }
        }

        public string TitleText
        {
            get
            {
                switch (_capability)
                {
                    case EnumCommonHotkeyCapablity.NUM_LOCK: return NotebookResources.NumLock;
                    case EnumCommonHotkeyCapablity.SCROLL_LOCK: return NotebookResources.ScrollLock;
                    case EnumCommonHotkeyCapablity.CAPS_LOCK: return NotebookResources.CapsLock;
                    case EnumCommonHotkeyCapablity.TOUCHPAD: return NotebookResources.Touchpad;
                    default: return string.Empty;
                }
            }
        }

        private void ToggleState(bool targetOn)
        {
            bool currentPhysicalState = GetCurrentPhysicalState();
            // Lock keys are toggled, not set, so pressing one that already matches the target
            // would invert it; with Caps Lock already on, setting IsOn true sends nothing.
            if (currentPhysicalState == targetOn)
                return;

            switch (_capability)
            {
                case EnumCommonHotkeyCapablity.NUM_LOCK:
                    KeyboardStateHelper.ToggleKey(KeyboardStateHelper.VK_NUMLOCK);
                    break;
                case EnumCommonHotkeyCapablity.SCROLL_LOCK:
                    KeyboardStateHelper.ToggleKey(KeyboardStateHelper.VK_SCROLL);
                    break;
                case EnumCommonHotkeyCapablity.CAPS_LOCK:
                    KeyboardStateHelper.ToggleKey(KeyboardStateHelper.VK_CAPITAL);
                    break;
                case EnumCommonHotkeyCapablity.TOUCHPAD:
                    // The touchpad helper takes the target state directly instead of toggling.
                    TouchpadHelper.SetTouchPadStatus(targetOn);
                    break;
            }
        }

        private bool GetCurrentPhysicalState()
        {
            switch (_capability)
            {
                case EnumCommonHotkeyCapablity.NUM_LOCK: return KeyboardStateHelper.IsNumLockOn();
                case EnumCommonHotkeyCapablity.SCROLL_LOCK: return KeyboardStateHelper.IsScrollLockOn();
                case EnumCommonHotkeyCapablity.CAPS_LOCK: return KeyboardStateHelper.IsCapsLockOn();
                case EnumCommonHotkeyCapablity.TOUCHPAD: return TouchpadHelper.GetTouchPadStatus();
                // Unrecognised capabilities read as off, and ToggleState takes no action for them.
                default: return false;
            }
        }

        public void Initialize(NotebookCapabilities capabilities)
        {
            // HasFlag tests this view model's capability against the supported set: with
            // NUM_LOCK|CAPS_LOCK supported, a CAPS_LOCK instance is supported and a TOUCHPAD
            // instance is not.
            IsSupported = capabilities.SupportedCommonHotkeyCapability.HasFlag(_capability);
            if (IsSupported)
            {
                UpdateStatus();
            }
        }

        public void UpdateStatus(bool? newValue = null)
        {
            // Writes the field rather than IsOn, so a refresh never triggers ToggleState; without
            // a supplied value, the current hardware state is read.
            _isOn = newValue ?? GetCurrentPhysicalState();
            OnPropertyChanged(nameof(IsOn));
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }
    }
}
