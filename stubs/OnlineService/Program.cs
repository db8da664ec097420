// Stand-in for the online service, its mail server and the time servers: runs OnlineServer, an SMTP sink
// (netDumbster's SimpleSmtpServer, which keeps and here prints each message it receives) and TimeServer on
// 127.0.0.1 with the settings file given on the command line (service.settings beside the program by
// default) until the process is stopped.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using netDumbster.smtp;

namespace OnlineService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string settings = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service.settings");
            using (OnlineServer server = OnlineServer.Load(settings))
            using (SimpleSmtpServer smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(server.SmtpPort).Build())
            using (new TimeServer(server.NtpPort))
            {
                smtp.MessageReceived += (sender, e) => Console.WriteLine("Mail to {0}: {1}", string.Join(", ", e.Message.ToAddresses.Select(a => a.Address)), e.Message.Subject);
                Console.WriteLine("Online service stand-in listening on {0} (SMTP port {1}, SNTP port {2})", server.Prefix, server.SmtpPort, server.NtpPort);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
