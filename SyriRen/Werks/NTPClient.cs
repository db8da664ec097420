using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace SyriRen.Werks
{
    /// <summary>
    /// Asks a time server for the time with one SNTP request (RFC 4330).
    /// </summary>
    public class NTPClient
    {
        private const int _ntpPort = 123;
        private const int _packetLength = 48;
        private const int _transmitTimestampOffset = 40;
        private const int _receiveTimeoutMilliseconds = 5000;
        private static readonly DateTime _ntpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly string m_timeServer;
        private DateTime m_transmitTimestamp;

        public NTPClient(string timeServer)
        {
            m_timeServer = timeServer;
        }

        /// <summary>
        /// Local time at which the server sent its answer.
        /// </summary>
        public DateTime TransmitTimestamp
        {
            get { return m_transmitTimestamp; }
        }

        /// <summary>
        /// Throws when the server cannot be reached, gives no answer within 5 seconds or answers
        /// with a short packet. The PC clock is only read here; setting it is not supported.
        /// </summary>
        public void Connect(bool updateSystemTime)
        {
            if (updateSystemTime)
            {
                throw new NotSupportedException("Setting the PC clock is not supported.");
            }

            byte[] packet = new byte[_packetLength];
            // Leap indicator 0, version 3, mode 3 (client).
            packet[0] = 0x1B;

            using (UdpClient udpClient = new UdpClient())
            {
                udpClient.Client.ReceiveTimeout = _receiveTimeoutMilliseconds;
                udpClient.Connect(m_timeServer, _ntpPort);
                udpClient.Send(packet, packet.Length);
                IPEndPoint remoteEndPoint = null;
                packet = udpClient.Receive(ref remoteEndPoint);
            }

            if (packet.Length < _packetLength)
            {
                throw new InvalidDataException("The time server's answer is too short.");
            }

            ulong seconds = ReadUInt32BigEndian(packet, _transmitTimestampOffset);
            ulong fraction = ReadUInt32BigEndian(packet, _transmitTimestampOffset + 4);
            double milliseconds = seconds * 1000.0 + fraction * 1000.0 / 0x100000000L;
            m_transmitTimestamp = _ntpEpoch.AddMilliseconds(milliseconds).ToLocalTime();
        }

        private static uint ReadUInt32BigEndian(byte[] buffer, int offset)
        {
            return (uint)(buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3]);
        }
    }
}
