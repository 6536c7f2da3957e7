/*
 * Bundles a device's ID, index and type with its SpaceCalc point list.
 */
namespace evreNia.Contracts.LED
{
    public struct nordeTiaSpaceCalc_LEDDataParameter
    {
        public string DeviceId;
        public int Index;
        public evreNia_DeviceType DeviceType;
        public nordeTiaSpaceCalc_PointList PointList;
    }
}
