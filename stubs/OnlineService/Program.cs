// Stand-in for the online service, its mail server and the time servers: runs OnlineServer, the SMTP sink
// (MailSink, which keeps each message it receives; here each is printed) and TimeServer on
// 127.0.0.1 with the settings file given on the command line (service.settings beside the program by
// default) until the process is stopped.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace OnlineService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string settings = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service.settings");
            using (OnlineServer server = OnlineServer.Load(settings))
            using (MailSink smtp = new MailSink(server.SmtpPort))
            using (new TimeServer(server.NtpPort))
            {
                smtp.MessageReceived += m => Console.WriteLine("Mail to {0}: {1} ({2} attachments)", string.Join(", ", m.To.Mailboxes.Select(a => a.Address)), m.Subject, m.Attachments.Count());
                Console.WriteLine("Online service stand-in listening on {0} (SMTP port {1}, SNTP port {2})", server.Prefix, server.SmtpPort, server.NtpPort);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
