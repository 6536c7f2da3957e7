/*
 * Declares two structs that mirror native LED layouts: a channel description with a fixed name
 * buffer, channel order, calibration and up to 100 curve points, and a line of 100 RGB values.
 */
using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    public struct nordeTiaLEDChannel
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Name;           // 通道名称（最大长度为128字节）
        public int Length;               // 当前计算完成所需的点位数量
        public int MaxLength;            // 当前通道所能承受的最大点位数
        public int ChannelIndex;         // 通道索引
        /// <summary>
        /// Marshaled as one byte instead of the default four-byte Windows BOOL, so the field takes
        /// a single byte in the native layout.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool Enabled;             // 通道是否启用
        public RGB_Index RGB_Index_0;    // RGB 通道索引 1
        public RGB_Index RGB_Index_1;    // RGB 通道索引 2
        public RGB_Index RGB_Index_2;    // RGB 通道索引 3
        public RGB_Calibrate Calibration;   // RGB 颜色校准参数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public nordeTia_Point[] Points; // 点坐标数组（最多100个点）
        /// <summary>
        /// The argument is ignored; the constructor sets R, G, B as the index order and spaces the
        /// points at X = 0 to 99 with Y = 0.
        /// </summary>
        public nordeTiaLEDChannel(int A)
        {
            Name = new byte[128];
            Length = 0;
            MaxLength = 0;
            ChannelIndex = 0;
            Enabled = false;
            RGB_Index_0 = RGB_Index.R;
            RGB_Index_1 = RGB_Index.G;
            RGB_Index_2 = RGB_Index.B;
            Calibration = new RGB_Calibrate();
            Points = new nordeTia_Point[100];
            for (int i = 0; i < 100; i++)
            {
                Points[i].X = i;
                Points[i].Y = 0;
            }
        }
    }
    public struct nordeTiaSpaceCalc_Line
    {
        /// <summary>
        /// 存储 y 坐标值，限制为 100 个元素（速度:0x64,温度:0x64,功率:0x64）
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public RGB[] axis_Y;
        public nordeTiaSpaceCalc_Line(int A)
        {
            // Allocates the 100 elements the marshaler expects for the inline array.
            axis_Y = new RGB[100];
        }
    }
}
