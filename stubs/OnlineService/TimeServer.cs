// Stand-in for the internet time servers: answers SNTP requests (RFC 4330) on 127.0.0.1 with this machine's
// clock.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace OnlineService
{
    public class TimeServer : IDisposable
    {
        private const int PacketLength = 48;
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly UdpClient _udp;

        public TimeServer(int port)
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            new Thread(Serve) { IsBackground = true, Name = "Time server" }.Start();
        }

        public void Dispose()
        {
            _udp.Close();
        }

        private void Serve()
        {
            while (true)
            {
                IPEndPoint client = null;
                byte[] request;
                try
                {
                    request = _udp.Receive(ref client);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                // Only client requests (mode 3) are answered.
                if (request.Length < PacketLength || (request[0] & 7) != 3)
                {
                    continue;
                }
                byte[] reply = new byte[PacketLength];
                // Same version as the request, mode 4 (server), stratum 1, reference "LOCL".
                reply[0] = (byte)((request[0] & 0x38) | 4);
                // Unlike a public time server, which reports its own stratum, root delay and root
                // dispersion, this reply always claims stratum 1. It leaves root delay and
                // dispersion (bytes 4 to 11) at zero and fills the reference, receive and transmit
                // times from this machine's clock.
                reply[1] = 1;
                reply[2] = request[2];
                reply[3] = unchecked((byte)-20);
                reply[12] = (byte)'L';
                reply[13] = (byte)'O';
                reply[14] = (byte)'C';
                reply[15] = (byte)'L';
                DateTime now = DateTime.UtcNow;
                WriteTimestamp(reply, 16, now);
                Buffer.BlockCopy(request, 40, reply, 24, 8);
                WriteTimestamp(reply, 32, now);
                WriteTimestamp(reply, 40, DateTime.UtcNow);
                _udp.Send(reply, reply.Length, client);
            }
        }

        private static void WriteTimestamp(byte[] buffer, int offset, DateTime utc)
        {
            double seconds = (utc - NtpEpoch).TotalSeconds;
            ulong value = ((ulong)Math.Floor(seconds) << 32) | (uint)((seconds - Math.Floor(seconds)) * 0x100000000L);
            for (int i = 7; i >= 0; i--)
            {
                buffer[offset + i] = (byte)value;
                value >>= 8;
            }
        }
    }
}
