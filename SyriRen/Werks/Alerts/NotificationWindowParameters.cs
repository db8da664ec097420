using System;
using System.Drawing;

namespace SyriRen.Werks.Alerts {
    /// <summary>
    /// Parameters that control how a notification window displays itself.
    /// </summary>
    public class NotificationWindowParameters : IDisposable{
        private NotificationWindowBackground m_notificationBackground;
        private Image m_thumbnailImage;
        private string m_headline;
        private string m_subHeadline;
        private string m_details;
        private EventHandler m_clickWindow;
        private EventHandler m_clickImage;
        private int m_offsetFromBottom;
        private bool m_disposed;

        /// <summary>
        /// Default constructor
        /// </summary>
        public NotificationWindowParameters() {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="notificationBackground">Background bitmap for the window</param>
        /// <param name="thumbnailImage">Image to show in the window, if any</param>
        /// <param name="headline">Bold headline for the window text</param>
        /// <param name="subHeadline">Second line of text for the window text</param>
        /// <param name="details">Event details to drill down to</param>
        public NotificationWindowParameters(NotificationWindowBackground notificationBackground, Bitmap thumbnailImage, string headline, string subHeadline, string details) {
            m_notificationBackground = notificationBackground;
            m_thumbnailImage = thumbnailImage;
            m_headline = headline;
            m_subHeadline = subHeadline;
            m_details = details;
        }

        /// <summary>
        /// Background bitmap for the window
        /// </summary>
        public NotificationWindowBackground NotificationBackground {
            get { return m_notificationBackground; }
            set { m_notificationBackground = value; }
        }

        /// <summary>
        /// Image to show in the window, if any
        /// </summary>
        public Image ThumbnailImage {
            get { return m_thumbnailImage; }
            set { m_thumbnailImage = value; }
        }

        /// <summary>
        /// Bold headline for the window text
        /// </summary>
        public string Headline {
            get { return m_headline; }
            set { m_headline = value; }
        }

        /// <summary>
        /// Second line of text for the window text
        /// </summary>
        public string SubHeadline {
            get { return m_subHeadline; }
            set { m_subHeadline = value; }
        }

        /// <summary>
        /// Event details to drill down to.
        /// </summary>
        public string Details {
            get { return m_details; }
            set { m_details = value; }
        }

        /// <summary>
        /// Method to call when whole window is clicked
        /// </summary>
        public EventHandler ClickWindowCallback {
            get { return m_clickWindow; }
            set { m_clickWindow = value; }
        }

        /// <summary>
        /// Method to call when image is clicked
        /// </summary>
        public EventHandler ClickImageCallback {
            get { return m_clickImage; }
            set { m_clickImage = value; }
        }

        /// <summary>
        /// Specifies how far up from the bottom right corner of the working area the window should sit when displayed.
        /// </summary>
        public int OffsetFromBottom {
            get { return m_offsetFromBottom; }
            set { m_offsetFromBottom = value; }
        }

        /// <summary>
        /// Defines our implementation of IDisposable.Dispose();
        /// </summary>
        public void Dispose() {
            // Repeated calls do nothing. Only the thumbnail is disposed; the background is shared
            // across windows, so its reference is only dropped.
            if (!m_disposed) {
                m_disposed = true;
                m_notificationBackground = null;

                m_clickWindow = null;
                m_clickImage = null;
                m_headline = null;
                m_subHeadline = null;
                m_details = null;
                if (m_thumbnailImage != null) {
                    m_thumbnailImage.Dispose();
                }
                m_thumbnailImage = null;
            }
        }
    }
}
