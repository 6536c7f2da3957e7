/*
 * Holds motherboard fan settings: the board name, a shared fan mode number, per-fan entries, and
 * preset curves for system, all-in-one cooler and voltage regulator fans. Each of the six preset
 * tables maps the same four mode keys to a four-point curve. The three tables with the 4P250801
 * suffix hold a second set of curves for the same modes. All defaults come from initializers that
 * run on every construction, so each config owns its own lists and dictionaries.
 */
using evreNia.Contracts.MBFan;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    public class MBFanConfing : IConfig
    {
        /// <summary>
        /// Starts empty rather than null, so string operations on a fresh config need no null
        /// check.
        /// </summary>
        public string MBName { get; set; } = "";

        public int AllFanMode { get; set; } = 1;

        /// <summary>
        /// Starts as an empty list, so a new config can be enumerated before any fans are added.
        /// </summary>
        public List<MBFanInfo> MBFanInfo { get; set; } = new List<MBFanInfo>();

        /// <summary>
        /// In every curve the first values never decrease and the second values stay between 0 and
        /// 100. Mute and General differ only in their middle points, (70,70),(80,100) against
        /// (65,75),(70,100), so General reaches 100 at 70 instead of 80. CustomDefault copies
        /// General's values in separate list objects, so editing one curve leaves the other intact.
        /// </summary>
        public Dictionary<string, List<Point>> PresetData { get; set; } = new Dictionary<string, List<Point>>
        {
            {MBFanMode.Mute, new List<Point>{ new Point(20, 20), new Point(70, 70), new Point(80, 100), new Point(100, 100) } },
            {MBFanMode.General, new List<Point>{ new Point(20, 20), new Point(65, 75), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.FullLoad ,new List<Point>{ new Point(30, 100), new Point(50, 100), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.CustomDefault ,new List<Point>{ new Point(20, 20), new Point(65, 75), new Point(70, 100), new Point(100, 100) } },
        };

        /// <summary>
        /// These curves hold 80 from 0 up to a knee and then climb to 100: Mute holds until 70 and
        /// reaches 100 at 75, while General holds until 65 and reaches 100 at 70.
        /// </summary>
        public Dictionary<string, List<Point>> PresetAIOData { get; set; } = new Dictionary<string, List<Point>>
        {
            {MBFanMode.Mute, new List<Point>{ new Point(0, 80), new Point(70, 80), new Point(75, 100), new Point(100, 100) } },
            {MBFanMode.General, new List<Point>{ new Point(0, 80), new Point(65, 80), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.FullLoad ,new List<Point>{ new Point(30, 100), new Point(50, 100), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.CustomDefault ,new List<Point>{ new Point(0, 80), new Point(65, 80), new Point(70, 100), new Point(100, 100) } },
        };

        /// <summary>
        /// Mute is 0 at every point. General stays at 0 until 70, reaches 60 at 90, and has two
        /// points at 100 (60, then 100), a vertical step at the end.
        /// </summary>
        public Dictionary<string, List<Point>> PresetVRData { get; set; } = new Dictionary<string, List<Point>>
        {
            {MBFanMode.Mute, new List<Point>{ new Point(30, 0), new Point(50, 0), new Point(70, 0), new Point(100, 0) } },
            {MBFanMode.General, new List<Point>{ new Point(70, 0), new Point(90, 60), new Point(100, 60), new Point(100, 100) }},
            {MBFanMode.FullLoad ,new List<Point>{ new Point(30, 100), new Point(50, 100), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.CustomDefault ,new List<Point>{ new Point(70, 0), new Point(90, 60), new Point(100, 60), new Point(100, 100) } },
        };

        /// <summary>
        /// Unlike the base table, these curves end at 80 instead of 100: General rises 20, 40, 60,
        /// 100 at 20, 40, 60, 80, and Mute tops out at 85.
        /// </summary>
        public Dictionary<string, List<Point>> PresetData_4P250801 { get; set; } = new Dictionary<string, List<Point>>
        {
            {MBFanMode.Mute, new List<Point>{ new Point(20, 20), new Point(40, 30), new Point(60, 50), new Point(80, 85) } },
            {MBFanMode.General, new List<Point>{ new Point(20, 20), new Point(40, 40), new Point(60, 60), new Point(80, 100) } },
            {MBFanMode.FullLoad ,new List<Point>{ new Point(30, 100), new Point(50, 100), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.CustomDefault ,new List<Point>{ new Point(20, 20), new Point(40, 40), new Point(60, 60), new Point(80, 100) } },
        };

        /// <summary>
        /// Matches PresetAIOData except FullLoad, which starts at (0,100) instead of (30,100), so
        /// it is 100 over the whole range.
        /// </summary>
        public Dictionary<string, List<Point>> PresetAIOData_4P250801 { get; set; } = new Dictionary<string, List<Point>>
        {
            {MBFanMode.Mute, new List<Point>{ new Point(0, 80), new Point(70, 80), new Point(75, 100), new Point(100, 100) } },
            {MBFanMode.General, new List<Point>{ new Point(0, 80), new Point(65, 80), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.FullLoad ,new List<Point>{ new Point(0, 100), new Point(30, 100), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.CustomDefault ,new List<Point>{ new Point(0, 80), new Point(65, 80), new Point(70, 100), new Point(100, 100) } },
        };

        /// <summary>
        /// Mute and General here keep a floor of 30 instead of 0, and level off at 50 and 70
        /// respectively.
        /// </summary>
        public Dictionary<string, List<Point>> PresetVRData_4P250801 { get; set; } = new Dictionary<string, List<Point>>
        {
            {MBFanMode.Mute, new List<Point>{ new Point(30, 30), new Point(50, 30), new Point(70, 50), new Point(100, 50) } },
            {MBFanMode.General, new List<Point>{ new Point(30, 30), new Point(40, 30), new Point(70, 70), new Point(100, 70) }},
            {MBFanMode.FullLoad ,new List<Point>{ new Point(30, 100), new Point(50, 100), new Point(70, 100), new Point(100, 100) } },
            {MBFanMode.CustomDefault ,new List<Point>{ new Point(30, 30), new Point(40, 30), new Point(70, 70), new Point(100, 70) } },
        };

        /// <summary>
        /// ReConfig20231101 and UseAppFanControl are public fields, unlike the other members, which
        /// are properties; both default to false.
        /// </summary>
        public bool ReConfig20231101;
        public bool ReConfig20260515 { get; set; }
        public bool UseAppFanControl;
    }
}
