/*
 * Returns the local machine's first IPv4 address that is neither loopback nor link-local
 * (169.254.x.x). Returns null when no address qualifies or the lookup throws.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace HelpClass
{
    public class IpFinder
    {
        public static IPAddress GetIPAddress()
        {
            try
            {
                // An empty host name makes the DNS lookup return the local computer's own
                // addresses.
                IPAddress[] ips = Dns.GetHostAddresses(String.Empty);
                foreach (IPAddress ip in ips)
                    if (ip.AddressFamily == AddressFamily.InterNetwork
                        && !IPAddress.IsLoopback(ip)
                        && !ip.ToString().StartsWith("169.254."))
                        return ip;
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
