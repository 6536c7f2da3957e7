/*
 * Audio contracts, with one small interface per effect or control and IiGameAudioDevice, the
 * settable description of one endpoint. Each effect interface has an enable getter and setter, and
 * some add level, mode or capability accessors. Because the effects are separate interfaces, a
 * device type implements only the ones it has, and a caller can detect one with an is or as check.
 * Levels are plain uint with no range declared.
 */
namespace evreNia.Contracts.Audio
{
    using System;
    using System.Security;

    using evreNia.Contracts.Audio.Enum;

    #region Algorithm Interface

    public interface IHasAudioBrilliant
    {
        bool GetEnable_AudioBrilliant();

        void SetEnable_AudioBrilliant(bool isOn);

        uint Get_AudioBrilliant_Level();

        void Set_AudioBrilliantLevel(uint level);
    }

    public interface IHasCONLAB_HPSPK_LFX
    {
        void SetEnable_CONLAB_HPSPK_LFX(bool isOn);

        bool GetEnable_CONLAB_HPSPK_LFX();
    }

    public interface IHasDynmaicBass
    {
        void SetEnable_DynmaicBass(bool isOn);

        bool GetEnable_DynmaicBass();

        uint Get_DynamicBassLevel();
        void Set_DynamicBassLevel(uint level);

        uint Get_DynamicBassCutOffFrequency();
        /// <summary>
        /// The parameter, named level, is the cut-off value that Get_DynamicBassCutOffFrequency
        /// returns.
        /// </summary>
        void Set_DynamicBassCutOffFrequency(uint level);
    }

    public interface IHasENC_LFX
    {
        bool GetEnable_ENC_LFX();
        void SetEnable_ENC_LFX(bool isOn);
    }

    public interface IHasEqualizer10Bands
    {
        bool GetEnable_EQ();

        int[] GetEQ_Slider();

        void SetEnable_EQ(bool isOn);

        /// <summary>
        /// Sets one slider chosen by an EQ_Slider value from torveNex.Contracts.LED;
        /// SetEQ_Slider_EX takes an array for all of them at once.
        /// </summary>
        void SetEQ_Slider(torveNex.Contracts.LED.EQ_Slider slider, int Volume);

        void SetEQ_Slider_EX(int[] Volume);
    }

    public interface IHasMagicVoice
    {
        bool GetEnable_MagicVoice();

        void SetEnable_MagicVoice(bool isOn);

        EnumXearMagicVoice Get_MagicVoice_Selection();

        void Set_MagicVoice_Selection(EnumXearMagicVoice mode);

        /// <summary>
        /// Returns the supported voices ORed together, e.g. Dinosaur|Duck is 3. A result of 0 means
        /// none, and OriginalVoice shares that 0.
        /// </summary>
        EnumXearMagicVoice GetCapability_MagicVoice();
    }

    public interface IHasNoiseReduction
    {
        bool GetEnable_NoiseReduction();
        void SetEnable_NoiseReduction(bool isOn);
    }

    public interface IHasSS_LFX
    {
        bool GetEnable_SS_LFX();
        void SetEnable_SS_LFX(bool isOn);
    }

    public interface IHasSmartVolume
    {
        bool GetSmartVolumeEnable();

        /// <summary>
        /// Returns bool, unlike every other enable setter in these interfaces, which return void.
        /// </summary>
        bool SetSmartVolumeEnable(bool isOn);

        void SetSmartVolume(uint Volume);

        uint GetSmartVolume();

        /// <summary>
        /// Gives the usable modes as ORed bits, where MusicMode|SpeechMode is 3; GetSmartVolumeMode
        /// gives the current mode.
        /// </summary>
        EnumSmartVolume GetSupportedSmartVolumeMode();


        EnumSmartVolume GetSmartVolumeMode();

        void SetSmartVolumeMode(EnumSmartVolume mode);
    }

    public interface IHasSpeakerShifter
    {
        bool GetEnable_SpeakerShifterControl();
        void SetEnable_SpeakerShifterControl(bool isOn);
    }

    public interface IHasSurroundHeadphone
    {
        void SetEnable_SurroundHeadphone(bool isOn);
        bool GetEnable_SurroundHeadphone();

        EnumSurroundHeadphoneRoomSize Get_RoomSize_SurroundHeadphone();

        void Set_RoomSize_SurroundHeadphone(EnumSurroundHeadphoneRoomSize roomSize);


        EnumSurroundHeadphoneMode Get_Mode();
        void Set_Mode(EnumSurroundHeadphoneMode mode);

        /// <summary>
        /// Returns the mode bits and the room-size bits together in one object.
        /// </summary>
        SurroundHeadphoneCapabilities GetSupportedSurroundHeadphoneCapability();
    }

    public interface IHasVirtualSurroundEffect
    {
        bool GetEnable_VirtualSurroundEffectControl();

        void SetEnable_VirtualSurroundEffectControl(bool isOn);
    }

    public interface IHasVoiceClarity
    {
        bool GetEnable_VoiceClarity();
        void SeEnable_VoiceClarity(bool isOn);

        uint Get_VoiceClarityLevel();

        void Set_VoiceClarityLevel(uint level);

        uint Get_NoiseSuppressionLevel();

        void Set_NoiseSuppressionLevel(uint level);
    }
    
    public interface IHasVolume
    {
        /// <summary>
        /// flow picks render or capture; these signatures also accept All and AcmDataFlowParam like
        /// any other EnumDataFlow value.
        /// </summary>
        void SetVolume(EnumDataFlow flow, uint volume);

        uint GetVolume(EnumDataFlow flow);

        bool GetMute(EnumDataFlow flow);

        void SetMute(EnumDataFlow flow, bool isMute);


        /// <summary>
        /// Raised with the product, flow, mute flag and master volume carried in
        /// VolumeChangedEventArgs.
        /// </summary>
        event EventHandler<VolumeChangedEventArgs> VolumeChanged;
    }
    #endregion

    #region Audio Base INterface

    /// <summary>
    /// Every property has a setter, which NordeTiaAudioDeviceBase needs when it copies one device
    /// into another by reflection.
    /// </summary>
    public interface IiGameAudioDevice
    {
        EnumAudioProduct ProductType { get; set; }
        string FriendlyName { get; set; }

        string DeviceName { get; set; }

        EnumConnectway ConnectWay { get; set; }

        EnumAudioDeviceState State { get; set; }

        EnumDataFlow DataFlow { get; set; }

        String EndpointGuid { get; set; }

        String InstanceId { get; set; }

        String Vid { get; set; }

        String Pid { get; set; }

        string DriverVersion { get; set; }

        string MSDriverName { get; set; }

        string OriginalDriverName { get; set; }
    }

    #endregion
}
