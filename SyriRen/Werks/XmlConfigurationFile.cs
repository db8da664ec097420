/*
 * Holds one XML document in memory and answers XPath queries on it using caller-supplied namespace
 * prefixes. Load reads an embedded resource, then an optional local file, keeping whichever has
 * the higher integer revision attribute on its root. When a remote URL is set, Load starts a
 * one-shot timer. Each tick downloads the URL, swaps the document in when it is newer, saves it
 * locally and raises NewRevisionDownloaded. It then schedules the next tick: a long refresh
 * interval after success, or a randomized growing interval after failure. Queries, swaps and
 * rescheduling share m_lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Globalization;
using SyriRen.Werks.RemoteViewing;
using System.Net;
using System.Reflection;
using SyriRen.Logging;

namespace SyriRen.Werks
{
    public class XmlConfigurationFile : IDisposable
    {
        #region private constants

        /// <summary>
        /// Root-element attribute holding an integer revision; a loaded file replaces the current
        /// document only when this number is higher or cannot be parsed.
        /// </summary>
        private const string _revisionAttr = "revision";

        #endregion

        #region private fields

        /// <summary>
        /// Guards the document, namespace manager, remote URL, interval settings and timer
        /// rescheduling, because the timer callback runs on a thread-pool thread while other
        /// callers query.
        /// </summary>
        private object m_lock = new object();
        private string m_embeddedResourceName;
        private string m_localFileFullPath;
        private string m_remoteFileUrl;
        private XmlDocument m_document = null;
        /// <summary>
        /// Prefix to namespace URI pairs copied into every namespace manager built for a loaded
        /// document, so XPath queries can use those prefixes; may be null, in which case no
        /// prefixes are added.
        /// </summary>
        private Dictionary<string, string> m_namespaceMapping;
        private XmlNamespaceManager m_namespaceManager = null;

        /// <summary>
        /// Revision of the current document; it starts at -1, so a first file with any revision of
        /// 0 or more counts as newer.
        /// </summary>
        private int m_revision = -1;

        /// <summary>
        /// Runs as a one-shot timer (AutoReset false) and is restarted by hand after each download
        /// attempt, so the next attempt is only scheduled once the current one has finished.
        /// </summary>
        private System.Timers.Timer m_refreshTimer = new System.Timers.Timer();
        /// <summary>
        /// Delay before the first download after Load: 5 seconds.
        /// </summary>
        private TimeSpan m_firstAttemptInterval = new TimeSpan(0,0,5);
        /// <summary>
        /// Wait after a successful download: TimeSpan(7,0,0,0) is 7 days, which is 604,800,000 ms.
        /// </summary>
        private TimeSpan m_refreshInterval = new TimeSpan(7,0,0,0);
        /// <summary>
        /// Backoff used after failed downloads; each success calls Reset so its growth starts over.
        /// </summary>
        private RandomizedRetryInterval m_randomRetryInterval =
            new RandomizedRetryInterval(
                300, // Minimum number of seconds interval (5 minutes)
                86400, // Maximum number of seconds interval (~1 day)
                1.5, // Growth Rate (increase 50% per retry attempt)
                0.25, // Percent Random Window (+- 25%)
                1 // Starting Power (random value between minimum and first growth)
                );

        #endregion

        #region public constructor

        /// <summary>
        /// Resource-only source: with no local path or URL, Load reads just the embedded resource
        /// and never starts the timer.
        /// </summary>
        public XmlConfigurationFile(Dictionary<string, string> namespaceMapping, string embeddedResourceName)
        {
            m_namespaceMapping = namespaceMapping;
            m_embeddedResourceName = embeddedResourceName;
        }

        /// <summary>
        /// Adds a local file that Load reads after the resource; it replaces the resource document
        /// only when its revision is higher or unparseable.
        /// </summary>
        public XmlConfigurationFile(Dictionary<string, string> namespaceMapping, string embeddedResourceName, string localFileFullPath)
        {
            m_namespaceMapping = namespaceMapping;
            m_embeddedResourceName = embeddedResourceName;
            m_localFileFullPath = localFileFullPath;
        }

        /// <summary>
        /// Adds a URL polled by the timer; downloads that replace the document are also written to
        /// localFileFullPath.
        /// </summary>
        public XmlConfigurationFile(Dictionary<string, string> namespaceMapping, string embeddedResourceName, string localFileFullPath, string remoteFileUrl)
        {
            m_namespaceMapping = namespaceMapping;
            m_embeddedResourceName = embeddedResourceName;
            m_localFileFullPath = localFileFullPath;
            m_remoteFileUrl = remoteFileUrl;
        }

        #endregion

        #region public functions

        /// <summary>
        /// Unhooks and stops the refresh timer and drops the document, after which DocumentElement
        /// and the Select methods return null; any exception during this is swallowed.
        /// </summary>
        public void Dispose()
        {
            lock (m_lock)
            {
                try
                {
                    m_refreshTimer.Elapsed -= m_refreshTimer_Elapsed;
                    m_refreshTimer.Stop();
                    m_document = null;
                    m_namespaceManager = null;
                }
                catch (Exception)
                {
                    // Fail silently...
                }
            }
        }

        #endregion

        #region internal delegates

        /// <summary>
        /// Raised through EventHelper.FireEventAsync with a null sender whenever a local file or a
        /// download replaces the current document; loading the embedded resource does not raise it.
        /// </summary>
        public event EventHandler NewRevisionDownloaded;

        #endregion

        #region public properties

        public string EmbeddedResourceName
        {
            get { return m_embeddedResourceName; }
        }

        public string LocalFileFullPath
        {
            get { return m_localFileFullPath; }
        }

        public string RemoteFileUrl
        {
            get { return m_remoteFileUrl; }
            // Changing the URL after Load neither starts nor stops the timer: Load starts it only
            // when it sees a non-empty URL, and later ticks read whatever value is current.
            set
            {
                lock (m_lock)
                {
                    m_remoteFileUrl = value;
                }
            }
        }

        public XmlElement DocumentElement
        {
            get
            {
                lock (m_lock)
                {
                    // Null before any successful load, after a failed resource load, and after
                    // Dispose.
                    return (m_document == null) ? null : (XmlElement)m_document.DocumentElement;
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Loads the resource, then the local file, which replaces it only if newer, and returns
        /// true if either load succeeded. Example: resource revision 3 with local revision 5 leaves
        /// the local document current with m_revision 5. Local revision 2 keeps the resource
        /// document, yet the local load still reports success.
        /// </summary>
        public bool Load()
        {
            bool retVal = LoadFromResource();
            if (!String.IsNullOrEmpty(m_localFileFullPath))
            {
                bool retVal_local = LoadFromLocalFile();
                // A successful resource load is never overridden by a local failure; a failed
                // resource load takes the local result.
                if (!retVal) { retVal = retVal_local; }
            }

            // With a URL, schedule a single download 5 seconds later; from then on the Elapsed
            // handler reschedules itself.
            if (!String.IsNullOrEmpty(m_remoteFileUrl))
            {
                m_refreshTimer.AutoReset = false;
                m_refreshTimer.Interval = m_firstAttemptInterval.TotalMilliseconds;
                m_refreshTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_refreshTimer_Elapsed);
                m_refreshTimer.Start();
            }

            return retVal;
        }

        /// <summary>
        /// Runs the XPath query with the current namespace manager; returns null when nothing is
        /// loaded. The lock covers only the query, so the returned nodes stay tied to the document
        /// that was current at the call, even if a download replaces it later.
        /// </summary>
        public XmlNodeList SelectNodes(string xpathQuery)
        {
            lock (m_lock)
            {
                return (m_document == null) ? null : m_document.SelectNodes(xpathQuery, m_namespaceManager);
            }
        }

        /// <summary>
        /// Queries relative to contextNode and also returns null when contextNode is null; a node
        /// taken from a replaced document still searches that older document.
        /// </summary>
        public XmlNodeList SelectNodes(XmlNode contextNode, string xpathQuery)
        {
            lock (m_lock)
            {
                return ((m_document == null) || (contextNode == null)) ? null : contextNode.SelectNodes(xpathQuery, m_namespaceManager);
            }
        }

        /// <summary>
        /// Returns the first matching node, or null when nothing is loaded or nothing matches.
        /// </summary>
        public XmlNode SelectSingleNode(string xpathQuery)
        {
            lock (m_lock)
            {
                return (m_document == null) ? null : m_document.SelectSingleNode(xpathQuery, m_namespaceManager);
            }
        }

        public XmlNode SelectSingleNode(XmlNode contextNode, string xpathQuery)
        {
            lock (m_lock)
            {
                return ((m_document == null) || (contextNode == null)) ? null : contextNode.SelectSingleNode(xpathQuery, m_namespaceManager);
            }
        }

        /// <summary>
        /// Replaces the failure backoff with a new one whose starting power is fixed at 1.
        /// TotalSeconds is truncated to uint, so 90.7 seconds becomes 90. The change applies from
        /// the next failed attempt, because the running timer keeps its interval.
        /// </summary>
        public void ChangeAutoDownloadFailedRetryInterval(TimeSpan minimum, TimeSpan maximum, double growthRate, double percentRandomWindow)
        {
            lock (m_lock)
            {
                m_randomRetryInterval = new RandomizedRetryInterval((uint)minimum.TotalSeconds, (uint)maximum.TotalSeconds, growthRate, percentRandomWindow, 1);
            }
        }

        /// <summary>
        /// Used only when a download succeeds, and the pending timer interval is not changed. The
        /// value must be above zero: setting Timer.Interval to zero or less throws, and the Elapsed
        /// handler logs that without scheduling another attempt.
        /// </summary>
        public void ChangeAutoDownloadSuccessRefreshInterval(TimeSpan interval)
        {
            lock (m_lock)
            {
                m_refreshInterval = interval;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Loads the current manifest XML file from the assembly's embedded resource.
        /// </summary>
        /// <returns>True if the embedded resource XML file is loaded, otherwise false.</returns>
        private bool LoadFromResource()
        {
            bool retVal = false;
            Stream stream;

            lock (m_lock)
            {
                try
                {
                    // An empty resource name skips loading silently and returns false.
                    if (!string.IsNullOrEmpty(m_embeddedResourceName))
                    {
                        stream = ResourceLoader.Current.TryLoadLocalizedStreamResource(m_embeddedResourceName, false);
                        // A null stream is logged and the method returns false, leaving any
                        // earlier document in place.
                        if (stream == null)
                        {
                            G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Unable to load a default XML configuration file from a resource embedded by the name '{0}'.",
                                m_embeddedResourceName));
                        }
                        else
                        {
                            m_document = new XmlDocument();
                            m_document.PreserveWhitespace = true;
                            m_document.Load(stream);
                            if (m_document != null)
                            {
                                // A fresh namespace manager is built from this document's
                                // NameTable and filled with every prefix from m_namespaceMapping.
                                m_namespaceManager = new XmlNamespaceManager(m_document.NameTable);
                                if (m_namespaceMapping != null)
                                {
                                    foreach (string key in m_namespaceMapping.Keys)
                                    {
                                        m_namespaceManager.AddNamespace(key, m_namespaceMapping[key]);
                                    }
                                }
                                string revisionAttributeValue = m_document.DocumentElement.GetAttribute(_revisionAttr);
                                // An absent revision attribute leaves m_revision at -1; a
                                // non-numeric one sets it to 0, because int.TryParse writes 0 on
                                // failure.
                                if (!string.IsNullOrEmpty(revisionAttributeValue))
                                {
                                    int.TryParse(revisionAttributeValue, out m_revision);
                                }
                                retVal = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On any failure the document and namespace manager are dropped, so queries
                    // return null.
                    m_document = null;
                    m_namespaceManager = null;
                    if (G.WerksEventLog != null)
                    {
                        G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Unexpected exception loading a default XML configuration file from a resource embedded by the name '{0}'.\r\n{1}",
                        m_embeddedResourceName, ex));
                    }
                    else
                    {
                        // When G.WerksEventLog is null the exception is rethrown, so it escapes
                        // from Load.
                        throw;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads the local file without saving back and without logging failures, so a missing file
        /// only makes this return false.
        /// </summary>
        private bool LoadFromLocalFile()
        {
            return LoadFromLocalFileOrUrl(m_localFileFullPath, false, false);
        }

        /// <summary>
        /// Reads the remote URL, logs failures, and saves to the local path when the download
        /// replaces the current document.
        /// </summary>
        private bool LoadFromUrl()
        {
            return LoadFromLocalFileOrUrl(m_remoteFileUrl, true, true);
        }

        /// <summary>
        /// Parses outside the lock, so queries keep using the current document during a slow read.
        /// It then swaps document, namespace manager and revision together under the lock. It
        /// returns true whenever parsing succeeds, even when the revision is not newer and nothing
        /// changes, and false on any exception.
        /// </summary>
        private bool LoadFromLocalFileOrUrl(string urlOrPath, bool saveLocalIfNewer, bool logIfNotFound)
        {
            bool retVal = false;
            try
            {
                XmlDocument newDocument = new XmlDocument();
                newDocument.PreserveWhitespace = true;
                newDocument.XmlResolver = null;
                // XmlDocument.Load(string) accepts both a file path and a URL, which lets this one
                // method serve both sources.
                newDocument.Load(urlOrPath);
                if (newDocument != null)
                {
                    XmlNamespaceManager newNamespaceManager = new XmlNamespaceManager(newDocument.NameTable);
                    if (m_namespaceMapping != null)
                    {
                        foreach (string key in m_namespaceMapping.Keys)
                        {
                            newNamespaceManager.AddNamespace(key, m_namespaceMapping[key]);
                        }
                    }
                    //Determine if this document is newer before we replace the current document...
                    string revAttributeValue = newDocument.DocumentElement.GetAttribute(_revisionAttr);
                    int newRevision = -1;
                    // A missing or non-numeric revision fails to parse and leaves newRevision at
                    // 0, not -1.
                    bool bRevParsed = int.TryParse(revAttributeValue, out newRevision);
                    // Even if the revision can't be parsed, saving back to a file might come in handy...
                    if ((newRevision > m_revision) || (!bRevParsed))
                    {
                        //Update current objects to the loaded document
                        lock (m_lock)
                        {
                            // Example: current revision 4 with a download at revision 4 keeps the
                            // current document, while revision 5 replaces it and sets m_revision
                            // to 5. An unparseable revision always replaces it and sets m_revision
                            // to 0, so any later parseable revision of 1 or more replaces it
                            // again.
                            m_document = newDocument;
                            m_namespaceManager = newNamespaceManager;
                            m_revision = newRevision;
                        }
                        // Only URL loads save; a failed save, such as one to an unusable local
                        // path, is logged, and the new document stays current.
                        if (saveLocalIfNewer)
                        {
                            try
                            {
                                lock (m_lock)
                                {
                                    m_document.Save(m_localFileFullPath);
                                }
                            }
                            catch (Exception ex)
                            {
                                G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Unexpected exception saving newer XML configuration file (revision {0}) to {1}.\r\n{2}",
                                m_revision, m_localFileFullPath, ex));
                            }
                        }
                        // Raised after the swap and any save, for both local file and URL loads
                        // that replaced the document.
                        Utilities.EventHelper.FireEventAsync<EventHandler, EventArgs>(NewRevisionDownloaded, null, EventArgs.Empty, G.WerksEventLog);
                    }
                }
                // Reached both when the document replaced the current one and when its revision
                // was older or equal.
                retVal = true;
            }
            catch (WebException ex)
            {
                retVal = false;
                if (logIfNotFound)
                {
                    // Name resolution, protocol and timeout failures are logged as warnings with
                    // only the status and message; other web failures log the full exception.
                    if ((ex.Status == WebExceptionStatus.NameResolutionFailure)
                        || (ex.Status == WebExceptionStatus.ProtocolError)
                        || (ex.Status == WebExceptionStatus.Timeout))
                    {
                        G.WerksEventLog.Write(LogLevel.Warning, String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "{0}, {1} loading XML configuration file from {2} - {3}",
                        MethodBase.GetCurrentMethod().Name, ex.Status, urlOrPath, ex.Message));
                    }
                    else
                    {
                        G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Unexpected exception loading XML configuration file from {0}.\r\n{1}",
                        urlOrPath, ex));
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors and file errors end here; they are logged only for URL loads.
                retVal = false;
                if (logIfNotFound)
                {
                    G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Unexpected exception loading XML configuration file from {0}.\r\n{1}",
                        urlOrPath, ex));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it sets that thread's culture first. It downloads
        /// outside the lock, then under the lock schedules the next single shot: the refresh
        /// interval after success, or the next backoff interval after failure.
        /// </summary>
        private void m_refreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            SyriRenCultureManager.SetThreadCulture();
            // Once G.bAppTerminating is set the timer is not restarted, so refreshing stops.
            if (!G.bAppTerminating)
            {
                try
                {
                    bool bSucceeded = LoadFromUrl();
                    lock (m_lock)
                    {
                        if (bSucceeded)
                        {
                            // Resetting after a success makes the next failure start again from
                            // the backoff's starting range.
                            m_randomRetryInterval.Reset();
                            m_refreshTimer.Interval = m_refreshInterval.TotalMilliseconds;
                            m_refreshTimer.AutoReset = false;
                            m_refreshTimer.Start();
                        }
                        else
                        {
                            // GetNextInterval's value is multiplied by C.s64_1MS_Per_Second before
                            // it is assigned to the Interval, which is in milliseconds.
                            m_refreshTimer.Interval = (double)(m_randomRetryInterval.GetNextInterval() * C.s64_1MS_Per_Second);
                            m_refreshTimer.AutoReset = false;
                            m_refreshTimer.Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Start comes last in each branch, so an exception reaching here, for example
                    // from an invalid Interval, is logged and no further attempt is scheduled.
                    G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Unexpected exception in {0}.{1}.\r\n{2}",
                        MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex));
                }
            }
        }

        #endregion
    }
}
