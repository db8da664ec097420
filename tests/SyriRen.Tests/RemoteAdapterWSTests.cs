/*
 * Tests of RemoteAdapterWS's account calls, each against an AccountServer started at the authority
 * of App.config's wsUrl with App.config's ticket key and IV. The static constructor first restores
 * App.config reading under Mono, then computes the shared Prefix. Await subscribes to
 * CreateAccountEvent, makes one call and blocks until that call's event arrives, so the
 * asynchronous calls are checked one after another. The tests cover the ticket and account flow,
 * refusal without a ticket, a server that seals tickets with another key, and no server at all.
 */
using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Web.Services.Configuration;
using System.Web.Services.Protocols;
using AccountService;
using SyriRen.Evrotec.RemoteServices;
using SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// RemoteAdapterWS against the account service stand-in, on the address (wsUrl) and with the ticket key of App.config.
    /// </summary>
    public class RemoteAdapterWSTests
    {
        private static readonly string Prefix;

        static RemoteAdapterWSTests()
        {
            // Mono: in a non-default AppDomain (the test host's) System.Web, once a web service proxy starts it, takes
            // ConfigurationManager over and App.config is no longer read. Start it here, then give App.config back.
            if (Type.GetType("Mono.Runtime") != null && !AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                // Reading WebServicesSection.Current makes System.Web take over configuration now,
                // before the replacement below, rather than later.
                WebServicesSection.Current.ToString();
                // A new ClientConfigurationSystem, installed through ConfigurationManager's
                // non-public ChangeConfigurationSystem, makes AppSettings read App.config again.
                Type system = Type.GetType("System.Configuration.ClientConfigurationSystem, " + typeof(ConfigurationManager).Assembly.FullName);
                typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { Activator.CreateInstance(system, true) });
            }
            Prefix = new Uri(ConfigurationManager.AppSettings["wsUrl"]).GetLeftPart(UriPartial.Authority) + "/";
        }

        private static AccountServer StartServer()
        {
            // Key and IV are Base64 strings from App.config; each caller's using block disposes
            // the server.
            return new AccountServer(Prefix, ConfigurationManager.AppSettings["ticketKey64"], ConfigurationManager.AppSettings["ticketIV64"]);
        }

        private static RemoteAdapterWS NewAdapter()
        {
            // Each adapter gets a new Guid; the other arguments are empty, zero or null.
            return new RemoteAdapterWS("", "", Guid.NewGuid(), 1, 0, 0, 0, null);
        }

        private static CreateAccountEventArgs Await(RemoteAdapterWS adapter, Action call)
        {
            CreateAccountEventArgs result = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // Captures the event's arguments and releases the wait; it is removed afterwards
                // so later Await calls on the same adapter do not run it too.
                RemoteAdapterWS.CreateAccountEventHandler handler = (sender, e) => { result = e; done.Set(); };
                adapter.CreateAccountEvent += handler;
                // The handler is attached before the call, so an event raised at once is not lost.
                call();
                Assert.True(done.WaitOne(20000), "no CreateAccountEvent");
                adapter.CreateAccountEvent -= handler;
            }
            return result;
        }

        [Fact]
        public void CreatedAccountIsTakenAndValidOnlyWithItsPassword()
        {
            using (StartServer())
            using (RemoteAdapterWS adapter = NewAdapter())
            {
                // The ticket is fetched first because the later calls need it, as
                // CallsWithoutTicketAreRefused shows.
                CreateAccountEventArgs ticket = Await(adapter, adapter.GetAuthorizationTicket);
                Assert.Null(ticket.Error);
                Assert.Equal(CreateAccountEventArgs.EventTypes.AuthTicket, ticket.EventType);
                Assert.Equal(AccountResponse.Success, ticket.Result);

                Assert.Equal(AccountResponse.Success, Await(adapter, () => adapter.CheckAccountAvailability("ann@example.org")).Result);
                CreateAccountEventArgs created = Await(adapter, () => adapter.CreateUserAccount("Ann", "Lee", "ann@example.org", "s3cret", "Pet?", "Rex", true, false, ""));
                Assert.Equal(CreateAccountEventArgs.EventTypes.AccountCreation, created.EventType);
                Assert.Equal(AccountResponse.Success, created.Result);

                // The same address in other letter case must still count as taken.
                CreateAccountEventArgs taken = Await(adapter, () => adapter.CheckAccountAvailability("Ann@Example.org"));
                Assert.Equal(CreateAccountEventArgs.EventTypes.AccountAvailability, taken.EventType);
                Assert.Equal(AccountResponse.AccountAlreadyExists, taken.Result);

                CreateAccountEventArgs valid = Await(adapter, () => adapter.CheckAccountValidity("ann@example.org", "s3cret"));
                Assert.Equal(CreateAccountEventArgs.EventTypes.AccountValidity, valid.EventType);
                Assert.Equal(AccountResponse.Success, valid.Result);
                // The same account with a wrong password answers InvalidCredentials.
                Assert.Equal(AccountResponse.InvalidCredentials, Await(adapter, () => adapter.CheckAccountValidity("ann@example.org", "wrong")).Result);
            }
        }

        [Fact]
        public void CallsWithoutTicketAreRefused()
        {
            using (StartServer())
            using (RemoteAdapterWS adapter = NewAdapter())
            {
                // No ticket was requested first, so the server answers MissingOrInvalidTicket.
                Assert.Equal(AccountResponse.MissingOrInvalidTicket, Await(adapter, () => adapter.CheckAccountAvailability("ann@example.org")).Result);
            }
        }

        [Fact]
        public void TicketSealedWithAnotherKeyIsReportedAsError()
        {
            // Aes.Create makes a random key and IV, so this server seals tickets with a pair other
            // than App.config's.
            using (Aes other = Aes.Create())
            using (new AccountServer(Prefix, Convert.ToBase64String(other.Key), Convert.ToBase64String(other.IV)))
            using (RemoteAdapterWS adapter = NewAdapter())
            {
                CreateAccountEventArgs e = Await(adapter, adapter.GetAuthorizationTicket);
                Assert.Equal(CreateAccountEventArgs.EventTypes.AuthTicket, e.EventType);
                // The failure arrives as the event's Error, a SoapException whose code is a client
                // fault.
                Assert.True(SoapException.IsClientFaultCode(Assert.IsType<SoapException>(e.Error).Code));
            }
        }

        [Fact]
        public void UnreachableServiceIsReportedAsError()
        {
            // No server is started, so the call fails at the transport and the event carries a
            // WebException.
            using (RemoteAdapterWS adapter = NewAdapter())
            {
                CreateAccountEventArgs e = Await(adapter, () => adapter.CreateUserAccount("Ann", "Lee", "ann@example.org", "s3cret", "Pet?", "Rex", true, false, ""));
                Assert.Equal(CreateAccountEventArgs.EventTypes.AccountCreation, e.EventType);
                Assert.IsType<WebException>(e.Error);
            }
        }
    }
}
