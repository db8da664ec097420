// Stand-in for the online service's XMPP gateway: runs Gateway with the settings file given on the
// command line (gateway.settings beside the program by default) until the process is stopped.
using System;
using System.IO;
using System.Threading;

namespace XmppGateway
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string settings = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gateway.settings");
            using (Gateway gateway = Gateway.Load(settings))
            {
                Console.WriteLine("XMPP gateway stand-in listening on 127.0.0.1:" + gateway.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
