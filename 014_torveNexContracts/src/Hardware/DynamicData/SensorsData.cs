/*
 * Holds named sensor readings, each with a unit and a numeric value, grouped by category in
 * SensorsResult. Each of the seven category properties creates an empty list on first read when
 * its field is null, so reading a category never yields null. Assigning null is allowed and only
 * makes the next read create a fresh list. Because the lists are created on demand, a category
 * nobody touches has no list at all.
 */
using System.Collections.Generic;

namespace torveNex.Contracts.Hardware.DynamicData
{
    public class SensorsData
    {
        public string Name { get; set; }
        public string Unit { get; set; }

        public double Value { get; set; }
    }
    public class SensorsResult
    {
        public string Name { get; set; }

        private List<SensorsData> _temp;
        private List<SensorsData> _volt;
        private List<SensorsData> _fan;
        private List<SensorsData> _power;
        private List<SensorsData> _clock;
        private List<SensorsData> _usage;
        private List<SensorsData> _other;

        public List<SensorsData> Temp { get { return _temp != null ? _temp : _temp = new List<SensorsData>(); } set => _temp = value; }
        public List<SensorsData> Volt { get { return _volt != null ? _volt : _volt = new List<SensorsData>(); } set => _volt = value; }
        public List<SensorsData> Fan { get { return _fan != null ? _fan : _fan = new List<SensorsData>(); } set => _fan = value; }
        public List<SensorsData> Power { get { return _power != null ? _power : _power = new List<SensorsData>(); } set => _power = value; }
        public List<SensorsData> Clock { get { return _clock != null ? _clock : _clock = new List<SensorsData>(); } set => _clock = value; }
        public List<SensorsData> Usage { get { return _usage != null ? _usage : _usage = new List<SensorsData>(); } set => _usage = value; }
        public List<SensorsData> Other { get { return _other != null ? _other : _other = new List<SensorsData>(); } set => _other = value; }

    }
}
