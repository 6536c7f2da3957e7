/*
 * Lets the user view and adjust an optional headphone and microphone: volume sliders, a stereo or
 * surround choice and, for one specific microphone, a noise-reduction toggle. Either device may be
 * null, and every hardware call is skipped for a missing one. OnViewLoaded reads the current
 * device values into the bound properties once, guarded by Init, and registers CallBackFunc with
 * the HID receiver, so device-side input can flip the surround mode. The volume and denoiser
 * properties only store values; the separate Changed methods, called by the view, push them to the
 * hardware, and the volume ones do nothing until the first load has finished.
 */
using torveNex.Contracts.LED;
using torveNex.Utils;
using Stylet;
using System;
using System.Runtime.InteropServices;

namespace torveNex.App.ViewModels.HardwareControl.AccessEquipment
{
    public class DeviceSettingsViewModel : Screen
    {
        nordeTiaAudioDevice EarPhone;
        nordeTiaAudioDevice MicPhone;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays referenced as long as this
        /// view model lives; a delegate held only by unmanaged code can be collected by the garbage
        /// collector.
        /// </summary>
        private nordeTiaUSBHID.Receive108BCallBackFunc _callbackfunc;

        public DeviceSettingsViewModel(nordeTiaAudioDevice EarPhone = null,nordeTiaAudioDevice MicPhone = null)
        {
            this.EarPhone = EarPhone;
            this.MicPhone = MicPhone;
        }

        private int _modelSelectedIndex;
        /// <summary>
        /// Index 0 means stereo and 1 means surround, matching how OnViewLoaded reads the surround
        /// flag and how CallBackFunc writes it.
        /// </summary>
        public int ModelSelectedIndex
        {
            get { return _modelSelectedIndex; }
            set
            {
                if (_modelSelectedIndex == value) return;
                _modelSelectedIndex = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Set after the first load, so showing the view again neither re-reads the devices nor
        /// registers the callback a second time; it also stops the volume Changed methods from
        /// writing while the initial values are assigned.
        /// </summary>
        bool Init = false;
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
                if (MicPhone != null)
                {
                    // The device reports volume as a fraction, scaled by 100 for the slider, e.g.
                    // 0.35 becomes 35.
                    MicrophoneVolume = MicPhone.GetVolume() * 100;
                }
                if (EarPhone != null)
                {
                    EarPhoneVolume = EarPhone.GetVolume() * 100;
                }
                if (EarPhone != null)
                {
                    var result = EarPhone.GetEnable_VirtualSurroundEffectControl();
                    ModelSelectedIndex = result ? 1 : 0;
                }
                // Null characters are stripped and whitespace trimmed before comparing, so a name
                // padded with \0 still matches; only a matching microphone shows the denoiser
                // control.
                if (MicPhone != null && !String.IsNullOrEmpty(MicPhone.Device_Name) && MicPhone.Device_Name.Replace("\0", "").Trim() == "nordeTia DNAs USB Audio") 
                {
                    IsVisible = true;
                    IsOpenDenoiser = MicPhone.GetEnable_ENC_LFX();
                }
                _callbackfunc = new nordeTiaUSBHID.Receive108BCallBackFunc(CallBackFunc);
                nordeTiaUSBHID.nordeTiaUSBHID_ReceiveMSG_108B(_callbackfunc);
                Init = true;
            }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Byte at index 2 of the previous report, used to detect a two-report sequence.
        /// </summary>
        byte Receive108BTemp = 0;
        // 声明回调函数
        public int CallBackFunc(int count, [MarshalAs(UnmanagedType.LPArray, SizeConst = 5)] Byte[] Receive)
        {
            // Reports that are null or shorter than 3 bytes are ignored and leave the stored byte
            // unchanged.
            if (Receive == null) return 0;
            if (Receive.Length < 3) return 0;
            // Toggles only when a report with 0x0D at index 2 directly follows one with 0x09
            // there; any other pair just records the new byte.
            if (Receive[2] == 0x0D && Receive108BTemp == 0x09)
            {
                ModelSelectedIndex = ModelSelectedIndex == 0 ? 1 : 0;
                if (EarPhone != null)
                {
                    // The new index drives the speaker shifter and surround flags together, the
                    // same pair that SetStereo and SetSurround set.
                    EarPhone.SetEnable_SpeakerShifterControl(ModelSelectedIndex == 1);
                    EarPhone.SetEnable_VirtualSurroundEffectControl(ModelSelectedIndex == 1);
                }
            }
            Receive108BTemp = Receive[2];
            return 0;
        }

        private double _microphoneVolume;
        public double MicrophoneVolume
        {
            get { return _microphoneVolume; }
            set
            {
                if (_microphoneVolume == value) return;
                _microphoneVolume = value;
                NotifyOfPropertyChange(() => MicrophoneVolume);
            }
        }

        private double _earPhoneVolume;
        public double EarPhoneVolume
        {
            get { return _earPhoneVolume; }
            set
            {
                if (_earPhoneVolume == value) return;
                _earPhoneVolume = value;
                NotifyOfPropertyChange(() => EarPhoneVolume);
            }
        }

        public void MicrophoneVolumeChanged()
        {
            if (!Init) return;
            // Turns the slider percent back into a fraction rounded to two places, e.g. 47.256
            // gives 0.47.
            if (MicPhone != null) MicPhone.SetVolume((float)Math.Round(MicrophoneVolume / 100, 2));
        }

        public void EarPhoneVolumeChanged()
        {
            if (!Init) return;
            if (EarPhone != null) EarPhone.SetVolume((float)Math.Round(EarPhoneVolume / 100, 2));
        }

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

        private bool _isOpenDenoiser;
        public bool IsOpenDenoiser
        {
            get { return _isOpenDenoiser; }
            set
            {
                if (_isOpenDenoiser == value) return;
                _isOpenDenoiser = value;
                NotifyOfPropertyChange();
            }
        }

        public void SleepModelChanged()
        {
            // Sends the current denoiser toggle straight to the microphone; it has no Init check.
            if (MicPhone != null) MicPhone.SetEnable_ENC_LFX(IsOpenDenoiser);
        }
    }
}
