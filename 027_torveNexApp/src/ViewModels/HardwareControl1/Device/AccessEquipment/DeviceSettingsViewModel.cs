/*
 * Shows and edits headset audio settings. On the first view load it reads the microphone and
 * earphone volumes, the virtual surround state and, for one named microphone device, the
 * noise-suppression state, then registers a native USB HID receive callback. The volume sliders,
 * the stereo and surround buttons and the denoiser switch write straight back to the
 * nordeTiaAudioDevice objects. The Init flag ties the parts together: OnViewLoaded sets it once
 * after reading the devices, and the volume handlers do nothing before that. The HID callback
 * flips the surround mode when a particular byte transition arrives and pushes the new mode to the
 * earphone.
 */
using torveNex.Contracts.LED;
using torveNex.Utils;
using Stylet;
using System;
using System.Runtime.InteropServices;

namespace torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// 设备设置
    /// </summary>
    public class DeviceSettingsViewModel : Screen
    {
        /// <summary>
        /// Either device may be null when it is not supplied, and every use of EarPhone or MicPhone
        /// below is guarded by a null check.
        /// </summary>
        nordeTiaAudioDevice EarPhone;
        nordeTiaAudioDevice MicPhone;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays referenced by this view
        /// model after OnViewLoaded returns.
        /// </summary>
        nordeTiaUSBHID.Receive108BCallBackFunc _callbackfunc;
        /// <summary>
        /// Set at the end of the first OnViewLoaded. It stops later loads from re-reading the
        /// devices and registering the callback again, and it gates the volume handlers.
        /// </summary>
        bool Init;
        public DeviceSettingsViewModel(nordeTiaAudioDevice EarPhone = null, nordeTiaAudioDevice MicPhone = null)
        {
            this.EarPhone = EarPhone;
            this.MicPhone = MicPhone;
        }


        #region SelectedIndex

        int _modelSelectedIndex;
        /// <summary>
        /// 0 means stereo and 1 means virtual surround; both the device read in OnViewLoaded and
        /// the HID callback use this mapping.
        /// </summary>
        public int ModelSelectedIndex
        {
            get => _modelSelectedIndex;
            set
            {
                if (_modelSelectedIndex == value)
                    return;
                _modelSelectedIndex = value;
                NotifyOfPropertyChange(); ;
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
                // Volumes come back as fractions and are scaled to whole percents by truncation,
                // so 0.456 becomes 45.
                if (MicPhone != null)
                {
                    //麦克风音量
                    MicrophoneVolume = (int)(MicPhone.GetVolume() * 100);
                }
                if (EarPhone != null)
                {
                    //耳机音量
                    EarPhoneVolume = (int)(EarPhone.GetVolume() * 100);
                }
                if (EarPhone != null)
                {
                    //虚拟环绕声变声 2021/09/04 主力机 DNA_SE(系统虚拟环绕声)
                    var result = EarPhone.GetEnable_VirtualSurroundEffectControl();
                    ModelSelectedIndex = result ? 1 : 0;
                }

                // The device name is compared after removing NUL characters and surrounding
                // spaces. Only an exact match shows the denoiser switch; otherwise IsVisible stays
                // false.
                if (MicPhone != null && !string.IsNullOrEmpty(MicPhone.Device_Name) && MicPhone.Device_Name.Replace("\0", "").Trim() == "nordeTia DNAs USB Audio")
                {
                    //打开DNAs 显示麦克降噪设置开关
                    IsVisible = true;
                    //麦克降噪
                    IsOpenDenoiser = MicPhone.GetEnable_ENC_LFX();
                }
                // Registration comes after the surround index has been read from the earphone, so
                // a toggle from the callback starts from the device's current state.
                _callbackfunc = new nordeTiaUSBHID.Receive108BCallBackFunc(CallBackFunc);
                nordeTiaUSBHID.nordeTiaUSBHID_ReceiveMSG_108B(_callbackfunc);
                Init = true;
            }
        }

        bool isVisible;

        /// <summary>
        /// Bound visibility of the microphone noise-suppression switch, turned on only for the
        /// matching microphone name.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible == value)
                    return;
                isVisible = value;
                NotifyOfPropertyChange(); ;
            }
        }

        /// <summary>
        /// 2021/10/29 主控提供 接受USB消息报文 切换 环绕声 / 立体声 
        /// </summary>
        public int CallBackFunc(int count, [MarshalAs(UnmanagedType.LPArray, SizeConst = 5)] byte[] Receive)
        {
            if (Receive == null || Receive.Length < 2)
                return 0;
            // Byte 2 of each report is compared with byte 2 from the previous call, and the mode
            // toggles only on the transition 9 then 13. For example, reports with 9 then 13 switch
            // index 0 to 1 and enable both the speaker shifter and virtual surround; a second 13
            // right after does nothing, because the stored byte is now 13.
            if (Receive[2] == 13 && Receive108BTemp == 9)
            {
                ModelSelectedIndex = ModelSelectedIndex == 0 ? 1 : 0;
                if (EarPhone != null)
                {
                    EarPhone.SetEnable_SpeakerShifterControl(ModelSelectedIndex == 1 ? true : false);
                    EarPhone.SetEnable_VirtualSurroundEffectControl(ModelSelectedIndex == 1 ? true : false);
                }
            }
            // Stored on every call, whatever its value, so the next report is compared against
            // this one.
            Receive108BTemp = Receive[2];
            return 0;
        }
        /// 2021/10/29 主控提供 接受USB消息报文 切换 环绕声 / 立体声 
        byte Receive108BTemp = 0;

        #endregion
        
        #region EarPhone

        int _microphoneVolume;
        int _earPhoneVolume;
        public int MicrophoneVolume
        {
            get => _microphoneVolume;
            set
            {
                if (_microphoneVolume == value)
                    return;
                _microphoneVolume = value;
                NotifyOfPropertyChange();
            }
        }
        public int EarPhoneVolume
        {
            get => _earPhoneVolume;
            set
            {
                if (_earPhoneVolume == value)
                    return;
                _earPhoneVolume = value;
                NotifyOfPropertyChange();
            }
        }
       
        /// <summary>
        /// Turns the percent back into a fraction rounded to two places, so 45 becomes 0.45f. Does
        /// nothing before the first load or when there is no microphone device.
        /// </summary>
        public void MicrophoneVolumeChanged()
        {
            if (!Init)
                return;
            if (MicPhone != null)
            {
                MicPhone.SetVolume((float)Math.Round(MicrophoneVolume / 100.00, 2));
            }
        }
        /// <summary>
        /// Same conversion as the microphone handler, applied to the earphone device.
        /// </summary>
        public void EarPhoneVolumeChanged()
        {
            if (!Init)
                return;
            if (EarPhone != null)
            {
                EarPhone.SetVolume((float)Math.Round(EarPhoneVolume / 100.00, 2));
            }
        }

        #region 双声道 
        /// <summary>
        /// Turns both the speaker shifter and virtual surround off. ModelSelectedIndex is not
        /// changed here; only the device is written.
        /// </summary>
        public void SetStereo()
        {
            
            if (EarPhone != null)
            {
                EarPhone.SetEnable_SpeakerShifterControl(false);
                EarPhone.SetEnable_VirtualSurroundEffectControl(false);
            }
        }
        #endregion

        #region 环绕声
        /// <summary>
        /// Mirror of SetStereo that turns both earphone effects on, again without touching
        /// ModelSelectedIndex.
        /// </summary>
        public void SetSurround()
        {
            if (EarPhone != null)
            {
                EarPhone.SetEnable_SpeakerShifterControl(true);
                EarPhone.SetEnable_VirtualSurroundEffectControl(true);
            }
        }
        #endregion 
        #endregion

        #region DNAs-降噪
        bool _isOpenDenoiser;
        public bool IsOpenDenoiser
        {
            get => _isOpenDenoiser;
            set
            {
                if (_isOpenDenoiser == value)
                    return;
                _isOpenDenoiser = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 麦克风 - 降噪
        /// </summary>
        public void SleepModelChanged()
        {
            // Writes the current switch state to the microphone's ENC setting. Unlike the volume
            // handlers, it has no Init guard.
            if (MicPhone != null)
            {
                MicPhone.SetEnable_ENC_LFX(IsOpenDenoiser);
            }
        }
        #endregion
    }
}
