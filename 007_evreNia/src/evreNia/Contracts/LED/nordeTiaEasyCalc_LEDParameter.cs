using System;
using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    /// <summary>
    /// 灯效参数，按值传给原生灯效库
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct nordeTiaEasyCalc_LEDParameter
    {
        public nordeTiaEasyCalc_LEDType LEDType;
        public RGB Color;
        public float Brightness;
        public int Speed;
        public int Direction;
        public int LEDCount;
        public int FPS;
        public int Sensitivity;

        /// <summary>
        /// From a nordeTiaLEDController_Server datagram: bytes 0-1 are the big-endian duration the
        /// server reads itself, then LEDType, R, G, B, Brightness (float, little-endian), Speed,
        /// Direction, LEDCount, FPS and Sensitivity, one byte each. A short packet throws.
        /// </summary>
        public nordeTiaEasyCalc_LEDParameter(byte[] packet)
        {
            LEDType = (nordeTiaEasyCalc_LEDType)packet[2];
            Color = new RGB { R = packet[3], G = packet[4], B = packet[5] };
            Brightness = BitConverter.ToSingle(packet, 6);
            Speed = packet[10];
            Direction = packet[11];
            LEDCount = packet[12];
            FPS = packet[13];
            Sensitivity = packet[14];
        }
    }
}
