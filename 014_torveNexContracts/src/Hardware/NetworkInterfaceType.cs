namespace torveNex.Contracts.Hardware
{
    /// <summary>
    /// The values of INetworkAdapter.NetType: the adapter kinds as the system numbers them.
    /// </summary>
    public static class NetworkInterfaceType
    {
        public const int Ethernet = (int)System.Net.NetworkInformation.NetworkInterfaceType.Ethernet;

        public const int Wireless = (int)System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211;
    }
}
