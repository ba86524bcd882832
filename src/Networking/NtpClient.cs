/*
 * Queries an NTP server over UDP for the current time and returns it converted to the machine's
 * local time zone. The parameterless overload uses a fixed public pool and turns any failure into
 * DateTime.MinValue. The string overload resolves the host and uses its first address on port 123,
 * and the endpoint overload sends the request and decodes the reply's transmit timestamp.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Networking
{
    public class NtpClient
    {
        public static DateTime GetNetworkTime()
        {
            try
            {
                return GetNetworkTime("pool.ntp.org");            
            }catch(Exception e){
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets the current DateTime from the NTP server.
        /// </summary>
        /// <param name="ntpServer">The ntp server.</param>
        public static DateTime GetNetworkTime(string ntpServer)
        {
            IPAddress[] addresses = Dns.GetHostEntry(ntpServer).AddressList;

            if (addresses == null || addresses.Length == 0)
            {
                throw new ArgumentException("Could not resolve ip address from '" + ntpServer + "'.", "ntpServer");
            }

            IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);

            return GetNetworkTime(ipEndPoint);
        }

        public static DateTime GetNetworkTime(IPEndPoint ep)
        {
            Socket socket = new Socket((ep).AddressFamily, SocketType.Dgram, ProtocolType.Udp);

            // Send and receive give up after 1000 ms and throw instead of blocking.
            socket.ReceiveTimeout = 1000;
            socket.SendTimeout = 1000;

            socket.Connect(ep);

            byte[] ntpData = new byte[48];
            // Builds a 48-byte request with only the first header byte set.
            ntpData[0] = 0x1B;
            for (int i = 1; i < 48; i++)
                ntpData[i] = 0;

            socket.Send(ntpData);
            socket.Receive(ntpData);
            byte offsetTransmitTime = 40;
            ulong intpart = 0;
            ulong fractpart = 0;

            // The transmit timestamp holds 32-bit big-endian seconds since 1900, then a 32-bit
            // fraction. Fraction × 1000 / 2^32 gives milliseconds; for example, 0x80000000 is 500
            // ms.
            for (int i = 0; i <= 3; i++)
                intpart = 256 * intpart + ntpData[offsetTransmitTime + i];

            for (int i = 4; i <= 7; i++)
                fractpart = 256 * fractpart + ntpData[offsetTransmitTime + i];

            ulong milliseconds = (intpart * 1000 + (fractpart * 1000) / 0x100000000L);

            socket.Close();

            TimeSpan timeSpan = TimeSpan.FromTicks((long)milliseconds * TimeSpan.TicksPerMillisecond);

            DateTime dateTime = new DateTime(1900, 1, 1);

            dateTime = dateTime + timeSpan;

            // Shifts the UTC result by the local offset, so callers receive local time.
            TimeSpan offsetAmount = TimeZone.CurrentTimeZone.GetUtcOffset(dateTime);
            DateTime networkDateTime = (dateTime + offsetAmount);

            return networkDateTime;
        }
    }
}
