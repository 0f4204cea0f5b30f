// Stand-in for Windows dial-up (RAS), which can't be had off Windows. "Dialing" only marks the
// link up; the link is this machine's network interface named by SIERRA580_RAS_INTERFACE
// (default lo), whose IPv4 address and byte counters stand for the dial-up connection's.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace CyreZo
{
    public class RASConnection : IDisposable
    {
        private readonly object linkLock = new object();
        private Timer trafficTimer;
        private long sentAtConnect;
        private long receivedAtConnect;

        /// <summary>
        /// Raised about once a second while connected, with the bytes sent and received since the connect.
        /// </summary>
        public event TrafficOccurredDelegate TrafficOccurred;

        public RASConnection(string name)
        {
        }

        private static NetworkInterface Link()
        {
            string name = Environment.GetEnvironmentVariable("SIERRA580_RAS_INTERFACE");
            if (string.IsNullOrEmpty(name)) name = "lo";
            NetworkInterface link = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Name == name);
            if (link == null) throw new InvalidOperationException("No network interface named " + name + ".");
            return link;
        }

        /// <summary>
        /// Returns once the link is up.
        /// </summary>
        public void ConnectSync(string device, string number, NetworkCredential credentials)
        {
            if (string.IsNullOrEmpty(number)) throw new ArgumentException("No number to dial.", "number");
            IPv4InterfaceStatistics stats = Link().GetIPv4Statistics();
            lock (linkLock)
            {
                if (trafficTimer != null) throw new InvalidOperationException("Already connected.");
                sentAtConnect = stats.BytesSent;
                receivedAtConnect = stats.BytesReceived;
                trafficTimer = new Timer(OnTrafficTick, null, 1000, 1000);
            }
        }

        private void OnTrafficTick(object state)
        {
            IPv4InterfaceStatistics stats = Link().GetIPv4Statistics();
            TrafficOccurredDelegate handler = TrafficOccurred;
            if (handler != null && trafficTimer != null)
                handler(NetworkType.Universal, (int)(stats.BytesSent - sentAtConnect), (int)(stats.BytesReceived - receivedAtConnect));
        }

        /// <summary>
        /// Hangs up; throws when no connection is up.
        /// </summary>
        public void Disconnect(bool wait)
        {
            lock (linkLock)
            {
                if (trafficTimer == null) throw new InvalidOperationException("No connection is up.");
                trafficTimer.Dispose();
                trafficTimer = null;
            }
        }

        /// <summary>
        /// Gives the link's IPv4 address while connected, and "" otherwise.
        /// </summary>
        public void GetConnectionInfo(ref string ipAddress)
        {
            ipAddress = "";
            if (trafficTimer == null) return;
            UnicastIPAddressInformation address = Link().GetIPProperties().UnicastAddresses
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            if (address != null) ipAddress = address.Address.ToString();
        }

        public void Dispose()
        {
            lock (linkLock)
            {
                if (trafficTimer != null) Disconnect(true);
            }
        }
    }
}
