using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace PelvoNia.Network
{
    public class NetworkInterface
    {
        /// <summary>
        /// Getting IP Address of Internet Connected Adapter IP Address
        /// Fetch W-Fi and LAN Wire IP address which is connected to Internet
        /// </summary>
        public static string? GetInternetConnectedIP()
        {
            foreach (var netInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netInterface.OperationalStatus == OperationalStatus.Up &&
                    netInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    netInterface.GetIPProperties().GatewayAddresses.Any()
                    )
                {
                    var ip = netInterface.GetIPProperties().UnicastAddresses
                        .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork &&
                                        !IPAddress.IsLoopback(a.Address));
                    if (ip != null)
                        return ip.Address.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Getting the first IPV4 address resolved for the local host name, 
        /// If you wants Fetch W-Fi and LAN Wire IP address use "GetInternetConnectedIP()"
        /// </summary>
        public static string? GetHostIPV4Address()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            return host.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork)?.ToString();
        }  
    }
}
