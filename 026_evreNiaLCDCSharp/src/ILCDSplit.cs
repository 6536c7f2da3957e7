/*
 * Adds ID get and set and I2C or COM transport checks to ILCD.
 */
using evreNia.Contracts.LCD;

namespace evreNia.LCD.CSharp
{
    public interface ILCDSplit:ILCD
    {
        int GetID();
        void SetID(int id);
        bool IsI2C();
        bool IsCOM();
    }
}
