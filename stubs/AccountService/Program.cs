// Stand-in for the online SOAP account service: runs AccountServer on the address and with the test
// ticket key of AccountService.exe.config until the process is stopped.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Threading;

namespace AccountService
{
    public static class Program
    {
        public static void Main()
        {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            using (new AccountServer(settings["prefix"], settings["ticketKey64"], settings["ticketIV64"]))
            {
                Console.WriteLine("Account service stand-in listening on " + settings["prefix"]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
