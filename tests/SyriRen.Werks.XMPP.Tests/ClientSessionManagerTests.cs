/*
 * Drives a ClientSessionManager against an in-process Gateway on loopback, with a second account
 * logging in through Session as the viewer. The constructor builds a fresh gateway, two accounts
 * and a manager, and Dispose tears them down, so each test gets its own server. Login turns the
 * manager's LoginComplete event into a blocking wait. Ask logs the manager in first, then connects
 * the viewer and sends a packet to the manager's full JID. Any handler delegate a test sets before
 * calling Ask therefore decides the reply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Syriren.Core.Interfaces;
using Syriren.Core.Types;
using Syriren.Core.Types.RemoteViewing;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;
using SyriRen.Werks.XMPP;
using Xunit;
using XmppGateway;

namespace SyriRen.Werks.XMPP.Tests
{
    /// <summary>
    /// The program's session manager and a remote viewer log in to the gateway stand-in on
    /// loopback; the viewer's requests reach the program's handlers through it.
    /// </summary>
    public class ClientSessionManagerTests : IDisposable
    {
        /// <summary>
        /// Milliseconds to wait for LoginComplete, so a missing event fails the test instead of
        /// hanging it.
        /// </summary>
        private const int Timeout = 15000;
        private static readonly MacAddress s_mac = new MacAddress("00:0E:8F:01:02:03");
        /// <summary>
        /// Constructed with 0; the tests always read the port from Port rather than assuming a
        /// fixed number.
        /// </summary>
        private readonly Gateway m_gateway = new Gateway(0);
        private readonly ClientSessionManager m_manager;
        /// <summary>
        /// Assigned only in Ask, so Dispose closes it only when a test actually sent a request.
        /// </summary>
        private Session m_viewer;

        public ClientSessionManagerTests()
        {
            // These are static settings shared by every manager; pinning them to the invariant
            // culture keeps formatted text the same on any machine.
            ClientSessionManager.UICulture = CultureInfo.InvariantCulture;
            ClientSessionManager.FormatCulture = CultureInfo.InvariantCulture;
            m_gateway.AddAccount("site", "site-secret");
            m_gateway.AddAccount("viewer", "viewer-secret");
            // Connects to the gateway's own port on loopback, with a fresh Guid string for each
            // test's manager.
            m_manager = new ClientSessionManager("127.0.0.1", m_gateway.Port, Guid.NewGuid().ToString(), new Version(3, 1));
        }

        public void Dispose()
        {
            // The manager and the viewer are shut down before the gateway, and the viewer's stream
            // is closed before its session is disposed.
            m_manager.Dispose();
            if (m_viewer != null)
            {
                m_viewer.CloseStream();
                m_viewer.Dispose();
            }
            m_gateway.Dispose();
        }

        private ResponseType Login(string password)
        {
            // TrySetResult is used rather than SetResult, so a second LoginComplete cannot throw
            // inside the event.
            TaskCompletionSource<ResponseType> done = new TaskCompletionSource<ResponseType>();
            m_manager.LoginComplete += (sender, e) => done.TrySetResult(e.Result);
            m_manager.LoginAsync("site", password, "Commander");
            // Wait returns false once Timeout passes, which fails the test with this message.
            Assert.True(done.Task.Wait(Timeout), "LoginComplete was not raised.");
            return done.Task.Result;
        }

        /// <summary>
        /// Logs the program in and sends request to it from a viewer; the viewer's reply.
        /// </summary>
        private Packet Ask(Packet request)
        {
            Assert.Equal(ResponseType.OK, Login("site-secret"));
            // EndLogin waits for the viewer's login to finish. The manager logged in just before,
            // so its resource already exists when the request arrives.
            m_viewer = Session.EndLogin(Session.BeginLogin("viewer", "viewer-secret", "viewer", false, new ConnectionOptions("127.0.0.1", m_gateway.Port), null, null));
            // The resource Commander is the one Login passes to LoginAsync, so the gateway
            // delivers the request to the manager.
            request.To = new JabberID("site@127.0.0.1/Commander");
            // Send returns the reply packet, and an error reply surfaces as an exception, as
            // UnknownCameraComesBackAsItemNotFound relies on.
            return m_viewer.Send(request);
        }

        [Fact]
        public void LoginConnectsToTheServer()
        {
            Assert.Equal(ResponseType.OK, Login("site-secret"));
            Assert.True(m_manager.IsConnected);
        }

        [Fact]
        public void WrongPasswordEndsTheLoginAsBadLogin()
        {
            Assert.Equal(ResponseType.BadLogin, Login("wrong"));
            Assert.False(m_manager.IsConnected);
        }

        [Fact]
        public void CameraSettingsGetIsAnsweredWithWhatTheHandlerFilledIn()
        {
            // The camera and constraints objects arrive by ref; the manager builds the reply from
            // whatever the handler writes into them.
            m_manager.CameraGetSettingsHandler = (MacAddress mac, ref ICamera camera, ref ICameraConstraints constraints) =>
            {
                Assert.Equal(s_mac.ToWerksString(), mac.ToWerksString());
                camera.SiteGuid = Guid.NewGuid();
                camera.Name = "Porch";
                camera.FrameRate = 150;
                constraints.MaxNameLength = 32;
                return CameraGetSettingsResult.Success;
            };

            CameraGetSettingsResultResponse reply = (CameraGetSettingsResultResponse)Ask(new CameraGetSettingsPacket { Mac = s_mac });

            Assert.Equal(s_mac.ToWerksString(), reply.Mac.ToWerksString());
            Assert.Equal("Porch", reply.Name);
            Assert.Equal(150, reply.FrameRate);
            Assert.Equal(32, reply.MaxNameLength);
        }

        [Fact]
        public void UnknownCameraComesBackAsItemNotFound()
        {
            // Returning the not-found result makes the viewer's Send throw
            // ItemNotFoundPacketException instead of returning a reply.
            m_manager.CameraGetSettingsHandler = (MacAddress mac, ref ICamera camera, ref ICameraConstraints constraints) => CameraGetSettingsResult.CameraWithMacAddressNotFound;

            ItemNotFoundPacketException error = Assert.Throws<ItemNotFoundPacketException>(() => Ask(new CameraGetSettingsPacket { Mac = s_mac }));

            // The error message carries the MAC in its ToString form, not its ToWerksString form.
            Assert.Contains(s_mac.ToString(), error.Message);
        }

        [Fact]
        public void AlertsModeGetIsAnsweredWithTheHandlersModes()
        {
            // The modes list and the active name arrive by ref; the handler adds one mode and
            // names it active.
            m_manager.AlertsModeGetHandler = (ref List<KeyValuePair<string, string>> modes, ref string active) =>
            {
                modes.Add(new KeyValuePair<string, string>("Away", "Away from home"));
                active = "Away";
                return AlertsModeGetResult.Success;
            };

            AlertsModeGetResultPacket reply = (AlertsModeGetResultPacket)Ask(new AlertsModeGetPacket());

            Assert.Equal("Away", reply.ActiveAlertsMode);
            // Single fails if the Away mode is missing from the reply or appears more than once.
            Assert.Equal("Away from home", reply.AlertsModes.Single(m => m.Key == "Away").Value);
        }

        [Fact]
        public void GatewayRequestsAreAnsweredFromTheSitesAccount()
        {
            // The storage size and the videos are set on the gateway's site before Login, so the
            // manager's answers can only come from the server.
            GatewaySite site = m_gateway.Site("site");
            site.StorageBytes = 1000;
            site.Videos.Add(new StoredVideo("v1", 300, true));
            site.Videos.Add(new StoredVideo("v2", 200, false));
            Assert.Equal(ResponseType.OK, Login("site-secret"));

            // These three calls return their results directly, unlike LoginAsync, and they need
            // the connection made by Login.
            StorageSpace space = m_manager.GetStorageSpace().AvailableStorageSpace;
            VideoCollectionEventArgs videos = m_manager.GetStoredVideoList();
            ResponseTypeEventArgs ended = m_manager.VideoStreamEnded("stream1", StreamType.PushStream, new Uri("http://127.0.0.1/stream1"), StateCodes.StreamingFinished, true, TimeSpan.FromSeconds(5));

            // TotalBytes 1000 is StorageBytes. ProtectedBytes 300 is the size of v1, created with
            // true, and UnprotectedBytes 200 is that of v2, created with false.
            Assert.Equal(new long[] { 1000, 300, 200 }, new[] { space.TotalBytes, space.ProtectedBytes, space.UnprotectedBytes });
            Assert.Equal(new[] { "v1", "v2" }, videos.Files.Select(f => f.Id));
            Assert.Equal(ResponseType.OK, ended.Result);
            // The gateway records the ended stream on the site, which shows that VideoStreamEnded
            // reached the server.
            Assert.Equal("stream1", site.EndedStreams.Single().StreamName);
        }
    }
}
