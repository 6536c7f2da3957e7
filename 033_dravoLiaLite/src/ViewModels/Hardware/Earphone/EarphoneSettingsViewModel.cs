/*
 * Holds the earphone settings screen state: earphone and microphone volumes, a stereo or surround
 * mode, and a microphone denoiser switch, each kept in step with two optional audio device
 * objects. On the first view load it reads the current device values into the bound properties and
 * registers a native HID callback. Later changes are written back to the devices by the Changed
 * and Set methods. The callback can also flip the mode from hardware reports, updating both the
 * property and the earphone. Either device may be null, and every device call is skipped in that
 * case.
 */
using System;
using System.Runtime.InteropServices;
using torveNex.Contracts.LED;
using Stylet;

namespace dravoLia.Lite.ViewModels.Hardware.Earphone
{
    public class EarphoneSettingsViewModel : Screen
    {
        private nordeTiaAudioDevice EarPhone;
        private nordeTiaAudioDevice MicPhone;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable and is not garbage
        /// collected while the native side may still invoke it.
        /// </summary>
        private torveNex.Contracts.LED.nordeTiaUSBHID.Receive108BCallBackFunc _callbackfunc;

        public EarphoneSettingsViewModel(nordeTiaAudioDevice EarPhone = null, nordeTiaAudioDevice MicPhone = null)
        {
            this.EarPhone = EarPhone;
            this.MicPhone = MicPhone;
        }

        /// <summary>
        /// 0 means stereo and 1 means surround, matching SetStereo, SetSurround and the value read
        /// in OnViewLoaded.
        /// </summary>
        private int _ModelSelectedIndex;

        public int ModelSelectedIndex
        {
            get { return _ModelSelectedIndex; }
            set
            {
                if (_ModelSelectedIndex == value)
                    return;

                _ModelSelectedIndex = value;
                OnPropertyChanged("ModelSelectedIndex");
            }
        }

        /// <summary>
        /// Set after the first OnViewLoaded. It stops later loads from re-reading the devices and
        /// registering the callback again, and it makes the volume Changed handlers do nothing
        /// until then.
        /// </summary>
        private bool Init = false;

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
                // Device volume is scaled by 100 for the UI, so 0.45 becomes 45. The Changed
                // methods reverse this.
                if (MicPhone != null)
                    MicrophoneVolume = MicPhone.GetVolume() * 100;
                if (EarPhone != null)
                    EarPhoneVolume = EarPhone.GetVolume() * 100;
                if (EarPhone != null)
                {
                    var enable = EarPhone.GetEnable_VirtualSurroundEffectControl();
                    ModelSelectedIndex = enable == false ? 0 : 1;
                }
                // The denoiser toggle is shown only for a microphone whose name matches this exact
                // string after embedded null characters are removed and the result is trimmed.
                // Otherwise IsVisible keeps its default of false.
                if (MicPhone != null && !string.IsNullOrEmpty(MicPhone.Device_Name) && MicPhone.Device_Name.Replace("\0", "").Trim() == "nordeTia DNAs USB Audio")
                {
                    IsVisible = true;
                    this.IsOpenDenoiser = MicPhone.GetEnable_ENC_LFX();
                }
                this._callbackfunc = new nordeTiaUSBHID.Receive108BCallBackFunc(CallBackFunc);
                nordeTiaUSBHID.nordeTiaUSBHID_ReceiveMSG_108B(this._callbackfunc);
                Init = true;
            }
        }

        private bool _IsVisible;


        public bool IsVisible
        {
            get { return _IsVisible; }
            set
            {
                if (_IsVisible == value)
                    return;

                _IsVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Third byte of the previous callback buffer, used to detect a two-report sequence.
        /// </summary>
        private byte Receive108BTemp;

        public Int32 CallBackFunc(Int32 count, [MarshalAs(UnmanagedType.LPArray, SizeConst = 5)] byte[] Receive)
        {
            if (Receive == null || Receive.Length < 2)
                return 0;
            // Toggles the mode only when this report's third byte is 13 and the previous report's
            // was 9. For example, 9 then 13 toggles, but 13 then 13 does not. Both earphone
            // controls then follow the new index.
            if (Receive[2] == 13 && Receive108BTemp == 9)
            {
                ModelSelectedIndex = ModelSelectedIndex == 0 ? 1 : 0;
                if (EarPhone != null)
                {
                    EarPhone.SetEnable_SpeakerShifterControl(ModelSelectedIndex == 1);
                    EarPhone.SetEnable_VirtualSurroundEffectControl(ModelSelectedIndex == 1);
                }
            }
            // Stored on every call that reaches this point, whether or not a toggle happened.
            Receive108BTemp = Receive[2];
            return 0;
        }

        private double _MicrophoneVolume;

        public double MicrophoneVolume
        {
            get { return _MicrophoneVolume; }
            set
            {
                if (_MicrophoneVolume == value)
                    return;

                _MicrophoneVolume = value;
                OnPropertyChanged("MicrophoneVolume");
            }
        }

        private double _EarPhoneVolume;

        public double EarPhoneVolume
        {
            get { return _EarPhoneVolume; }
            set
            {
                if (_EarPhoneVolume == value)
                    return;

                _EarPhoneVolume = value;
                OnPropertyChanged("EarPhoneVolume");
            }
        }

        public void MicrophoneVolumeChanged()
        {
            if (!Init)
                return;
            if (MicPhone != null)
                MicPhone.SetVolume((float)Math.Round(MicrophoneVolume / 100, 2));
        }

        public void EarPhoneVolumeChanged()
        {
            if (!Init)
                return;
            if (EarPhone != null)
                EarPhone.SetVolume((float)Math.Round(EarPhoneVolume / 100, 2));
        }

        /// <summary>
        /// Turns off both earphone controls, while SetSurround turns both on. Neither method
        /// updates ModelSelectedIndex.
        /// </summary>
        public void SetStereo()
        {
            if (EarPhone != null)
            {
                EarPhone.SetEnable_SpeakerShifterControl(false);
                EarPhone.SetEnable_VirtualSurroundEffectControl(false);
            }
        }

        public void SetSurround()
        {
            if (EarPhone != null)
            {
                EarPhone.SetEnable_SpeakerShifterControl(true);
                EarPhone.SetEnable_VirtualSurroundEffectControl(true);
            }
        }

        private bool _IsOpenDenoiser;

        public bool IsOpenDenoiser
        {
            get { return _IsOpenDenoiser; }
            set
            {
                if (_IsOpenDenoiser == value)
                    return;

                _IsOpenDenoiser = value;
                OnPropertyChanged("IsOpenDenoiser");
            }
        }

        /// <summary>
        /// Pushes the current IsOpenDenoiser value to the microphone. Unlike the volume handlers,
        /// it does not check Init.
        /// </summary>
        public void SleepModelChanged()
        {
            if (MicPhone != null)
                MicPhone.SetEnable_ENC_LFX(IsOpenDenoiser);
        }
    }
}
