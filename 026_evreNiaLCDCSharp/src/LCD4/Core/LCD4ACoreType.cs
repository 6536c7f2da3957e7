/*
 * Nests a struct that pairs free and total space as two int properties.
 */
namespace evreNia.LCD.CSharp.LCD4.Core
{
    public class LCD4ACoreType
    {
        public struct LCD4ASDSpace
        {
            public int FreeSpace { get; set; }
            public int TotalSpace { get; set; }
        }
    }
}
