using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using OnlineService;
using SyriRen.Werks;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.RemoteViewing;
using XmppGateway;

namespace SyriRen.Tests
{
    /// <summary>
    /// The XMPP gateway and online service stand-ins on free loopback ports (the service with the account User, whose
    /// XMPP login is "site-device", which the gateway asks the service about, and the sites and cameras of the given service.settings lines), the copy of the
    /// service's configuration in the program's settings folder, and a RemoteViewingManager as G.RemoteViewing with
    /// the service's URL. Dispose stops them and restores G.RemoteViewing (with restoreProgram also the main form,
    /// system events handler, camera manager and mail).
    /// </summary>
    internal sealed class OnlineStandIns : IDisposable
    {
        public const string User = "owner@home.example";
        public const string Password = "owner-secret";
        public readonly Gateway Gateway = new Gateway(0);
        private readonly OnlineServer m_server;
        public readonly RemoteViewingManager Manager;
        private readonly bool m_restoreProgram;
        private readonly RemoteViewingManager m_previous = G.RemoteViewing;
        private readonly CMainForm m_previousMainForm = G.MainForm;
        private readonly CSystemEventsHandler m_previousSystemEvents = G.SystemEventsHandler;
        private readonly CCameraMgr m_previousCameras = G.CameraMgr;
        private readonly CMail m_previousMail = G.Mail;
        private readonly string m_configCopy = Path.Combine(G.GetSettingsPerApplicationFolder(), "OnlineServiceConfig.xml");

        public OnlineStandIns(bool restoreProgram, params string[] settings)
        {
            m_restoreProgram = restoreProgram;
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "http " + port, "xmpp 127.0.0.1 " + Gateway.Port,
                "user " + User + " " + Password + " site-device device-secret Pat Owner" }.Concat(settings));
            m_server = OnlineServer.Load(file);
            File.Delete(file);
            Gateway.ServiceUrl = m_server.Prefix;
            // The copy of the configuration document the program keeps, so it need not wait for the download.
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(m_server.Prefix + "services/config.svc", m_configCopy);
            }
            G.RemoteViewing = Manager = new RemoteViewingManager();
            Manager.ServiceConfigUrl = m_server.Prefix + "services/config.svc";
        }

        /// <summary>
        /// Logs in as the login dialog does, the task reporting to status.
        /// </summary>
        public void LogIn(string password, ITaskStatus status)
        {
            using (OnlineAccount account = new OnlineAccount(true, Manager))
            {
                account.Initialize();
                account.UserName = User;
                account.Password = password;
                account.Run(status);
            }
        }

        public void Dispose()
        {
            Manager.Uninitialize();
            G.RemoteViewing = m_previous;
            if (m_restoreProgram)
            {
                G.MainForm = m_previousMainForm;
                G.SystemEventsHandler = m_previousSystemEvents;
                G.CameraMgr = m_previousCameras;
                G.Mail = m_previousMail;
            }
            Gateway.Dispose();
            m_server.Dispose();
            File.Delete(m_configCopy);
        }
    }
}
