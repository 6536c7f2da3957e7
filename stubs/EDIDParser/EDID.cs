// Stand-in for the EDIDParser library: parses a monitor's 128-byte EDID base block — manufacturer, serial number,
// physical size, standard and detailed timings, and the text descriptors (monitor name, serial text, unspecified text).
using System;
using System.Collections.Generic;
using System.Text;
using EDIDParser.Descriptors;
using EDIDParser.Enums;

namespace EDIDParser
{
    public class EDID
    {
        public EDID(byte[] data)
        {
            if (data == null || data.Length < 128 || data[0] != 0 || data[1] != 0xFF || data[7] != 0)
                throw new ArgumentException("Not an EDID block", nameof(data));
            int id = data[8] << 8 | data[9];
            ManufacturerCode = new string(new[] { (char)('@' + (id >> 10 & 31)), (char)('@' + (id >> 5 & 31)), (char)('@' + (id & 31)) });
            SerialNumber = BitConverter.ToUInt32(data, 12);
            DisplayParameters = new DisplayParameters(data[21] * 10u, data[22] * 10u);
            var timings = new List<Timing>();
            var descriptors = new List<EDIDDescriptor>();
            for (int i = 38; i < 54; i += 2) // standard timings; 01 01 marks an unused slot
            {
                if (data[i] == 1 && data[i + 1] == 1)
                    continue;
                uint width = (data[i] + 31u) * 8;
                int aspect = data[i + 1] >> 6;
                uint height = aspect == 0 ? width * 10 / 16 : aspect == 1 ? width * 3 / 4 : aspect == 2 ? width * 4 / 5 : width * 9 / 16;
                timings.Add(new Timing(width, height, (data[i + 1] & 63u) + 60));
            }
            for (int o = 54; o < 126; o += 18) // four 18-byte descriptors
            {
                if (data[o] != 0 || data[o + 1] != 0) // detailed timing: pixel clock in 10 kHz
                {
                    double clock = (data[o] | data[o + 1] << 8) * 10000.0;
                    uint width = (uint)(data[o + 2] | (data[o + 4] & 0xF0) << 4), hBlank = (uint)(data[o + 3] | (data[o + 4] & 0x0F) << 8);
                    uint height = (uint)(data[o + 5] | (data[o + 7] & 0xF0) << 4), vBlank = (uint)(data[o + 6] | (data[o + 7] & 0x0F) << 8);
                    timings.Add(new Timing(width, height, (uint)Math.Round(clock / ((width + hBlank) * (height + vBlank)))));
                }
                else if (data[o + 3] == 0xFC || data[o + 3] == 0xFE || data[o + 3] == 0xFF)
                {
                    var type = data[o + 3] == 0xFC ? StringDescriptorType.MonitorName : data[o + 3] == 0xFE ? StringDescriptorType.UnspecifiedText : StringDescriptorType.SerialNumber;
                    descriptors.Add(new StringDescriptor(type, Encoding.ASCII.GetString(data, o + 5, 13).Split('\n')[0].TrimEnd()));
                }
            }
            Timings = timings;
            Descriptors = descriptors;
        }

        /// <summary>Three-letter PNP id, e.g. "DEL".</summary>
        public string ManufacturerCode { get; }

        public uint SerialNumber { get; }

        public DisplayParameters DisplayParameters { get; }

        /// <summary>Standard timings, then the detailed ones (the first detailed timing is the preferred mode).</summary>
        public IEnumerable<Timing> Timings { get; }

        public IEnumerable<EDIDDescriptor> Descriptors { get; }
    }

    public class DisplayParameters
    {
        public DisplayParameters(uint physicalWidth, uint physicalHeight)
        {
            PhysicalWidth = physicalWidth;
            PhysicalHeight = physicalHeight;
        }

        /// <summary>Millimetres (the block gives whole centimetres).</summary>
        public uint PhysicalWidth { get; }

        public uint PhysicalHeight { get; }

        public double DisplaySizeInInch => Math.Sqrt(PhysicalWidth * (double)PhysicalWidth + PhysicalHeight * (double)PhysicalHeight) / 25.4;
    }

    public class Timing
    {
        public Timing(uint width, uint height, uint frequency)
        {
            Width = width;
            Height = height;
            Frequency = frequency;
        }

        public uint Width { get; }
        public uint Height { get; }

        /// <summary>Refresh rate in Hz.</summary>
        public uint Frequency { get; }
    }
}

namespace EDIDParser.Descriptors
{
    public abstract class EDIDDescriptor { }

    public class StringDescriptor : EDIDDescriptor
    {
        public StringDescriptor(StringDescriptorType type, string value)
        {
            Type = type;
            Value = value;
        }

        public StringDescriptorType Type { get; }
        public string Value { get; }
    }
}

namespace EDIDParser.Enums
{
    public enum StringDescriptorType
    {
        MonitorName,
        UnspecifiedText,
        SerialNumber,
    }
}
