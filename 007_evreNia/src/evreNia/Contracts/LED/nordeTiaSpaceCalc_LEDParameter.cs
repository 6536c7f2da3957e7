using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    /// <summary>
    /// 空间灯效参数，按值传给原生空间计算库
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct nordeTiaSpaceCalc_LEDParameter
    {
        public nordeTiaSpaceCalc_LEDType LEDType;
        public RGB Color;
        public float Brightness;
        public int Speed;
        public int Direction;
        public int Sensitivity;
        public int FPS;
        public int X_length;
        public int Y_length;
    }
}
