using System;
using System.Drawing;

namespace SyriRen.Werks.Alerts {
    /// <summary>
    /// Wrapper around the background bitmaps for the notification windows.
    /// </summary>
    public class NotificationWindowBackground {
        NotificationWindowBackgroundType m_type;
        Bitmap m_bitmap;
        Size m_bitmapSize;
        Size m_textOffset;
        bool m_usesThumbnailImage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">The background type</param>
        /// <param name="resourceName">The resource name for the bitmap</param>
        public NotificationWindowBackground(NotificationWindowBackgroundType type, string resourceName) {
            m_type = type;
            // A failed load leaves the bitmap null, and the Size read below then throws.
            m_bitmap = ResourceLoader.Current.TryLoadLocalizedBitmapResource(resourceName);
            m_textOffset = new Size(0, 0);
            m_usesThumbnailImage = false;
            m_bitmapSize = m_bitmap.Size;
        }

        /// <summary>
        /// The type of background. Different windows contain different visuals
        /// </summary>
        public NotificationWindowBackgroundType Type {
            get { return m_type; }
        }

        /// <summary>
        /// The background bitmap
        /// </summary>
        public Bitmap BackgroundImage {
            get { return m_bitmap; }
        }

        public Bitmap BackgroundImageCopy {
            get {
                // The copy is made under a lock on the bitmap, since GDI+ bitmaps cannot be read
                // from two threads at once.
                lock(this.m_bitmap)
                {
                    return new Bitmap(this.m_bitmap);
                }
            }
        }

        /// <summary>
        /// Cached size of the background image
        /// </summary>
        public Size BackgroundImageSize {
            get { return m_bitmapSize; }
        }

        /// <summary>
        /// Offset of the text within the background.
        /// </summary>
        public Size TextOffset {
            get { return m_textOffset; }
            set { m_textOffset = value; }
        }

        /// <summary>
        /// Whether or not this type of window displays a thumbnail image.
        /// </summary>
        public bool UsesThumbnailImage {
            get { return m_usesThumbnailImage; }
            set { m_usesThumbnailImage = value; }
        }
    }
}
