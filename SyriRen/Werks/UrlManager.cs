using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using SyriRen.Controls;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Properties;
using System.Windows.Forms;
using System.IO;
using System.Runtime;

namespace SyriRen.Werks
{
    /// <summary>
    /// This class can be used to manage URLs for the application.
    /// Local configuration information is stored in special Urls.[language].xml files that
    /// can be downloaded during the interactive window.
    /// </summary>
    public class UrlManager
    {
        #region Enums

        /// <summary>
        /// This enum defines the any interactive "pages" we support in the application.
        /// </summary>
        public enum UrlName
        {
            Gmail,
            HomePage,
            KnowledgeBase,
            KnowledgeBase_MobileMessagingAddresses,
            KnowledgeBase_OnlineCommunicationError,
            KnowledgeBase_OnlineDataError,
            KnowledgeBase_OnlineSetup,
            KnowledgeBase_PowerlineStrength,
            KnowledgeBase_BandwidthStrength,
            KnowledgeBase_VideoDriverProblem,
            CalbeliaAlertOnline,
            CalbeliaAlertOnlineForgottenPassword,
            MobileInfo,
            OnlineDocumentation,
            PrivacyPolicy,
            SubmitDiagnosticsToSupport,
            SupportSite,
            TermsAndConditions,
        };

        #endregion

        #region Delegates

        /// <summary>
        /// Callback to launch the link
        /// </summary>
        /// <param name="url"></param>
        private delegate void LaunchLinkInWebBrowserDelegate(string url);

        #endregion

        #region Events

        /// <summary>
        /// This event is triggered when a new file is downloaded.
        /// </summary>
        public static event EventHandler NewXmlFileDownloaded;

        #endregion

        #region Initialize/Uninitialize

        /// <summary>
        /// This method should be called one during the initialization sequence.
        /// </summary>
        public static void Initialize()
        {
            // this method should only be called once!
            if (m_urlsConfig != null)
                throw new InvalidOperationException("UrlManager.Initialize should only be called once.");

            // associate prefixes with nameserver uris
            Dictionary<string, string> additionalNamespaces = new Dictionary<string, string>();
            additionalNamespaces.Add(_selectionNamespacePrefix, _selectionNamespaceUri);

            string culture = SyriRenCultureManager.UICulture.Name;

            string remoteUrl = string.Format(CultureInfo.InvariantCulture, System.Configuration.ConfigurationManager.AppSettings["UrlsConfigUrl"] ?? _xmlFileRemoteUrl, culture);
            string localFilename = string.Format(CultureInfo.InvariantCulture, _xmlFileLocalName, culture);
            string localFilePath = Path.Combine(G.GetSettingsPerApplicationFolder(), localFilename);

            // create a new urls config so we can use it
            m_urlsConfig = new XmlConfigurationFile(additionalNamespaces, _xmlFileResourceName, localFilePath, remoteUrl);
            m_urlsConfig.NewRevisionDownloaded += new EventHandler(m_urlsConfig_NewRevisionDownloaded);

            // force a loading on first use
            m_urlsConfig.Load();
        }

        /// <summary>
        /// This method should be (optionally) called to unitialize the static class during
        /// app shutdown
        /// </summary>
        public static void Uninitialize()
        {
            if (m_urlsConfig != null)
            {
                m_urlsConfig.NewRevisionDownloaded -= new EventHandler(m_urlsConfig_NewRevisionDownloaded);
                m_urlsConfig.Dispose();
            }
        }

        /// <summary>
        /// Handler for new configuration files detected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void m_urlsConfig_NewRevisionDownloaded(object sender, EventArgs e)
        {
            EventHelper.FireEventAsync<EventHandler, EventArgs>(NewXmlFileDownloaded, sender, e, G.WerksEventLog);
        }

        #endregion

        #region Launch URL in WebBrowser

        public static void LaunchUrlInWebBrowser(UrlName urlName)
        {
            string url = GetUrl(urlName.ToString());
            if (string.IsNullOrEmpty(url) == false)
            {
                LaunchUrlInWebBrowser(url);
            }
        }

        public static void LaunchUrlInWebBrowser(Uri url)
        {
            if (url != null)
            {
                string urlString = url.ToString();
                LaunchUrlInWebBrowser(urlString);
            }
        }

        public static void LaunchUrlInWebBrowser(string url)
        {
            if (G.MainForm != null)
            {
                // is the current thread that in which the main form handle belongs to?
                if (G.MainForm.InvokeRequired)
                {
                    // create a delegate to launch in the right thread
                    G.MainForm.BeginInvoke(new LaunchLinkInWebBrowserDelegate(LaunchUrlInWebBrowser), new object[] { url });
                    return;
                }

                try
                {
                    using (new SyriRen.Controls.WaitCursor())
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                }
                catch (Exception) // web browser no registered? IE not registered as a valid handler?
                {
                    // try manually using IE
                    try
                    {
                        using (new SyriRen.Controls.WaitCursor())
                        {
                            // create a new process object using IE as the target
                            System.Diagnostics.Process browserProcess = new System.Diagnostics.Process();
                            browserProcess.StartInfo.UseShellExecute = true;
                            browserProcess.StartInfo.Verb = "open";
                            browserProcess.StartInfo.FileName = "iexplore.exe";
                            browserProcess.StartInfo.Arguments = url;
                            browserProcess.Start();
                        }
                    }
                    catch (Exception) // couldn't even launch IE; give up
                    {
                        G.MainForm.ShowModalMessageBox(
                            string.Format(CultureInfo.CurrentCulture, Resources.UrlManager_LaunchUrlInWebBrowser_Error_Message, url),
                            Resources.UrlManager_LaunchUrlInWebBrowser_Error_Title, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }
                }
            }
        }


        #endregion

        #region Get URL

        public static string GetUrl(UrlName urlName)
        {
            return GetUrl(urlName.ToString());
        }

        public static string GetUrl(string urlName)
        {
            string url;
            string displayUrl;
            GetUrl(urlName, SyriRenCultureManager.UICulture, out url, out displayUrl);

            return url;
        }

        public static string GetUrlDisplayValue(UrlName urlName)
        {
            return GetUrlDisplayValue(urlName.ToString());
        }

        public static string GetUrlDisplayValue(string urlName)
        {
            string url;
            string displayUrl;
            GetUrl(urlName, SyriRenCultureManager.UICulture, out url, out displayUrl);
            
            return displayUrl;
        }

        public static bool GetUrl(string urlName, System.Globalization.CultureInfo cultureInfo, out string urlValue, out string urlDisplayValue)
        {
            // declare a default out value to make sure it isn't empty
            urlValue = _defaultUrl;
            urlDisplayValue = _defaultUrl;

            // first make sure we actually got a configuration file
            if (m_urlsConfig != null)
            {
                try
                {
                    // first see if we can find the specified mesg id for the
                    // any culture variant (UI Culture would have the precedence inside of the file)
                    string anycultureQuery = string.Format(CultureInfo.InvariantCulture,
                        "/u:Urls/u:Culture[@xml:lang='{0}']/u:Url[@name='{1}']", cultureInfo.Name, urlName);

                    XmlNode configNode = m_urlsConfig.SelectSingleNode(anycultureQuery);

                    // second chance: maybe a parent culture?
                    if (configNode == null && cultureInfo.Parent != null)
                    {
                        anycultureQuery = string.Format(CultureInfo.InvariantCulture,
                            "/u:Urls/u:Culture[@xml:lang='{0}']/u:Url[@name='{1}']", cultureInfo.Parent.Name, urlName);

                        configNode = m_urlsConfig.SelectSingleNode(anycultureQuery);
                    }

                    // third chance: at least match a language match?
                    if (configNode == null)
                    {
                        // IMPORTANT: this statement uses the "starts-with" XPath clause and therefore you must
                        // make sure you use full ISO language definitions in the config file so
                        // they match what is expected when both "en" and "es" match "en-US" and "es-ES"
                        // respectively. For example, the CalbeliaAlertService resource strings where "en" comes
                        // before "en-US" because both language codes match the request if you take into
                        // account the "starts-with" feature of the query.
                        anycultureQuery = string.Format(CultureInfo.InvariantCulture,
                            "/u:Urls/u:Culture[starts-with(@xml:lang,'{0}')]/u:Url[@name='{1}']", cultureInfo.TwoLetterISOLanguageName, urlName);

                        configNode = m_urlsConfig.SelectSingleNode(anycultureQuery);
                    }

                    // fourth chance: when the culture the user selects doesn't actually match any in
                    // the resource file, we need a way to finally use a default language if none
                    // are found with a matching 2-character ISO code. We match on the xpath for
                    // any node within the Message node in that message's definition.
                    if (configNode == null)
                    {
                        // select for an clause where we only match the message
                        anycultureQuery = string.Format(CultureInfo.InvariantCulture,
                            "/u:Urls/u:Culture/u:Url[@name='{0}']", urlName);

                        configNode = m_urlsConfig.SelectSingleNode(anycultureQuery);
                    }

                    // if we finally have a node, start to use it.
                    if (configNode != null)
                    {
                        XmlElement urlElement = configNode as XmlElement;
                        
                        urlValue = urlElement.GetAttribute("value");
                        urlDisplayValue = urlElement.GetAttribute("displayValue");

                        return true;
                    }
                }
                catch (Exception exc)
                {
                    G.WerksEventLog.Write(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected exception in {0}.{1}.\r\n{2}",
                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc));
                }
            }

            // this function returns false when a url is not found and urlValue contains a default value
            return false;
        }

        #endregion

        #region Helper Members

        #region Member Data

        private static XmlConfigurationFile m_urlsConfig = null;

        private const string _xmlFileResourceName = "SyriRen.Werks.Configuration.Urls.xml";
        private const string _xmlFileRemoteUrl = "http://content.vendor.example/alert/commander/config/CalbeliaAlertUrls.{0}.xml";
        private const string _xmlFileLocalName = "Urls.{0}.xml";
        
        private const string _selectionNamespacePrefix = "u";
        private const string _selectionNamespaceUri = "urn:calbelia-com:calbelia-alert:configuration:urls";

        private const string _defaultUrl = "http://www.vendor.example";

        #endregion

        #endregion
    }
}
