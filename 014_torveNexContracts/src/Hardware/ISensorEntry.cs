/*
 * Sensor linked to its hardware entry; Value is nullable for absent readings, while Maximum and
 * Minimum always hold a number.
 */
using System;

namespace torveNex.Contracts.Hardware
{
    public interface ISensorEntry
    {
        IHardwareEntry HardwareEntry { get;  }

        SensorEntryType SensorType { get;  }

        string Identifier { get; }
        string Name { get; set; }
        

        int Index { get; }

        float? Value { get; }
        float  Maximum { get; }

        float Minimum { get; }
       
    }


    
}
