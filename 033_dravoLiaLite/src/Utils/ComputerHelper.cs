/*
 * Lists the network adapters whose registry PnpInstanceID begins with "PCI" and returns each one's
 * MAC address and description with Type "PCI". Other adapters, and those without a Connection
 * registry key, are left out.
 */
using torveNex.Web.nordeTiaServer;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace dravoLia.Lite.Utils
{
    public class ComputerHelper
    {
        public static List<NetworkCardDto> GetNetworkCardDtos()
        {
            List<NetworkCardDto> networkCardDtos = new List<NetworkCardDto>();
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var item in interfaces)
            {
                // Per-adapter key under the network-class registry key, addressed by the interface
                // Id.
                string LocalMachine = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + item.Id + @"\Connection";

                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(LocalMachine);
                if (registryKey == null)
                {
                    continue;
                }
                // A missing value defaults to "", which fails the prefix check below.
                string PnpInstanceID = registryKey.GetValue("PnpInstanceID", "").ToString();
                registryKey.Close();
                // Requires more than three characters, so a bare "PCI" is excluded, and the
                // comparison is case-sensitive.
                if (PnpInstanceID.Length > 3 && PnpInstanceID.Substring(0, 3) == "PCI")
                {
                    NetworkCardDto networkCardDto = new NetworkCardDto();
                    // PhysicalAddress.ToString gives hex digits without separators, such as
                    // "001A2B3C4D5E".
                    networkCardDto.MacAdress = item.GetPhysicalAddress().ToString();
                    networkCardDto.Name = item.Description;
                    networkCardDto.Type = "PCI";
                    networkCardDtos.Add(networkCardDto);
                    continue;
                }
            }
            return networkCardDtos;
        }
    }
}
