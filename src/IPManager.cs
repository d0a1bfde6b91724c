using System.Net.NetworkInformation;
using System.Net.Sockets;

/// <summary>
/// Local addresses of this device, sent with the table join request.
/// </summary>
public static class IPManager
{
    /// <summary>
    /// First address of the family on an interface that is up and not loopback; "" when there is
    /// none.
    /// </summary>
    public static string GetIP(ADDRESSFAM addressFamily)
    {
        AddressFamily family = addressFamily == ADDRESSFAM.IPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
        foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback || networkInterface.OperationalStatus != OperationalStatus.Up)
                continue;
            foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
            {
                if (address.Address.AddressFamily == family)
                    return address.Address.ToString();
            }
        }
        return "";
    }
}
