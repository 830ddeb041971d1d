/*
 * Finds a local IP address of the requested family by scanning the machine's network interfaces,
 * keeping only Wi-Fi and Ethernet adapters that are up.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

public class IPManager
{

    public static string GetIP(ADDRESSFAM Addfam)
    {
        //Return null if ADDRESSFAM is Ipv6 but Os does not support it
        if (Addfam == ADDRESSFAM.IPv6 && !Socket.OSSupportsIPv6)
        {
            return null;
        }

        // Stays empty when nothing matches, so callers get an empty string rather than null in
        // that case.
        string output = "";

        foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (item.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || item.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
            {
                if (item.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                    {
                        //IPv4
                        if (Addfam == ADDRESSFAM.IPv4)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                // Each match overwrites the previous one, so the last matching
                                // address of the last qualifying interface is the one returned.
                                output = ip.Address.ToString();
                            }
                        }
                        //IPv6
                        else if (Addfam == ADDRESSFAM.IPv6 && ip.Address.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            output = ip.Address.ToString();
                        }
                    }
                }
            }
        }

        return output;
    }
}

/// <summary>
/// Selects which family GetIP looks for: IPv4 matches InterNetwork addresses and IPv6 matches
/// InterNetworkV6 addresses.
/// </summary>
public enum ADDRESSFAM
{
    IPv4,
    IPv6
}
