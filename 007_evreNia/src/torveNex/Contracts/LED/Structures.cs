using System;
using evreNia.Contracts;
using System.Runtime.InteropServices;

namespace torveNex.Contracts.LED
{
    #region Structures
    /// <summary>
    /// This struct store the basic data of lighting device object
    /// The data's from the device
    /// </summary>
    public struct evreNia_LEDCalc_LightingDeviceInfo
    {
        /// <summary>
        /// Lighting device type
        /// </summary>
        public evreNia_DeviceType DeviceType;
        /// <summary>
        /// Device's friendly name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]//64Bytes
        public string Name;
        /// <summary>
        /// Lighting version
        /// </summary>
        public evreNia_LightingVersion LightingVersion;
        /// <summary>
        /// Lightingflag
        /// </summary>
        public int LightingDeviceFlag;
        /// <summary>
        /// Device Index
        /// </summary>
        private int deviceIndex;
        /// <summary>
        /// Device's only ID
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]//64Bytes
        public string ID;


        /// <summary>
        /// Get/Set Device Index
        /// </summary>
        public int DeviceIndex
        {
            // Reads and writes the private field deviceIndex that holds the device index.
            get { return deviceIndex; }
            set
            {
                deviceIndex = value;
            }
        }

        /// <summary>
        /// Override toString
        /// </summary>
        public override string ToString()
        {
            // The name and the device flag are left out of this text, so two entries that differ
            // only in those print the same.
            return "DeviceType:" + DeviceType.ToString() + ",LightingVersion:" + LightingVersion.ToString()+",ID:"+ID;
        }
    }

    /// <summary>
    /// The struct contain the lighting effect data
    /// </summary>
    public struct evreNia_LEDCalc_LightingParam
    {
        /// <summary>
        /// Lighting mode
        /// </summary>
        public evreNia.Contracts.LED.nordeTiaEasyCalc_LEDType LightingEffect;
        /// <summary>
        /// Speed  value
        /// </summary>
        public int Speed;
        /// <summary>
        /// Dir  value
        /// </summary>
        public int Dir;
        /// <summary>
        /// Bri  value
        /// </summary>
        public int Bri;
        /// <summary>
        /// Color  Count
        /// </summary>
        public uint ColorCount;
        /// <summary>
        /// Colors
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public ColorRGB[] Colors;



        /// <summary>
        /// Override toString
        /// </summary>
        public override string ToString()
        {
            // The colour array itself is not printed; only ColorCount shows, so the text does not
            // show which colours were set.
            return $"{"Speed"}:{this.Speed}," +
                "LightingEffect:" + LightingEffect.ToString() + "," +
                 $"{"Dir"}:{this.Dir}," +
                    $"{"Bri"}:{this.Bri}," +
                   $"{"ColorCount"}:{this.ColorCount}";
        }
    }


    #endregion
}
