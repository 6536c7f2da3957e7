/*
 * Defines plain data types for motherboard fan control and named values for Super I/O fan
 * controller chips. Each chip class pairs a chip name and a numeric ID with that chip's fan header
 * labels. These are static fields, not constants, so they can be reassigned at run time. The other
 * types only hold values: fan mode labels, name and data rows, per-channel temperature register
 * overrides and curve points.
 */
using System.Collections.Generic;

namespace evreNia.Contracts.MBFan
{
    /// <summary>
    /// Mode labels as string constants, compared by their exact text.
    /// </summary>
    public class SuperIOFanMode
    {
        public const string SMART = "SMART";
        public const string Manual = "Manual";
        public const string Unknow = "Unknow";
    }

    /// <summary>
    /// 主板风扇预设模式，值即其名，用作预设曲线的键
    /// </summary>
    public class MBFanMode
    {
        public const string Mute = "Mute";
        public const string General = "General";
        public const string FullLoad = "FullLoad";
        public const string CustomDefault = "CustomDefault";
    }

    public struct MBoardDataModel
    {
        public string Name { set; get; }
        public string Data { set; get; }
        public bool IsExtend { set; get; }
    }

    /// <summary>
    /// Locates a channel's temperature source by bank and register; RegisterLow stays null when the
    /// constructor gets no second register.
    /// </summary>
    public class ChannelTempOverride
    {
        public byte Bank { get; set; }
        public byte Register { get; set; }
        public byte? RegisterLow { get; set; }
        public ChannelTempOverride(byte bank, byte reg, byte? regLow = null)
        {
            Bank = bank;
            Register = reg;
            RegisterLow = regLow;
        }
    }

    public class MbSioDetailInfo
    {
        /// <summary>
        /// Initialized to an empty dictionary, so a new instance never starts with a null map;
        /// adding a key that is already present with Add throws.
        /// </summary>
        public Dictionary<string, ChannelTempOverride> ChannelTempOverrides { get; set; } = new Dictionary<string, ChannelTempOverride>();
    }

    public struct Point
    {
        public Point(double _x, double _y)
        {
            X = _x;
            Y = _y;
        }
        /// <summary>
        /// The int overload widens both values to double; both constructors set the same two
        /// properties.
        /// </summary>
        public Point(int _x, int _y)
        {
            X = _x;
            Y = _y;
        }
        public double X { set; get; }
        public double Y { set; get; }
    }
    public struct PointModel
    {
        /// <summary>
        /// Data is not initialized, so a default PointModel has a null list.
        /// </summary>
        public List<Point> Data { set; get; }
        public string Name { set; get; }
    }
    #region 南桥NCT芯片

    public static class SuperIO_NCT5585D
    {
        public static string Name="NCT5585D";
        /// <summary>
        /// 0xD42A is also the ID of NCT5584D and, written in decimal, of NCT6796D, so this ID alone
        /// does not tell these three chips apart.
        /// </summary>
        public static int ID = 0xD42A;
        public static string CPUFan = "CPUFAN";
        public static string SYSFan = "SYSFAN";
        public static string SYSFan1 = "SYSFAN1";
        public static string SYSFan2 = "SYSFAN2";
        public static string AUXFan3 = "AUXFAN3";
        public static string AUXFan4 = "AUXFAN4";
    }

    public static class SuperIO_NCT5584D 
    {
        public static string Name = "NCT5584D";
        public static int ID = 0xD42A;
        public static string CPUFan = "CPUFAN";
        public static string SYSFan = "SYSFAN";
        public static string AUXFan0 = "AUXFAN0";
        public static string AUXFan3 = "AUXFAN3";
        public static string AUXFan4 = "AUXFAN4";
    }

    public static class SuperIO_NCT5567D_B
    {
        public static string Name = "NCT5567D_B";
        /// <summary>
        /// 0xD121 equals 53537, the ID given for NCT6793D, so these two chips share an ID.
        /// </summary>
        public static int ID = 0xD121;
        public static string CPUFan = "CPUFAN";
        public static string SYSFan = "SYSFAN";
        public static string AUXFan0 = "AUXFAN0";
        public static string AUXFan1 = "AUXFAN1";
        public static string AUXFan2 = "AUXFAN2";
        public static string AUXFan3 = "AUXFAN3";
    }

    public static class SuperIO_NCT6793D
    {
        public static string Name = "NCT6793D";
        public static int ID = 53537;
        public static string CPUFan = "CPUFAN";
        public static string SYSFan = "SYSFAN";
        public static string AUXFan0 = "AUXFAN0";
        public static string AUXFan1 = "AUXFAN1";
        public static string AUXFan2 = "AUXFAN2";
        public static string AUXFan3 = "AUXFAN3";
    }

    public static class SuperIO_NCT6796D
    {
        public static string Name="NCT6796D";
        /// <summary>
        /// 54314 is 0xD42A, the same ID as NCT5585D and NCT5584D.
        /// </summary>
        public static int ID = 54314;
        public static string CPUFan = "CPUFAN";
        public static string SYSFan = "SYSFAN";
        public static string AUXFan0 = "AUXFAN0";
        public static string AUXFan1 = "AUXFAN1";
        public static string AUXFan2 = "AUXFAN2";
        public static string AUXFan3 = "AUXFAN3";
        public static string AUXFan4 = "AUXFAN4";
    }

    public static class SuperIO_NCT6796DS
    {
        public static string Name="NCT6796DS";
        public static int ID = 0xD801;
        public static string CPUFan = "CPUFAN";
        public static string SYSFan = "SYSFAN";
        public static string AUXFan0 = "AUXFAN0";
        public static string AUXFan1 = "AUXFAN1";
        public static string AUXFan2 = "AUXFAN2";
        public static string AUXFan3 = "AUXFAN3";
        public static string AUXFan4 = "AUXFAN4";
    }

    #endregion

    public static class SuperIO_IT8613E
    {
        public static string Name = "IT8613E";
        public static int ID = 0x8613;
        /// <summary>
        /// The field named Fan2 holds the label CPU, so callers get that text, not FAN2.
        /// </summary>
        public static string Fan2 = "CPU";
        public static string Fan3 = "FAN3";
    }

    /// <summary>
    /// Unlike the Super I/O classes, this one has a name and pump fan labels but no ID.
    /// </summary>
    public static class Extend_HT50F3200V
    {
        public static string Name = "HT50F3200V";
        public static string PumpFan1 = "PUMP_FAN1";
        public static string PumpFan2 = "PUMP_FAN2";
    }

}
