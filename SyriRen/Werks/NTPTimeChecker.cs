using System;
using System.Threading;

namespace SyriRen.Werks
{
    public class NTPTimeChecker
    {
        #region Subject - Observer

        public delegate void PcTimeInfoEvent(object sender, PcTimeInfoEventArgs e);

        public class PcTimeInfoEventArgs : EventArgs
        {
            protected PcTimeCheckInfo m_Info;
            protected bool m_bSuccess;

            public PcTimeInfoEventArgs(bool bSuccess, PcTimeCheckInfo info)
            {
                m_bSuccess = bSuccess;
                m_Info = info;
            }

            public bool bSuccess
            {
                get { return m_bSuccess; }
            }

            public PcTimeCheckInfo info
            {
                get { return m_Info; }
            }
        }


        public class PcTimeCheckInfo
        {
            #region members

            public bool bValid;
            public DateTime dtLocalTime_Nist;
            public DateTime dtLocalTime_PC;
            public string strPcTimeZoneOffset_Invariant;
            public string strPcTimeError_Invariant;
            public string strPcTimeZoneOffset_CurrentCulture;
            public string strPcTimeError_CurrentCulture;

            #endregion members

            #region Functions

            public PcTimeCheckInfo()
            {

                Init(string.Empty, 0);
            }

            public PcTimeCheckInfo(string server, int serverNumber)
            {
                Init(server, serverNumber);
            }

            private void Init(string server, int serverNumber)
            {
                bValid = false;

                TimeSpan tsPcTimeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);

                strPcTimeZoneOffset_Invariant = tsPcTimeZoneOffset.TotalMinutes.ToString("f0", System.Globalization.CultureInfo.InvariantCulture);
                strPcTimeError_Invariant = String.Format(System.Globalization.CultureInfo.InvariantCulture, "Not calibrated");
                strPcTimeZoneOffset_CurrentCulture = tsPcTimeZoneOffset.TotalMinutes.ToString("f0", System.Globalization.CultureInfo.CurrentCulture);
                strPcTimeError_CurrentCulture = Properties.Resources.NTPTimeChecker_NotCalibrated;

                _server = server;
                _serverNumber = serverNumber;

            }



            private string _server;
            private int _serverNumber;

            public string Server
            {
                get { return _server; }
                set { _server = value; }
            }

            public int ServerNumber
            {
                get { return _serverNumber; }
                set { _serverNumber = value; }
            }
            public string TimeServer
            {
                get
                {
                    if (Server != string.Empty)
                    {
                        return String.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            Properties.Resources.NTPTimeChecker_TimeServerUsed, Server, ServerNumber);
                    }

                    return Properties.Resources.CameraNetworkIinfoForm_NA_NotApplicable;

                }
            }



            #endregion Functions



        }

        #region members

        private PcTimeInfoEvent m_OnPcTimeInfoReady;

        #endregion members

        #region Functions

        public event PcTimeInfoEvent OnPcTimeInfoReady
        {
            add
            {
                PcTimeInfoEvent tmpEvent = m_OnPcTimeInfoReady;
                PcTimeInfoEvent a;
                do
                {
                    a = tmpEvent;
                    PcTimeInfoEvent value2 = (PcTimeInfoEvent)Delegate.Combine(a, value);
                    tmpEvent = Interlocked.CompareExchange(ref m_OnPcTimeInfoReady, value2, a);
                }
                while (tmpEvent != a);
            }
            remove
            {
                PcTimeInfoEvent tmpEvent = m_OnPcTimeInfoReady;
                PcTimeInfoEvent a;
                do
                {
                    a = tmpEvent;
                    PcTimeInfoEvent value2 = (PcTimeInfoEvent)Delegate.Remove(a, value);
                    tmpEvent = Interlocked.CompareExchange(ref m_OnPcTimeInfoReady, value2, a);
                }
                while (tmpEvent != a);
            }
        }


        public NTPTimeChecker()
        {

        }



        public void GetPcTimeInfo()
        {
            Thread newThread = new Thread(GetPcTimeInfo_NewThread);

            newThread.Name = "GetPcTimeInfo_NewThread";
            newThread.Priority = ThreadPriority.Normal;
            newThread.IsBackground = true; // so that the thread can be closed when we close the app.

            // we are accessing a shared variable that might also be accessed by another thread at the same time
            lock (G.Lock_ThreadCreation)
            {
                newThread.Start();
            }

        }


        private void GetPcTimeInfo_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            string[] serverList = new[]
        {
            "time-a.nist.gov",
            "tick.usno.navy.mil",
            "time-a.timefreq.bldrdoc.gov",
            "time.nist.gov",
            "utcnist.colorado.edu",
            "nist1.datum.com",
            "time-b.nist.gov",
            "time-b.timefreq.bldrdoc.gov",
            "time-c.timefreq.bldrdoc.gov",
            "time-nw.nist.gov",
            "nist1.dc.glassey.com",
            "nist1.ny.glassey.com",
            "nist1.sj.glassey.com",
            "nist1.aol-ca.truetime.com",
            "nist1.aol-va.truetime.com"
        };
            string ntpServers = System.Configuration.ConfigurationManager.AppSettings["NtpServers"];
            if (!string.IsNullOrEmpty(ntpServers))
            {
                serverList = ntpServers.Split(',');
            }


            bool bError = true;
            PcTimeCheckInfo info = new PcTimeCheckInfo();


            // From msdn:
            //=============
            //The builtin DateTime.Now property uses whatever time zone is set on the computer.
            //
            //.NET assumes that the time zone setting of the system also defines what you mean with local times it can't magically create the information if that system time zone represents a time in New York or in Shanghai. It depends on the current cultureinfo set up with your regional options (settings tab).
            //
            //The DateTime type stores a ticks value, the number of 100-nanosecond intervals since January 1, 0001 at 00:00:00 in the Gregorian calendar. That number represents a universal time. You have to choose a specific time zone to give it meaning. The DateTimeKind property of the DateTime type determines which interpretation you intend. It has three values, Unspecified, Utc and Local.
            //
            //When you passed DateTime.Now you picketed a DateTime instance who's Kind property was Local . Converting it to Local means: this DateTime instance will not be changed, but a new DateTime instance will be created whose ticks value is converted from Local (=the system time zone) to Universal (UTC), and it's Kind property being set to Utc.

            //
            //You can change the local time zone setting on your desktop. Open Control Panel + Regional and Language Options + Time zone.


            DateTime dtPcTime = DateTime.Now;
            info.dtLocalTime_PC = dtPcTime;
            TimeSpan tsPcTimeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(dtPcTime);
            info.strPcTimeZoneOffset_Invariant = tsPcTimeZoneOffset.TotalMinutes.ToString("f0", System.Globalization.CultureInfo.InvariantCulture);
            info.strPcTimeZoneOffset_CurrentCulture = tsPcTimeZoneOffset.TotalMinutes.ToString("f0", System.Globalization.CultureInfo.CurrentCulture);

            if (info != null)
            {
                int serverNumber = 1;
                foreach (string serverName in serverList)
                {
                    try
                    {
                        NTPClient nTPClient = new NTPClient(serverName);


                        // If we had a glitch, we want to loop around to the next server, but keep track as to
                        // which server we successfully got an answer from.
                        // The PC's time is read for each server, so a server that timed out adds nothing to the error.
                        info.dtLocalTime_PC = dtPcTime = DateTime.Now;
                        nTPClient.Connect(false);

                        bError = false;


                        info.bValid = true;

                        info.dtLocalTime_Nist = nTPClient.TransmitTimestamp;

                        tsPcTimeZoneOffset = dtPcTime - nTPClient.TransmitTimestamp;


                        // We want to see days, hours, minutes, seconds and millisec.
                        info.strPcTimeError_Invariant = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "{0:d02}:{1:d02}:{2:d02}:{3:d02}:{4:d03}",
                            tsPcTimeZoneOffset.Days, tsPcTimeZoneOffset.Hours, tsPcTimeZoneOffset.Minutes, tsPcTimeZoneOffset.Seconds, tsPcTimeZoneOffset.Milliseconds); ;

                        info.strPcTimeError_CurrentCulture = G.GetFormattedTimeSpanDuration(tsPcTimeZoneOffset, TimeSpan.MaxValue);

                        info.Server = serverName;
                        info.ServerNumber = serverNumber;

                        // done.
                        break;

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        serverNumber += 1;
                    }
                }




            }


            if (bError)
            {
                info.strPcTimeError_Invariant = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Not calibrated");

                info.strPcTimeError_CurrentCulture = Properties.Resources.NTPTimeChecker_NotCalibrated;
            }


            Utilities.EventHelper.FireEventAsync(m_OnPcTimeInfoReady, this, new PcTimeInfoEventArgs(!bError, info), G.WerksEventLog);
        }

        #endregion Functions

        #endregion Subject - Observer
    }
}
