/*
 * Tests NtpClient.GetNetworkTime against a UDP socket on loopback. In the first test a background
 * task answers one request with a 48-byte reply whose transmit time is set by hand. The test
 * checks the request's first byte and that the reply comes back converted to local time. The
 * second test binds a socket that never answers and expects a SocketException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Networking;
using Xunit;

// The engine stand-in's state is global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class NtpClientTests
    {
        [Fact]
        public async Task GetNetworkTime_ReturnsTheServersTransmitTimeInLocalTime()
        {
            DateTime sentUtc = new DateTime(2024, 1, 2, 3, 4, 5, 500);
            // Port 0 lets the system pick a free loopback port. The client is later pointed at
            // whatever port was bound.
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The answering side runs on another thread because GetNetworkTime blocks until a
                // reply arrives. It returns the request's first byte so the test can check it
                // after awaiting.
                Task<byte> request = Task.Run(() =>
                {
                    IPEndPoint client = null;
                    byte[] asked = server.Receive(ref client);
                    byte[] answer = new byte[48];
                    // The whole seconds since the start of 1900 are taken from the time minus its
                    // 500 ms. They are written big-endian into bytes 40 to 43, the transmit
                    // timestamp's seconds, and the fraction byte then adds the half second back.
                    uint seconds = (uint)(sentUtc.AddMilliseconds(-500) - new DateTime(1900, 1, 1)).TotalSeconds;
                    for (int i = 0; i < 4; i++) answer[40 + i] = (byte)(seconds >> (24 - 8 * i));
                    answer[44] = 0x80; // half a second
                    server.Send(answer, answer.Length, client);
                    return asked[0];
                });

                DateTime got = NtpClient.GetNetworkTime((IPEndPoint)server.Client.LocalEndPoint);

                Assert.Equal(0x1B, await request);
                // The expected value is the UTC transmit time plus the local zone's offset at that
                // moment.
                Assert.Equal(sentUtc + TimeZone.CurrentTimeZone.GetUtcOffset(sentUtc), got);
            }
        }

        [Fact]
        public void GetNetworkTime_WithNoAnswer_Throws()
        {
            using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The socket is bound but never replies, so the client's wait has to end in
                // SocketException rather than block the test run.
                Assert.Throws<SocketException>(() => NtpClient.GetNetworkTime((IPEndPoint)silent.Client.LocalEndPoint));
            }
        }
    }
}
