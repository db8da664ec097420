/*
 * Parses site status replies for one site or for many into ISiteStatus objects and their camera
 * lists. Element names differ between reply kinds, so they are held in SiteStatusXmlTags and
 * SiteCameraInfoXmlTags instances built by factory methods, and one set of reading code is driven
 * by whichever set a reader was created with. ReadSiteStatusResponseAbstractReader finds each site
 * element, opens a subtree reader over it and asks a delegate for the ISiteStatus to fill. The
 * single-site reader returns the same object each time, while the all-sites readers call AddNew
 * for each site. Extension methods then read the site id, name and cameras from that subtree.
 */
using System;
using System.Xml;
using SyriRen.Werks.Site;

namespace SyriRen.Werks.RemoteViewing {
    /// <summary>
    /// Base for the site readers; the tag set passed in decides which element names count as a site
    /// and as its children.
    /// </summary>
    public abstract class ReadSiteStatusResponseAbstractReader : System.Xml.XmlTextReader {
        protected readonly SiteStatusXmlTags xmlTags;
        
        public ReadSiteStatusResponseAbstractReader(System.IO.Stream responseStream, SiteStatusXmlTags xmlTags) :
            base(responseStream) {
            this.xmlTags = xmlTags;
        }
        
        /// <summary>
        /// getSiteStatus is called once per site element, so the delegate decides whether every
        /// site fills one target or each gets its own.
        /// </summary>
        protected void ReadGetSiteStatus(Func<ISiteStatus> getSiteStatus) {
            while (Read()) {
                // Elements that do not match the site tag are passed over here without error.
                if (NodeType == XmlNodeType.Element && Name == xmlTags.Site) {
                    // The subtree reader is limited to this site element, and disposing it leaves
                    // this reader on the site's end tag, so the next Read goes on after the site.
                    using (var reader = this.ReadSubtree()) {
                        // The subtree reader starts before the site element, so the first Read in
                        // ReadGetSiteStatus lands on the site tag it expects.
                        reader.ReadGetSiteStatus(getSiteStatus(), xmlTags);
                    }
                }
            }
        }
    }

    public class ReadGetSiteStatusResponse : ReadSiteStatusResponseAbstractReader {
        #region ctor
        public ReadGetSiteStatusResponse(System.IO.Stream responseStream) : base(responseStream, SiteStatusXmlTags.CreateSiteStatusTags()) { }
        #endregion
        #region private methods
        public void ReadGetSiteStatus(ISiteStatus siteStatus) {
            // Every site element is written into the same siteStatus, so with several sites the
            // last one's id, name and cameras win.
            ReadGetSiteStatus(() => siteStatus);
        }
        #endregion
    }

    public static class SiteStatusXmlReaderExtensions
    {
        #region private methods
        public static void ReadGetSiteStatus(this System.Xml.XmlReader reader, ISiteStatus siteStatus, SiteStatusXmlTags xmlTags) {
            // The first element must be the site tag; any other element throws an Expected element
            // exception.
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element) {
                    if (reader.Name == xmlTags.Site) {
                        // Steps past the site start tag so the helper begins on its first child or
                        // on whitespace.
                        reader.Read();
                        reader.ReadSiteStatusElement(siteStatus, xmlTags);
                    } else
                        throw CreateException(xmlTags.Site);
                }
            }
        }

        public static void ReadSiteStatusElement(this System.Xml.XmlReader reader, ISiteStatus siteStatus, SiteStatusXmlTags xmlTags)
        {
            // This loop has no end-tag exit and runs until the reader ends, which for a subtree
            // reader is the end of the site element.
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == xmlTags.SiteId)
                    {
                        reader.ReadSiteIdElement(siteStatus, xmlTags);
                    } else if (reader.Name == xmlTags.SiteName)
                    {
                        reader.ReadNameElement(siteStatus, xmlTags);
                    } else if (reader.Name == xmlTags.SiteCameras)
                    {
                        // An empty cameras element is stepped over and leaves the existing camera
                        // collection unchanged.
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                        }
                        else
                        {
                            reader.Read();
                            reader.ReadCamerasElement(siteStatus.Cameras, xmlTags);
                        }
                    } else
                    {
                        // Skip the unknown element with all of its content.
                        reader.ReadUnknownElement();
                    }
                } else
                {
                    reader.Read();
                }
            }
        }
        
        private static void ReadSiteIdElement(this System.Xml.XmlReader reader, ISiteStatus siteStatus, SiteStatusXmlTags xmlTags) {
            siteStatus.SiteId = reader.ReadElementContentAsString();
        }

        private static void ReadNameElement(this System.Xml.XmlReader reader, ISiteStatus siteStatus, SiteStatusXmlTags xmlTags)
        {
            siteStatus.Name = reader.ReadElementContentAsString();
        }
        
        public static void ReadCamerasElement(this System.Xml.XmlReader reader, ISiteCameraCollection cameras, SiteStatusXmlTags xmlTags)
        {
            // Clearing first makes the reply replace the camera collection.
            cameras.Clear();
            
            while (!reader.EOF)
            {
                // Each camera consumes its own end tag, so the first end tag met here closes the
                // cameras element.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    reader.Read();
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == xmlTags.Cameras.Camera)
                    {
                        reader.Read();
                        // A new SiteCamera is added only after its content and end tag have been
                        // read.
                        SiteCamera camera = new SiteCamera();
                        reader.ReadCameraElement(camera, xmlTags);
                        cameras.Add(camera);
                    }
                    else
                    {
                        throw CreateException(xmlTags.Cameras.Camera);
                    }
                }
                else
                {
                    reader.Read();
                }
            }
        }

        private static void ReadCameraElement(this System.Xml.XmlReader reader, SiteCamera siteCamera, SiteStatusXmlTags xmlTags)
        {
            // Camera children may come in any order; a missing child leaves that property as a new
            // SiteCamera has it.
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    reader.Read();
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == xmlTags.Cameras.CameraName)
                    {
                        siteCamera.Name = reader.ReadElementContentAsString();
                    } else if (reader.Name == xmlTags.Cameras.CameraMac)
                    {
                        siteCamera.MacAddress = reader.ReadElementContentAsString();
                    } else if (reader.Name == xmlTags.Cameras.CameraIsOnline)
                    {
                        string value = reader.ReadElementContentAsString();
                        // bool.Parse accepts true or false in any letter case; other text throws
                        // FormatException.
                        siteCamera.IsOnline = bool.Parse(value);
                    } else if (reader.Name == xmlTags.Cameras.CameraIsSDCardOk)
                    {
                        string value = reader.ReadElementContentAsString();
                        siteCamera.IsSDCardOk = bool.Parse(value);
                    } else
                    {
                        reader.ReadUnknownElement();
                    }
                } else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Skips the element at the current position, with all of its children and its end tag.
        /// </summary>
        private static void ReadUnknownElement(this System.Xml.XmlReader reader) {
            reader.Skip();
        }

        /// <summary>
        /// Builds the message from the tag name; for example, SiteStatus gives "Expected SiteStatus
        /// element".
        /// </summary>
        public static Exception CreateException(object arg) { 
            return new Exception(String.Format("Expected {0} element", arg));
        }
        #endregion
    }

    /// <summary>
    /// Holds the camera element names for one reply kind; the private constructor leaves the two
    /// factory methods as the only way to get an instance.
    /// </summary>
    public sealed class SiteCameraInfoXmlTags {
        public readonly string Camera;
        public readonly string CameraMac;
        public readonly string CameraName;
        public readonly string CameraIsOnline;
        public readonly string CameraIsSDCardOk;
        
        SiteCameraInfoXmlTags(string camera, string mac, string name, string online, string isSDCardOk) {
            this.Camera = camera;
            this.CameraMac = mac;
            this.CameraName = name;
            this.CameraIsOnline = online;
            this.CameraIsSDCardOk = isSDCardOk;
        }

        public static SiteCameraInfoXmlTags CreateAllSitesCameraTags() {
            // With this set, IsSDCardOk is read only when an element named UNKNOWN_NODE appears;
            // otherwise it is never set.
            return new SiteCameraInfoXmlTags( "CameraInfo", "Mac", "Name", "IsOnline", "UNKNOWN_NODE" );
        }
        
        public static SiteCameraInfoXmlTags CreateSiteStatusCameraTags() {
            return new SiteCameraInfoXmlTags("CameraStatus", "Mac", "Name", "IsOnline", "IsSDCardOk");
        }
    }

    /// <summary>
    /// Holds the site element names for one reply kind together with its camera names; instances
    /// come only from the two factory methods.
    /// </summary>
    public sealed class SiteStatusXmlTags
    {
        public readonly string Site;
        public readonly string SiteId;
        public readonly string SiteName;
        public readonly string SiteCameras;
        public readonly SiteCameraInfoXmlTags Cameras;

        SiteStatusXmlTags(string site, string siteId, string siteName, string siteCameras, SiteCameraInfoXmlTags cameras) {
            this.Site = site;
            this.SiteId = siteId;
            this.SiteName = siteName;
            this.SiteCameras = siteCameras;
            this.Cameras = cameras;
        }

        public static SiteStatusXmlTags CreateAllSitesTags()
        {
            // The all-sites reply uses SiteInfo, SiteName and SiteCameras where the site status
            // reply uses SiteStatus, Name and Cameras.
            return new SiteStatusXmlTags("SiteInfo", "SiteId", "SiteName", "SiteCameras", SiteCameraInfoXmlTags.CreateAllSitesCameraTags());
        }

        public static SiteStatusXmlTags CreateSiteStatusTags()
        {
            return new SiteStatusXmlTags("SiteStatus", "SiteId", "Name", "Cameras", SiteCameraInfoXmlTags.CreateSiteStatusCameraTags());
        }
    }

    /// <summary>
    /// Reads a list of sites with the all-sites tag set, adding one new status to the collection
    /// for each SiteInfo element.
    /// </summary>
    public class ReadGetAllSitesServiceResponse : ReadSiteStatusResponseAbstractReader
    {
        #region ctor
        public ReadGetAllSitesServiceResponse(System.IO.Stream responseStream) : base(responseStream, SiteStatusXmlTags.CreateAllSitesTags()) { }
        #endregion
        #region private methods
        public void ReadGetAllSiteStatuses(IAllSitesStatusCollection sitesStatus) {
            // AddNew is called once per site element, and the status it returns is filled from
            // that site.
            ReadGetSiteStatus((() => sitesStatus.AddNew()));
        }
        #endregion
    }

    /// <summary>
    /// Reads many sites with the site status tag set, adding one new status to the collection for
    /// each SiteStatus element.
    /// </summary>
    public class ReadGetAllSitesStatusServiceResponse : ReadSiteStatusResponseAbstractReader
    {
        #region ctor
        public ReadGetAllSitesStatusServiceResponse(System.IO.Stream responseStream) : base(responseStream, SiteStatusXmlTags.CreateSiteStatusTags()) { }
        #endregion
        #region private methods
        public void ReadGetAllSiteStatuses(IAllSitesStatusCollection sitesStatus) {
            // AddNew is called once per SiteStatus element, and each returned status is filled
            // from its own subtree.
            ReadGetSiteStatus((() => sitesStatus.AddNew()));
        }
        #endregion
    }
}
