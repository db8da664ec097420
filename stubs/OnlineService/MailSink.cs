// Stand-in for the online service's mail server: an SMTP sink on 127.0.0.1 that takes every message sent to
// it, attachments and all, keeps it (read with MimeKit) and tells of it. It asks for no login and relays nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MimeKit;

namespace OnlineService
{
    public sealed class MailSink : IDisposable
    {
        // Keeps each byte of a line as one char, so a message is read back as it was sent.
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly TcpListener _listener;
        private readonly List<MimeMessage> _received = new List<MimeMessage>();

        /// <summary>
        /// Listens on 127.0.0.1:port (0: a free port).
        /// </summary>
        public MailSink(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true, Name = "SMTP sink" }.Start();
        }

        public int Port { get; private set; }

        public event Action<MimeMessage> MessageReceived;

        public MimeMessage[] Received
        {
            get
            {
                lock (_received)
                {
                    return _received.ToArray();
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Talk(client));
            }
        }

        /// <summary>
        /// One SMTP session: every command is accepted; DATA takes the message up to the line ".".
        /// </summary>
        private void Talk(TcpClient client)
        {
            using (client)
            using (StreamReader reader = new StreamReader(client.GetStream(), Latin1))
            using (StreamWriter writer = new StreamWriter(client.GetStream(), Latin1) { AutoFlush = true, NewLine = "\r\n" })
            {
                writer.WriteLine("220 127.0.0.1 SMTP sink");
                for (string line; (line = reader.ReadLine()) != null; )
                {
                    string command = line.Split(' ')[0].ToUpperInvariant();
                    if (command == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        return;
                    }
                    if (command == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder();
                        for (string text; (text = reader.ReadLine()) != null && text != "."; )
                        {
                            data.Append(text.StartsWith(".", StringComparison.Ordinal) ? text.Substring(1) : text).Append("\r\n");
                        }
                        Keep(MimeMessage.Load(new MemoryStream(Latin1.GetBytes(data.ToString()))));
                    }
                    writer.WriteLine(command == "EHLO" || command == "HELO" ? "250 127.0.0.1" : "250 OK");
                }
            }
        }

        private void Keep(MimeMessage message)
        {
            lock (_received)
            {
                _received.Add(message);
            }
            Action<MimeMessage> received = MessageReceived;
            if (received != null)
            {
                received(message);
            }
        }
    }
}
