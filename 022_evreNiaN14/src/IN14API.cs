using System;

namespace evreNia.N14
{
    /// <summary>
    /// Interface for N14 api
    /// </summary>
    public interface IN14API
    {
        /// <summary>
        /// Raised when the brightness changes
        /// </summary>
        event Action<int> BriChange;

        /// <summary>
        /// Whether the api is loaded
        /// </summary>
        bool Loaded { get; set; }

        /// <summary>
        /// Load api
        /// </summary>
        void Load();

        /// <summary>
        /// Set keyboard brightness
        /// </summary>
        /// <param name="num">brightness value</param>
        void SetKeyBri(UInt32 num);

        /// <summary>
        /// Set monitor brightness
        /// </summary>
        /// <param name="num">brightness</param>
        void SetMonitorBri(UInt32 num);

        /// <summary>
        /// Get performance mode
        /// </summary>
        /// <returns>mode</returns>
        UInt32 GetPrefMode();

        /// <summary>
        /// Set performance mode
        /// </summary>
        /// <param name="mode">mode</param>
        void SetPrefMode(int mode);

        /// <summary>
        /// Set fan to maximum speed
        /// </summary>
        void SetMaxFan();

        /// <summary>
        /// Set fan to automatic speed
        /// </summary>
        void SetAutoFan();

        /// <summary>
        /// Set the hour at which charging starts
        /// </summary>
        /// <param name="start">start hour</param>
        void SetPowerStart(int start);

        /// <summary>
        /// Set the hour at which charging stops
        /// </summary>
        /// <param name="stop">stop hour</param>
        void SetPowerStop(int stop);

        /// <summary>
        /// Set GPU mode
        /// </summary>
        /// <param name="mode">mode</param>
        void SetGPUMode(int mode);

        /// <summary>
        /// Get GPU mode
        /// </summary>
        /// <returns>mode</returns>
        UInt32 GetGPUMode();

        /// <summary>
        /// Get CPU fan speed
        /// </summary>
        /// <returns>fan speed</returns>
        UInt32 GetCPUFanSpeed();

        /// <summary>
        /// Get GPU fan speed
        /// </summary>
        /// <returns>fan speed</returns>
        UInt32 GetGPUFanSpeed();

        /// <summary>
        /// Set charging mode
        /// </summary>
        /// <param name="state">state</param>
        void SetChargingMode(bool state);
    }
}
